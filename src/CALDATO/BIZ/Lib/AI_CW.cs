using System;
using System.Data;
using System.Globalization;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

namespace CALDATO.BIZ.Lib
{
    /// <summary>
    /// 财务（cw）：工单结算与工程师、信息员的月度收入统计。
    /// 返回值：空串为成功；“1$说明”为已做过（不重做时忽略，页面可询问后以 again 重做）；“2$说明”为失败。
    /// 工单状态：14 已审核，16 已结算（未计入收入），18 已计入工程师月度收入。
    /// SCW_工单结算表.结算状态：1 位待交单，2 位待旧件返还；为 0 时是否结算工资=1（交单与旧件入库的钩子清这两位）。
    /// </summary>
    public static class AI_CW
    {
        /// <summary>工单结算：已审核通过的工单按工时费、审核通过的工单费用、收费金额结算，写入 SCW_工单结算表</summary>
        /// <param name="gdh">工单号</param>
        /// <param name="again">已结算（未计入收入）的工单重新结算</param>
        public static string WOSettle(string gdh, bool again)
        {
            DbOperator objDB = DbBridge.GetDbOperator();
            string ret;
            try
            {
                objDB.BeginTrans();
                ret = Settle(objDB, gdh, again);
                if (ret.Length == 0) objDB.CommitTrans();
                else objDB.RollTrans();
            }
            catch (Exception ex)
            {
                objDB.RollTrans();
                ret = string.Format("2$工单 {0} 结算失败：{1}", gdh, ex.Message);
            }
            objDB.Dispose();
            return ret;
        }

        /// <summary>工单结算，在调用方的事务中（工单审核通过时）；不能结算的工单留待结算页</summary>
        public static void WOSettle2(string gdh, bool again, DbOperator objDB)
        {
            Settle(objDB, gdh, again);
        }

        /// <summary>工程师月度收入统计：把可结算工资、未计入收入且在该月底前结算的工单计入该月</summary>
        /// <param name="userID">工程师编号</param>
        /// <param name="name">工程师</param>
        /// <param name="again">该月已统计时重新统计</param>
        public static string RALVORIAIncomeStats(string userID, string name, int year, int month, bool again)
        {
            return IncomeStats(new StatsKind(false), userID, name, year, month, again);
        }

        /// <summary>信息员月度收入统计：该月计入的本人接单且已结算的工单数乘信息费标准（单位设置 CW_XXYFee，元/单）</summary>
        public static string XXYIncomeStats(string userID, string name, int year, int month, bool again)
        {
            return IncomeStats(new StatsKind(true), userID, name, year, month, again);
        }

