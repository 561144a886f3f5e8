/*
 * Spare-part, service-order and engineer-stock bookkeeping for the current user's company
 * (EaUser.Instance.CorpID), with each step built as SQL text by string.Format and run through a
 * DbOperator. Methods that take a DbOperator work inside a transaction the caller owns; they
 * return false at the first failed step and leave commit or rollback to that caller. Methods
 * without that parameter get their own operator from DbBridge, begin a transaction, and use a
 * while(true) block that runs once and is left by break on failure. They then commit or roll back,
 * dispose, and return either a bool or an empty string for success and a message for failure.
 * After changing SCK_备件库存状况, many methods rebuild SBI_备件信息.库存 as the SUM of 库存数量 for that part and
 * CorpID. Changes to SBE_工程师 balances go through StaticSqlDbOperator with Common.EACommonConnStr
 * rather than through objDB.
 */
using QUALARA;
using QUALARA.Components.Database;

using System;
using System.Data;
using System.Collections.Generic;
using System.Collections.Specialized;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using DorraTor.FrameWork.Utility;
using DorraTor.EaLogin;

namespace CALDATO.BIZ.Lib
{
    /// <summary>
    /// 前台逻辑类
    /// </summary>
    public class AI_Spart
    {
        /// <summary>
        /// Builds SCK_工程师新件库存 rows from the unflagged (f=0) rows of STAT_工程师出库配件明细对账. ais is a
        /// comma-separated AI list placed directly inside IN(); null or empty selects every f=0 row
        /// of the company. Returns "" when the batch commits, or a retry message after rollback.
        /// </summary>
        public static string CopyOrigiralToRALVORIAStore(string ais)
        {
            // Stays true unless the batch or a read fails; it alone decides whether the
            // transaction is committed or rolled back.
            bool result = true;
            List<string> list = new List<string>();
            EaUser user = EaUser.Instance;
            // This method owns its connection and transaction, so the operator is disposed here
            // after commit or rollback and is not handed to other methods.
            DbOperator objDB = DbBridge.GetDbOperator();
            //开启事务
            objDB.BeginTrans();

            try
            {
                // Loop body runs once; break is the early exit, so every path leads out to the
                // commit/rollback step below.
                while (true)
                {
                    DataTable dt = null;
                    // The two queries differ only in the AI filter. The correlated subquery takes
                    // 进货价 from SBI_备件信息 for the same CorpID and exposes it as 进货单价.
                    if (string.IsNullOrEmpty(ais))
                        dt = objDB.ExecSqlForTable(string.Format(@"SELECT 工程师编号,工程师,备件,(SELECT 进货价 FROM SBI_备件信息 WHERE CorpID={0} AND ID=T.备件) AS 进货单价,期末数量,CorpID,子公司 FROM STAT_工程师出库配件明细对账 T WHERE CorpID={0} AND f=0",user.CorpID));
                    else
                        dt = objDB.ExecSqlForTable(string.Format(@"SELECT 工程师编号,工程师,备件,(SELECT 进货价 FROM SBI_备件信息 WHERE CorpID={0} AND ID=T.备件) AS 进货单价,期末数量,CorpID,子公司 FROM STAT_工程师出库配件明细对账 T WHERE  CorpID={0} AND f=0 AND AI IN({1})", user.CorpID,ais));

                    // Produces one conditional SQL statement per row; nothing is written until the
                    // joined batch runs.
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Batch name is '1' followed by 子公司, e.g. 子公司 5 gives '15' and a NULL 子公司
                        // gives '1'. The {7} slot renders "=5" or " IS NULL" so NULL matches. A
                        // new row gets 领用数量 = 库存数量 = 期末数量. An existing row changes only when 领用数量
                        // differs, and stock shifts by the difference: 库存 8, 领用 10, 期末 12 gives 库存
                        // 8-10+12=10 and 领用 12.
                        list.Add(string.Format(@"IF NOT EXISTS(SELECT 1 FROM SCK_工程师新件库存 WHERE 工程师编号={0} AND 备件={2} AND 备件批次='1{8}' AND 子公司{7}) INSERT INTO SCK_工程师新件库存(工程师编号,工程师,备件,备件批次,进货单价,领用数量,库存数量,CorpID,子公司)VALUES({0},'{1}',{2},'1{8}',{3},{4},{4},{5},{6})
                        ELSE IF EXISTS(SELECT 1 FROM SCK_工程师新件库存 WHERE 工程师编号={0} AND 备件={2} AND 备件批次='1{8}' AND 子公司{7} AND 领用数量<>{4}) UPDATE SCK_工程师新件库存 SET 库存数量=库存数量-领用数量+{4},领用数量={4} WHERE 工程师编号={0} AND 备件={2} AND 备件批次='1{8}' AND 子公司{7}",
                            dr["工程师编号"],dr["工程师"],dr["备件"],dr["进货单价"]==DBNull.Value?"NULL":dr["进货单价"],dr["期末数量"],dr["CorpID"],dr["子公司"]== DBNull.Value ? "NULL" : dr["子公司"],dr["子公司"] == DBNull.Value ? " IS NULL" :"="+dr["子公司"], dr["子公司"] == DBNull.Value ? "" : dr["子公司"]));
                    }
                    
                    // All statements go in one call joined by ';', so one failing statement fails
                    // the whole step and the transaction is rolled back.
                    result = objDB.ExecSqlCommand(string.Join(";", list.ToArray()));
                    if (!result)
                    {
                        break;
                    }

                    break;
                }

            }
            catch
            {
                // Any exception from a read or the batch is treated as failure, so the rollback
                // branch runs.
                result = false;
            }

            //提交事务
            if (result) objDB.CommitTrans();
            else objDB.RollTrans();

            // Disposed only after commit or rollback has been issued on it.
            objDB.Dispose();
            if (result) return "";
            return "操作失败，请重试！";
        }

        /// <summary>
        /// 计算出库单价
        /// </summary>
        /// <returns></returns>
        public static string CalSelectedOutPrice(string fields, string kvs)
        {
            // Recomputes output prices for the chosen part IDs by using the company's configured
            // formulas as SQL expressions, all inside one transaction.
            bool result = true;
            List<string> list = new List<string>();
            EaUser user = EaUser.Instance;
            DbOperator objDB = DbBridge.GetDbOperator();
            //开启事务
            objDB.BeginTrans();
            try
            {
                while (true)
                {
                    // Each formula is raw SQL text taken from company config. "零售价" is rewritten
                    // to "零售单价" so the expression names that column of SBI_备件信息 when placed after
                    // SET.
                    string formula1 = CorpCache.Get(user.CorpID).GetConfig("BJ_OutPriceFomula").Replace("零售价", "零售单价");
                    string formula2 = CorpCache.Get(user.CorpID).GetConfig("BJ_OutPriceFomula2").Replace("零售价", "零售单价");
                    string formula3 = CorpCache.Get(user.CorpID).GetConfig("BJ_OutPriceFomula3").Replace("零售价", "零售单价"); ;
                    string formula4 = CorpCache.Get(user.CorpID).GetConfig("BJ_SubOutPriceFomula").Replace("零售价", "零售单价"); ;
                    // kvs arrives ';'-separated and is turned into an IN list, e.g. "3;7;9"
                    // becomes "3,7,9".
                    kvs = kvs.Replace(";", ",");

                    // fields is a comma list of codes "1" to "4", each choosing one price column.
                    // Unknown codes match no case and are ignored; a repeated code queues the same
                    // UPDATE twice.
                    string[] fieldarr = fields.Split(',');
                    foreach (var field in fieldarr)
                    {
                        switch (field)
                        {
                            case "1":
                                // continue inside the switch moves to the next field code, so a
                                // code whose formula is empty adds no statement.
                                if (string.IsNullOrEmpty(formula1)) continue;
                                list.Add(string.Format("UPDATE SBI_备件信息 SET 出库单价={0} WHERE CorpID={1} AND ID IN({2})", 
                                    formula1,user.CorpID,kvs));
                                break;
                            case "2":
                                if (string.IsNullOrEmpty(formula2)) continue;
                                list.Add(string.Format("UPDATE SBI_备件信息 SET 出库单价2={0} WHERE CorpID={1} AND ID IN({2})",
                                    formula2, user.CorpID, kvs));
                                break;
                            case "3":
                                if (string.IsNullOrEmpty(formula3)) continue;
                                list.Add(string.Format("UPDATE SBI_备件信息 SET 出库单价3={0} WHERE CorpID={1} AND ID IN({2})",
                                    formula3, user.CorpID, kvs));
                                break;
                            case "4":
                                if (string.IsNullOrEmpty(formula4)) continue;
                                list.Add(string.Format("UPDATE SBI_备件信息 SET 下级出库单价={0} WHERE CorpID={1} AND ID IN({2})",
                                    formula4, user.CorpID, kvs));
                                break;
                        }
                    }

                    // Every queued UPDATE goes in one call; if no code produced a statement, the
                    // list is empty and an empty string is sent.
                    result = objDB.ExecSqlCommand(string.Join(";", list.ToArray()));
                    if (!result)
                    {
                        break;
                    }

                    break;
                }

            }
            catch
            {
                result = false;
            }

            //提交事务
            if (result) objDB.CommitTrans();
            else objDB.RollTrans();

            objDB.Dispose();
            if (result) return "";
            return "计算失败，请重试！";
        }

