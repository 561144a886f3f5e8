/*
 * Keeps member balances (余额) and points (积分) in SY_会员信息 in step with point-exchange and recharge
 * records as they are added, edited or deleted, and bulk-copies goods rows from one exclusive
 * store to another. The member methods take the caller's open DbOperator. The edit and delete
 * methods read the stored SY_积分兑换 or SY_充值 row through keyWhere and treat it as the old values, so
 * that row must not yet have been changed or removed. Points become balance by dividing by the
 * corp setting JXC_XPointToOneYuan, which defaults to 1. Success means at least one member row was
 * updated.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using QUALARA.Components.Database;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Utility;
using System.Collections.Specialized;
using DRASANEX.JXC.Lib.Cache;

namespace DRASANEX.JXC.Lib
{
    public class AI_SY
    {
        /// <summary>
        /// 商品信息批量拷贝专属商店(不覆盖已有商品信息)
        /// </summary>
        /// <returns>成功返回空字符串，失败返回错误信息</returns>
        public static string SubmitGoodsPatchCopy(string srcStoreID, string desStoreID)
        {
            // An empty string is returned on success; the caller tells success from failure this
            // way.
            string result = "";
            bool isSuccess = true;

            EaUser eu = EaUser.Instance;

            // This method opens its own DbOperator and disposes of it at the end, unlike the
            // member methods, which use the caller's.
            DbOperator objDB = DbBridge.GetDbOperator();


            //获取商品信息表商品最大ID号 
            string maxID = objDB.ExecuteScalarForNotNull(string.Format("SELECT Max(ID) FROM JXCI_商品信息 WHERE LEN(ID)=9 AND CorpID={0}", eu.CorpID));

            //商品信息表字段列表
            string fieldList = objDB.GetTableFieldList("JXCI_商品信息").Replace("Enabled", "[Enabled]");

            //批量拷贝的商品的ID赋值规则，以文本ID为例：把WHERE条件中专属商店为“上海三林”的商品都拷贝到“上海高桥”的SQL语句中，在SELECT过程中，把商品信息数据库表的每条数据的字段“ID”的值替换为“ID+数据库表中GoodsID的最大值”的新值，复制到指定数据库表中
            string newFieldList = ("," + fieldList).Replace(",ID,", string.Format(",ID+{0},", string.IsNullOrEmpty(maxID) ? 0 : Convert.ToInt64(maxID.Length == 9 ? maxID.Substring(5) : maxID))).Substring(1).Replace("专属商店", "@desStoreID").Replace("sync", "1");

            // fieldList and newFieldList were built above. The ",ID," match runs on a list wrapped
            // in a leading comma, so only the whole ID column is caught, even when it comes first.
            // For example, a max ID of 123456789 has length 9, so its last four digits give an
            // offset of 6789 and each copied row gets ID+6789. 专属商店 becomes the @desStoreID
            // parameter and sync becomes 1. The NOT IN subquery skips any 编号 already present in
            // the destination store, so existing goods are left untouched.
            string sql = @"INSERT INTO JXCI_商品信息({0})SELECT {1} FROM JXCI_商品信息 WHERE 专属商店=@srcStoreID AND CorpID={2} AND 编号 NOT IN(SELECT 编号 FROM JXCI_商品信息 WHERE 专属商店=@desStoreID AND CorpID={2})";
            // CorpID fills both {2} slots, so the source rows and the existing-goods check are
            // limited to the same corp.
            string exeSql = string.Format(sql, fieldList, newFieldList, eu.CorpID);

            isSuccess = objDB.ExecSqlCommand(exeSql, new SqlParameter[] { new SqlParameter("@srcStoreID", srcStoreID), new SqlParameter("@desStoreID", desStoreID) });


            objDB.Dispose();

            // On failure the localized Com_操作失败 text is returned instead of an empty string.
            if (isSuccess == false)
                result = Lang.Get("Com_操作失败");

            return result;
        }

        /// <summary>
        /// 积分兑换表操作(添加)
        /// </summary>
        public static bool PointExchange_Add(DbOperator objDB, NameValueCollection nv, int id)
        {
            string sql = "";
            bool isSuccess = true;

            EaUser eu = EaUser.Instance;

            //更改会员余额金额
            if (nv["兑换类型"] == "1")
            {
                // This is the number of points worth one unit of balance. An empty setting falls
                // back to 1, which keeps the division below from failing on a blank value.
                string value = CorpCache.Get(eu.CorpID).GetConfig("JXC_XPointToOneYuan");
                if (string.IsNullOrEmpty(value)) value = "1";
                // The balance credit is computed in C# and formatted into the SQL. For example,
                // 500 points at a rate of 100 gives 余额+5 and 积分-500. ISNULL treats a member with
                // no balance or points as 0.
                sql = string.Format("UPDATE SY_会员信息 SET 余额=ISNULL(余额,0)+{0},积分=ISNULL(积分,0)-@Points,sync=2,ut=GETDATE() WHERE ID=@MemberID", (Convert.ToDecimal(nv["兑换积分"]) / Convert.ToDecimal(value)));
                SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@Points", nv["兑换积分"] ?? string.Empty),
                    new SqlParameter("@MemberID", nv["会员标识"] ?? string.Empty)};
                // The result is false when no member has the given 会员标识.
                isSuccess = (objDB.ExecSqlCommandForAffectRow(sql, parameters) > 0);
            }
            //兑换类型为礼品
            else
            {
                // A gift exchange only deducts points and leaves the balance alone.
                sql = "UPDATE SY_会员信息 SET 积分=积分-@Points,sync=2,ut=GETDATE() WHERE ID=@MemberID";
                SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@Points", nv["兑换积分"] ?? string.Empty),
                    new SqlParameter("@MemberID", nv["会员标识"] ?? string.Empty)};
                isSuccess = (objDB.ExecSqlCommandForAffectRow(sql, parameters) > 0);
            }
            return isSuccess;
        }

        /// <summary>
        /// 积分兑换表操作(编辑)
        /// </summary>
        public static bool PointExchange_Modi(DbOperator objDB, NameValueCollection nv, string keyWhere)
        {
            string sql = "";
            bool isSuccess = true;

            EaUser eu = EaUser.Instance;

            //兑换信息
            DataRow item = objDB.ExecSqlForDataRow(String.Format("SELECT * FROM SY_积分兑换 WHERE {0}", keyWhere));

            string pointConfig = CorpCache.Get(eu.CorpID).GetConfig("JXC_XPointToOneYuan");
            if (string.IsNullOrEmpty(pointConfig)) pointConfig = "1";

            // @Points always carries the new points. It is passed even to statements that do not
            // reference it.
            SqlParameter[] parameters = new SqlParameter[] { new SqlParameter("@Points", nv["兑换积分"] ?? string.Empty) };

            //兑换类型和兑换积分均未更改
            if (string.IsNullOrEmpty(nv["兑换类型"]) && string.IsNullOrEmpty(nv["兑换积分"]))
            {
                return isSuccess;
            }
            else if (string.IsNullOrEmpty(nv["兑换类型"]) && !string.IsNullOrEmpty(nv["兑换积分"]))
            {
                //如果只更改兑换积分，兑换类型为余额
                if (item["兑换类型"].ToString() == "1")
                {
                    // The old credit is undone and the new one applied. For example, with an old
                    // 200, a new 300 and a rate of 100: 余额 -2 +3, 积分 +200 -300.
                    sql = string.Format("UPDATE SY_会员信息 SET 余额=余额-{0}+{1},积分=积分+{2}-@Points,sync=2,ut=GETDATE() WHERE ID={3}",
                        Convert.ToDecimal(item["兑换积分"]) / Convert.ToDecimal(pointConfig), Convert.ToDecimal(nv["兑换积分"]) / Convert.ToDecimal(pointConfig), item["兑换积分"], item["会员标识"]);
                    isSuccess = (objDB.ExecSqlCommandForAffectRow(sql, parameters) > 0);
                }
                else
                {
                    // The old gift's points are given back and the new amount is deducted.
                    sql = string.Format("UPDATE SY_会员信息 SET 积分=积分+{0}-@Points,sync=2,ut=GETDATE() WHERE ID={1}", item["兑换积分"], item["会员标识"]);
                    isSuccess = (objDB.ExecSqlCommandForAffectRow(sql, parameters) > 0);
                }
            }
            else
            {
                // Gift to balance: the balance is credited. If the points are unchanged, 积分 is not
                // touched, because they were already deducted when the gift was made.
                if (nv["兑换类型"] == "1" && item["兑换类型"].ToString() == "2")
                {
                    if (string.IsNullOrEmpty(nv["兑换积分"]))
                        sql = string.Format("UPDATE SY_会员信息 SET 余额=余额+{0},sync=2 WHERE ID={1}", (Convert.ToDecimal(item["兑换积分"]) / Convert.ToDecimal(pointConfig)), item["会员标识"]);
                    else
                        sql = string.Format("UPDATE SY_会员信息 SET 余额=余额+{0},积分=积分+{1}-@Points,sync=2,ut=GETDATE() WHERE ID={2}", (Convert.ToDecimal(nv["兑换积分"]) / Convert.ToDecimal(pointConfig)), item["兑换积分"], item["会员标识"]);
                    isSuccess = (objDB.ExecSqlCommandForAffectRow(sql, parameters) > 0);
                }
                else if (nv["兑换类型"] == "2" && item["兑换类型"].ToString() == "1")
                {
                    // Balance to gift: the balance credited from the old points is withdrawn. If
                    // new points are given, the old points are restored and the new ones deducted.
                    // Any other pairing, such as a 兑换类型 equal to the stored one, matches neither
                    // branch and returns true with no update.
                    if (string.IsNullOrEmpty(nv["兑换积分"]))
                        sql = string.Format("UPDATE SY_会员信息 SET 余额=余额-{0},sync=2 WHERE ID={1}", (Convert.ToDecimal(item["兑换积分"]) / Convert.ToDecimal(pointConfig)), item["会员标识"]);
                    else
                        sql = string.Format("UPDATE SY_会员信息 SET 余额=余额-{0},积分=积分+{1}-@Points,sync=2,ut=GETDATE() WHERE ID={2}", (Convert.ToDecimal(item["兑换积分"]) / Convert.ToDecimal(pointConfig)), item["兑换积分"], item["会员标识"]);
                    isSuccess = (objDB.ExecSqlCommandForAffectRow(sql, parameters) > 0);
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// 积分兑换表操作(删除)
        /// </summary>
        public static bool PointExchange_Del(DbOperator objDB, string keyWhere)
        {
            bool isSuccess = true;
            string sql = "";

            EaUser eu = EaUser.Instance;

            // The rate is read here, so a change to the setting since the exchange was made
            // changes the amount reversed.
            string pointConfig = CorpCache.Get(eu.CorpID).GetConfig("JXC_XPointToOneYuan");
            if (string.IsNullOrEmpty(pointConfig)) pointConfig = "1";
            DataRow item = objDB.ExecSqlForDataRow(String.Format("SELECT * FROM SY_积分兑换 WHERE {0}", keyWhere));

            //若兑换类型为余额则会员余额减少
            if (item["兑换类型"].ToString() == "1")
            {
                // Reverses the exchange. For example, 500 points at a rate of 100 gives 余额-5 and
                // 积分+500.
                sql = string.Format("UPDATE SY_会员信息 SET 余额=余额-{0},积分=积分+{1},sync=2,ut=GETDATE() WHERE ID={2}", (Convert.ToDecimal(item["兑换积分"]) / Convert.ToDecimal(pointConfig)), item["兑换积分"], item["会员标识"]);
                isSuccess = (objDB.ExecSqlCommandForAffectRow(sql) > 0);
            }
            else
            {
                // For a gift only the points are returned.
                sql = string.Format("UPDATE SY_会员信息 SET 积分=积分+{0},sync=2,ut=GETDATE() WHERE ID={1}", item["兑换积分"], item["会员标识"]);
                isSuccess = (objDB.ExecSqlCommandForAffectRow(sql) > 0);
            }
            return isSuccess;
        }


        /// <summary>
        /// 会员充值数据表操作(添加)
        /// </summary>
        public static bool Charge_Add(DbOperator objDB, NameValueCollection nv, int id)
        {
            // This overwrites 余额 with the submitted 当前余额 rather than adding to it, so that value
            // must already be the balance after the recharge.
            string sql = "UPDATE SY_会员信息 SET 余额=@Balance,sync=2,ut=GETDATE() WHERE ID=@MemberID";
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@Balance", nv["当前余额"] ?? string.Empty),
                new SqlParameter("@MemberID", nv["会员标识"] ?? string.Empty)};
            return (objDB.ExecSqlCommandForAffectRow(sql, parameters) > 0);
        }

        /// <summary>
        /// 会员充值数据表操作(编辑)
        /// </summary>
        public static bool Charge_Modi(DbOperator objDB, NameValueCollection nv, string keyWhere)
        {
            //获取充值信息,当前余额
            DataRow item = objDB.ExecSqlForDataRow(string.Format("SELECT 会员标识,充值金额,赠送金额,当前余额 FROM SY_充值 WHERE {0}", keyWhere));
            // This backs out the stored recharge and adds the new amounts, keeping any blank field
            // at its stored value. For example, stored 当前余额 1000, 充值金额 200 and 赠送金额 50 give a base
            // of 750. A new 充值金额 of 300 with the gift unchanged gives 1100.
            decimal newBalance = (Convert.ToDecimal(item["当前余额"]) - Convert.ToDecimal(item["充值金额"]) - Convert.ToDecimal(item["赠送金额"]))
                 + (string.IsNullOrEmpty(nv["充值金额"]) ? Convert.ToDecimal(item["充值金额"]) : Convert.ToDecimal(nv["充值金额"]))
                 + (string.IsNullOrEmpty(nv["赠送金额"]) ? Convert.ToDecimal(item["赠送金额"]) : Convert.ToDecimal(nv["赠送金额"]));

            // The recharge row is updated first, and the member is adjusted only if that update
            // hit a row.
            string sql = string.Format("UPDATE SY_充值 SET 当前余额={0} WHERE {1}", newBalance, keyWhere);

            if (objDB.ExecSqlCommandForAffectRow(sql) > 0)
            {
                // Only the difference is applied to the member; in the example, 1100-1000 adds
                // 100.
                sql = string.Format("UPDATE SY_会员信息 SET 余额=余额+{0},sync=2,ut=GETDATE() WHERE ID={1}", newBalance - Convert.ToDecimal(item["当前余额"]), item["会员标识"]);
                return (objDB.ExecSqlCommandForAffectRow(sql) > 0);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 会员充值数据表操作(删除)
        /// </summary>
        public static bool Charge_Del(DbOperator objDB, string keyWhere)
        {
            //获取充值信息,当前余额
            DataRow item = objDB.ExecSqlForDataRow(string.Format("SELECT 会员标识,充值金额,赠送金额,当前余额 FROM SY_充值 WHERE {0}", keyWhere));
            // This is the balance before this recharge.
            decimal newBalance = Convert.ToDecimal(item["当前余额"]) - Convert.ToDecimal(item["充值金额"]) - Convert.ToDecimal(item["赠送金额"]);
            // The amount taken off equals 充值金额 plus 赠送金额; for example, 200+50 takes 250 off 余额.
            string sql = string.Format("UPDATE SY_会员信息 SET 余额=余额-{0},sync=2,ut=GETDATE() WHERE ID={1}", Convert.ToDecimal(item["当前余额"]) - newBalance, item["会员标识"]);
            return (objDB.ExecSqlCommandForAffectRow(sql) > 0);
        }
    }
}