        #region 工单结算
        private static string Settle(DbOperator objDB, string gdh, bool again)
        {
            EaUser ea = EaUser.Instance;
            string gid = (gdh ?? "").Replace("'", "''");
            DataRow wo = objDB.ExecSqlForDataRow(string.Format(
                "SELECT 工单号,工单状态,审核通过,工程师编号,工程师,接单人编号,接单人,劳务费,措施类别,审核措施类别,用户机器,收费金额,其他收费金额,收单状态 " +
                "FROM SGD_工单信息 WHERE 工单号='{0}' AND CorpID={1}", gid, ea.CorpID));
            if (wo == null) return string.Format("2$工单 {0} 不存在！", gdh);
            int state = ToInt(wo["工单状态"]);
            if (ToInt(wo["审核通过"]) != 1 || state < 14)
                return string.Format("2$工单 {0} 未审核通过，不能结算！", gdh);
            if (wo["工程师编号"] == DBNull.Value)
                return string.Format("2$工单 {0} 没有工程师，不能结算！", gdh);

            DataRow settled = objDB.ExecSqlForDataRow(string.Format(
                "SELECT 工资年度,工资月份 FROM SCW_工单结算表 WHERE 工单号='{0}' AND CorpID={1}", gid, ea.CorpID));
            if (settled != null || state >= 16)
            {
                if (!again) return string.Format("1$工单 {0} 已结算！", gdh);
                if (state >= 18 || (settled != null && settled["工资年度"] != DBNull.Value))
                    return string.Format("2$工单 {0} 已计入 {1}年{2}月 工程师收入，不能重新结算！", gdh,
                        settled == null ? "" : settled["工资年度"].ToString(), settled == null ? "" : settled["工资月份"].ToString());
            }

            decimal laborFee = GetLaborFee(wo);
            decimal expense = ToDecimal(objDB.ExecuteScalar(string.Format(
                "SELECT SUM(费用金额) FROM SGD_工单费用 WHERE 工单号='{0}' AND 状态=5", gid)));
            decimal pipe = ToDecimal(objDB.ExecuteScalar(string.Format(
                "SELECT SUM(加管金额) FROM SGD_空调加管登记 WHERE 工单号='{0}'", gid)));
            decimal charge = ToDecimal(wo["收费金额"]) + ToDecimal(wo["其他收费金额"]) + pipe;
            int settleState = (ToInt(wo["收单状态"]) == 0 ? 1 : 0)
                | (objDB.CheckExistRecord("SGD_维修旧件登记", string.Format("工单号='{0}' AND ISNULL(旧件去向,0)<4", gid)) ? 2 : 0);
            int payable = settleState == 0 ? 1 : 0;

            string sql = settled == null
                ? "INSERT INTO SCW_工单结算表(工单号,工程师编号,工程师,信息员编号,信息员,工时费,费用金额,加管金额,收费金额,结算金额,结算状态,是否结算工资,结算人编号,结算人,结算时间,CorpID)" +
                  "VALUES(@工单号,@工程师编号,@工程师,@信息员编号,@信息员,@工时费,@费用金额,@加管金额,@收费金额,@结算金额,@结算状态,@是否结算工资,@结算人编号,@结算人,@结算时间,@CorpID)"
                : "UPDATE SCW_工单结算表 SET 工程师编号=@工程师编号,工程师=@工程师,信息员编号=@信息员编号,信息员=@信息员,工时费=@工时费,费用金额=@费用金额,加管金额=@加管金额," +
                  "收费金额=@收费金额,结算金额=@结算金额,结算状态=@结算状态,是否结算工资=@是否结算工资,结算人编号=@结算人编号,结算人=@结算人,结算时间=@结算时间 " +
                  "WHERE 工单号=@工单号 AND CorpID=@CorpID";
            bool ok = objDB.ExecSqlCommandForAffectRow(sql,
                new System.Data.SqlClient.SqlParameter("@工单号", wo["工单号"]),
                new System.Data.SqlClient.SqlParameter("@工程师编号", wo["工程师编号"]),
                new System.Data.SqlClient.SqlParameter("@工程师", wo["工程师"]),
                new System.Data.SqlClient.SqlParameter("@信息员编号", wo["接单人编号"]),
                new System.Data.SqlClient.SqlParameter("@信息员", wo["接单人"]),
                new System.Data.SqlClient.SqlParameter("@工时费", laborFee),
                new System.Data.SqlClient.SqlParameter("@费用金额", expense),
                new System.Data.SqlClient.SqlParameter("@加管金额", pipe),
                new System.Data.SqlClient.SqlParameter("@收费金额", charge),
                new System.Data.SqlClient.SqlParameter("@结算金额", laborFee + expense),
                new System.Data.SqlClient.SqlParameter("@结算状态", settleState),
                new System.Data.SqlClient.SqlParameter("@是否结算工资", payable),
                new System.Data.SqlClient.SqlParameter("@结算人编号", ea.UserID),
                new System.Data.SqlClient.SqlParameter("@结算人", ea.UserName),
                new System.Data.SqlClient.SqlParameter("@结算时间", DateTime.Now),
                new System.Data.SqlClient.SqlParameter("@CorpID", ea.CorpID)) > 0;
            if (ok)
                ok = objDB.ExecSqlCommand(string.Format(
                    "UPDATE SGD_工单信息 SET 工单状态=16,结算状态={1},是否结算工资={2} WHERE 工单号='{0}' AND CorpID={3}", gid, settleState, payable, ea.CorpID));
            return ok ? string.Empty : string.Format("2$工单 {0} 结算失败：{1}", gdh, objDB.GetLastErrorMsg());
        }

        /// <summary>
        /// 工时费：审核改了措施类别时按审核措施类别重取定额，否则用工单的劳务费，没有时按措施类别取定额
        /// （SBI_措施类别金额：措施类别、电器尺寸或任何尺寸、工程师的定额结算类别）
        /// </summary>
        private static decimal GetLaborFee(DataRow wo)
        {
            bool audited = wo["审核措施类别"] != DBNull.Value && wo["审核措施类别"].ToString() != wo["措施类别"].ToString();
            if (!audited && wo["劳务费"] != DBNull.Value) return ToDecimal(wo["劳务费"]);
            object measure = audited ? wo["审核措施类别"] : wo["措施类别"];
            if (measure == DBNull.Value) return 0;
            string fee = StaticSqlDbOperator.ExecuteScalarForNotNull(Common.EACommonConnStr, string.Format(
                "SELECT TOP 1 结算金额 FROM SBI_措施类别金额 WHERE 措施类别={0} " +
                "AND (型号尺寸=(SELECT T1.电器尺寸 FROM SBI_用户电器信息 T INNER JOIN SBI_电器型号 T1 ON T.电器型号=T1.ID WHERE T.ID={1}) OR 型号尺寸 IS NULL) " +
                "AND 结算类别=(SELECT 定额结算类别 FROM SBE_工程师 WHERE UserID={2}) ORDER BY 型号尺寸 DESC",
                ToInt(measure), ToInt(wo["用户机器"]), Convert.ToInt64(wo["工程师编号"])));
            return ToDecimal(fee);
        }
        #endregion