        /// <summary>
        /// 计算出库单价
        /// </summary>
        /// <returns></returns>
        public static string CalNullOutPrice(string fields)
        {
            // Same formulas and field codes as the selected-parts version, but applied to every
            // part of the company whose target column is still NULL, so prices already set are
            // kept.
            bool result = true;
            List<string> list = new List<string>();
            EaUser user = EaUser.Instance;
            DbOperator objDB = DbBridge.GetDbOperator();
            //开启事务
            objDB.BeginTrans();
            try
            {
                while (true)
                {
                    // Formula text goes through the same "零售价" to "零售单价" rewrite so it can be used
                    // as an SQL expression.
                    string formula1 = CorpCache.Get(user.CorpID).GetConfig("BJ_OutPriceFomula").Replace("零售价", "零售单价");
                    string formula2 = CorpCache.Get(user.CorpID).GetConfig("BJ_OutPriceFomula2").Replace("零售价", "零售单价");
                    string formula3 = CorpCache.Get(user.CorpID).GetConfig("BJ_OutPriceFomula3").Replace("零售价", "零售单价"); ;
                    string formula4 = CorpCache.Get(user.CorpID).GetConfig("BJ_SubOutPriceFomula").Replace("零售价", "零售单价"); ;
                    
                    // The same code values as above pick the column; codes with an empty formula
                    // are skipped by continue.
                    string[] fieldarr = fields.Split(',');
                    foreach (var field in fieldarr)
                    {
                        switch (field)
                        {
                            case "1":
                                if (string.IsNullOrEmpty(formula1)) continue;
                                // The IS NULL condition on the column being set limits each UPDATE
                                // to parts with no price yet, so running this twice changes
                                // nothing more.
                                list.Add(string.Format("UPDATE SBI_备件信息 SET 出库单价={0} WHERE CorpID={1} AND 出库单价 IS NULL",
                                    formula1, user.CorpID));
                                break;
                            case "2":
                                if (string.IsNullOrEmpty(formula2)) continue;
                                list.Add(string.Format("UPDATE SBI_备件信息 SET 出库单价2={0} WHERE CorpID={1} AND 出库单价2 IS NULL",
                                    formula2, user.CorpID));
                                break;
                            case "3":
                                if (string.IsNullOrEmpty(formula3)) continue;
                                list.Add(string.Format("UPDATE SBI_备件信息 SET 出库单价3={0} WHERE CorpID={1} AND 出库单价3 IS NULL",
                                    formula3, user.CorpID));
                                break;
                            case "4":
                                if (string.IsNullOrEmpty(formula4)) continue;
                                list.Add(string.Format("UPDATE SBI_备件信息 SET 下级出库单价={0} WHERE CorpID={1} AND 下级出库单价 IS NULL",
                                    formula4, user.CorpID));
                                break;
                        }
                    }

                    // One call runs all queued updates; a failure rolls back every column filled
                    // in this run.
                    result = objDB.ExecSqlCommand(string.Join(";", list.ToArray()));
                    if (!result)
                    {
                        break;
                    }

                    break;
                }

            }
            catch
            {
                result = false;
            }

            //提交事务
            if (result) objDB.CommitTrans();
            else objDB.RollTrans();

            objDB.Dispose();
            if (result) return "";
            return "计算失败，请重试！";
        }
        //服务单入库
        public static bool ServiceNodeIn_Add(DbOperator objDB, NameValueCollection nv)
        {
            // Adds the received 数量 to 库存数量 of service order 服务单; both values are taken from the
            // form collection as given.
            string SQL = string.Format("UPDATE SBI_服务单信息 SET 库存数量=库存数量+{0} WHERE ID={1}", nv["数量"], nv["服务单"]);
            return objDB.ExecSqlCommand(SQL);
        }
        /// <summary>
        /// Adjusts by the change in quantity. An empty 数量 means the quantity was not edited, so
        /// nothing is done and true is returned.
        /// </summary>
        public static bool ServiceNodeIn_Modi(DbOperator objDB, NameValueCollection nv, string keyWhere)
        {
            if (string.IsNullOrEmpty(nv["数量"])) return true;
            // Reads the stored 数量 through keyWhere, so it must run while SBJ_服务单入库 still holds the
            // old value.
            var dr= objDB.ExecSqlForDataRow(string.Format("SELECT 服务单,数量 FROM SBJ_服务单入库 WHERE {0}", keyWhere));
            // New minus old is applied: old 5, new 8 gives 库存数量+8-5, net +3.
            string SQL = string.Format("UPDATE SBI_服务单信息 SET 库存数量=库存数量+{0}-{1} WHERE ID={2}", nv["数量"], dr["数量"], dr["服务单"]);
            return objDB.ExecSqlCommand(SQL);
        }
        public static bool ServiceNodeIn_Del(DbOperator objDB, string keyWhere)
        {
            // The stored 数量 is read before deletion and subtracted from the service order stock.
            var dr = objDB.ExecSqlForDataRow(string.Format("SELECT 服务单,数量 FROM SBJ_服务单入库 WHERE {0}", keyWhere));
            string SQL = string.Format("UPDATE SBI_服务单信息 SET 库存数量=库存数量-{0} WHERE ID={1}", dr["数量"], dr["服务单"]);
            return objDB.ExecSqlCommand(SQL);
        }
        //服务单出库
        public static bool ServiceNodeOut_Add(DbOperator objDB, NameValueCollection nv)
        {
            // Issues service-order stock to an engineer: the order's stock falls by 数量 and the
            // engineer's SCK_服务单工程师库存 row rises by the same amount.
            int corpID = EaUser.Instance.CorpID;

            
            string SQL = string.Format("UPDATE SBI_服务单信息 SET 库存数量=库存数量-{0} WHERE ID={1}", nv["数量"], nv["服务单"]);
            bool b= objDB.ExecSqlCommand(SQL);
            // If the order stock update fails, the engineer stock is not touched.
            if (!b) return false;
            // Upsert on 工程师编号 and 服务单: a new row starts at 数量 and is tagged with CorpID; an
            // existing row has 数量 added.
            SQL = string.Format(@"IF NOT EXISTS(SELECT 1 FROM SCK_服务单工程师库存 WHERE 工程师编号={0} AND 服务单={2}) 
INSERT INTO SCK_服务单工程师库存(工程师编号,工程师,服务单,库存数量,CorpID)VALUES({0},'{1}',{2},{3},{4})
ELSE UPDATE SCK_服务单工程师库存 SET 库存数量=库存数量+{3} WHERE 工程师编号={0} AND 服务单={2}"
                , nv["工程师编号"], nv["工程师"], nv["服务单"], nv["数量"],corpID);
            return objDB.ExecSqlCommand(SQL);
        }
        public static bool ServiceNodeOut_Modi(DbOperator objDB, NameValueCollection nv, string keyWhere)
        {
            // An empty 数量 means no quantity change, so both stocks stay as they are.
            if (string.IsNullOrEmpty(nv["数量"])) return true;
            var dr = objDB.ExecSqlForDataRow(string.Format("SELECT 服务单,数量,工程师编号 FROM SBJ_服务单领用 WHERE {0}", keyWhere));
            // Moves in the opposite direction from the receipt edit: the order gets old minus new
            // back. Old 3, new 5 lowers order stock by 2, and the engineer update below raises
            // engineer stock by 2.
            string SQL = string.Format("UPDATE SBI_服务单信息 SET 库存数量=库存数量+{0}-{1} WHERE ID={2}", dr["数量"], nv["数量"], dr["服务单"]);
            bool b= objDB.ExecSqlCommand(SQL);
            if (!b) return false;
            // The engineer row is only adjusted if it exists; no row is created on edit.
            SQL = string.Format("IF EXISTS(SELECT 1 FROM SCK_服务单工程师库存 WHERE 工程师编号={2} AND 服务单={3})UPDATE SCK_服务单工程师库存 SET 库存数量=库存数量+{1}-{0} WHERE 工程师编号={2} AND 服务单={3}"
                , dr["数量"], nv["数量"], dr["工程师编号"], dr["服务单"]);
            return objDB.ExecSqlCommand(SQL);
        }
        public static bool ServiceNodeOut_Del(DbOperator objDB, string keyWhere)
        {
            // The stored 数量 goes back to the service order and comes off the engineer's row, using
            // values read before the caller deletes the record.
            var dr = objDB.ExecSqlForDataRow(string.Format("SELECT 服务单,数量,工程师编号 FROM SBJ_服务单领用 WHERE {0}", keyWhere));
            string SQL = string.Format("UPDATE SBI_服务单信息 SET 库存数量=库存数量+{0} WHERE ID={1}", dr["数量"], dr["服务单"]);
            bool b = objDB.ExecSqlCommand(SQL);
            if (!b) return false;
            SQL = string.Format("IF EXISTS(SELECT 1 FROM SCK_服务单工程师库存 WHERE 工程师编号={1} AND 服务单={2})UPDATE SCK_服务单工程师库存 SET 库存数量=库存数量-{0} WHERE 工程师编号={1} AND 服务单={2}"
                , dr["数量"], dr["工程师编号"], dr["服务单"]);
            return objDB.ExecSqlCommand(SQL);
        }
        //工单订购
        public static bool BuyOrder_GD_Add(DbOperator objDB, NameValueCollection nv)
        {
            // Places a purchase order for work-order part requests in three steps whose order
            // matters.
            bool result = true;
            EaUser user = EaUser.Instance;
            // Marks requests carrying this order number whose 备件 is among the orderer's
            // still-unassigned detail rows (单号 IS NULL, UserID = 订购人编号). It must run before the
            // next step, which fills in 单号 and would leave the subquery empty.
            string SQL = "UPDATE SGD_工单配件申请 SET 配件状态=2,订购人编号={1},订购人='{2}',订购时间='{3}' WHERE 订购单号='{0}' AND 备件 IN(SELECT 备件 FROM SBJ_备件订购单明细 WHERE 单号 IS NULL AND UserID={1})";
            SQL = string.Format(SQL, nv["单号"], nv["订购人编号"], nv["订购人"], nv["订购时间"]);
            result = objDB.ExecSqlCommand(SQL);
            if (!result) return false;

            // Stamps the orderer's unassigned detail rows with the order number and 执行情况 0; an
            // empty 子公司 is written as NULL.
            SQL = string.Format("UPDATE SBJ_备件订购单明细 SET 单号='{0}',执行情况=0,子公司={2} WHERE 单号 IS NULL AND UserID={1}", nv["单号"],nv["订购人编号"], string.IsNullOrEmpty(nv["子公司"]) ? "NULL" : nv["子公司"]);
            result = objDB.ExecSqlCommand(SQL);
            if (!result) return false;

            List<string> list = new List<string>();
            // Joins the detail rows with part info and the order header to get name, code, 订购时间
            // and 供货商订单号 for the work-order feedback text.
            DataTable dt = objDB.ExecSqlForTable(string.Format(@"SELECT T1.备件名称,T1.备件编码,T.工单号,T2.订购时间,T2.供货商订单号 FROM SBJ_备件订购单明细 T INNER JOIN SBI_备件信息 T1 ON T1.CorpID={1} AND T.备件=T1.ID LEFT JOIN SBJ_备件订购单 T2 ON T.单号=T2.单号 WHERE T.单号='{0}'", nv["单号"],user.CorpID));
            string newID = null;
            foreach (DataRow dw in dt.Rows)
            {
                // Only the first feedback ID comes from GetNewID; later ones add one locally
                // because the inserts are only queued, e.g. 501, then 502, 503.
                if (string.IsNullOrEmpty(newID)) newID = objDB.GetNewID(user.CorpID.ToString(), "SGD_进程反馈", "ID", 9, "CorpID=" + user.CorpID);//工单信息.CorpID
                else newID = (Convert.ToInt64(newID) + 1).ToString();
                // Each detail row queues a SGD_进程反馈 entry with 进程状态 7 and 状态原因 7, described by
                // part name, code, order time and supplier order number.
                list.Add(string.Format("INSERT INTO SGD_进程反馈(ID,工单号,进程状态,状态原因,进程描述,反馈人编号,反馈人,反馈时间,CorpID)VALUES({0},'{1}',7,7,'{2}',{3},'{4}','{5}',{6})",
                    newID, dw["工单号"], dw["备件名称"] + " " + dw["备件编码"] + " " + Convert.ToDateTime(dw["订购时间"]).ToString("yyyy-MM-dd HH:mm:ss") + " " + dw["供货商订单号"],
                                            user.UserID, user.UserName, DateTime.Now.ToString(), user.CorpID));
                list.Add(string.Format("UPDATE SGD_工单信息 SET 进程状态=7,状态原因=7 WHERE 工单号='{0}'",dw["工单号"]));
            }

            // Feedback rows and work-order status updates are sent together; with no detail rows
            // the list is empty.
            result = objDB.ExecSqlCommand(string.Join(";", list.ToArray()));
            if (!result) return false;

            return result;
        }
        public static bool DeleteBuyOrder_GD(DbOperator objDB, string keyWhere)
        {
            bool result = true;
            // keyWhere is written against the order's 单号; replacing the text turns it into a
            // condition on 订购单号 for the request table. Every occurrence is replaced, e.g. "单号='X'"
            // becomes "订购单号='X'".
            string SQL = string.Format("UPDATE SGD_工单配件申请 SET 订购单号=NULL,配件状态=1,订购人编号=NULL,订购人=NULL,订购时间=NULL WHERE {0}", keyWhere.Replace("单号","订购单号"));
            // Requests are reset to 配件状态 1 with order fields cleared, then the order's detail rows
            // are deleted in the same call.
            SQL += string.Format(";DELETE FROM SBJ_备件订购单明细 WHERE {0}", keyWhere);
            result = objDB.ExecSqlCommand(SQL);
            if (!result) return false;

            return result;
        }
        //备库订购
        public static bool BuyOrder_BK_Add(DbOperator objDB, NameValueCollection nv)
        {
            bool result = true;
            // Commits edits for a stock-replenishment order: rows get mt=1 and the form's 子公司
            // (NULL when empty), then rows flagged isdel=1 are deleted in the same batch.
            string SQL = string.Format("UPDATE SBJ_备件订购单明细 SET mt=1,子公司={0} WHERE 单号='{1}';DELETE FROM SBJ_备件订购单明细 WHERE 单号='{1}' AND isdel=1", string.IsNullOrEmpty(nv["子公司"]) ? "NULL" : nv["子公司"], nv["单号"]);
            result = objDB.ExecSqlCommand(SQL);
            if (!result) return false;

            return result;
        }
        public static bool BuyOrder_BK_Modi(DbOperator objDB, NameValueCollection nv, string keyWhere)
        {
            bool result = true;
            string SQL;
            // A null 子公司 means the field was not posted, so 子公司 is left alone; an empty string
            // means it was posted blank and is written as NULL.
            if (nv["子公司"] != null)
            {
                SQL = string.Format("UPDATE SBJ_备件订购单明细 SET mt=1,子公司={0} WHERE {1};DELETE FROM SBJ_备件订购单明细 WHERE {1} AND isdel=1", string.IsNullOrEmpty(nv["子公司"]) ? "NULL" : nv["子公司"], keyWhere);
                result = objDB.ExecSqlCommand(SQL);
                if (!result) return false;
            }
            else
            {
                SQL = string.Format("UPDATE SBJ_备件订购单明细 SET mt=1 WHERE {0};DELETE FROM SBJ_备件订购单明细 WHERE {0} AND isdel=1", keyWhere);
                result = objDB.ExecSqlCommand(SQL);
                if (!result) return false;
            }
            return result;
        }
        public static bool DeleteBuyOrder_BK(DbOperator objDB, string keyWhere)
        {
            // Deletes only the detail rows; no other table is touched.
            return objDB.ExecSqlCommand(string.Format("DELETE FROM SBJ_备件订购单明细 WHERE {0}", keyWhere));
        }
        /// <summary>
        /// 调入入库
        /// </summary>
        /// <param name="objDB">数据库操作</param>
        /// <param name="nv"></param>
        /// <returns></returns>
        public static bool BuyOrder_In0_Add(DbOperator objDB, NameValueCollection nv)
        {
            // Receives stock for an incoming receipt: claims the user's draft lines, creates batch
            // stock, then moves ordered quantities and statuses forward.
            string SQL = "";
            bool result = true;
            int corpID = EaUser.Instance.CorpID;
            // Claims the receiver's draft lines (单号 IS NULL, UserID = 入库人编号). Zero rows claimed
            // counts as failure, so a receipt with no lines stops here.
            SQL = string.Format("UPDATE SBJ_入库单明细 SET 单号='{0}',仓库={1},入库状态=1,入库人编号={2},入库人='{3}',入库时间='{4}' WHERE 单号 IS NULL AND UserID={2}", nv["单号"], nv["仓库"], nv["入库人编号"], nv["入库人"], nv["入库时间"]);
            result = objDB.ExecSqlCommandForAffectRow(SQL) > 0;
            if (!result) return false;


            // Creates one stock row per group, with the receipt number as 备件批次. Lines of the same
            // part, price, warehouse and location are summed, e.g. 4 and 6 give 入库数量 = 库存数量 = 10.
            SQL = string.Format("INSERT INTO SCK_备件库存状况(仓库,备件,备件批次,进货单价,入库数量,入库时间,库存数量,库位,CorpID,子公司) SELECT 仓库,备件,单号,单价,SUM(数量),'{1}',SUM(数量),库位,CorpID,子公司 FROM SBJ_入库单明细 WHERE 单号='{0}' GROUP BY 仓库,备件,单号,单价,库位,CorpID,子公司",nv["单号"],nv["入库时间"]);
            result = objDB.ExecSqlCommandForAffectRow(SQL) > 0;
            if (!result) return false;


            List<string> listSQL = new List<string>();
            // Re-reads the claimed lines to push their quantities back into the purchase orders
            // named in 业务单号.
            DataTable dt = objDB.ExecSqlForTable(string.Format("SELECT 业务单号,工单号,备件,数量 FROM SBJ_入库单明细 WHERE 单号='{0}'", nv["单号"]));
            //所有订购单ID
            List<string> listDD = new List<string>();
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Collects each distinct 业务单号 once so its header status is recalculated once
                    // at the end.
                    if (!listDD.Contains(dr["业务单号"].ToString())) listDD.Add(dr["业务单号"].ToString());
                    // Adds the received 数量 to 已入库数量. The CASE uses the pre-update value plus this
                    // quantity: 数量 10, 已入库 4, receiving 5 gives 9, still short, so 2; receiving 6
                    // gives 10, so 3.
                    SQL = string.Format("UPDATE SBJ_备件订购单明细 SET 已入库数量=已入库数量+{3},执行情况=CASE WHEN 数量>已入库数量+{3} THEN 2 ELSE 3 END WHERE 单号='{0}' AND 工单号{1} AND 备件={2}"
                        , dr["业务单号"], string.IsNullOrEmpty(dr["工单号"].ToString()) ?" IS NULL":"='"+dr["工单号"]+"'", dr["备件"],dr["数量"]);
                    listSQL.Add(SQL);
                    // Only lines tied to a work order update its part request to 配件状态 4 with
                    // receiver and receipt number.
                    if (!string.IsNullOrEmpty(dr["工单号"].ToString()))
                    {
                        SQL = string.Format("UPDATE SGD_工单配件申请 SET 配件状态=4,入库人编号={3},入库人='{4}',入库时间='{5}',入库单号='{6}' WHERE 订购单号='{0}' AND 工单号='{1}' AND 备件={2}"
                            , dr["业务单号"], dr["工单号"], dr["备件"],nv["入库人编号"],nv["入库人"],nv["入库时间"],nv["单号"]);
                        listSQL.Add(SQL);
                    }
                    // Rebuilds the part total from SCK_备件库存状况, which already holds the new batch
                    // row.
                    listSQL.Add(string.Format("UPDATE SBI_备件信息 SET 库存=(SELECT SUM(库存数量) FROM SCK_备件库存状况 WHERE 备件={0} AND CorpID={1}) WHERE ID={0} AND CorpID={1}",dr["备件"],corpID));
                }

                // Detail statuses must be written before the header pass, because the header CASE
                // reads them.
                result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                if (!result) return false;

                listSQL.Clear();
                foreach(string info in listDD)
                {
                    // The header gets 2 while any detail row has 执行情况 0, 1 or 2, otherwise 3.
                    listSQL.Add(string.Format("UPDATE SBJ_备件订购单 SET 执行情况=CASE WHEN EXISTS(SELECT 1 FROM SBJ_备件订购单明细 WHERE 单号='{0}' AND (执行情况=0 OR 执行情况=1 OR 执行情况=2)) THEN 2 ELSE 3 END WHERE 单号='{0}'"
                        , info));
                }
                result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                if (!result) return false;
            }

            return result;
        }
        /// <summary>
        /// 备库订购入库(直接入库)
        /// </summary>
        /// <param name="objDB"></param>
        /// <param name="nv"></param>
        /// <returns></returns>
        public static bool BuyOrder_In_Add(DbOperator objDB, NameValueCollection nv)
        {
            // Handles a receipt for replenishment orders in two modes chosen by 直接入库: "1" books
            // stock at once, anything else only saves lines and marks order rows.
            string SQL = "";
            bool result = true;
            EaUser user = EaUser.Instance;
            if (nv["直接入库"] == "1")
            {
                // Commits line edits (mt=1, drop isdel rows), sets the header to received and
                // stamps every line with the receipt number as batch, warehouse and receiver.
                SQL = string.Format("UPDATE SBJ_入库单明细 SET mt=1 WHERE 单号='{0}';DELETE FROM SBJ_入库单明细 WHERE 单号='{0}' AND isdel=1;", nv["单号"]);
                SQL += string.Format("UPDATE SBJ_入库单 SET 入库状态=1 WHERE 单号='{0}';UPDATE SBJ_入库单明细 SET 备件批次='{0}',仓库={1},入库状态=1,入库人编号={2},入库人='{3}',入库时间='{4}' WHERE 单号='{0}'", nv["单号"], nv["仓库"], nv["入库人编号"], nv["入库人"], nv["入库时间"]);
                result = objDB.ExecSqlCommandForAffectRow(SQL) > 0;
                if (!result) return false;


                // Same grouped insert as the plain receipt, with 供应商 added to both the columns and
                // the grouping.
                SQL = string.Format("INSERT INTO SCK_备件库存状况(仓库,备件,备件批次,进货单价,入库数量,入库时间,库存数量,库位,CorpID,子公司,供应商) SELECT 仓库,备件,单号,单价,SUM(数量),'{1}',SUM(数量),库位,CorpID,子公司,供应商 FROM SBJ_入库单明细 WHERE 单号='{0}' GROUP BY 仓库,备件,单号,单价,库位,CorpID,子公司,供应商", nv["单号"], nv["入库时间"]);
                result = objDB.ExecSqlCommandForAffectRow(SQL) > 0;
                if (!result) return false;


                List<string> listSQL = new List<string>();
                // Joined with part info so the feedback text can name the part.
                DataTable dt = objDB.ExecSqlForTable(string.Format(@"SELECT T.业务单号,T.工单号,T.备件,T.数量,T1.备件名称,T1.备件编码 FROM SBJ_入库单明细 T INNER JOIN SBI_备件信息 T1 ON T1.CorpID={1} AND T.备件=T1.ID WHERE 单号='{0}'", nv["单号"],user.CorpID));
                //所有订购单ID
                List<string> listDD = new List<string>();
                string newID = null;
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!listDD.Contains(dr["业务单号"].ToString())) listDD.Add(dr["业务单号"].ToString());
                        SQL = string.Format("UPDATE SBJ_备件订购单明细 SET 已入库数量=已入库数量+{3},执行情况=CASE WHEN 数量>已入库数量+{3} THEN 2 ELSE 3 END WHERE 单号='{0}' AND 工单号{1} AND 备件={2}"
                            , dr["业务单号"], string.IsNullOrEmpty(dr["工单号"].ToString()) ? " IS NULL" : "='" + dr["工单号"] + "'", dr["备件"], dr["数量"]);
                        listSQL.Add(SQL);
                        if (!string.IsNullOrEmpty(dr["工单号"].ToString()))
                        {
                            SQL = string.Format("UPDATE SGD_工单配件申请 SET 配件状态=4,入库人编号={3},入库人='{4}',入库时间='{5}',入库单号='{6}' WHERE 订购单号='{0}' AND 工单号='{1}' AND 备件={2}"
                                , dr["业务单号"], dr["工单号"], dr["备件"], nv["入库人编号"], nv["入库人"], nv["入库时间"], nv["单号"]);
                            listSQL.Add(SQL);
                            // Feedback IDs follow the same rule: the first from GetNewID, then
                            // plus one per queued row.
                            if (string.IsNullOrEmpty(newID)) newID = objDB.GetNewID(user.CorpID.ToString(), "SGD_进程反馈", "ID", 9, "CorpID=" + user.CorpID);
                            else newID = (Convert.ToInt64(newID) + 1).ToString();
                            // Feedback uses 状态原因 10 and is described by part name, code, receipt
                            // time and 供货商出库号.
                            listSQL.Add(string.Format("INSERT INTO SGD_进程反馈(ID,工单号,进程状态,状态原因,进程描述,反馈人编号,反馈人,反馈时间,CorpID)VALUES({0},'{1}',7,10,'{2}',{3},'{4}','{5}',{6})",
                                                newID, dr["工单号"], dr["备件名称"] + " " + dr["备件编码"] + " " + nv["入库时间"] + " " + nv["供货商出库号"],
                                                user.UserID, user.UserName, DateTime.Now.ToString(), user.CorpID));
                            listSQL.Add(string.Format("UPDATE SGD_工单信息 SET 进程状态=7,状态原因=10 WHERE 工单号='{0}'", dr["工单号"]));
                        }
                        listSQL.Add(string.Format("UPDATE SBI_备件信息 SET 库存=(SELECT SUM(库存数量) FROM SCK_备件库存状况 WHERE 备件={0} AND CorpID={1}) WHERE ID={0} AND CorpID={1}", dr["备件"], user.CorpID));
                    }

                    result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                    if (!result) return false;

                    listSQL.Clear();
                    foreach (string info in listDD)
                    {
                        // Header status is derived from the detail statuses written in the batch
                        // just run.
                        listSQL.Add(string.Format("UPDATE SBJ_备件订购单 SET 执行情况=CASE WHEN EXISTS(SELECT 1 FROM SBJ_备件订购单明细 WHERE 单号='{0}' AND (执行情况=0 OR 执行情况=1 OR 执行情况=2)) THEN 2 ELSE 3 END WHERE 单号='{0}'"
                            , info));
                    }
                    result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                    if (!result) return false;
                }
            }
            else
            {
                // Non-direct mode only commits line edits; no stock is booked.
                SQL = string.Format("UPDATE SBJ_入库单明细 SET mt=1 WHERE 单号='{0}';DELETE FROM SBJ_入库单明细 WHERE 单号='{0}' AND isdel=1", nv["单号"]);
                result = objDB.ExecSqlCommand(SQL);
                if (!result) return false;

                DataTable dt = objDB.ExecSqlForTable(string.Format("SELECT 业务单号,工单号,备件,数量 FROM SBJ_入库单明细 WHERE 单号='{0}'", nv["单号"]));
                if (dt != null && dt.Rows.Count > 0)
                {
                    List<string> listSQL = new List<string>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each order row linked to a saved line gets 执行情况 1 without any change to
                        // received quantities.
                        SQL = string.Format("UPDATE SBJ_备件订购单明细 SET 执行情况=1 WHERE 单号='{0}' AND 工单号{1} AND 备件={2}"
                            , dr["业务单号"], string.IsNullOrEmpty(dr["工单号"].ToString()) ? " IS NULL" : "='" + dr["工单号"] + "'", dr["备件"]);
                        listSQL.Add(SQL);
                    }
                    result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                    if (!result) return false;
                }
            }
            return result;
        }
        /// <summary>
        /// 备库订购修改入库
        /// </summary>
        /// <returns></returns>
        public static bool BuyOrder_In_Modi(DbOperator objDB, NameValueCollection nv, string keyWhere)
        {
            // Edit path that books the whole receipt using the current user and the current time
            // instead of form values.
            string SQL = "";
            bool result = true;
            EaUser user = EaUser.Instance;
            // Commits line edits by keyWhere before the header row is read below.
            SQL = string.Format("UPDATE SBJ_入库单明细 SET mt=1 WHERE {0};DELETE FROM SBJ_入库单明细 WHERE {0} AND isdel=1", keyWhere);
            result = objDB.ExecSqlCommand(SQL);
            if (!result) return false;

            DataRow dr = objDB.ExecSqlForDataRow(string.Format("SELECT * FROM SBJ_入库单 WHERE {0}",keyWhere));
            // SQL still holds the edit batch text, so the call below sends it again ahead of the
            // header update and the line stamping by receipt number.
            SQL += string.Format("UPDATE SBJ_入库单 SET 入库状态=1 WHERE 单号='{0}';UPDATE SBJ_入库单明细 SET 备件批次='{0}',仓库={1},入库状态=1,入库人编号={2},入库人='{3}',入库时间='{4}' WHERE 单号='{0}'", dr["单号"], dr["仓库"], user.UserID,user.UserName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            result = objDB.ExecSqlCommand(SQL);
            if (!result) return false;

            
            // Grouped insert keyed by the receipt number read from the header row, with the
            // current time as 入库时间.
            SQL = string.Format("INSERT INTO SCK_备件库存状况(仓库,备件,备件批次,进货单价,入库数量,入库时间,库存数量,库位,CorpID,子公司,供应商) SELECT 仓库,备件,单号,单价,SUM(数量),'{1}',SUM(数量),库位,CorpID,子公司,供应商 FROM SBJ_入库单明细 WHERE 单号='{0}' GROUP BY 仓库,备件,单号,单价,库位,CorpID,子公司,供应商", dr["单号"], DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            result = objDB.ExecSqlCommandForAffectRow(SQL) > 0;
            if (!result) return false;


            List<string> listSQL = new List<string>();
            DataTable dt = objDB.ExecSqlForTable(string.Format(@"SELECT T.业务单号,T.工单号,T.备件,T.数量,T.入库人,T.入库时间,T1.备件名称,T1.备件编码 FROM SBJ_入库单明细 T INNER JOIN SBI_备件信息 T1 ON T1.CorpID={1} AND T.备件=T1.ID WHERE 单号='{0}'", dr["单号"],user.CorpID));
            //所有订购单ID
            List<string> listDD = new List<string>();

            string newID = null;
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dw in dt.Rows)
                {
                    if (!listDD.Contains(dw["业务单号"].ToString())) listDD.Add(dw["业务单号"].ToString());
                    SQL = string.Format("UPDATE SBJ_备件订购单明细 SET 已入库数量=已入库数量+{3},执行情况=CASE WHEN 数量>已入库数量+{3} THEN 2 ELSE 3 END WHERE 单号='{0}' AND 工单号{1} AND 备件={2}"
                        , dw["业务单号"], string.IsNullOrEmpty(dw["工单号"].ToString()) ? " IS NULL" : "='" + dw["工单号"] + "'", dw["备件"], dw["数量"]);
                    listSQL.Add(SQL);
                    if (!string.IsNullOrEmpty(dw["工单号"].ToString()))
                    {
                        SQL = string.Format("UPDATE SGD_工单配件申请 SET 配件状态=4,入库人编号={3},入库人='{4}',入库时间='{5}',入库单号='{6}' WHERE 订购单号='{0}' AND 工单号='{1}' AND 备件={2}"
                            , dw["业务单号"], dw["工单号"], dw["备件"], user.UserID, user.UserName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), dr["单号"]);
                        listSQL.Add(SQL);
                        
                        // Same ID rule as the other receipt paths: one GetNewID, then plus one per
                        // queued feedback row.
                        if (string.IsNullOrEmpty(newID)) newID = objDB.GetNewID(user.CorpID.ToString(), "SGD_进程反馈", "ID", 9, "CorpID=" + user.CorpID);
                        else newID = (Convert.ToInt64(newID) + 1).ToString();
                        // Feedback description uses each line's stored 入库时间 instead of a form
                        // field.
                        listSQL.Add(string.Format("INSERT INTO SGD_进程反馈(ID,工单号,进程状态,状态原因,进程描述,反馈人编号,反馈人,反馈时间,CorpID)VALUES({0},'{1}',7,10,'{2}',{3},'{4}','{5}',{6})",
                            newID, dw["工单号"], dw["备件名称"] + " " + dw["备件编码"] + " " + dw["入库时间"],
                                                user.UserID, user.UserName, DateTime.Now.ToString(), user.CorpID));
                        listSQL.Add(string.Format("UPDATE SGD_工单信息 SET 进程状态=7,状态原因=10 WHERE 工单号='{0}'", dw["工单号"]));
                    }
                    listSQL.Add(string.Format("UPDATE SBI_备件信息 SET 库存=(SELECT SUM(库存数量) FROM SCK_备件库存状况 WHERE 备件={0} AND CorpID={1}) WHERE ID={0} AND CorpID={1}",dw["备件"],user.CorpID));
                }

                result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                if (!result) return false;

                listSQL.Clear();
                foreach (string info in listDD)
                {
                    // Each order header is recalculated from its detail statuses after the detail
                    // batch.
                    listSQL.Add(string.Format("UPDATE SBJ_备件订购单 SET 执行情况=CASE WHEN EXISTS(SELECT 1 FROM SBJ_备件订购单明细 WHERE 单号='{0}' AND (执行情况=0 OR 执行情况=1 OR 执行情况=2)) THEN 2 ELSE 3 END WHERE 单号='{0}'"
                        , info));
                }
                result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                if (!result) return false;
            }

            return result;
        }
        public static bool BuyOrder_In_Del(DbOperator objDB, string keyWhere)
        {
            // Removes lines only; stock already booked from them is not reversed here.
            return objDB.ExecSqlCommand(string.Format("DELETE FROM SBJ_入库单明细 WHERE {0}", keyWhere));
        }
        /// <summary>
        /// 备库入库单直接入库确认（选中执行）
        /// </summary>
        /// <returns></returns>
        public static bool BuyOrder_In_Confirm(string vid)
        {
            // Confirms one direct receipt, vid being its number, inside its own transaction;
            // returns true only when commit is chosen.
            bool result = true;
            string SQL = "";
            EaUser user = EaUser.Instance;
            DbOperator objDB = DbBridge.GetDbOperator();
            //开启事务
            objDB.BeginTrans();
            try
            {
                while (true)
                {
                    // Header is read first so warehouse and number come from the stored record.
                    DataRow dr = objDB.ExecSqlForDataRow(string.Format("SELECT * FROM SBJ_入库单 WHERE 单号='{0}'", vid));
                    // Marks header and lines received with the current user; here the lines' 备件批次
                    // is not set, while the stock insert below still uses 单号 as batch.
                    SQL += string.Format("UPDATE SBJ_入库单 SET 入库状态=1 WHERE 单号='{0}';UPDATE SBJ_入库单明细 SET 仓库={1},入库状态=1,入库人编号={2},入库人='{3}',入库时间='{4}' WHERE 单号='{0}'", dr["单号"], dr["仓库"], user.UserID, user.UserName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    result = objDB.ExecSqlCommandForAffectRow(SQL) > 0;
                    if (!result)
                    {
                        break;
                    }

                    // Grouped insert without 供应商; no rows inserted counts as failure and rolls
                    // back the header update too.
                    SQL = string.Format("INSERT INTO SCK_备件库存状况(仓库,备件,备件批次,进货单价,入库数量,入库时间,库存数量,库位,CorpID,子公司) SELECT 仓库,备件,单号,单价,SUM(数量),'{1}',SUM(数量),库位,CorpID,子公司 FROM SBJ_入库单明细 WHERE 单号='{0}' GROUP BY 仓库,备件,单号,单价,库位,CorpID,子公司", dr["单号"], DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    result = objDB.ExecSqlCommandForAffectRow(SQL) > 0;
                    if (!result)
                    {
                        break;
                    }

                    List<string> listSQL = new List<string>();
                    DataTable dt = objDB.ExecSqlForTable(string.Format("SELECT 业务单号,工单号,备件,数量 FROM SBJ_入库单明细 WHERE 单号='{0}'", dr["单号"]));
                    //所有订购单ID
                    List<string> listDD = new List<string>();

                    // If the receipt has no lines, order and stock totals are left as they are and
                    // the transaction is committed.
                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataRow dw in dt.Rows)
                        {
                            if (!listDD.Contains(dw["业务单号"].ToString())) listDD.Add(dw["业务单号"].ToString());
                            // Same received-quantity and status rule as the other receipt methods;
                            // no feedback rows are written on this path.
                            SQL = string.Format("UPDATE SBJ_备件订购单明细 SET 已入库数量=已入库数量+{3},执行情况=CASE WHEN 数量>已入库数量+{3} THEN 2 ELSE 3 END WHERE 单号='{0}' AND 工单号{1} AND 备件={2}"
                                , dw["业务单号"], string.IsNullOrEmpty(dw["工单号"].ToString()) ? " IS NULL" : "='" + dw["工单号"] + "'", dw["备件"], dw["数量"]);
                            listSQL.Add(SQL);
                            if (!string.IsNullOrEmpty(dw["工单号"].ToString()))
                            {
                                SQL = string.Format("UPDATE SGD_工单配件申请 SET 配件状态=4,入库人编号={3},入库人='{4}',入库时间='{5}',入库单号='{6}' WHERE 订购单号='{0}' AND 工单号='{1}' AND 备件={2}"
                                    , dw["业务单号"], dw["工单号"], dw["备件"], user.UserID, user.UserName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), dr["单号"]);
                                listSQL.Add(SQL);
                            }
                            listSQL.Add(string.Format("UPDATE SBI_备件信息 SET 库存=(SELECT SUM(库存数量) FROM SCK_备件库存状况 WHERE 备件={0} AND CorpID={1}) WHERE ID={0} AND CorpID={1}", dw["备件"], user.CorpID));
                        }

                        result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                        if (!result)
                        {
                            break;
                        }

                        listSQL.Clear();
                        foreach (string info in listDD)
                        {
                            listSQL.Add(string.Format("UPDATE SBJ_备件订购单 SET 执行情况=CASE WHEN EXISTS(SELECT 1 FROM SBJ_备件订购单明细 WHERE 单号='{0}' AND (执行情况=0 OR 执行情况=1 OR 执行情况=2)) THEN 2 ELSE 3 END WHERE 单号='{0}'"
                                , info));
                        }
                        result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                        if (!result)
                        {
                            break;
                        }
                    }

                    break;
                }
            }
            catch
            {
                result = false;
            }
            //提交事务
            if (result) objDB.CommitTrans();
            else objDB.RollTrans();

            objDB.Dispose();
            return result;
        }

        /// <summary>
        /// 备库订购取消（选中执行）
        /// </summary>
        /// <returns></returns>
        public static string BuyOrder_Cancel(string kvs)
        {
            // Cancels selected replenishment-order detail rows by AI, inside its own transaction.
            bool result = true;
            string SQL = "";
            EaUser user = EaUser.Instance;
            DbOperator objDB = DbBridge.GetDbOperator();
            //开启事务
            objDB.BeginTrans();
            try
            {
                while (true)
                {
                    // Nothing received gives 执行情况 5, something received gives 4, e.g. 已入库数量 0
                    // gives 5, 3 gives 4.
                    SQL = string.Format("UPDATE SBJ_备件订购单明细 SET 执行情况=CASE WHEN 已入库数量=0 THEN 5 ELSE 4 END WHERE AI IN({0})",kvs.Replace(";",","));
                    result = objDB.ExecSqlCommand(SQL);
                    if (!result)
                    {
                        break;
                    }
                    // Reads the same rows after the status change to find their orders and work
                    // orders.
                    DataTable dt = objDB.ExecSqlForTable(string.Format(@"SELECT T.单号,T.工单号,T.备件,T1.备件名称,T1.备件编码 FROM SBJ_备件订购单明细 T INNER JOIN SBI_备件信息 T1 ON T1.CorpID={1} AND T.备件=T1.ID WHERE AI IN({0})", kvs.Replace(";", ","), user.CorpID));
                    if (dt.Rows.Count > 0)
                    {
                        List<string> listSQL = new List<string>();
                        string newID = null;
                        foreach (DataRow dr in dt.Rows)
                        {
                            // The header becomes 4 if any of its details is not 5, otherwise 5.
                            // One statement is queued per detail row, so an order with several
                            // rows is recomputed several times with the same result.
                            SQL = string.Format("UPDATE SBJ_备件订购单 SET 执行情况=CASE WHEN EXISTS(SELECT 1 FROM SBJ_备件订购单明细 WHERE 单号='{0}' AND 执行情况<>5) THEN 4 ELSE 5 END WHERE 单号='{0}'",dr["单号"]);
                            listSQL.Add(SQL);
                            if (!string.IsNullOrEmpty(dr["工单号"].ToString()))
                            {
                                // A linked work-order request is set to 配件状态 -1, and feedback with
                                // 状态原因 9 and the cancel time is queued.
                                SQL = string.Format("UPDATE SGD_工单配件申请 SET 配件状态=-1 WHERE 订购单号='{0}' AND 工单号='{1}' AND 备件={2}", dr["单号"], dr["工单号"], dr["备件"]);
                                listSQL.Add(SQL);
                                if (string.IsNullOrEmpty(newID)) newID = objDB.GetNewID(user.CorpID.ToString(), "SGD_进程反馈", "ID", 9, "CorpID=" + user.CorpID);
                                else newID = (Convert.ToInt64(newID) + 1).ToString();
                                listSQL.Add(string.Format("INSERT INTO SGD_进程反馈(ID,工单号,进程状态,状态原因,进程描述,反馈人编号,反馈人,反馈时间,CorpID)VALUES({0},'{1}',7,9,'{2}',{3},'{4}','{5}',{6})",
                                    newID, dr["工单号"], dr["备件名称"] + " " + dr["备件编码"] + " " + DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                                                        user.UserID, user.UserName, DateTime.Now.ToString(), user.CorpID));
                                listSQL.Add(string.Format("UPDATE SGD_工单信息 SET 进程状态=7,状态原因=9 WHERE 工单号='{0}'", dr["工单号"]));
                            }
                        }

                        result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                        if (!result)
                        {
                            break;
                        }
                    }
                    break;
                }

            }
            catch
            {
                result = false;
            }
            //提交事务
            if (result) objDB.CommitTrans();
            else objDB.RollTrans();

            objDB.Dispose();
            if (result) return string.Empty;
            return "取消失败，请重试！";
        }

        /// <summary>
        /// 备库退货出库
        /// </summary>
        /// <param name="objDB"></param>
        /// <param name="nv"></param>
        /// <returns></returns>
        public static bool BuyReturn_Out_Add(DbOperator objDB, NameValueCollection nv)
        {
            // Books a return to supplier: lines are finalized, the header gets 子公司, and batch
            // stock falls.
            bool result = true;
            string SQL = "";
            int corpID = EaUser.Instance.CorpID;
            // Finalizes lines with issuer and time, then drops rows flagged isdel=1, in one call.
            SQL = string.Format("UPDATE SBJ_出库单明细 SET mt=1,出库状态=1,出库人编号={1},出库人='{2}',出库时间='{3}' WHERE 单号='{0}';DELETE FROM SBJ_出库单明细 WHERE 单号='{0}' AND isdel=1", nv["单号"], nv["出库人编号"], nv["出库人"], nv["出库时间"]);
            result = objDB.ExecSqlCommand(SQL);
            if (!result) return false;

            DataTable dt = objDB.ExecSqlForTable(string.Format("SELECT 仓库,备件批次,备件,数量,子公司 FROM SBJ_出库单明细 WHERE 单号='{0}'", nv["单号"]));
            // No remaining lines means failure, after the finalize step has already run in the
            // caller's transaction.
            if (dt.Rows.Count == 0) return false;
            if (dt.Rows.Count > 0)
            {
                // The header takes 子公司 from the first line only.
                SQL = string.Format("UPDATE SBJ_出库单 SET 子公司={1} WHERE 单号='{0}'", nv["单号"], dt.Rows[0]["子公司"] == DBNull.Value?"NULL": dt.Rows[0]["子公司"]);
                result = objDB.ExecSqlCommand(SQL);
                if (!result) return false;

                List<string> listSQL = new List<string>();
                foreach (DataRow dr in dt.Rows)
                {
                    // Stock falls on the exact warehouse, part and batch of each line, then the
                    // part total is rebuilt.
                    listSQL.Add(string.Format("UPDATE SCK_备件库存状况 SET 库存数量=库存数量-{3} WHERE 仓库={0} AND 备件={1} AND 备件批次='{2}'", dr["仓库"], dr["备件"], dr["备件批次"], dr["数量"]));
                    listSQL.Add(string.Format("UPDATE SBI_备件信息 SET 库存=(SELECT SUM(库存数量) FROM SCK_备件库存状况 WHERE 备件={0} AND CorpID={1}) WHERE ID={0} AND CorpID={1}", dr["备件"],corpID));
                }
                result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                if (!result) return false;
            }

            return result;
        }
        public static bool BuyReturn_Out_Modi(DbOperator objDB, NameValueCollection nv, string keyWhere)
        {
            // Edits to a return need no stock change here, so this succeeds without touching the
            // database.
            return true;
        }
        /// <summary>
        /// 备库退货出库删除
        /// </summary>
        /// <param name="objDB"></param>
        /// <param name="keyWhere"></param>
        /// <returns></returns>
        public static bool BuyReturn_Out_Del(DbOperator objDB, string keyWhere)
        {
            // Puts line quantities back into batch stock, then deletes the lines. The lines must
            // be read before deletion to know what to restore.
            bool result = true;
            string SQL = "";
            int corpID = EaUser.Instance.CorpID;
            DataTable dt = objDB.ExecSqlForTable(string.Format("SELECT 仓库,备件批次,备件,数量 FROM SBJ_出库单明细 WHERE {0}", keyWhere));
            // With no matching lines nothing is deleted and true is returned.
            if (dt.Rows.Count > 0)
            {
                List<string> listSQL = new List<string>();
                foreach (DataRow dr in dt.Rows)
                {
                    listSQL.Add(string.Format("UPDATE SCK_备件库存状况 SET 库存数量=库存数量+{3} WHERE 仓库={0} AND 备件={1} AND 备件批次='{2}'", dr["仓库"], dr["备件"], dr["备件批次"], dr["数量"]));
                    listSQL.Add(string.Format("UPDATE SBI_备件信息 SET 库存=(SELECT SUM(库存数量) FROM SCK_备件库存状况 WHERE 备件={0} AND CorpID={1}) WHERE ID={0} AND CorpID={1}", dr["备件"], corpID));
                }
                result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                if (!result) return false;

                SQL = string.Format("DELETE FROM SBJ_出库单明细 WHERE {0}", keyWhere);
                result = objDB.ExecSqlCommand(SQL);
                if (!result) return false;
            }

            return result;
        }

        /// <summary>
        /// 工程师领用申请出库
        /// </summary>
        /// <param name="objDB"></param>
        /// <param name="nv"></param>
        /// <returns></returns>
        public static bool PaperApply_Add(DbOperator objDB, NameValueCollection nv)
        {
            // Issues stock to an engineer for a requisition: batch stock falls, the engineer's
            // stock rises, and the engineer's 押金余额 falls by 出库金额.
            string SQL = "";
            bool result = true;
            int corpID = EaUser.Instance.CorpID;
            DataTable dt = objDB.ExecSqlForTable(string.Format("SELECT * FROM SBJ_出库单明细 WHERE 单号='{0}'",nv["单号"]));
            // Stock work happens only when the document has lines.
            if (dt.Rows.Count > 0)
            {
                SQL = string.Format("UPDATE SBJ_出库单明细 SET mt=1,出库状态=1,出库人编号={1},出库人='{2}',出库时间='{3}' WHERE 单号='{0}';DELETE FROM SBJ_出库单明细 WHERE 单号='{0}' AND isdel=1", nv["单号"], nv["出库人编号"], nv["出库人"], nv["出库时间"]);
                result = objDB.ExecSqlCommand(SQL);
                if (!result) return false;
                // Re-read after isdel rows were deleted so only kept lines move stock.
                dt = objDB.ExecSqlForTable(string.Format("SELECT * FROM SBJ_出库单明细 WHERE 单号='{0}'", nv["单号"]));

                List<string> listSQL=new List<string>();
                foreach (DataRow dr in dt.Rows)
                {
                    listSQL.Add(string.Format("UPDATE SCK_备件库存状况 SET 库存数量=库存数量-{3} WHERE 仓库={0} AND 备件={1} AND 备件批次='{2}'", dr["仓库"], dr["备件"],dr["备件批次"],dr["数量"]));
                    // Upsert on engineer, part and batch: an existing row adds 数量 to 库存数量 but
                    // replaces 领用数量 with this quantity; a new row gets both set to it.
                    listSQL.Add(string.Format(@"IF EXISTS(SELECT 1 FROM SCK_工程师新件库存 WHERE 工程师编号={0} AND 备件={1} AND 备件批次='{2}')
                    UPDATE SCK_工程师新件库存 SET 库存数量=库存数量+{3},领用时间=GETDATE(),领用数量={3} WHERE 工程师编号={0} AND 备件={1} AND 备件批次='{2}'
                    ELSE INSERT INTO SCK_工程师新件库存(工程师编号,工程师,备件,备件批次,库存数量,领用时间,领用数量,CorpID,子公司)VALUES({0},'{4}',{1},'{2}',{3},GETDATE(),{3},{5},{6})",
                        nv["申请人编号"],dr["备件"], dr["备件批次"], dr["数量"], nv["申请人"],corpID,dr["子公司"] == (object)System.DBNull.Value ? "NULL" : dr["子公司"]));
                    listSQL.Add(string.Format("UPDATE SBI_备件信息 SET 库存=(SELECT SUM(库存数量) FROM SCK_备件库存状况 WHERE 备件={0} AND CorpID={1}) WHERE ID={0} AND CorpID={1}", dr["备件"], corpID));
                }
                result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                if (!result) return false;
            }
            // Runs outside the line check, so the balance is reduced even for a document with no
            // lines; it uses a different connection from objDB.
            result = StaticSqlDbOperator.ExecSqlCommand(Common.EACommonConnStr, string.Format(@"UPDATE SBE_工程师 SET 押金余额=押金余额-{0} WHERE UserID={1}", nv["出库金额"], nv["申请人编号"]));
            if (!result) return false;
            return result;
        }

        //一次性领用
        public static string AddElecApplyItemToOut(string kvs)
        {
            // Builds draft issue lines for the current user from selected work-order and
            // replenishment requests, allocating stock batches, inside one transaction.
            bool result = true;
            string SQL = "";
            EaUser user = EaUser.Instance;
            DbOperator objDB = DbBridge.GetDbOperator();
            //开启事务
            objDB.BeginTrans();
            try
            {
                while (true)
                {
                    // Clears the user's earlier unsaved drafts so only this selection remains.
                    SQL = string.Format("DELETE FROM SBJ_出库单明细 WHERE 单号 IS NULL AND UserID={0}", user.UserID);
                    result = objDB.ExecSqlCommand(SQL);
                    if (!result) break;

                    SQL = "";
                    // kvs has "AI,单号" pairs separated by ';'. A 单号 starting "SQGD" goes to the
                    // work-order list, others to the replenishment list, e.g.
                    // "15,SQGD001;22,SQBK003" gives [15] and [22]. Each pair needs both parts.
                    string[] arr = kvs.Split(';');
                    string[] kv = new string[] { };
                    List<string> gdOut = new List<string>();
                    List<string> bkOut = new List<string>();
                    foreach(string k in arr)
                    {
                        kv = k.Split(',');
                        if (kv[1].StartsWith("SQGD")) gdOut.Add(kv[0]);
                        else bkOut.Add(kv[0]);
                    }
                    if(gdOut.Count > 0)
                    {
                        // The two sources are merged by UNION with a 申请类别 of 0 or 1. The
                        // replenishment side supplies NULL 入库单号 so the columns line up.
                        SQL = string.Format(@"SELECT 0 AS 申请类别,单号,备件,数量,单价,金额,已出库数量,入库单号,子公司 FROM SGD_工单配件申请 WHERE AI IN({0})", string.Join(",",gdOut.ToArray()));
                    }
                    if (bkOut.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(SQL)) SQL += " UNION ";
                        SQL += string.Format(@"SELECT 1 AS 申请类别,单号,备件,数量,单价,金额,已出库数量,NULL AS 入库单号,子公司 FROM SBJ_补库配件申请 WHERE AI IN({0})", string.Join(",", bkOut.ToArray()));
                    }
                    DataTable dt = objDB.ExecSqlForTable(SQL);
                    if(dt.Rows.Count > 0)
                    {
                        List<string> listSQL = new List<string>();
                        DataRow row = null;
                        DataTable dtPart = null;
                        int num = 0;
                        foreach (DataRow dr in dt.Rows)
                        {
                            //工单领用
                            if (dr["申请类别"].ToString() == "0")
                            {
                                //已有确定批次则按入库单号领用
                                if (!string.IsNullOrEmpty(dr["入库单号"].ToString()))
                                {
                                    // A request already tied to a receipt draws from that batch.
                                    // 金额 is 数量 times 单价 with a NULL price counted as 0, e.g. 3 ×
                                    // 12.50 = 37.50.
                                    row = objDB.ExecSqlForDataRow(string.Format(@"SELECT 仓库,备件,备件批次,库存数量,库位,子公司 FROM SCK_备件库存状况 WHERE 备件={0} AND 备件批次='{1}'", dr["备件"], dr["入库单号"]));
                                    
                                    listSQL.Add(string.Format(@"INSERT INTO SBJ_出库单明细(仓库,备件批次,申请单号,备件,数量,单价,金额,库位,出库状态,UserID,CorpID,子公司)
                                                            VALUES({0},'{1}','{2}',{3},{4},{5},{6},{7},0,{8},{9},{10})", 
                                        row["仓库"],row["备件批次"], dr["单号"],dr["备件"],dr["数量"],dr["单价"]==DBNull.Value?"NULL": dr["单价"], 
                                        Convert.ToInt32(dr["数量"]) * Convert.ToDecimal(dr["单价"]==DBNull.Value?0:dr["单价"]),row["库位"]==DBNull.Value?"NULL":row["库位"],
                                        user.UserID,user.CorpID,row["子公司"]==DBNull.Value?"NULL":row["子公司"]));
                                }
                                else
                                {
                                    // Without a fixed batch, batches in stock are taken in 备件批次
                                    // order, limited to the request's 子公司 when set. Need 7 with
                                    // batches holding 3, 2, 10 gives lines of 3, 2 and 2.
                                    num = Convert.ToInt32(dr["数量"]);
                                    dtPart = objDB.ExecSqlForTable(string.Format(@"SELECT 仓库,备件,备件批次,库存数量,库位,子公司 FROM SCK_备件库存状况 WHERE 备件={0}{1} AND 库存数量>0 ORDER BY 备件批次", dr["备件"],dr["子公司"]==DBNull.Value?"": " AND 子公司="+ dr["子公司"]));
                                    foreach (DataRow drp in dtPart.Rows)
                                    {
                                        // A batch holding less than what is still needed is taken
                                        // whole and the need reduced; otherwise the remaining need
                                        // is taken and the walk stops. If total stock is short,
                                        // the lines cover only what exists.
                                        if (Convert.ToInt32(drp["库存数量"]) < num)
                                        {
                                            listSQL.Add(string.Format(@"INSERT INTO SBJ_出库单明细(仓库,备件批次,申请单号,备件,数量,单价,金额,库位,出库状态,UserID,CorpID,子公司)
                                                            VALUES({0},'{1}','{2}',{3},{4},{5},{6},{7},0,{8},{9},{10})",
                                            drp["仓库"],drp["备件批次"], dr["单号"], dr["备件"], drp["库存数量"], dr["单价"],
                                            Convert.ToInt32(drp["库存数量"]) * Convert.ToDecimal(dr["单价"]), drp["库位"] == DBNull.Value ? "NULL" : drp["库位"], user.UserID,user.CorpID,drp["子公司"] == DBNull.Value ? "NULL" : drp["子公司"]));
                                            num -= Convert.ToInt32(drp["库存数量"]);
                                        }
                                        else
                                        {
                                            listSQL.Add(string.Format(@"INSERT INTO SBJ_出库单明细(仓库,备件批次,申请单号,备件,数量,单价,金额,库位,出库状态,UserID,CorpID,子公司)
                                                            VALUES({0},'{1}','{2}',{3},{4},{5},{6},{7},0,{8},{9},{10})", 
                                            drp["仓库"],drp["备件批次"], dr["单号"], dr["备件"], num, dr["单价"],
                                            num * Convert.ToDecimal(dr["单价"]), drp["库位"] == DBNull.Value ? "NULL" : drp["库位"], user.UserID, user.CorpID, drp["子公司"] == DBNull.Value ? "NULL" : drp["子公司"]));
                                            break;
                                        }
                                    }
                                }
                            }
                            //备库补库申请领用
                            else
                            {
                                // Replenishment requests issue only what is still open, e.g. 数量 10
                                // with 已出库数量 4 leaves 6 to allocate.
                                num = Convert.ToInt32(dr["数量"])- Convert.ToInt32(dr["已出库数量"]);
                                dtPart = objDB.ExecSqlForTable(string.Format(@"SELECT 仓库,备件,备件批次,库存数量,库位,子公司 FROM SCK_备件库存状况 WHERE 备件={0}{1} AND 库存数量>0 ORDER BY 备件批次", dr["备件"], dr["子公司"] == DBNull.Value ? "" : " AND 子公司=" + dr["子公司"]));
                                foreach (DataRow drp in dtPart.Rows)
                                {
                                    if (Convert.ToInt32(drp["库存数量"]) < num)
                                    {
                                        listSQL.Add(string.Format(@"INSERT INTO SBJ_出库单明细(仓库,备件批次,申请单号,备件,数量,单价,金额,库位,出库状态,UserID,CorpID,子公司)
                                                            VALUES({0},'{1}','{2}',{3},{4},{5},{6},{7},0,{8},{9},{10})",
                                            drp["仓库"], drp["备件批次"], dr["单号"], dr["备件"], drp["库存数量"], dr["单价"],
                                            Convert.ToInt32(drp["库存数量"]) * Convert.ToDecimal(dr["单价"]), drp["库位"] == DBNull.Value ? "NULL" : drp["库位"], user.UserID, user.CorpID, drp["子公司"] == DBNull.Value ? "NULL" : drp["子公司"]));
                                        num -= Convert.ToInt32(drp["库存数量"]);
                                    }
                                    else
                                    {
                                        listSQL.Add(string.Format(@"INSERT INTO SBJ_出库单明细(仓库,备件批次,申请单号,备件,数量,单价,金额,库位,出库状态,UserID,CorpID,子公司)
                                                            VALUES({0},'{1}','{2}',{3},{4},{5},{6},{7},0,{8},{9},{10})",
                                        drp["仓库"], drp["备件批次"], dr["单号"], dr["备件"], num, dr["单价"],
                                        num * Convert.ToDecimal(dr["单价"]), drp["库位"] == DBNull.Value ? "NULL" : drp["库位"], user.UserID, user.CorpID, drp["子公司"] == DBNull.Value ? "NULL" : drp["子公司"]));
                                        break;
                                    }
                                }

                            }
                        }
                        // All draft inserts go in one call; any failure rolls back the cleanup of
                        // old drafts as well.
                        result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                        if (!result) break;
                    }
                    break;
                }
                
            }
            catch
            {
                result = false;
            }
            //提交事务
            if (result) objDB.CommitTrans();
            else objDB.RollTrans();

            objDB.Dispose();
            if (result) return string.Empty;
            return "提交失败，请重试！";
        }
        /// <summary>
        /// 备库补库申请，出库
        /// </summary>
        /// <param name="objDB"></param>
        /// <param name="nv"></param>
        /// <returns></returns>
        public static bool ElecApply_Out_Add(DbOperator objDB, NameValueCollection nv)
        {
            // Issues the user's draft lines under a document number, updating each source request,
            // moving stock to the requesting engineer and logging work-order feedback.
            string SQL = "";
            bool result = true;
            EaUser user = EaUser.Instance;
            int corpID = user.CorpID;
            // Sets the header 业务类型 to 21 and claims drafts where UserID = 出库人编号; nothing claimed
            // means failure.
            SQL = string.Format("UPDATE SBJ_出库单 SET 业务类型=21 WHERE 单号='{0}';UPDATE SBJ_出库单明细 SET 单号='{0}',出库状态=1,出库人编号={1},出库人='{2}',出库时间='{3}' WHERE 单号 IS NULL AND UserID={1}", nv["单号"], nv["出库人编号"], nv["出库人"], nv["出库时间"]);
            result = objDB.ExecSqlCommandForAffectRow(SQL) > 0;
            if (!result) return false;

            DataTable dt = objDB.ExecSqlForTable(string.Format(@"SELECT T.单号,T.仓库,T.备件批次,T.申请单号,T.备件,T.数量,T.子公司,T1.备件名称,T1.备件编码 FROM SBJ_出库单明细 T INNER JOIN SBI_备件信息 T1 ON T1.CorpID={1} AND T.备件=T1.ID WHERE 单号='{0}'", nv["单号"],user.CorpID));
            // Returns false if the document still has no lines after claiming.
            if (dt.Rows.Count == 0) return false;

            if (dt.Rows.Count>0)
            {
                List<string> listSQL = new List<string>();
                string newID = null;
                string gd="";
                foreach (DataRow dr in dt.Rows)
                {
                    // The request number's "SQGD" prefix routes the line to the work-order request
                    // table, otherwise to the replenishment request table.
                    if (dr["申请单号"].ToString().StartsWith("SQGD"))
                    {
                        // The first placeholder is filled with "" so the WHERE reads 单号=. 配件状态
                        // becomes 6 once issued covers 数量, else 5: 数量 5, 已出库 2, issuing 3 gives 5
                        // <= 5, so 6.
                        SQL = string.Format("UPDATE SGD_工单配件申请 SET 入库单号='{9}',发货仓库={3},出库人编号={4},出库人='{5}',出库时间='{6}',出库单号='{8}',已出库数量=已出库数量+{7},配件状态=CASE WHEN 数量<=已出库数量+{7} THEN 6 ELSE 5 END,子公司={10} WHERE {0}单号='{1}' AND 备件={2}"
                            , "", dr["申请单号"], dr["备件"], dr["仓库"], nv["出库人编号"], nv["出库人"], nv["出库时间"], dr["数量"], nv["单号"],dr["备件批次"], dr["子公司"]==DBNull.Value?"NULL":dr["子公司"]);
                        listSQL.Add(SQL);
                        if (string.IsNullOrEmpty(newID)) newID = objDB.GetNewID(user.CorpID.ToString(), "SGD_进程反馈", "ID", 9, "CorpID=" + user.CorpID);//工单信息.CorpID
                        else newID = (Convert.ToInt64(newID) + 1).ToString();
                        // Runs at once, not queued, to find the work order for the feedback row
                        // (状态原因 11).
                        gd = objDB.ExecuteScalarForNotNull(string.Format("SELECT 工单号 FROM SGD_工单配件申请 WHERE 单号='{0}'", dr["申请单号"]));
                        listSQL.Add(string.Format("INSERT INTO SGD_进程反馈(ID,工单号,进程状态,状态原因,进程描述,反馈人编号,反馈人,反馈时间,CorpID)VALUES({0},'{1}',7,11,'{2}',{3},'{4}','{5}',{6})",
                            newID, gd, dr["备件名称"] + " " + dr["备件编码"] + " " + nv["出库时间"] + " " + nv["单号"],
                                    user.UserID, user.UserName, DateTime.Now.ToString(), user.CorpID));
                        listSQL.Add(string.Format("UPDATE SGD_工单信息 SET 进程状态=7,状态原因=11 WHERE 工单号='{0}'",gd));

                    }else
                    {
                        // Replenishment requests follow the same issued-quantity rule but carry no
                        // 入库单号 or 子公司 update.
                        SQL = string.Format("UPDATE SBJ_补库配件申请 SET 发货仓库={3},出库人编号={4},出库人='{5}',出库时间='{6}',已出库数量=已出库数量+{7},配件状态=CASE WHEN 数量<=已出库数量+{7} THEN 6 ELSE 5 END WHERE {0}单号='{1}' AND 备件={2}"
                            , "", dr["申请单号"], dr["备件"], dr["仓库"], nv["出库人编号"], nv["出库人"], nv["出库时间"], dr["数量"]);
                        listSQL.Add(SQL);
                    }
                    
                    listSQL.Add(string.Format("UPDATE SCK_备件库存状况 SET 库存数量=库存数量-{3} WHERE 仓库={0} AND 备件={1} AND 备件批次='{2}'", dr["仓库"], dr["备件"], dr["备件批次"], dr["数量"]));
                    // Same engineer stock upsert as the requisition issue: 领用数量 is replaced by
                    // this quantity, 库存数量 increased.
                    listSQL.Add(string.Format(@"IF EXISTS(SELECT 1 FROM SCK_工程师新件库存 WHERE 工程师编号={0} AND 备件={1} AND 备件批次='{2}')
                    UPDATE SCK_工程师新件库存 SET 库存数量=库存数量+{3},领用时间=GETDATE(),领用数量={3} WHERE 工程师编号={0} AND 备件={1} AND 备件批次='{2}'
                    ELSE INSERT INTO SCK_工程师新件库存(工程师编号,工程师,备件,备件批次,库存数量,领用时间,领用数量,CorpID,子公司)VALUES({0},'{4}',{1},'{2}',{3},GETDATE(),{3},{5},{6})",
                        nv["申请人编号"], dr["备件"], dr["备件批次"], dr["数量"], nv["申请人"], corpID, dr["子公司"] == (object)System.DBNull.Value ? "NULL" : dr["子公司"]));
                    listSQL.Add(string.Format("UPDATE SBI_备件信息 SET 库存=(SELECT SUM(库存数量) FROM SCK_备件库存状况 WHERE 备件={0} AND CorpID={1}) WHERE ID={0} AND CorpID={1}", dr["备件"],corpID));
                }

                result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                if (!result) return false;
            }
            return result;
        }


        //一次性领用取消
        public static string ElecApplyOut_Cancel(string kvs)
        {
            // Cancels selected requests, setting their status and refunding the open amount to
            // each requester's balance.
            bool result = true;
            string SQL = "";
            EaUser user = EaUser.Instance;
            DbOperator objDB = DbBridge.GetDbOperator();
            //开启事务
            objDB.BeginTrans();
            try
            {
                while (true)
                {
                    SQL = "";
                    // kvs uses the same "AI,单号;..." form and SQGD prefix rule as the one-step
                    // issue.
                    string[] arr = kvs.Split(';');
                    string[] kv = new string[] { };
                    List<string> gdOut = new List<string>();
                    List<string> bkOut = new List<string>();
                    foreach (string k in arr)
                    {
                        kv = k.Split(',');
                        if (kv[1].StartsWith("SQGD")) gdOut.Add(kv[0]);
                        else bkOut.Add(kv[0]);
                    }
                    if (gdOut.Count > 0)
                    {
                        // 取消金额 is the unissued part priced at 单价, e.g. (5 − 2) × 20 = 60.
                        SQL = string.Format(@"SELECT 0 AS 申请类别,单号,备件,(数量-已出库数量)*单价 AS 取消金额,需求人编号 FROM SGD_工单配件申请 WHERE AI IN({0})", string.Join(",", gdOut.ToArray()));
                    }
                    if (bkOut.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(SQL)) SQL += " UNION ";
                        SQL += string.Format(@"SELECT 1 AS 申请类别,单号,备件,(数量-已出库数量)*单价 AS 取消金额,需求人编号 FROM SBJ_补库配件申请 WHERE AI IN({0})", string.Join(",", bkOut.ToArray()));
                    }
                    DataTable dt = objDB.ExecSqlForTable(SQL);
                    if (dt.Rows.Count > 0)
                    {
                        List<string> listSQL = new List<string>();
                        List<string> listSQL1 = new List<string>();
                        foreach (DataRow dr in dt.Rows)
                        {
                            if (dr["申请类别"].ToString() == "0")
                            {
                                // Status 8 when nothing was issued, 7 when part was issued.
                                SQL = string.Format("UPDATE SGD_工单配件申请 SET 配件状态=CASE WHEN 已出库数量=0 THEN 8 ELSE 7 END WHERE 单号='{0}' AND 备件={1}", dr["单号"],dr["备件"]);
                                listSQL.Add(SQL);
                            }
                            else
                            {
                                SQL = string.Format("UPDATE SBJ_补库配件申请 SET 配件状态=CASE WHEN 已出库数量=0 THEN 8 ELSE 7 END WHERE 单号='{0}' AND 备件={1}", dr["单号"], dr["备件"]);
                                listSQL.Add(SQL);
                            }
                            // One refund per row is queued for SBE_工程师, keyed by 需求人编号.
                            listSQL1.Add(string.Format(@"UPDATE SBE_工程师 SET 押金余额=押金余额+{0} WHERE UserID={1}", dr["取消金额"], dr["需求人编号"]));
                        }

                        result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));

                        if (!result) break;
                        // Refunds go out only after the status batch succeeds, and through the
                        // separate connection string rather than objDB.
                        result = StaticSqlDbOperator.ExecSqlCommand(Common.EACommonConnStr, string.Join(";",listSQL1.ToArray()));
                        if (!result) break;
                    }
                    break;
                }

            }
            catch
            {
                result = false;
            }
            //提交事务
            if (result) objDB.CommitTrans();
            else objDB.RollTrans();

            objDB.Dispose();
            if (result) return string.Empty;
            return "取消失败，请重试！";
        }
        /// <summary>
        /// 新件退料领货仓入库
        /// </summary>
        /// <param name="ais"></param>
        /// <returns></returns>
        public static string NewPartReturn_In_Check(string ais)
        {
            // Checks, without writing, that each selected return request fits the engineer's stock
            // of that batch.
            string rel = "";
            DbOperator objDB = DbBridge.GetDbOperator();
            
            DataTable dt = objDB.ExecSqlForTable(string.Format("SELECT AI,备件,备件批次,数量,申请人编号 FROM SBJ_新件退料申请 WHERE AI IN({0})",ais.Replace(";",",")));
            int i = 0;
            foreach (DataRow dr in dt.Rows)
            {
                i++;
                // Compares the engineer's 库存数量 for the same part and batch with the requested 数量;
                // the first short row ends the check.
                if (Convert.ToInt32(objDB.ExecuteScalar(string.Format("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号={0} AND 备件={1} AND 备件批次='{2}'",dr["申请人编号"],dr["备件"],dr["备件批次"]))) < Convert.ToInt32(dr["数量"]))
                {
                    // The message gives the 1-based position of that row, e.g. the second selected
                    // row gives 第2条.
                    rel = string.Format("选中的第{0}条记录的批次备件库存不足，不能提交入库！",i);
                    break;
                }
            }
            objDB.Dispose();
            return rel;
        }
        public static bool NewPartReturn_In_Add(DbOperator objDB, NameValueCollection nv)
        {
            string SQL = "";
            bool result = true;
            int corpID = EaUser.Instance.CorpID;
            // Claims the receiver's draft lines under the receipt number; none claimed means
            // failure.
            SQL = string.Format("UPDATE SBJ_入库单明细 SET 单号='{0}',仓库={1},入库状态=1,入库人编号={2},入库人='{3}',入库时间='{4}' WHERE 单号 IS NULL AND UserID={2}", nv["单号"], nv["仓库"], nv["入库人编号"], nv["入库人"], nv["入库时间"]);
            result = objDB.ExecSqlCommandForAffectRow(SQL) > 0;
            if (!result) return false;

            DataTable dt = objDB.ExecSqlForTable(string.Format(@"SELECT AI,备件批次,库位,申请单号,备件,数量,进货单价,CorpID,子公司 FROM SBJ_入库单明细 WHERE 单号='{0}'", nv["单号"]));
            if (dt.Rows.Count > 0)
            {
                List<string> listSQL = new List<string>();
                foreach (DataRow dr in dt.Rows)
                {
                    // The returned 数量 comes off the engineer's stock, matched on 申请人编号 from the
                    // form.
                    listSQL.Add(string.Format("UPDATE SCK_工程师新件库存 SET 库存数量=库存数量-{0} WHERE 工程师编号={1} AND 备件={2} AND 备件批次='{3}'", dr["数量"], nv["申请人编号"], dr["备件"], dr["备件批次"]));
                    // If the warehouse has no row for that part and batch, one is copied from the
                    // draft line by its AI. Otherwise 数量 is added, and 库位 is overwritten only when
                    // the line has one.
                    listSQL.Add(string.Format(@"IF NOT EXISTS(SELECT 1 FROM SCK_备件库存状况 WHERE 仓库={1} AND 备件={2} AND 备件批次='{3}')
                            INSERT INTO SCK_备件库存状况(仓库,备件,备件批次,进货单价,入库数量,入库时间,库存数量,库位,CorpID,子公司)SELECT {1},备件,备件批次,进货单价,数量,GETDATE(),数量,库位,CorpID,子公司 FROM SBJ_入库单明细 WHERE AI={5}
                            ELSE UPDATE SCK_备件库存状况 SET 库存数量=库存数量+{0}{4} WHERE 仓库={1} AND 备件={2} AND 备件批次='{3}'"
                        , dr["数量"], nv["仓库"], dr["备件"], dr["备件批次"], dr["库位"] == (object)System.DBNull.Value ? "" : ",库位=" + dr["库位"].ToString(),dr["AI"]));
                    listSQL.Add(string.Format("UPDATE SBI_备件信息 SET 库存=(SELECT SUM(库存数量) FROM SCK_备件库存状况 WHERE 备件={0} AND CorpID={1}) WHERE ID={0} AND CorpID={1}", dr["备件"], corpID));
                    // The return request is marked 配件状态 2 with receiving warehouse and receiver.
                    listSQL.Add(string.Format(@"UPDATE SBJ_新件退料申请 SET 配件状态=2,收货仓库={6},入库人编号={3},入库人='{4}',入库时间='{5}' WHERE 单号='{0}' AND 备件批次='{1}' AND 备件={2}", dr["申请单号"], dr["备件批次"], dr["备件"], nv["入库人编号"], nv["入库人"], nv["入库时间"],nv["仓库"]));
                }
                result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                if (!result) return false;

                // The engineer's 押金余额 rises by 入库金额 after the stock batch succeeds.
                result = StaticSqlDbOperator.ExecSqlCommand(Common.EACommonConnStr, string.Format(@"UPDATE SBE_工程师 SET 押金余额=押金余额+{0} WHERE UserID={1}", nv["入库金额"], nv["申请人编号"]));
                if (!result) return false;
            }
            return result;
        }

        /// <summary>
        /// 旧件领物料仓入库
        /// </summary>
        /// <param name="objDB"></param>
        /// <param name="nv"></param>
        /// <returns></returns>
        public static bool OldPartPaperApply_In_Add(DbOperator objDB, NameValueCollection nv)
        {
            string SQL = "";
            bool result = true;
            int corpID = EaUser.Instance.CorpID;
            // Finalizes the old-part receipt lines in place with warehouse and receiver, dropping
            // rows flagged isdel=1.
            SQL = string.Format("UPDATE SBJ_入库单明细 SET mt=1,仓库={1},入库状态=1,入库人编号={2},入库人='{3}',入库时间='{4}' WHERE 单号='{0}';DELETE FROM SBJ_入库单明细 WHERE 单号='{0}' AND isdel=1", nv["单号"], nv["仓库"], nv["入库人编号"], nv["入库人"], nv["入库时间"]);
            result = objDB.ExecSqlCommand(SQL);
            if (!result) return false;

            DataTable dt = objDB.ExecSqlForTable(string.Format(@"SELECT 工单号,备件批次,备件,数量,库位,单价,进货单价,子公司 FROM SBJ_入库单明细 WHERE 单号='{0}'", nv["单号"]));
            if (dt.Rows.Count > 0)
            {
                List<string> listSQL = new List<string>();
                foreach (DataRow dr in dt.Rows)
                {
                    //将费用统计信息打为可以修改的状态
                    listSQL.Add(string.Format("UPDATE SCW_工单结算表 SET 是否结算工资=CASE WHEN 结算状态=2 THEN 1 ELSE 0 END,结算状态=CASE WHEN 结算状态=2 THEN 0 WHEN 结算状态=3 THEN 1 ELSE 结算状态 END WHERE 工单号='{0}' AND 结算状态<>0",dr["工单号"]));
                    // Both CASEs read the pre-update 结算状态: 2 becomes 0 with 是否结算工资 1, 3 becomes 1
                    // with 是否结算工资 0, other values are kept. 旧件返还 is set to 2.
                    listSQL.Add(string.Format("UPDATE SGD_工单信息 SET 旧件返还=2,是否结算工资=CASE WHEN 结算状态=2 THEN 1 ELSE 0 END, 结算状态=CASE WHEN 结算状态=2 THEN 0 WHEN 结算状态=3 THEN 1 ELSE 结算状态 END WHERE 工单号='{0}'", dr["工单号"]));

                    // Only registrations below 旧件去向 4 are stamped, so rows already received keep
                    // their first receiver and time.
                    listSQL.Add(string.Format("UPDATE SGD_维修旧件登记 SET 旧件去向=4,仓库接收人编号={1},仓库接收人='{2}',仓库接收时间='{3}' WHERE 工单号='{0}' AND 旧件={4} AND 旧件去向<4", dr["工单号"], nv["入库人编号"], nv["入库人"], nv["入库时间"],dr["备件"]));

                    // On these lines 备件批次 carries the work-order number, which is why it is
                    // matched against 工单号 in the engineer's old-part stock.
                    listSQL.Add(string.Format("UPDATE SCK_工程师旧件库存 SET 库存数量=库存数量-{0} WHERE 工程师编号={1} AND 工单号='{2}' AND 旧件={3}", dr["数量"], nv["申请人编号"], dr["备件批次"], dr["备件"]));
                    // 进货单价 falls back to 单价 when NULL, and 新件单价 is 单价 or NULL; each line becomes a
                    // new stock row with 入库数量 = 库存数量 = 数量.
                    listSQL.Add(string.Format(@"INSERT INTO SCK_旧件库存状况(仓库,备件,工单号,新件单价,进货单价,入库数量,入库时间,库存数量,库位,CorpID,子公司)
                                                VALUES({0},{1},'{2}',{9},{3},{4},GETDATE(),{5},{6},{7},{8})",
                            nv["仓库"],dr["备件"], dr["工单号"], dr["进货单价"] == DBNull.Value ? dr["单价"] : dr["进货单价"], dr["数量"], dr["数量"]
                            , dr["库位"] == DBNull.Value ? "NULL" : dr["库位"].ToString(), corpID, dr["子公司"] == DBNull.Value ? "NULL" : dr["子公司"], dr["单价"] == DBNull.Value ? "NULL" : dr["单价"]));

                }
                result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                if (!result) return false;
                // The balance credit runs only when the receipt has lines.
                result = StaticSqlDbOperator.ExecSqlCommand(Common.EACommonConnStr, string.Format(@"UPDATE SBE_工程师 SET 押金余额=押金余额+{0} WHERE UserID={1}", nv["入库金额"], nv["申请人编号"]));
                if (!result) return false;
            }
            return result;
        }
        /// <summary>
        /// 旧件回收箱点收入库
        /// </summary>
        /// <param name="objDB"></param>
        /// <param name="nv"></param>
        /// <returns></returns>
        public static bool OldPartRecycle_In_Add(DbOperator objDB, NameValueCollection nv)
        {
            // Receives old parts from the recycle box: no engineer stock or balance changes, only
            // registration, usage flags and a new old-part stock row.
            string SQL = "";
            bool result = true;
            int corpID = EaUser.Instance.CorpID;
            SQL = string.Format("UPDATE SBJ_入库单明细 SET mt=1,仓库={1},入库状态=1,入库人编号={2},入库人='{3}',入库时间='{4}' WHERE 单号='{0}';DELETE FROM SBJ_入库单明细 WHERE 单号='{0}' AND isdel=1", nv["单号"], nv["仓库"], nv["入库人编号"], nv["入库人"], nv["入库时间"]);
            result = objDB.ExecSqlCommand(SQL);
            if (!result) return false;

            DataTable dt = objDB.ExecSqlForTable(string.Format(@"SELECT 工单号,备件批次,备件,数量,库位,单价,进货单价,子公司 FROM SBJ_入库单明细 WHERE 单号='{0}'", nv["单号"]));
            if (dt.Rows.Count > 0)
            {
                List<string> listSQL = new List<string>();
                foreach (DataRow dr in dt.Rows)
                {

                    // Must run before the registration update below, because that sets 旧件去向 to 4
                    // and would empty this subquery's 旧件去向<4 filter.
                    listSQL.Add(string.Format("UPDATE SGD_工单配件使用 SET 旧件回收=1 WHERE AI IN(SELECT 新件AI FROM SGD_维修旧件登记 WHERE 工单号='{0}' AND 旧件={1} AND 旧件去向<4)", dr["工单号"], dr["备件"]));
                    listSQL.Add(string.Format("UPDATE SGD_维修旧件登记 SET 旧件去向=4,仓库接收人编号={1},仓库接收人='{2}',仓库接收时间='{3}' WHERE 工单号='{0}' AND 旧件={4} AND 旧件去向<4", dr["工单号"], nv["入库人编号"], nv["入库人"], nv["入库时间"], dr["备件"]));

                    listSQL.Add(string.Format(@"INSERT INTO SCK_旧件库存状况(仓库,备件,工单号,新件单价,进货单价,入库数量,入库时间,库存数量,库位,CorpID,子公司)
                                                VALUES({0},{1},'{2}',{9},{3},{4},GETDATE(),{5},{6},{7},{8})",
                            nv["仓库"], dr["备件"], dr["工单号"], dr["进货单价"] == DBNull.Value ? dr["单价"] : dr["进货单价"], dr["数量"], dr["数量"]
                            , dr["库位"] == DBNull.Value ? "NULL" : dr["库位"].ToString(), corpID, dr["子公司"] == DBNull.Value ? "NULL" : dr["子公司"], dr["单价"] == DBNull.Value ? "NULL" : dr["单价"]));

                }
                result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                if (!result) return false;

            }
            return result;
        }
        /// <summary>
        /// 旧件返库入库（物料仓入库）
        /// </summary>
        /// <param name="objDB"></param>
        /// <param name="nv"></param>
        /// <returns></returns>
        public static bool OldPartReturn_In_Add(DbOperator objDB, NameValueCollection nv)
        {
            string SQL = "";
            bool result = true;
            int corpID = EaUser.Instance.CorpID;
            // Claims the receiver's draft lines; unlike the pick-up receipt, lines come from
            // unsaved drafts rather than an existing document.
            SQL = string.Format("UPDATE SBJ_入库单明细 SET 单号='{0}',仓库={1},入库状态=1,入库人编号={2},入库人='{3}',入库时间='{4}' WHERE 单号 IS NULL AND UserID={2}", nv["单号"], nv["仓库"], nv["入库人编号"], nv["入库人"], nv["入库时间"]);
            result = objDB.ExecSqlCommandForAffectRow(SQL) > 0;
            if (!result) return false;

            DataTable dt = objDB.ExecSqlForTable(string.Format(@"SELECT 工单号,备件批次,库位,申请单号,备件,数量,单价,进货单价,子公司 FROM SBJ_入库单明细 WHERE 单号='{0}'", nv["单号"]));
            if (dt.Rows.Count > 0)
            {
                List<string> listSQL = new List<string>();
                foreach (DataRow dr in dt.Rows)
                {
                    //将费用统计信息打为可以修改的状态
                    listSQL.Add(string.Format("UPDATE SCW_工单结算表 SET 是否结算工资=CASE WHEN 结算状态=2 THEN 1 ELSE 0 END,结算状态=CASE WHEN 结算状态=2 THEN 0 WHEN 结算状态=3 THEN 1 ELSE 结算状态 END WHERE 工单号='{0}' AND 结算状态<>0", dr["工单号"]));
                    listSQL.Add(string.Format("UPDATE SGD_工单信息 SET 旧件返还=2,是否结算工资=CASE WHEN 结算状态=2 THEN 1 ELSE 0 END, 结算状态=CASE WHEN 结算状态=2 THEN 0 WHEN 结算状态=3 THEN 1 ELSE 结算状态 END WHERE 工单号='{0}'", dr["工单号"]));

                    // This registration update has no 旧件 condition, so every unreceived
                    // registration of the work order is stamped.
                    listSQL.Add(string.Format("UPDATE SGD_维修旧件登记 SET 旧件去向=4,仓库接收人编号={1},仓库接收人='{2}',仓库接收时间='{3}' WHERE 工单号='{0}' AND 旧件去向<4", dr["工单号"], nv["入库人编号"], nv["入库人"], nv["入库时间"]));

                    listSQL.Add(string.Format("UPDATE SCK_工程师旧件库存 SET 库存数量=库存数量-{0} WHERE 工程师编号={1} AND 工单号='{2}' AND 旧件={3}", dr["数量"], nv["申请人编号"], dr["备件批次"], dr["备件"]));
                    listSQL.Add(string.Format(@"INSERT INTO SCK_旧件库存状况(仓库,备件,工单号,新件单价,进货单价,入库数量,入库时间,库存数量,库位,CorpID,子公司)
                                                VALUES({0},{1},'{2}',{9},{3},{4},GETDATE(),{5},{6},{7},{8})",
                            nv["仓库"], dr["备件"], dr["工单号"], dr["进货单价"] == DBNull.Value ? dr["单价"] : dr["进货单价"], dr["数量"], dr["数量"]
                            , dr["库位"] == DBNull.Value ? "NULL" : dr["库位"].ToString(), corpID, dr["子公司"] == DBNull.Value ? "NULL" : dr["子公司"], dr["单价"] == DBNull.Value ? "NULL" : dr["单价"]));

                    // The return request is matched by its 单号, by 工单号 carried in 备件批次, and by 旧件.
                    listSQL.Add(string.Format(@"UPDATE SBJ_旧件返库申请 SET 配件状态=2,收货仓库={6},入库人编号={3},入库人='{4}',入库时间='{5}' WHERE 单号='{0}' AND 工单号='{1}' AND 旧件={2}", dr["申请单号"], dr["备件批次"], dr["备件"], nv["入库人编号"], nv["入库人"], nv["入库时间"], nv["仓库"]));
                }
                result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                if (!result) return false;

                result = StaticSqlDbOperator.ExecSqlCommand(Common.EACommonConnStr, string.Format(@"UPDATE SBE_工程师 SET 押金余额=押金余额+{0} WHERE UserID={1}", nv["入库金额"], nv["申请人编号"]));
                if (!result) return false;
            }
            return result;
        }

        /// <summary>
        /// 旧件返库出库（物料仓出库）
        /// </summary>
        /// <param name="objDB"></param>
        /// <param name="nv"></param>
        /// <returns></returns>
        public static bool OldPartReturn_Out_Add(DbOperator objDB, NameValueCollection nv)
        {
            bool result = true;
            string SQL = "";
            int corpID = EaUser.Instance.CorpID;
            // Sends old parts back out: registrations move to 旧件去向 5 and old-part stock falls.
            DataTable dt = objDB.ExecSqlForTable(string.Format("SELECT 仓库,备件批次,备件,数量 FROM SBJ_出库单明细 WHERE 单号='{0}'", nv["单号"]));
            if (dt.Rows.Count > 0)
            {
                SQL = string.Format("UPDATE SBJ_出库单明细 SET mt=1,出库状态=1,出库人编号={1},出库人='{2}',出库时间='{3}' WHERE 单号='{0}';DELETE FROM SBJ_出库单明细 WHERE 单号='{0}' AND isdel=1", nv["单号"], nv["出库人编号"], nv["出库人"], nv["出库时间"]);
                result = objDB.ExecSqlCommand(SQL);
                if (!result) return false;
                // Re-read after isdel rows are deleted so only kept lines count.
                dt = objDB.ExecSqlForTable(string.Format("SELECT 仓库,备件批次,备件,数量 FROM SBJ_出库单明细 WHERE 单号='{0}'", nv["单号"]));

                
                List<string> listSQL = new List<string>();
                foreach (DataRow dr in dt.Rows)
                {
                    // 备件批次 again holds the work-order number; registrations below 5 are stamped
                    // with the issuer.
                    listSQL.Add(string.Format("UPDATE SGD_维修旧件登记 SET 旧件去向=5,返厂人编号={1},返厂人='{2}',返厂时间='{3}' WHERE 工单号='{0}' AND 旧件去向<5", dr["备件批次"], nv["出库人编号"], nv["出库人"], nv["出库时间"], corpID));
                    listSQL.Add(string.Format("UPDATE SCK_旧件库存状况 SET 库存数量=库存数量-{3} WHERE 仓库={0} AND 备件={1} AND 工单号='{2}'", dr["仓库"], dr["备件"], dr["备件批次"], dr["数量"]));
                }
                result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
                if (!result) return false;
            }
            return result;
        }
        public static string BKPartsApply()
        {
            // Submits all pending (配件状态 0) replenishment requests of the current user as one
            // application, if the total fits the user's limit.
            var r = "";
            bool result = true;
            EaUser user = EaUser.Instance;
            DbOperator objDB = DbBridge.GetDbOperator();
            objDB.BeginTrans();
            try
            {
                while (true)
                {
                    // Total 金额 of this user's pending requests.
                    decimal amount = Convert.ToDecimal(objDB.ExecuteScalar(string.Format("SELECT SUM(金额) FROM SBJ_补库配件申请 WHERE 配件状态=0 AND 需求人编号={0}",user.UserID)));
                    // Limit is credit line plus 押金余额 plus 临时额度, each NULL counted as 0, read from
                    // SBE_工程师 by a four-part name.
                    decimal tUanount = Convert.ToDecimal(objDB.ExecuteScalar(string.Format("SELECT ISNULL(备件领用信用额度,0)+ISNULL(押金余额,0)+ISNULL(临时额度,0) FROM LS_EAF.shfw_eaf.dbo.SBE_工程师 WHERE UserID={0}",user.UserID)));
                    // Only a total above the limit is refused: limit 500+200+100 = 800 accepts 800
                    // and refuses 801. The refusal leaves result true, so the empty transaction
                    // commits and the message is returned.
                    if(amount > tUanount) 
                    {
                        r = string.Format("对不起，您的配件申请额度不足，请先交纳配件款或申请临时额度！");
                        break;
                    }
                    DataTable dt= objDB.ExecSqlForTable(string.Format("SELECT AI,金额 FROM SBJ_补库配件申请 WHERE 配件状态=0 AND 需求人编号={0}", user.UserID));
                    // One voucher number is made for all pending rows, so they form one
                    // application.
                    string ID = objDB.GetNewVoucher("SQBK", "SBJ_补库配件申请", "单号", 3, Util.GetVoucherSuf(user), null);
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each row must update exactly; the first row that affects nothing stops
                        // the loop and rolls back the ones before it.
                        result = objDB.ExecSqlCommandForAffectRow(string.Format("UPDATE SBJ_补库配件申请 SET 配件状态=4,单号='{1}',申请时间=GETDATE() WHERE AI={0}",
                            dr["AI"], ID)) > 0;
                        if (!result)
                        {
                            break;
                        }
                    }
                    if (!result)
                    {
                        break;
                    }

                    // The balance falls by the submitted total after all rows are stamped, through
                    // the separate connection.
                    result = StaticSqlDbOperator.ExecSqlCommand(Common.EACommonConnStr, string.Format(@"UPDATE SBE_工程师 SET 押金余额=押金余额-{0} WHERE UserID={1}",amount,user.UserID));
                    if (!result)
                    {
                        break;
                    }

                    break;
                }
            }
            catch
            {
                result = false;
            }
            if (result) objDB.CommitTrans();
            else objDB.RollTrans();
            objDB.Dispose();
            // Any failure replaces the message with a generic one.
            if (!result) r = "提交失败";
            return r;
        }
        public static string NewPartReturnApply()
        {
            // Submits this user's pending new-part return rows under one voucher after checking
            // each against the engineer's batch stock.
            var r = "";
            bool result = true;
            EaUser user = EaUser.Instance;
            DbOperator objDB = DbBridge.GetDbOperator();
            objDB.BeginTrans();
            DataTable dt = objDB.ExecSqlForTable(string.Format("SELECT AI,备件,备件批次,数量,申请人编号 FROM SBJ_新件退料申请 WHERE 配件状态=0 AND 申请人编号={0}", user.UserID));
            string ID = objDB.GetNewVoucher("XJTL", "SBJ_新件退料申请", "单号", 3, Util.GetVoucherSuf(user), null);
            foreach (DataRow dr in dt.Rows)
            {
                // A row asking for more than the engineer holds of that batch stops the submission
                // and rolls back rows already stamped.
                if (Convert.ToInt32(objDB.ExecuteScalar(string.Format("SELECT 库存数量 FROM SCK_工程师新件库存 WHERE 工程师编号={0} AND 备件={1} AND 备件批次='{2}'", dr["申请人编号"], dr["备件"], dr["备件批次"]))) < Convert.ToInt32(dr["数量"]))
                {
                    r = "此批次备件库存不足，不能申请退料！";
                    result = false;
                    break;
                }
                result = objDB.ExecSqlCommandForAffectRow(string.Format("UPDATE SBJ_新件退料申请 SET 配件状态=1,单号='{1}',申请时间=GETDATE() WHERE AI={0}",
                              dr["AI"], ID)) > 0;
                if (!result)
                {
                    break;
                }
            }
            if (result) objDB.CommitTrans();
            else objDB.RollTrans();
            objDB.Dispose();
            // A stock message set in the loop is kept; other failures get the generic text.
            if (!result && string.IsNullOrEmpty(r)) r = "提交失败";
            return r;
        }
        public static string OldPartReturnApply()
        {
            // Stamps all of this user's pending old-part return rows with one new voucher number
            // and 配件状态 1.
            var r = "";
            bool result = true;
            EaUser user = EaUser.Instance;
            DbOperator objDB = DbBridge.GetDbOperator();
            DataTable dt = objDB.ExecSqlForTable(string.Format("SELECT AI FROM SBJ_旧件返库申请 WHERE 配件状态=0 AND 申请人编号={0}", user.UserID));
            string ID = objDB.GetNewVoucher("JJFK", "SBJ_旧件返库申请", "单号", 3, Util.GetVoucherSuf(user), null);
            foreach (DataRow dr in dt.Rows)
            {
                // The loop stops at the first row that updates nothing, and the generic failure
                // text is returned.
                result = objDB.ExecSqlCommandForAffectRow(string.Format("UPDATE SBJ_旧件返库申请 SET 配件状态=1,单号='{1}',申请时间=GETDATE() WHERE AI={0}",
                              dr["AI"], ID)) > 0;
                if (!result)
                {
                    break;
                }
            }
            objDB.Dispose();
            if (!result) r = "提交失败";
            return r;
        }
        public static bool NewPartsStockCheck_Add(DbOperator objDB, NameValueCollection nv)
        {
            string SQL = "";
            bool result = true;
            EaUser user = EaUser.Instance;
            // Claims the user's unassigned count lines for this company; none claimed means
            // failure.
            SQL = string.Format("UPDATE SCK_库存盘点明细 SET 单号='{0}' WHERE 单号 IS NULL AND CorpID={1} AND UserID={2}", nv["单号"],user.CorpID,user.UserID);
            result = objDB.ExecSqlCommandForAffectRow(SQL) > 0;
            if (!result) return false;
            bool b = false;
            // 调整库存 "1" also overwrites stock with the counted figure; any other value changes only
            // 库位.
            if (nv["调整库存"] == "1") b = true;
            List<string> listSQL = new List<string>();
            DataTable dt = objDB.ExecSqlForTable(string.Format("SELECT 仓库,备件,备件批次,盘点库存,库位 FROM SCK_库存盘点明细 WHERE 单号='{0}'", nv["单号"]));
            foreach(DataRow dr in dt.Rows)
            {
                // An empty 库位 becomes NULL. With adjustment, 盘点库存 7 appends ",库存数量=7" to the SET
                // list.
                listSQL.Add(string.Format("UPDATE SCK_备件库存状况 SET 库位={0}{1} WHERE 仓库={2} AND 备件={3} AND 备件批次='{4}'",
                    string.IsNullOrEmpty(dr["库位"].ToString()) ? "NULL" : dr["库位"].ToString(), b?",库存数量="+dr["盘点库存"].ToString():"",dr["仓库"],dr["备件"],dr["备件批次"]));
                // The part total is rebuilt from batch stock, which matters only when quantities
                // were overwritten.
                listSQL.Add(string.Format("UPDATE SBI_备件信息 SET 库存=(SELECT SUM(库存数量) FROM SCK_备件库存状况 WHERE 备件={0} AND CorpID={1}) WHERE ID={0} AND CorpID={1}", dr["备件"], user.CorpID));
            }
            result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
            if (!result) return false;
            return result;
        }

        public static bool OldPartsStockCheck_Add(DbOperator objDB, NameValueCollection nv)
        {
            string SQL = "";
            bool result = true;
            EaUser user = EaUser.Instance;
            // Same claim and 调整库存 rule for old-part counts, keyed by 工单号; there is no part total
            // to rebuild here.
            SQL = string.Format("UPDATE SCK_旧件盘点明细 SET 单号='{0}' WHERE 单号 IS NULL AND CorpID={1} AND UserID={2}", nv["单号"], user.CorpID, user.UserID);
            result = objDB.ExecSqlCommandForAffectRow(SQL) > 0;
            if (!result) return false;
            bool b = false;
            if (nv["调整库存"] == "1") b = true;
            List<string> listSQL = new List<string>();
            DataTable dt = objDB.ExecSqlForTable(string.Format("SELECT 仓库,备件,工单号,盘点库存,库位 FROM SCK_旧件盘点明细 WHERE 单号='{0}'", nv["单号"]));
            foreach (DataRow dr in dt.Rows)
            {
                listSQL.Add(string.Format("UPDATE SCK_旧件库存状况 SET 库位={0}{1} WHERE 仓库={2} AND 备件={3} AND 工单号='{4}'",
                    string.IsNullOrEmpty(dr["库位"].ToString()) ? "NULL" : dr["库位"].ToString(), b ? ",库存数量=" + dr["盘点库存"].ToString() : "", dr["仓库"], dr["备件"], dr["工单号"]));
            }
            result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
            if (!result) return false;
            return result;
        }
        //新件调拨
        public static bool RALVORIANewPartsTransfer_Add(DbOperator objDB, NameValueCollection nv)
        {
            // Moves 数量 of one batch from a source engineer to a target engineer in one call.
            bool result = true;
            List<string> listSQL = new List<string>();
            int corpID = EaUser.Instance.CorpID;

            // The source row is reduced without checking that it exists or holds enough.
            listSQL.Add(string.Format("UPDATE SCK_工程师新件库存 SET 库存数量=库存数量-{3} WHERE 工程师编号={0} AND 备件={1} AND 备件批次='{2}'", nv["源工程师编号"], nv["备件"], nv["备件批次"], nv["数量"]));
            // The target row has 数量 added to 库存数量 only; a new target row starts with 领用数量 = 库存数量 =
            // 数量 and an empty 子公司 becomes NULL.
            listSQL.Add(string.Format(@"IF EXISTS(SELECT 1 FROM SCK_工程师新件库存 WHERE 工程师编号={0} AND 备件={1} AND 备件批次='{2}')
                    UPDATE SCK_工程师新件库存 SET 库存数量=库存数量+{3} WHERE 工程师编号={0} AND 备件={1} AND 备件批次='{2}'
                    ELSE INSERT INTO SCK_工程师新件库存(工程师编号,工程师,备件,备件批次,库存数量,领用时间,领用数量,CorpID,子公司)VALUES({0},'{4}',{1},'{2}',{3},GETDATE(),{3},{5},{6})", nv["目标工程师编号"], nv["备件"], nv["备件批次"], nv["数量"], nv["目标工程师"],corpID,string.IsNullOrEmpty(nv["子公司"])?"NULL":nv["子公司"]));
            result = objDB.ExecSqlCommand(string.Join(";", listSQL.ToArray()));
            if (!result) return false;
            return result;
        }

        //备件押金交退-开始审批
        public static bool RALVORIAPartDeposit_Add(DbOperator objDB, NameValueCollection nv)
        {
            // Type "1" writes 状态 5 into nv itself, so the caller sees it when it saves the record.
            if (nv["交退类型"] == "1")
            {
                nv["状态"] = "5";//交易款不需要进行审批
            }else
            {
                int corpID = EaUser.Instance.CorpID;
                BizPerson bp = CorpCache.Get(corpID).GetBizPerson("PartDepositApproval");
                // A to-do tip is raised only when the approval setting is enabled, tips are on,
                // and at least one person or role is set; otherwise the method succeeds with no
                // tip.
                if (bp.BEnabled && bp.BTip && (!string.IsNullOrEmpty(bp.PersonsID) || !string.IsNullOrEmpty(bp.RolesID)))
                {
                    int tipID = DorraTor.WebAdmin.MsgTip.InsertTip_Some(DorraTor.WebAdmin.MsgTip.TipType.待办事项, corpID, bp.PersonsID, null, bp.RolesID
                , "工程师领用配件款申请 审核", string.Format("{0}[{1}]",(nv["交退类型"] == "1" ?"交配件款": "退配件款"),nv["押金金额"]), "<BIZ>/hdgrid/hdgrid.aspx?fc=CW_PartDepositApproval");

                    // A non-positive tip ID, or a failed update storing it on the record by 单号,
                    // gives false.
                    if (tipID > 0)
                    {
                        if(objDB.ExecSqlCommand(string.Format("UPDATE CW_工程师领用配件押金 SET TipID={0} WHERE 单号='{1}'",tipID,nv["单号"]))) return true;
                    }
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 备件押金交退-驳回
        /// </summary>
        /// <param name="objDB"></param>
        /// <param name="nv"></param>
        /// <param name="keyWhere"></param>
        /// <returns></returns>
        public static bool RALVORIAPartDeposit_Approval(DbOperator objDB, NameValueCollection nv, string keyWhere)
        {
            bool result = true;
            // TipID is read with keyWhere; when present, that message tip is disabled.
            string tipID = objDB.ExecuteScalarForNotNull("SELECT TipID FROM CW_工程师领用配件押金 WHERE " + keyWhere);
            if (!string.IsNullOrEmpty(tipID))
            {
                result= objDB.ExecSqlCommand("UPDATE CO_MsgTip SET Enabled=0 WHERE ID=" + tipID);
                if (!result) return false;
            }
            return true;
        }
        //工程师临时额度申请
        public static bool PartTempAmountApply_Add(DbOperator objDB, NameValueCollection nv)
        {
            // Nothing to add at submission time, so the caller's save proceeds.
            return true;
        }
        public static bool PartTempAmountApply_Audit(DbOperator objDB, NameValueCollection nv, string keyWhere)
        {
            // Sets the engineer's 临时额度 to the approved amount, replacing the old value rather than
            // adding to it.
            bool result = true;
            decimal t = 0;
            DataRow dr = objDB.ExecSqlForDataRow(string.Format("SELECT 工程师编号,申请额度 FROM SBJ_备件领用临时额度申请 WHERE {0}", keyWhere));
            // A form value overrides the stored request, e.g. stored 500 with form 300 sets 300.
            if (!string.IsNullOrEmpty(nv["申请额度"]))t = Convert.ToDecimal(nv["申请额度"]);
            else t = Convert.ToDecimal(dr["申请额度"]);
            result = StaticSqlDbOperator.ExecSqlCommand(Common.EACommonConnStr, string.Format("UPDATE SBE_工程师 SET 临时额度={0} WHERE UserID={1}", t, dr["工程师编号"]));
            if (!result) return false;
            return true;

        }
        /// <summary>
        /// 修改某一列的值（备件库存修正编辑专用）
        /// </summary>
        /// <returns></returns>
        public static int ModiCol_CorrectStock(DbOperator objDB, string fieldName, string fieldValue, string keyWhere)
        {
            // Writes fieldValue into column fieldName of SCK_备件库存状况 within the company, then
            // rebuilds that part's total; returns 0 on success, -1 on failure.
            int corpID = EaUser.Instance.CorpID;
            string SQL = string.Format("UPDATE {0} SET {1}={2} WHERE CorpID={4} AND {3}", "SCK_备件库存状况", fieldName, fieldValue, keyWhere,corpID);
            // The part ID is the first space-separated token of keyWhere with "[备件]=" removed, so
            // keyWhere must begin with it: "[备件]=42 AND [仓库]=3" gives "42".
            string partID = keyWhere.Split(' ')[0].Replace("[备件]=", "");
            SQL += string.Format(";UPDATE SBI_备件信息 SET 库存=(SELECT SUM(库存数量) FROM SCK_备件库存状况 WHERE 备件={0} AND CorpID={1}) WHERE ID={0} AND CorpID={1}",partID,corpID);

            if (objDB.ExecSqlCommand(SQL)) return 0;
            return -1;
        }
        /// <summary>
        /// 修改某一列的值（备件库存按子公司划分-修正编辑专用）
        /// </summary>
        /// <returns></returns>
        public static int ModiCol_CorrectRALVORIAPartSubID(DbOperator objDB, string fieldName, string fieldValue, string keyWhere)
        {
            // Looks up the stock row by keyWhere, then writes fieldValue as 子公司 on every engineer
            // stock row of the same part and batch in the company; returns 1 on success, -1 on
            // failure.
            int corpID = EaUser.Instance.CorpID;
            
            DataRow dr = objDB.ExecSqlForDataRow(string.Format("SELECT 仓库,备件,备件批次,子公司 FROM SCK_备件库存状况 WHERE {0}",keyWhere));
            string SQL =string.Format("UPDATE SCK_工程师新件库存 SET 子公司={0} WHERE 备件={1} AND 备件批次='{2}' AND CorpID={3}",fieldValue,dr["备件"],dr["备件批次"],corpID);

            if (objDB.ExecSqlCommand(SQL)) return 1;
            return -1;
        }

        /// <summary>
        /// 旧件销账
        /// </summary>
        /// <param name="objDB"></param>
        /// <param name="nv"></param>
        /// <returns></returns>
        public static bool OldPartXiaoZhang_Add(DbOperator objDB, NameValueCollection nv)
        {
            // Sets 旧件处理 1 on every usage row carrying this 消账单号.
            return objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单配件使用 SET 旧件处理=1 WHERE 消账单号='{0}'", nv["单号"]));
        }
        public static bool OldPartXiaoZhang_Modi(DbOperator objDB, NameValueCollection nv, string keyWhere)
        {
            // keyWhere names 单号; replacing it targets 消账单号 on the usage table.
            return objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单配件使用 SET 旧件处理=1 WHERE {0}", keyWhere.Replace("单号", "消账单号")));
        }
        public static bool OldPartXiaoZhang_Del(DbOperator objDB, string keyWhere)
        {
            // Undoes the write-off: the number is cleared and 旧件处理 set back to 0 on matching usage
            // rows.
            return objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单配件使用 SET 消账单号=NULL,旧件处理=0 WHERE {0}", keyWhere.Replace("单号", "消账单号")));
        }
    }
}