        #region 月度收入统计
        /// <summary>工程师与信息员统计的不同之处：统计表、人员字段、结算表上记下计入月份的字段</summary>
        private class StatsKind
        {
            public readonly bool XXY;
            public readonly string Table, PersonField, YearField, MonthField, Title;
            public StatsKind(bool xxy)
            {
                XXY = xxy;
                Table = xxy ? "SCW_信息员月度收入统计" : "SCW_工程师月度收入统计";
                PersonField = xxy ? "信息员" : "工程师";
                YearField = xxy ? "信息费年度" : "工资年度";
                MonthField = xxy ? "信息费月份" : "工资月份";
                Title = xxy ? "信息员" : "工程师";
            }
        }

        private static string IncomeStats(StatsKind k, string userID, string name, int year, int month, bool again)
        {
            long uid;
            if (!long.TryParse(userID, out uid) || month < 1 || month > 12 || year < 2000)
                return string.Format("2${0} {1}：统计参数不正确！", k.Title, name);
            EaUser ea = EaUser.Instance;
            if (StaticSqlDbOperator.ExecSqlForTable(Common.EACommonConnStr, string.Format(
                "SELECT UserID FROM SBE_工程师 WHERE UserID={0} AND CorpID={1}", uid, ea.CorpID)).Rows.Count == 0)
                return string.Format("2${0} 不是本单位的工程师！", name);
            decimal unitFee = 0;
            if (k.XXY)
            {
                string fee = CorpCache.Get(ea.CorpID).GetConfig("CW_XXYFee");
                if (!decimal.TryParse(fee, NumberStyles.Number, CultureInfo.InvariantCulture, out unitFee))
                    return "2$请先在【功能参数设置】中设置信息费标准（CW_XXYFee）！";
            }

            DbOperator objDB = DbBridge.GetDbOperator();
            string where = string.Format("{0}编号={1} AND 年度={2} AND 月份={3} AND CorpID={4}", k.PersonField, uid, year, month, ea.CorpID);
            bool exists = objDB.CheckExistRecord(k.Table, where);
            if (exists && !again)
            {
                objDB.Dispose();
                return string.Format("1${0} {1} {2}年{3}月 收入已统计！", k.Title, name, year, month);
            }
            string mine = string.Format("CorpID={0} AND {1}编号={2}", ea.CorpID, k.PersonField, uid);
            string marked = string.Format("{0} AND {1}={2} AND {3}={4}", mine, k.YearField, year, k.MonthField, month);
            string monthEnd = new DateTime(year, month, 1).AddMonths(1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            string eligible = string.Format("{0} AND {1} IS NULL AND 结算时间<'{2}'{3}", mine, k.YearField, monthEnd, k.XXY ? "" : " AND 是否结算工资=1");
            bool ok = true;
            string ret = string.Empty;
            try
            {
                objDB.BeginTrans();
                while (ok)  // 此循环只执行一次,跳出用break
                {
                    // 重新统计：先放回该月计入的工单
                    if (!k.XXY)
                        ok = objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单信息 SET 工单状态=16 WHERE CorpID={0} AND 工单号 IN(SELECT 工单号 FROM SCW_工单结算表 WHERE {1})", ea.CorpID, marked));
                    if (!ok) break;
                    ok = objDB.ExecSqlCommand(string.Format("UPDATE SCW_工单结算表 SET {0}=NULL,{1}=NULL WHERE {2}", k.YearField, k.MonthField, marked));
                    if (!ok) break;
                    // 计入该月
                    if (!k.XXY)
                        ok = objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单信息 SET 工单状态=18 WHERE CorpID={0} AND 工单号 IN(SELECT 工单号 FROM SCW_工单结算表 WHERE {1})", ea.CorpID, eligible));
                    if (!ok) break;
                    ok = objDB.ExecSqlCommand(string.Format("UPDATE SCW_工单结算表 SET {0}={1},{2}={3} WHERE {4}", k.YearField, year, k.MonthField, month, eligible));
                    if (!ok) break;

                    DataRow sum = objDB.ExecSqlForDataRow(string.Format(
                        "SELECT COUNT(*) AS 工单数,ISNULL(SUM(工时费),0) AS 工时费,ISNULL(SUM(费用金额),0) AS 费用金额,ISNULL(SUM(结算金额),0) AS 结算金额 FROM SCW_工单结算表 WHERE {0}", marked));
                    int count = ToInt(sum["工单数"]);
                    string sql;
                    System.Data.SqlClient.SqlParameter[] ps;
                    if (k.XXY)
                    {
                        sql = exists
                            ? "UPDATE SCW_信息员月度收入统计 SET 信息员=@姓名,工单数=@工单数,信息费标准=@信息费标准,信息费=@信息费,统计人编号=@统计人编号,统计人=@统计人,统计时间=@统计时间 WHERE " + where
                            : "INSERT INTO SCW_信息员月度收入统计(年度,月份,信息员编号,信息员,工单数,信息费标准,信息费,统计人编号,统计人,统计时间,CorpID)" +
                              "VALUES(@年度,@月份,@编号,@姓名,@工单数,@信息费标准,@信息费,@统计人编号,@统计人,@统计时间,@CorpID)";
                        ps = new System.Data.SqlClient.SqlParameter[] {
                            new System.Data.SqlClient.SqlParameter("@信息费标准", unitFee),
                            new System.Data.SqlClient.SqlParameter("@信息费", unitFee * count) };
                    }
                    else
                    {
                        sql = exists
                            ? "UPDATE SCW_工程师月度收入统计 SET 工程师=@姓名,工单数=@工单数,工时费=@工时费,费用金额=@费用金额,收入合计=@收入合计,统计人编号=@统计人编号,统计人=@统计人,统计时间=@统计时间 WHERE " + where
                            : "INSERT INTO SCW_工程师月度收入统计(年度,月份,工程师编号,工程师,工单数,工时费,费用金额,收入合计,统计人编号,统计人,统计时间,CorpID)" +
                              "VALUES(@年度,@月份,@编号,@姓名,@工单数,@工时费,@费用金额,@收入合计,@统计人编号,@统计人,@统计时间,@CorpID)";
                        ps = new System.Data.SqlClient.SqlParameter[] {
                            new System.Data.SqlClient.SqlParameter("@工时费", sum["工时费"]),
                            new System.Data.SqlClient.SqlParameter("@费用金额", sum["费用金额"]),
                            new System.Data.SqlClient.SqlParameter("@收入合计", sum["结算金额"]) };
                    }
                    object[] all = new object[ps.Length + 9];
                    ps.CopyTo(all, 0);
                    all[ps.Length] = new System.Data.SqlClient.SqlParameter("@年度", year);
                    all[ps.Length + 1] = new System.Data.SqlClient.SqlParameter("@月份", month);
                    all[ps.Length + 2] = new System.Data.SqlClient.SqlParameter("@编号", uid);
                    all[ps.Length + 3] = new System.Data.SqlClient.SqlParameter("@姓名", name ?? "");
                    all[ps.Length + 4] = new System.Data.SqlClient.SqlParameter("@工单数", count);
                    all[ps.Length + 5] = new System.Data.SqlClient.SqlParameter("@统计人编号", ea.UserID);
                    all[ps.Length + 6] = new System.Data.SqlClient.SqlParameter("@统计人", ea.UserName);
                    all[ps.Length + 7] = new System.Data.SqlClient.SqlParameter("@统计时间", DateTime.Now);
                    all[ps.Length + 8] = new System.Data.SqlClient.SqlParameter("@CorpID", ea.CorpID);
                    ok = objDB.ExecSqlCommandForAffectRow(sql, all) > 0;
                    break;
                }
                if (!ok) ret = objDB.GetLastErrorMsg();
            }
            catch (Exception ex)
            {
                ok = false;
                ret = ex.Message;
            }
            if (ok) objDB.CommitTrans();
            else objDB.RollTrans();
            objDB.Dispose();
            return ok ? string.Empty : string.Format("2${0} {1} {2}年{3}月 收入统计失败：{4}", k.Title, name, year, month, ret);
        }
        #endregion

        private static int ToInt(object value)
        {
            int i;
            return value == null || value == DBNull.Value || !int.TryParse(value.ToString(), out i) ? 0 : i;
        }

        private static decimal ToDecimal(object value)
        {
            decimal d;
            return value == null || value == DBNull.Value || !decimal.TryParse(value.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out d) ? 0 : d;
        }
    }
}
