/*
 * Serves the OA module's grid pages and save hooks. It records attendance check-ins, builds
 * monthly attendance reports, and tracks which notices a user has read. It also moves
 * office-supply stock for purchases, returns, issues and stock counts, and manages message tips
 * for work plans, summaries, tasks, questions and announcements. Every method is static except
 * ShieldNotice, reads the signed-in user from DorraTor.EaLogin.EaUser.Instance, and builds SQL by
 * string formatting or SqlParameter arrays. Grid fetchers page through GetPagingDataTable and add
 * a column named after the total row count. Save hooks receive a caller's DbOperator, form fields
 * in a NameValueCollection, and an id or key filter, and return false to report failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DorraTor.WebAdmin;
using QUALARA.Components.Database;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Utility;
using InformTool;
using MsgTip = DorraTor.WebAdmin.MsgTip;

namespace DRASANEX.OA.Lib
{
    /// <summary>
    /// Stateless holder of the OA helpers; every member works only on its arguments, the current
    /// EaUser and the database, so nothing is shared between calls except through tables.
    /// </summary>
    public class AjaxInvoke
    {
        /// <summary>
        /// Doubles every single quote so the value can be placed between quotes in a SQL literal,
        /// for example a'b becomes a''b; null passes through as null, which string.Format then
        /// writes as nothing.
        /// </summary>
        private static string SqlText(string s)
        {
            return s == null ? null : s.Replace("'", "''");
        }

        #region ----考勤登记管理

        /// <summary>
        /// Returns today's attendance slots for the current user's shift type, with today's first
        /// 登记时间 per slot from OA_考勤记录 and an 操作 flag that is 1 while the current HH:mm lies between
        /// 起始时间 and 终止时间. The paging arguments are not part of the query.
        /// </summary>
        public static DataTable GetKaoQinRegisterDT(object sqlWhere, object orderBy, object pageSize, object pageIndex)
        {
            DbOperator objDB = DbBridge.GetDbOperator();

            int totalRows = 0;
            DorraTor.EaLogin.EaUser eaUser = DorraTor.EaLogin.EaUser.Instance;

            // Picks the shift type from the user's KQType in ZZ_Person, falling back through
            // ISNULL to the first 排班类型 entry in CO_TypeName2 ordered by s, and lists the distinct
            // 上班日 values set up for it in this company.
            string sqlTypeName = string.Format(@"SELECT DISTINCT 上班日,排班类型,班次 FROM OA_考勤设置 WHERE CorpID={1}
 AND 排班类型=ISNULL((SELECT KQType FROM LS_EAF.hdea_eaf.dbo.ZZ_Person WHERE UserID={0})
,(SELECT TOP 1 i FROM CO_TypeName2 WHERE d={1} AND t='OA_考勤设置' AND f='排班类型' order by s))",
                eaUser.UserID, eaUser.CorpID);
            DataTable typeTB = objDB.ExecSqlForTable(sqlTypeName);

            DataTable resultDT = null;
            // WHERE 0=1 returns the column layout of OA_考勤设置 plus 操作 with no rows, so callers get
            // an empty table of the usual shape instead of null.
            if (typeTB == null || typeTB.Rows.Count == 0)
            {
                resultDT = objDB.ExecSqlForTable("SELECT *,0 AS 操作 FROM OA_考勤设置 WHERE 0=1");
            }
            else
            {
                DataRow[] typeRows = null;

                //默认按照第一个排班方式为准
                string sql = @"select *,(select top 1 登记时间 from OA_考勤记录 
where 登记编号=T.编号 and UserID={0} and DATEDIFF(d,登记时间,getdate())=0 ) as 登记时间
,case when CONVERT(VARCHAR(5),getdate(),8)>=起始时间 and CONVERT(VARCHAR(5),getdate(),8)<=终止时间 then 1
else 0 end as 操作
from OA_考勤设置 T WHERE 上班日={1}
 AND 排班类型={2}";
                // Maps DayOfWeek to a 1–7 scale with Sunday as 7: Monday gives 上班日=1, Sunday gives
                // 上班日=7. A row for today's exact day wins over the fallbacks below.
                typeRows = typeTB.Select("上班日=" + ((int)DateTime.Now.DayOfWeek == 0? 7: Convert.ToInt32(DateTime.Now.DayOfWeek)));
                if (typeRows.Length > 0)
                {
                    // The template's {0} is the user, {1} and {2} come from the matching setting
                    // row; each branch formats the untouched template once, so only one branch's
                    // values end up in the SQL.
                    sql = string.Format(sql, eaUser.UserID, typeRows[0]["上班日"], typeRows[0]["排班类型"]);
                    resultDT = objDB.ExecSqlForTable(sql);
                }
                else
                {
                    // Second choice is the 上班日=8 rows, used only when today is Saturday or Sunday;
                    // on a weekday with no exact match the code goes straight to the 上班日=0 rows.
                    typeRows = typeTB.Select("上班日=8");
                    if (typeRows.Length > 0 && (DateTime.Now.DayOfWeek == DayOfWeek.Saturday || DateTime.Now.DayOfWeek == DayOfWeek.Sunday))
                    {
                        sql = string.Format(sql, eaUser.UserID, typeRows[0]["上班日"], typeRows[0]["排班类型"]);
                        resultDT = objDB.ExecSqlForTable(sql);
                    }
                    else
                    {
                        // 上班日=0 is the last fallback for any day; with no such row an empty table
                        // is returned instead.
                        typeRows = typeTB.Select("上班日=0");
                        if (typeRows.Length > 0)
                        {
                            sql = string.Format(sql, eaUser.UserID, typeRows[0]["上班日"], typeRows[0]["排班类型"]);
                            resultDT = objDB.ExecSqlForTable(sql);
                        }
                        else
                            resultDT = objDB.ExecSqlForTable("SELECT *,0 AS 操作 FROM OA_考勤设置 WHERE 0=1");
                    }
                }
            }

            // The count is carried back as the name of an extra string column, for example 4 rows
            // adds a column called "4"; the other grid fetchers in this class use the same
            // convention.
            totalRows = resultDT.Rows.Count;
            resultDT.Columns.Add(new DataColumn(totalRows.ToString(), Type.GetType("System.String")));

            objDB.Dispose();

            return resultDT;
        }

        /// <summary>
        /// Convenience overload with no photo and no remark; Convert.ToInt32 throws
        /// OverflowException when the id is outside the int range.
        /// </summary>
        public static bool KaoQin_Register(long id)
        {
            return AjaxInvoke.KaoQin_Register(Convert.ToInt32(id), null, null);
        }
        /// <summary>
        /// Records a check-in for setting id for the current user today. It inserts a record the
        /// first time, updates it on later calls, and on the first day of a month may also delete
        /// old photos. The result is true when the insert or update affected at least one row.
        /// </summary>
        public static bool KaoQin_Register(int id, string path, string remark)
        {
            DbOperator DB = DbBridge.GetDbOperator();
            DataRow settingRow = DB.ExecSqlForDataRow(string.Format(@"SELECT * FROM OA_考勤设置 WHERE 编号={0}", id));

            // Only 登记类型 0 and 1 get a violation check; any other value records violation type 0
            // and 0 minutes.
            int regType = Convert.ToInt32(settingRow["登记类型"]), violationType = 0, minutes = 0;
            string regTime = settingRow["规定时间"].ToString();

            //登记类型：0、上班登记，1、下班登记
            //违规类型：0、正常，1、旷工/迟到，2、实到时间不是
            if (regType == 0)
            {//上班登记
                // Compares "HH:mm" strings, which orders times correctly only if 规定时间 is also a
                // zero-padded 24-hour HH:mm; a later clock-in counts as late, an equal one as on
                // time.
                if (DateTime.Now.ToString("HH:mm").CompareTo(regTime) > 0)
                {//旷工/迟到
                    // Minutes late = hour difference × 60 + minute difference; planned 08:30 and a
                    // check-in at 09:15 give (9−8)×60 + (15−30) = 45.
                    violationType = 1; string[] plan = regTime.Split(':'); minutes = (DateTime.Now.Hour - Convert.ToInt32(plan[0])) * 60 + (DateTime.Now.Minute - Convert.ToInt32(plan[1]));
                }
            }
            else if (regType == 1)
            {//下班登记
                // A clock-out before 规定时间 counts as leaving early, and the minutes run the other
                // way; planned 18:00 and a clock-out at 17:40 give (18−17)×60 + (0−40) = 20.
                if (DateTime.Now.ToString("HH:mm").CompareTo(regTime) < 0)
                {//实到时间不是
                    violationType = 2; string[] plan = regTime.Split(':'); minutes = (Convert.ToInt32(plan[0]) - DateTime.Now.Hour) * 60 + (Convert.ToInt32(plan[1]) - DateTime.Now.Minute);
                }
            }

            // Needs a live HttpContext; called outside a web request this line throws.
            string ip = System.Web.HttpContext.Current.Request.UserHostAddress;
            DorraTor.EaLogin.EaUser eaUser = DorraTor.EaLogin.EaUser.Instance;

            string sql = "";
            bool result = true;

            // A record is identified by setting id, user and today's year, month and day, so each
            // slot has at most one record per day from this method.
            sql = @"SELECT 编号 FROM OA_考勤记录 WHERE 登记编号={0} and UserID={1} and 年度={2} AND 月份={3} AND 日期={4}";
            sql = string.Format(sql, id, eaUser.UserID, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

            object obj = DB.ExecuteScalar(sql);
            // A null scalar means no record exists yet for this slot today, so a full record is
            // inserted; a photo path or remark of null is stored as DBNull.
            if (obj == null)
            {
                sql = @"INSERT INTO OA_考勤记录(登记编号,排班类型,班次,登记类型,姓名,年度,月份,日期,登记时间,违规类型,违规分钟数,IP,照片,备注,CorpID,UserID)VALUES(@登记编号,@排班类型,@班次,@登记类型,@姓名,@年度,@月份,@日期,@登记时间,@违规类型,@违规分钟数,@IP,@照片,@备注,@CorpID,@UserID)";
                SqlParameter[] param = { new SqlParameter("@登记编号",id),new SqlParameter("@排班类型",settingRow["排班类型"]),new SqlParameter("@班次",settingRow["班次"]),new SqlParameter("@登记类型",settingRow["登记类型"]),new SqlParameter("@姓名",eaUser.UserName)
                                              , new SqlParameter("@年度",DateTime.Now.Year),new SqlParameter("@月份",DateTime.Now.Month),new SqlParameter("@日期",DateTime.Now.Day)
                                              , new SqlParameter("@登记时间",DateTime.Now),new SqlParameter("@违规类型",violationType),new SqlParameter("@违规分钟数",minutes),new SqlParameter("@IP",ip),new SqlParameter("@照片",(object)path ?? DBNull.Value),new SqlParameter("@备注",(object)remark ?? DBNull.Value)
                                              ,new SqlParameter("@CorpID",eaUser.CorpID),new SqlParameter("@UserID",eaUser.UserID) };

                result = DB.ExecSqlCommandForAffectRow(sql, param) > 0;
            }
            else
            {
                // On a repeat clock-in only the remark and, when given, the photo change, so the
                // first check-in time and its lateness stay. On a repeat clock-out the time,
                // violation, minutes and IP are overwritten, so the last clock-out counts.
                if (regType == 0)
                {
                    // With no path the SQL leaves the stored photo unchanged instead of clearing
                    // it.
                    if (string.IsNullOrEmpty(path))
                        sql = string.Format(@"UPDATE OA_考勤记录 SET 备注=@备注 WHERE 编号={0}", obj);
                    else
                        sql = string.Format(@"UPDATE OA_考勤记录 SET 照片=@照片,备注=@备注 WHERE 编号={0}", obj);

                    SqlParameter[] param = { new SqlParameter("@备注", (object)remark ?? DBNull.Value), new SqlParameter("@照片", (object)path ?? DBNull.Value) };
                    result = DB.ExecSqlCommandForAffectRow(sql, param) > 0;
                }
                else if (regType == 1)
                {
                    if (string.IsNullOrEmpty(path))
                        sql = string.Format(@"UPDATE OA_考勤记录 SET 登记时间=@登记时间,违规类型=@违规类型,违规分钟数=@违规分钟数,IP=@IP,备注=@备注 WHERE 编号={0}", obj);
                    else
                        sql = string.Format(@"UPDATE OA_考勤记录 SET 登记时间=@登记时间,违规类型=@违规类型,违规分钟数=@违规分钟数,IP=@IP,照片=@照片,备注=@备注 WHERE 编号={0}", obj);

                    SqlParameter[] param = { new SqlParameter("@登记时间", DateTime.Now), new SqlParameter("@违规类型", violationType), new SqlParameter("@违规分钟数", minutes), new SqlParameter("@IP", ip), new SqlParameter("@备注", (object)remark ?? DBNull.Value), new SqlParameter("@照片", (object)path ?? DBNull.Value) };
                    result = DB.ExecSqlCommandForAffectRow(sql, param) > 0;
                }
            }
            // The connection is released before photo cleanup, which works only on files.
            DB.Dispose();

            //清除照片
            if (DateTime.Now.Day == 1 && settingRow["登记次序"].ToString() == "1")
            {
                // Every error during cleanup is swallowed, so cleanup can never change the
                // returned result.
                try
                {
                    // Photos are kept per company and per user under
                    // /upload/Kaoqin/{CorpID}/{UserID} in the site root.
                    string dirPath = System.Web.HttpContext.Current.Server.MapPath("/upload/Kaoqin/" + eaUser.CorpID + "/" + eaUser.UserID);
                    // Photo names are expected to be yyyyMMddHHmm.jpg, which sort in time order as
                    // strings; the cutoff is the same format for two months ago, so any file whose
                    // name sorts before it is deleted.
                    string maxfile = DateTime.Now.AddMonths(-2).ToString("yyyyMMddHHmm") + ".jpg";
                    if (System.IO.Directory.Exists(dirPath))
                    {
                        System.IO.DirectoryInfo fdir = new System.IO.DirectoryInfo(dirPath);
                        System.IO.FileInfo[] files = fdir.GetFiles();
                        foreach (System.IO.FileInfo file in files)
                            if (file.Name.CompareTo(maxfile) < 0)
                                System.IO.File.Delete(file.FullName);
                    }
                }
                catch { }
            }

            return result;
        }

        #endregion ----考勤登记管理

        #region ----绩效月报表
        /// <summary>
        /// 公司员工绩效月报表
        /// </summary>
        public static DataTable GetKQStaffMonthlyReportDT(object sqlWhere, object orderBy, object pageSize, object pageIndex)
        {
            // Totals each user's attendance-machine rows per year and month, leaving out rows
            // marked 是否旷工=1. 多出时间 and 少做时间 are both null when 实到 equals 应到, and otherwise only one
            // of them is set. 综合异常时间 is overtime minus (应到 − 实到), and null when that is zero. For
            // example, 应到 160, 实到 150 and overtime 12 give 12 − 10 = 2.
            DbOperator objDB = DbBridge.GetDbOperator();
            int totalRows = 0;

            DorraTor.EaLogin.EaUser eaUser = DorraTor.EaLogin.EaUser.Instance;
            string sql = "";

            string startDay = CorpCache.Get(eaUser.CorpID).GetConfig("OA_KQ_StartDay");
            // With OA_KQ_StartDay "1" rows are grouped by calendar month. With any other value,
            // days from the 26th onward count toward the next month's total (a row on the 27th of
            // March goes to April), and from December 26th on the year also goes up by one.
            if (startDay == "1")
                sql = string.Format(@"SELECT 年份,月份,UserID,姓名
,COUNT(1) AS 工作天数,SUM(应到) AS 应到时间,SUM(实到) AS 实到时间 
,CASE WHEN SUM(实到)>SUM(应到) THEN SUM(实到)-SUM(应到) ELSE NULL END AS 多出时间 
,CASE WHEN SUM(实到)<SUM(应到) THEN SUM(应到)-SUM(实到) ELSE NULL END AS 少做时间 
,ISNULL(SUM(平日加班),0)+ISNULL(SUM(周末加班),0)+ISNULL(SUM(节假日加班),0) AS 加班时间 
,CASE WHEN (ISNULL(SUM(平日加班),0)+ISNULL(SUM(周末加班),0)+ISNULL(SUM(节假日加班),0)-(SUM(应到)-SUM(实到)))<>0 THEN (ISNULL(SUM(平日加班),0)+ISNULL(SUM(周末加班),0)+ISNULL(SUM(节假日加班),0)-(SUM(应到)-SUM(实到))) ELSE NULL END AS 综合异常时间
FROM (SELECT UserID,姓名,YEAR(日期) AS 年份,MONTH(日期) AS 月份,应到,实到,平日加班,周末加班,节假日加班 
FROM OA_深圳中控考勤机数据 WHERE CorpID={0} AND (是否旷工 IS NULL OR 是否旷工=0)) AS T
GROUP BY 年份,月份,UserID,姓名", eaUser.CorpID);
            else
                sql = string.Format(@"SELECT 年份,月份,UserID,姓名
,COUNT(1) AS 工作天数,SUM(应到) AS 应到时间,SUM(实到) AS 实到时间 
,CASE WHEN SUM(实到)>SUM(应到) THEN SUM(实到)-SUM(应到) ELSE NULL END AS 多出时间 
,CASE WHEN SUM(实到)<SUM(应到) THEN SUM(应到)-SUM(实到) ELSE NULL END AS 少做时间 
,ISNULL(SUM(平日加班),0)+ISNULL(SUM(周末加班),0)+ISNULL(SUM(节假日加班),0) AS 加班时间 
,CASE WHEN (ISNULL(SUM(平日加班),0)+ISNULL(SUM(周末加班),0)+ISNULL(SUM(节假日加班),0)-(SUM(应到)-SUM(实到)))<>0 THEN (ISNULL(SUM(平日加班),0)+ISNULL(SUM(周末加班),0)+ISNULL(SUM(节假日加班),0)-(SUM(应到)-SUM(实到))) ELSE NULL END AS 综合异常时间 
FROM (SELECT UserID,姓名
,CASE WHEN MONTH(日期)=12 AND DAY(日期)>=26 THEN YEAR(日期)+1 ELSE YEAR(日期) END AS 年份
,CASE WHEN DAY(日期)>=26 THEN MONTH(日期)+1 ELSE MONTH(日期) END AS 月份
,应到,实到,平日加班,周末加班,节假日加班 FROM OA_深圳中控考勤机数据 WHERE CorpID={0} AND (是否旷工 IS NULL OR 是否旷工=0)) AS T
GROUP BY 年份,月份,UserID,姓名", eaUser.CorpID);

            // The aggregate SQL is passed as the row source, with 年份,月份,UserID as the paging key;
            // the caller's filter and order are applied on top, and totalRows is filled by
            // reference before the count column is added.
            DataTable dtResult = objDB.GetPagingDataTable(sql, "*", "年份,月份,UserID", Convert.ToInt32(pageSize), Convert.ToInt32(pageIndex), sqlWhere.ToString(), orderBy.ToString(), ref totalRows);
            dtResult.Columns.Add(new System.Data.DataColumn(totalRows.ToString(), Type.GetType("System.String")));

            objDB.Dispose();

            return dtResult;
        }
        /// <summary>
        /// 部门考勤月报表
        /// </summary>
        public static DataTable GetKQDeptMonthlyReportDT(object sqlWhere, object orderBy, object pageSize, object pageIndex)
        {
            // Lists each year, month and department that has attendance-machine rows for the
            // current company, one row per combination; the caller's filter, order and page apply
            // through GetPagingDataTable.
            DbOperator objDB = DbBridge.GetDbOperator();
            int totalRows = 0;

            DorraTor.EaLogin.EaUser eaUser = DorraTor.EaLogin.EaUser.Instance;
            string sql = "";

            string startDay = CorpCache.Get(eaUser.CorpID).GetConfig("OA_KQ_StartDay");
            sql = string.Format(@"SELECT 年份,月份,部门 
FROM (SELECT 部门,YEAR(日期) AS 年份,MONTH(日期) AS 月份 FROM OA_深圳中控考勤机数据 WHERE CorpID={0}) AS T
GROUP BY 年份,月份,部门", eaUser.CorpID);

            DataTable dtResult = objDB.GetPagingDataTable(sql, "*", "年份,月份,部门", Convert.ToInt32(pageSize), Convert.ToInt32(pageIndex), sqlWhere.ToString(), orderBy.ToString(), ref totalRows);
            dtResult.Columns.Add(new System.Data.DataColumn(totalRows.ToString(), Type.GetType("System.String")));

            objDB.Dispose();

            return dtResult;
        }

        #endregion
        #region ----工作计划
        /// <summary>
        /// Save hook for work plans. It notifies the supervisor with a message tip and an e-mail,
        /// then stores the tip id on the OA_工作计划 row whose Item equals id. Returns false when the
        /// tip could not be created or the TipID update failed.
        /// </summary>
        public static bool AddWorkPlan(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv, int id)
        {
            string type = "";
            // Type 1, 2 or 3 picks the label used in the tip and mail text; any other value leaves
            // it empty.
            switch (nv["Type"])
            {
                case "1":
                    type = "周计划";
                    break;
                case "2":
                    type = "月计划";
                    break;
                case "3":
                    type = "年计划";
                    break;
                default:
                    break;
            }
            // With no supervisor, or with neither content nor attachment, nothing is sent and the
            // save still counts as successful.
            if (string.IsNullOrEmpty(nv["上级主管"]) || (string.IsNullOrEmpty(nv["计划内容"]) && string.IsNullOrEmpty(nv["附件"])))
                return true;

            // The tip points at the WorkPlanQuery grid filtered by the same Type; a null
            // supervisor number converts to 0 and a non-numeric one throws FormatException.
            int tipKey = MsgTip.InsertTip_One(MsgTip.TipType.Message, Convert.ToInt64(nv["上级主管编号"]), "", string.Format("收到来自{0}的{1}，点击查看...", nv["姓名"], type), SystemRootConfig.UrlTrans(string.Format("<BIZ>/hdgrid/jqqrid.aspx?fc=WorkPlanQuery&type={0}", nv["Type"])));
            if (tipKey > 0)
            {
                // The mail address is read from ZZ_Person on the framework connection; any failure
                // in lookup or sending is swallowed, so mail never blocks storing the tip id.
                try
                {
                    //发邮件
                    string email = QUALARA.Components.Database.StaticSqlDbOperator.ExecuteScalarForNotNull(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr, string.Format(@"SELECT Email FROM dbo.ZZ_Person WHERE UserID={0}", nv["上级主管编号"]));

                    InformTool.Common.SSendEmail(email
                        , string.Format("收到来自{0}的{1}(" + nv["计划日期"] + ")", nv["姓名"], type)
                        , string.Format(@"<div class='jqea_div'>{0}<br><a href='{1}' target='_blank'>{2}</a><br>{3} - {4}</div>", nv["计划内容"], SystemRootConfig.UrlTrans(string.Format("<BIZ>/hdgrid/jqqrid.aspx?fc=WorkPlanQuery&type={0}", nv["Type"])), "点击查看详情...", nv["姓名"], nv["计划日期"]), null, Convert.ToInt32(nv["CorpID"]));
                }
                catch { }

                // Returns true only when the tip exists and its id was written back to the plan
                // row.
                if (objDB.ExecSqlCommand(string.Format(@"UPDATE OA_工作计划 SET TipID={0} WHERE Item={1}", tipKey, id)) == true)
                    return true;
            }
            return false;
        }
        #endregion ----工作计划

        #region ----工作总结
        /// <summary>
        /// Same flow as AddWorkPlan for work summaries: same skip rule on supervisor and content, a
        /// tip pointing at WorkSummaryQuery, mail to the supervisor, TipID stored on OA_工作总结 where
        /// Item equals id.
        /// </summary>
        public static bool AddWorkSummary(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv, int id)
        {
            string type = "";
            switch (nv["Type"])
            {
                case "1":
                    type = "周总结";
                    break;
                case "2":
                    type = "月总结";
                    break;
                case "3":
                    type = "年总结";
                    break;
                default:
                    break;
            }
            if (string.IsNullOrEmpty(nv["上级主管"]) || (string.IsNullOrEmpty(nv["总结内容"]) && string.IsNullOrEmpty(nv["附件"])))
                return true;

            int tipKey = MsgTip.InsertTip_One(MsgTip.TipType.Message, Convert.ToInt64(nv["上级主管编号"]), "", string.Format("收到来自{0}的{1}，点击查看...", nv["姓名"], type), SystemRootConfig.UrlTrans(string.Format("<BIZ>/hdgrid/jqqrid.aspx?fc=WorkSummaryQuery&type={0}", nv["Type"])));
            if (tipKey > 0)
            {
                try
                {
                    string email = QUALARA.Components.Database.StaticSqlDbOperator.ExecuteScalarForNotNull(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr, string.Format(@"SELECT Email FROM dbo.ZZ_Person WHERE UserID={0}", nv["上级主管编号"]));

                    InformTool.Common.SSendEmail(email
                        , string.Format("收到来自{0}的{1}(" + nv["总结日期"] + ")", nv["姓名"], type)
                        , string.Format(@"<div class='jqea_div'>{0}<br><a href='{1}' target='_blank'>{2}</a><br>{3} - {4}</div>", nv["总结内容"], SystemRootConfig.UrlTrans(string.Format("<BIZ>/hdgrid/jqqrid.aspx?fc=WorkSummaryQuery&type={0}", nv["Type"])), "点击查看详情...", nv["姓名"], nv["总结日期"]), null, Convert.ToInt32(nv["CorpID"]));
                }
                catch { }

                if (objDB.ExecSqlCommand(string.Format(@"UPDATE OA_工作总结 SET TipID={0} WHERE Item={1}", tipKey, id)) == true)
                    return true;
            }
            return false;
        }

        #endregion ----工作总结

        #region ----通知书

        /// <summary>
        /// Returns a page of the current user's unread notices from CO_SMS, with Item as the paging
        /// key.
        /// </summary>
        public static DataTable GetSMS_Unread(object sqlWhere, object orderBy, object pageSize, object pageIndex)
        {
            DbOperator objDB = DbBridge.GetDbOperator();

            int totalRows = 0;
            DorraTor.EaLogin.EaUser eaUser = DorraTor.EaLogin.EaUser.Instance;

            List<string> groupCodes = BizUserGroup.GetGroupsOfUser(eaUser.UserID);
            List<string> containsGrouCodes = new List<string>();
            // Each group the user belongs to becomes a CHARINDEX test on 接收对象, and the tests are
            // joined with OR below.
            foreach (string s in groupCodes)
                containsGrouCodes.Add(string.Format("CHARINDEX('{0}',接收对象)>0", s));
            // 对象类型 decides the audience: 0 everyone, 1 when the department code occurs in 接收对象, 2
            // when any of the user's group codes occurs, 3 when the user id occurs. Only State=1
            // notices with no CO_SMSRead row for this user are unread. A user in no group gets
            // 1=1, so every type-2 notice matches.
            string swhere = string.Format(@"State=1 AND Item NOT IN(SELECT ID FROM CO_SMSRead WHERE UserID={2}) AND (对象类型=0 OR (对象类型=1 AND CHARINDEX('{0}',接收对象)>0) OR (对象类型=2 AND ({1})) OR (对象类型=3 AND  CHARINDEX('{2}',接收对象)>0))",
                DorraTor.EaLogin.EaUser.Instance.DepartmentCode, containsGrouCodes.Count == 0 ? "1=1" : string.Join(" OR ", containsGrouCodes.ToArray()), eaUser.UserID);

            // The caller's filter, if any, is kept and joined to the visibility filter with AND.
            if (string.IsNullOrEmpty(sqlWhere.ToString()))
                sqlWhere = swhere;
            else
                sqlWhere += " AND " + swhere;

            DataTable resultDT = objDB.GetPagingDataTable("CO_SMS", "*", "Item", Convert.ToInt32(pageSize), Convert.ToInt32(pageIndex), sqlWhere.ToString(), orderBy.ToString(), ref totalRows);
            resultDT.Columns.Add(new DataColumn(totalRows.ToString(), Type.GetType("System.String")));

            objDB.Dispose();

            return resultDT;
        }

        /// <summary>
        /// Like GetSMS_Unread but includes notices already read, and adds a BRead column to each
        /// row.
        /// </summary>
        public static DataTable GetSMS_AllReceived(object sqlWhere, object orderBy, object pageSize, object pageIndex)
        {
            DbOperator objDB = DbBridge.GetDbOperator();

            int totalRows = 0;
            DorraTor.EaLogin.EaUser eaUser = DorraTor.EaLogin.EaUser.Instance;

            List<string> groupCodes = BizUserGroup.GetGroupsOfUser(eaUser.UserID);
            List<string> containsGrouCodes = new List<string>();
            foreach (string s in groupCodes)
                containsGrouCodes.Add(string.Format("CHARINDEX('{0}',接收对象)>0", s));
            string swhere = string.Format(@"State=1 AND (对象类型=0 OR (对象类型=1 AND CHARINDEX('{0}',接收对象)>0) OR (对象类型=2 AND ({1})) OR (对象类型=3 AND  CHARINDEX('{2}',接收对象)>0))",
                DorraTor.EaLogin.EaUser.Instance.DepartmentCode, containsGrouCodes.Count == 0? "1=1": string.Join(" OR ", containsGrouCodes.ToArray()), eaUser.UserID);

            if (string.IsNullOrEmpty(sqlWhere.ToString()))
                sqlWhere = swhere;
            else
                sqlWhere += " AND " + swhere;

            // BRead is 1 when a CO_SMSRead row exists for this notice and user, and 0 through
            // ISNULL otherwise.
            string pageField=string.Format("*, ISNULL((SELECT TOP 1 1 FROM dbo.CO_SMSRead WHERE ID = Item AND UserID={0}), 0) AS BRead",eaUser.UserID);

            DataTable resultDT = objDB.GetPagingDataTable("CO_SMS", pageField, "Item", Convert.ToInt32(pageSize), Convert.ToInt32(pageIndex), sqlWhere.ToString(), orderBy.ToString(), ref totalRows);
            resultDT.Columns.Add(new DataColumn(totalRows.ToString(), Type.GetType("System.String")));

            objDB.Dispose();

            return resultDT;
        }

        /// <summary>
        /// Returns every non-deleted notice the user may see under the same audience rules, plus
        /// every non-deleted notice whose UserID is the current user, whatever its State.
        /// </summary>
        public static DataTable GetSMS_All(object sqlWhere, object orderBy, object pageSize, object pageIndex)
        {
            DbOperator objDB = DbBridge.GetDbOperator();

            int totalRows = 0;
            DorraTor.EaLogin.EaUser eaUser = DorraTor.EaLogin.EaUser.Instance;

            List<string> groupCodes = BizUserGroup.GetGroupsOfUser(eaUser.UserID);
            List<string> containsGrouCodes = new List<string>();
            foreach (string s in groupCodes)
                containsGrouCodes.Add(string.Format("CHARINDEX('{0}',接收对象)>0", s));
            string swhere = string.Format(@"isdel=0 AND ((State=1 AND (对象类型=0 OR (对象类型=1 AND CHARINDEX('{0}',接收对象)>0) OR (对象类型=2 AND ({1})) OR (对象类型=3 AND  CHARINDEX('{2}',接收对象)>0))) OR UserID={2})",
                DorraTor.EaLogin.EaUser.Instance.DepartmentCode, containsGrouCodes.Count == 0 ? "1=1" : string.Join(" OR ", containsGrouCodes.ToArray()), eaUser.UserID);

            if (string.IsNullOrEmpty(sqlWhere.ToString()))
                sqlWhere = swhere;
            else
                sqlWhere += " AND " + swhere;
            DataTable resultDT = objDB.GetPagingDataTable("CO_SMS", "*", "Item", Convert.ToInt32(pageSize), Convert.ToInt32(pageIndex), sqlWhere.ToString(), orderBy.ToString(), ref totalRows);
            resultDT.Columns.Add(new DataColumn(totalRows.ToString(), Type.GetType("System.String")));

            objDB.Dispose();

            return resultDT;
        }

        /// <summary>
        /// Marks every notice the user currently sees as unread (the same filter as GetSMS_Unread)
        /// by adding one CO_SMSRead row per notice with the current time. It runs one INSERT per
        /// row and returns true whenever it finishes.
        /// </summary>
        public static bool SetSMSForRead()
        {
            DbOperator objDB = DbBridge.GetDbOperator();

            DorraTor.EaLogin.EaUser eaUser = DorraTor.EaLogin.EaUser.Instance;
            List<string> groupCodes = BizUserGroup.GetGroupsOfUser(eaUser.UserID);
            List<string> containsGrouCodes = new List<string>();
            foreach (string s in groupCodes)
                containsGrouCodes.Add(string.Format("CHARINDEX('{0}',接收对象)>0", s));
            string swhere = string.Format(@"State=1 AND Item NOT IN(SELECT ID FROM CO_SMSRead WHERE UserID={2}) AND (对象类型=0 OR (对象类型=1 AND CHARINDEX('{0}',接收对象)>0) OR (对象类型=2 AND ({1})) OR (对象类型=3 AND  CHARINDEX('{2}',接收对象)>0))",
                DorraTor.EaLogin.EaUser.Instance.DepartmentCode, containsGrouCodes.Count == 0 ? "1=1" : string.Join(" OR ", containsGrouCodes.ToArray()), eaUser.UserID);

            DataTable dt = objDB.ExecSqlForTable(string.Format("SELECT Item fROM CO_SMS WHERE {0}", swhere));
            foreach (DataRow DR in dt.Rows)
            {
                objDB.ExecSqlCommand(string.Format(@"INSERT INTO CO_SMSRead(ID,UserID,ViewTime)VALUES({0},{1},'{2}')",
                    DR["Item"], eaUser.UserID, DateTime.Now.ToString()));
            }

            objDB.Dispose();

            return true;
        }

        /// <summary>
        /// Adds a single read mark for the given notice and the current user through the static
        /// operator's default connection, and reports true without looking at the command's result.
        /// </summary>
        public static bool SetOneSMSForRead(long item)
        {
            DorraTor.EaLogin.EaUser eaUser = DorraTor.EaLogin.EaUser.Instance;
            StaticSqlDbOperator.ExecSqlCommand(string.Format(@"INSERT INTO CO_SMSRead(ID,UserID,ViewTime)VALUES({0},{1},'{2}')",
                item, eaUser.UserID, DateTime.Now.ToString()));

            return true;
        }

        /// <summary>
        /// Items are separated by ';' and each part that fails long.TryParse is skipped; "5;7;;x"
        /// adds read marks for 5 and 7 only.
        /// </summary>
        public static bool SetOnesSMSForRead(string items)
        {
            DbOperator objDB = DbBridge.GetDbOperator();

            DorraTor.EaLogin.EaUser eaUser = DorraTor.EaLogin.EaUser.Instance;
            long userid = eaUser.UserID;
            foreach (string item in items.Split(';'))
            {
                long itemId;
                if (!long.TryParse(item, out itemId))
                    continue;
                objDB.ExecSqlCommand(string.Format(@"INSERT INTO CO_SMSRead(ID,UserID,ViewTime)VALUES({0},{1},'{2}')",
                    itemId, userid, DateTime.Now.ToString()));
            }

            objDB.Dispose();

            return true;
        }

        #endregion

        #region ----待办事宜
        public static bool ToDoThingNew(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv, int id)
        {
            //提醒管理
            if (string.IsNullOrEmpty(nv["提醒时间"]))
                return true;

            DataService.DataServiceHandle.AddRemindTime("todo", Convert.ToDateTime(nv["提醒时间"]));
            return true;
        }
        /// <summary>
        /// Save hook run when a to-do item is changed; keyWhere selects the OA_待办事宜 row, and its 编号
        /// ties it to CO_MsgTip rows with Type=2 and IFunc=3.
        /// </summary>
        public static bool ToDoThingEnd(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv, string keyWhere)
        {
            string value = "";
            // Status 2 or 4 disables the item's tips and stops here, so a reminder time on a
            // finished item is never looked at.
            if (nv["状态"] == "2" || nv["状态"] == "4")
            {
                value = objDB.ExecuteScalarForNotNull("SELECT 编号 FROM OA_待办事宜 WHERE " + keyWhere);
                StaticSqlDbOperator.ExecSqlCommand(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr, string.Format(@"UPDATE CO_MsgTip SET Enabled=0 WHERE Type=2 AND IFunc=3 AND IKeyValue={0}", value));
                return true;
            }
            // For other statuses with a reminder time, the item's existing tip rows are deleted;
            // with no reminder time nothing changes.
            if (string.IsNullOrEmpty(nv["提醒时间"]))
                return true;

            value = objDB.ExecuteScalarForNotNull("SELECT 编号 FROM OA_待办事宜 WHERE " + keyWhere);
            StaticSqlDbOperator.ExecSqlCommand(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr, string.Format(@"DELETE FROM CO_MsgTip WHERE Type=2 AND IFunc=3 AND IKeyValue={0}", value));
            return true;
        }
        #endregion ----待办事宜

        #region ----办公用品道管理
        /// <summary>
        /// Save hook for a new office-supply item. It copies a non-zero 期初库存 into OAB_用品库存状况,
        /// updating the existing row for this 用品编号 or inserting one. A missing or "0" opening stock
        /// leaves stock untouched and returns true.
        /// </summary>
        public static bool OfficeS_Add(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv)
        {
            string sqlCmd = "";
            bool bResult = true;
            DorraTor.EaLogin.EaUser eaUser = DorraTor.EaLogin.EaUser.Instance;

            if (!string.IsNullOrEmpty(nv["期初库存"]) && nv["期初库存"] != "0")
            {
                // On update both 入库数量 and 期初数量 are set to the opening value, and 库存数量 is left
                // alone; on insert all three start at that value.
                sqlCmd = @"IF EXISTS(SELECT 1 FROM OAB_用品库存状况 WHERE 用品编号=@用品编号)
                                UPDATE OAB_用品库存状况 SET 入库数量=@数量,期初数量=@数量 WHERE 用品编号=@用品编号 ELSE 
                                INSERT INTO OAB_用品库存状况(用品编号,用品名称,进货单价,入库数量,入库时间,库存数量,期初数量,CorpID)VALUES(@用品编号,@用品名称,@进货单价,@数量,GETDATE(),@数量,@数量,@CorpID)";
                SqlParameter[] param = { new SqlParameter("@用品编号", (object)nv["ID"] ?? DBNull.Value), new SqlParameter("@数量", nv["期初库存"]), new SqlParameter("@用品名称", (object)nv["名称"] ?? DBNull.Value), new SqlParameter("@进货单价", (object)nv["进货价"] ?? DBNull.Value), new SqlParameter("@CorpID", eaUser.CorpID) };
                // False when the upsert affected no rows.
                bResult = objDB.ExecSqlCommandForAffectRow(sqlCmd, param) > 0;
                if(!bResult)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Save hook for an edited item. It shifts 入库数量 and 库存数量 by the new 期初库存 minus the 期初库存
        /// read from OAB_办公用品信息. If the stock row is missing, it is inserted with the new value.
        /// For example, a read value of 10 and a form value of 15 add 5 to both columns.
        /// </summary>
        public static bool OfficeS_Modi(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv, string keyWhere)
        {
            string sqlCmd = "";
            bool bResult = true;
            DorraTor.EaLogin.EaUser eaUser = DorraTor.EaLogin.EaUser.Instance;
            DataRow DR;

            if (!string.IsNullOrEmpty(nv["期初库存"]))
            {
                // keyWhere selects the item row; with no match there is nothing to adjust and the
                // hook reports failure.
                DR=objDB.ExecSqlForDataRow(string.Format(@"SELECT ID,名称,进货价,期初库存 FROM OAB_办公用品信息 WHERE {0}", keyWhere));
                if(DR==null)
                    return false;

                // Name and price fall back to the stored values only when the form field is absent
                // (null); an empty string is used as given.
                sqlCmd = string.Format(  @"IF EXISTS(SELECT 1 FROM OAB_用品库存状况 WHERE 用品编号={0})
                                UPDATE OAB_用品库存状况 SET 用品名称='{2}',进货单价={3},入库数量=入库数量+{1}-{5},库存数量=库存数量+{1}-{5},期初数量={1} WHERE 用品编号={0} ELSE 
                                INSERT INTO OAB_用品库存状况(用品编号,用品名称,进货单价,入库数量,入库时间,库存数量,期初数量,CorpID)VALUES({0},'{2}',{3},{1},GETDATE(),{1},{1},{4})"
                    , DR["ID"], nv["期初库存"], nv["名称"] ?? DR["名称"], nv["进货价"] ?? DR["进货价"], eaUser.CorpID, DR["期初库存"]);
                bResult = objDB.ExecSqlCommand(sqlCmd);
                if(!bResult)
                    return false;
            }
            return true;
        }

        //入库
        public static bool OfficeS_BuyIn_Add(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv)
        {
            string sqlCmd = "";
            bool bResult = true;
            DorraTor.EaLogin.EaUser eaUser = DorraTor.EaLogin.EaUser.Instance;

            if (nv["直接入库"] == "1")
            {
                //修改状态
                sqlCmd += string.Format(@"UPDATE OAB_用品入库单 SET 入库状态=1 WHERE 单号='{0}';UPDATE OAB_用品入库单明细 SET 入库状态=1 WHERE 单号='{0}'", SqlText(nv["单号"]));
                bResult = objDB.ExecSqlCommand(sqlCmd);
                if (!bResult)
                    return false;

                //修改库存
                DataTable DT = objDB.ExecSqlForTable(string.Format(@"SELECT 用品编号,用品名称,数量,单价 FROM OAB_用品入库单明细 WHERE 单号='{0}'", SqlText(nv["单号"])));
                DataRow DR;
                List<string> allCmd = new List<string>();
                foreach (DataRow DRItem in DT.Rows)
                {
                    DR = DRItem;
                    // For each detail line the quantity is added to 库存数量 and 入库数量, and the name,
                    // unit price, time and supplier are refreshed; a missing stock row is
                    // inserted. An empty supplier is written as SQL NULL.
                    allCmd.Add(string.Format(@"IF EXISTS(SELECT 1 FROM OAB_用品库存状况 WHERE 用品编号={0})
                                UPDATE OAB_用品库存状况 SET 库存数量=库存数量+{1},用品名称='{2}',进货单价={3},入库数量=入库数量+{1},入库时间='{4}',供货商={5} WHERE 用品编号={0} ELSE 
                                INSERT INTO OAB_用品库存状况(用品编号,用品名称,进货单价,入库数量,入库时间,库存数量,供货商,CorpID)VALUES({0},'{2}',{3},{1},'{4}',{1},{5},{6})"
                    , DR["用品编号"], DR["数量"],DR["用品名称"], DR["单价"], DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), string.IsNullOrEmpty(nv["供货商"]) ? "NULL": "'"+SqlText(nv["供货商"])+"'",eaUser.CorpID));

                    // Each item's 库存 in OAB_办公用品信息 is recomputed as the sum of its stock rows,
                    // after the upsert in the same batch, so it reflects the new quantity.
                    allCmd.Add(string.Format(@"UPDATE OAB_办公用品信息 SET 库存=(SELECT SUM(库存数量) FROM OAB_用品库存状况 WHERE 用品编号={0}) WHERE ID={0}", DR["用品编号"]));
                }

                // All per-line statements run as one ';'-joined batch; false when the operator
                // reports failure.
                bResult = objDB.ExecSqlCommand(string.Join(";", allCmd.ToArray()));
                if (!bResult)
                    return false;
            }

            return bResult;
        }

        /// <summary>
        /// Save hook for confirming a goods-received document selected by keyWhere. It marks header
        /// and details received, records who received it and when, then adds each detail quantity
        /// to stock as OfficeS_BuyIn_Add does, without touching the supplier. keyWhere is applied
        /// to both the header table and the detail table.
        /// </summary>
        public static bool OfficeS_BuyIn_Modi(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv, string keyWhere)
        {
            bool bResult = true;
            string sqlCmd = "";
            DorraTor.EaLogin.EaUser eaUser = DorraTor.EaLogin.EaUser.Instance;

            sqlCmd += string.Format(@"UPDATE OAB_用品入库单 SET 入库状态=1,入库人编号={1},入库人='{2}',入库时间='{3}' WHERE {0};UPDATE OAB_用品入库单明细 SET 入库状态=1 WHERE {0}"
                , keyWhere, eaUser.UserID, eaUser.UserName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            bResult = objDB.ExecSqlCommand(sqlCmd);
            if (!bResult)
                return false;

            //修改库存
            DataTable DT = objDB.ExecSqlForTable(string.Format(@"SELECT 用品编号,用品名称,数量,单价 FROM OAB_用品入库单明细 WHERE {0}", keyWhere));
            DataRow DR;
            List<string> allCmd = new List<string>();
            foreach (DataRow DRItem in DT.Rows)
            {
                DR = DRItem;
                allCmd.Add(string.Format(@"IF EXISTS(SELECT 1 FROM OAB_用品库存状况 WHERE 用品编号={0})
                                UPDATE OAB_用品库存状况 SET 库存数量=库存数量+{1},用品名称='{2}',进货单价={3},入库数量=入库数量+{1},入库时间='{4}' WHERE 用品编号={0} ELSE 
                                INSERT INTO OAB_用品库存状况(用品编号,用品名称,进货单价,入库数量,入库时间,库存数量,CorpID)VALUES({0},'{2}',{3},{1},'{4}',{1},{5})"
                    , DR["用品编号"], DR["数量"],DR["用品名称"], DR["单价"], DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),eaUser.CorpID));

                allCmd.Add(string.Format(@"UPDATE OAB_办公用品信息 SET 库存=(SELECT SUM(库存数量) FROM OAB_用品库存状况 WHERE 用品编号={0}) WHERE ID={0}", DR["用品编号"]));
            }

            bResult = objDB.ExecSqlCommand(string.Join(";", allCmd.ToArray()));
            if (!bResult)
                return false;

            return bResult;
        }

        /// <summary>
        /// Deletes the document's detail lines only; stock quantities are not changed here.
        /// </summary>
        public static bool OfficeS_BuyIn_Del(DbOperator objDB, string keyWhere)
        {
            return objDB.ExecSqlCommand(string.Format(@"DELETE FROM OAB_用品入库单明细 WHERE {0}", keyWhere));
        }

        //退货
        public static bool OfficeS_BuyReturn_Add(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv)
        {
            string sqlCmd = "";
            bool bResult = true;

            sqlCmd = string.Format(@"UPDATE OAB_用品出库单明细 SET 出库状态=1 WHERE 单号='{0}'", nv["单号"]);
            bResult = objDB.ExecSqlCommand(sqlCmd);
            if (!bResult)
                return false;

            //修改库存
            DataTable DT = objDB.ExecSqlForTable(string.Format(@"SELECT 用品编号,数量 FROM OAB_用品出库单明细 WHERE 单号='{0}'", nv["单号"]));
            if (DT.Rows.Count == 0)
                return false;

            if (DT.Rows.Count > 0)
            {
                DataRow DR;
                List<string> allCmd = new List<string>();
                foreach (DataRow DRItem in DT.Rows)
                {
                    DR = DRItem;
                    allCmd.Add(string.Format(@"UPDATE OAB_用品库存状况 SET 库存数量=库存数量-{1} WHERE 用品编号={0}", DR["用品编号"], DR["数量"]));
                    allCmd.Add(string.Format(@"UPDATE OAB_办公用品信息 SET 库存=(SELECT SUM(库存数量) FROM OAB_用品库存状况 WHERE 用品编号={0}) WHERE ID={0}", DR["用品编号"]));
                }

                bResult = objDB.ExecSqlCommand(string.Join(";", allCmd.ToArray()));
                if (!bResult)
                    return false;
            }

            return bResult;
        }

        public static bool OfficeS_BuyReturn_Modi(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv, string keyWhere)
        {
            return true;
        }

        /// <summary>
        /// Undoes a purchase return: adds each detail quantity back to stock, recomputes 库存, then
        /// deletes the detail lines. With no matching lines nothing is changed and true is
        /// returned.
        /// </summary>
        public static bool OfficeS_BuyReturn_Del(DbOperator objDB, string keyWhere)
        {
            bool bResult = true;
            string sqlCmd = "";

            //修改库存
            DataTable DT = objDB.ExecSqlForTable(string.Format(@"SELECT 用品编号,数量 FROM OAB_用品出库单明细 WHERE {0}", keyWhere));

            if (DT.Rows.Count > 0)
            {
                DataRow DR;
                List<string> allCmd = new List<string>();
                foreach (DataRow DRItem in DT.Rows)
                {
                    DR = DRItem;
                    allCmd.Add(string.Format(@"UPDATE OAB_用品库存状况 SET 库存数量=库存数量+{1} WHERE 用品编号={0}", DR["用品编号"], DR["数量"]));
                    allCmd.Add(string.Format(@"UPDATE OAB_办公用品信息 SET 库存=(SELECT SUM(库存数量) FROM OAB_用品库存状况 WHERE 用品编号={0}) WHERE ID={0}", DR["用品编号"]));
                }

                bResult = objDB.ExecSqlCommand(string.Join(";", allCmd.ToArray()));
                if (!bResult)
                    return false;

                sqlCmd = string.Format(@"DELETE FROM OAB_用品出库单明细 WHERE {0}", keyWhere);
                bResult = objDB.ExecSqlCommand(sqlCmd);
                if (!bResult)
                    return false;
            }
            return bResult;
        }

        //领用
        public static bool OfficeS_UseOut_Add(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv)
        {
            string sqlCmd = "";
            bool bResult = true;
            DorraTor.EaLogin.EaUser eaUser = DorraTor.EaLogin.EaUser.Instance;

            sqlCmd = string.Format(@"UPDATE OAB_用品出库单明细 SET 出库状态=1 WHERE 单号='{0}'", nv["单号"]);
            bResult = objDB.ExecSqlCommand(sqlCmd);
            if (!bResult)
                return false;

            //修改库存
            DataTable DT = objDB.ExecSqlForTable(string.Format(@"SELECT 用品编号,数量 FROM OAB_用品出库单明细 WHERE 单号='{0}'", nv["单号"]));
            if (DT.Rows.Count == 0)
                return false;

            if (DT.Rows.Count > 0)
            {
                DataRow DR;
                List<string> allCmd = new List<string>();
                foreach (DataRow DRItem in DT.Rows)
                {
                    DR = DRItem;
                    allCmd.Add(string.Format(@"UPDATE OAB_用品库存状况 SET 库存数量=库存数量-{1} WHERE 用品编号={0}", DR["用品编号"], DR["数量"]));
                    allCmd.Add(string.Format(@"UPDATE OAB_办公用品信息 SET 库存=(SELECT SUM(库存数量) FROM OAB_用品库存状况 WHERE 用品编号={0}),用量=用量+{1} WHERE ID={0}", DR["用品编号"], DR["数量"]));
                }

                bResult = objDB.ExecSqlCommand(string.Join(";", allCmd.ToArray()));
                if (!bResult)
                    return false;
            }

            return bResult;
        }

        public static bool OfficeS_UseOut_Modi(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv, string keyWhere)
        {
            return true;
        }

        /// <summary>
        /// Undoes an issue: adds each quantity back to stock, takes it off 用量, and only then
        /// deletes the detail lines, since the lines are needed to know the amounts.
        /// </summary>
        public static bool OfficeS_UseOut_Del(DbOperator objDB, string keyWhere)
        {
            bool bResult = true;
            string sqlCmd = "";

            //修改库存
            DataTable DT = objDB.ExecSqlForTable(string.Format(@"SELECT 用品编号,数量 FROM OAB_用品出库单明细 WHERE {0}", keyWhere));

            if (DT.Rows.Count > 0)
            {
                DataRow DR;
                List<string> allCmd = new List<string>();
                foreach (DataRow DRItem in DT.Rows)
                {
                    DR = DRItem;
                    allCmd.Add(string.Format(@"UPDATE OAB_用品库存状况 SET 库存数量=库存数量+{1} WHERE 用品编号={0}", DR["用品编号"], DR["数量"]));
                    allCmd.Add(string.Format(@"UPDATE OAB_办公用品信息 SET 库存=(SELECT SUM(库存数量) FROM OAB_用品库存状况 WHERE 用品编号={0}),用量=用量-{1} WHERE ID={0}", DR["用品编号"], DR["数量"]));
                }

                bResult = objDB.ExecSqlCommand(string.Join(";", allCmd.ToArray()));
                if(!bResult)
                    return false;
                sqlCmd = string.Format(@"DELETE FROM OAB_用品出库单明细 WHERE {0}", keyWhere);
                bResult = objDB.ExecSqlCommand(sqlCmd);
                if (!bResult)
                    return false;
            }
            return bResult;
        }

        //退回
        public static bool OfficeS_UseReturn_Add(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv)
        {
            string sqlCmd = "";
            bool bResult = true;

            sqlCmd = string.Format(@"UPDATE OAB_用品入库单明细 SET 入库状态=1 WHERE 单号='{0}'", nv["单号"]);
            bResult = objDB.ExecSqlCommand(sqlCmd);
            if (!bResult)
                return false;

            //修改库存
            DataTable DT = objDB.ExecSqlForTable(string.Format(@"SELECT 用品编号,用品名称,数量 FROM OAB_用品入库单明细 WHERE 单号='{0}'", nv["单号"]));
            if (DT.Rows.Count == 0)
                return false;

            if (DT.Rows.Count > 0)
            {
                DataRow DR;
                List<string> allCmd = new List<string>();
                foreach (DataRow DRItem in DT.Rows)
                {
                    DR = DRItem;
                    allCmd.Add(string.Format(@"UPDATE OAB_用品库存状况 SET 库存数量=库存数量+{1} WHERE 用品编号={0}", DR["用品编号"], DR["数量"]));
                    allCmd.Add(string.Format(@"UPDATE OAB_办公用品信息 SET 库存=(SELECT SUM(库存数量) FROM OAB_用品库存状况 WHERE 用品编号={0}),用量=用量-{1} WHERE ID={0}", DR["用品编号"], DR["数量"]));
                }

                bResult = objDB.ExecSqlCommand(string.Join(";", allCmd.ToArray()));
                if (!bResult)
                    return false;
            }

            return bResult;
        }

        public static bool OfficeS_UseReturn_Modi(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv, string keyWhere)
        {
            return true;
        }

        /// <summary>
        /// Undoes a return: subtracts the quantities from stock again, adds them back to 用量, then
        /// deletes the incoming detail lines.
        /// </summary>
        public static bool OfficeS_UseReturn_Del(DbOperator objDB, string keyWhere)
        {
            bool bResult = true;
            string sqlCmd = "";

            //修改库存
            DataTable DT = objDB.ExecSqlForTable(string.Format(@"SELECT 用品编号,数量 FROM OAB_用品入库单明细 WHERE {0}", keyWhere));

            if (DT.Rows.Count > 0)
            {
                DataRow DR;
                List<string> allCmd = new List<string>();
                foreach (DataRow DRItem in DT.Rows)
                {
                    DR = DRItem;
                    allCmd.Add(string.Format(@"UPDATE OAB_用品库存状况 SET 库存数量=库存数量-{1} WHERE 用品编号={0}", DR["用品编号"], DR["数量"]));
                    allCmd.Add(string.Format(@"UPDATE OAB_办公用品信息 SET 库存=(SELECT SUM(库存数量) FROM OAB_用品库存状况 WHERE 用品编号={0}),用量=用量+{1} WHERE ID={0}", DR["用品编号"], DR["数量"]));
                }

                bResult = objDB.ExecSqlCommand(string.Join(";", allCmd.ToArray()));
                if (!bResult)
                    return false;
                sqlCmd = string.Format(@"DELETE FROM OAB_用品入库单明细 WHERE {0}", keyWhere);
                bResult = objDB.ExecSqlCommand(sqlCmd);
                if (!bResult)
                    return false;
            }
            return bResult;
        }
        #endregion ----办公用品道管理

        #region ----办公用品库存盘点
        /// <summary>
        /// Rebuilds the current user's draft stock count: deletes their lines that have no 单号 yet
        /// and copies in one line per stock row of this company with 库存数量 above 0. Expected and
        /// counted quantities start equal and the difference starts at 0. Returns an empty string
        /// on success and an error message otherwise.
        /// </summary>
        public static string OfficeS_StockCheck_AddAll()
        {
            bool bResult = true;
            string sqlCmd = "";
            DorraTor.EaLogin.EaUser eaUser = DorraTor.EaLogin.EaUser.Instance;
            DbOperator objDB = DbBridge.GetDbOperator();

            sqlCmd = string.Format(@"DELETE FROM OAB_库存盘点单明细 WHERE 单号 IS NULL AND UserID={0};
INSERT INTO OAB_库存盘点单明细(用品编号,用品名称,单价,应有库存,盘点库存,差异库存,CorpID,UserID)
SELECT 用品编号,用品名称,进货单价,库存数量,库存数量,0,{1},{0} FROM OAB_用品库存状况 WHERE CorpID={1} AND 库存数量>0 ", eaUser.UserID, eaUser.CorpID);
            bResult = objDB.ExecSqlCommand(sqlCmd);
            objDB.Dispose();
            if (bResult)
                return string.Empty;
            return "操作失败！";
        }
        /// <summary>
        /// Save hook for a stock count. It attaches the user's draft lines (those with no 单号) to
        /// the new document number, and fails when there were none. When 调整库存 is "1" it then sets
        /// stock to the counted quantities.
        /// </summary>
        public static bool OfficeS_StockCheck_Add(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv)
        {
            string sqlCmd = "";
            bool bResult = true;
            DorraTor.EaLogin.EaUser eaUser = DorraTor.EaLogin.EaUser.Instance;

            sqlCmd = string.Format(@"UPDATE OAB_库存盘点单明细 SET 单号='{0}' WHERE 单号 IS NULL AND UserID={1}", SqlText(nv["单号"]), eaUser.UserID);
            bResult = objDB.ExecSqlCommandForAffectRow(sqlCmd) > 0;
            if (!bResult)
                return false;

            bool bAdjust = false;
            if (nv["调整库存"] == "1")
                bAdjust = true;

            //修改库存
            if (bAdjust)
            {
                DataTable DT = objDB.ExecSqlForTable(string.Format(@"SELECT 用品编号,盘点库存 FROM OAB_库存盘点单明细 WHERE 单号='{0}'", SqlText(nv["单号"])));
                DataRow DR;
                List<string> allCmd = new List<string>();
                foreach (DataRow DRItem in DT.Rows)
                {
                    DR = DRItem;
                    // Stock is set to the counted value, not changed by the difference, and the
                    // item's 库存 total is recomputed next; the format arguments here are in the
                    // order count, then item number.
                    allCmd.Add(string.Format(@"UPDATE OAB_用品库存状况 SET 库存数量={0} WHERE 用品编号={1}", DR["盘点库存"], DR["用品编号"]));
                    allCmd.Add(string.Format(@"UPDATE OAB_办公用品信息 SET 库存=(SELECT SUM(库存数量) FROM OAB_用品库存状况 WHERE 用品编号={0}) WHERE ID={0}", DR["用品编号"]));
                }

                bResult = objDB.ExecSqlCommand(string.Join(";", allCmd.ToArray()));
                if (!bResult)
                    return false;
            }
            return bResult;
        }
        #endregion ----办公用品库存盘点

        #region ----项目管理

        #region ----任务单

        /// <summary>
        /// Save hook for a new task. It runs only while 任务状态 is "0", sending the executor a list
        /// tip and an e-mail with the form's attachment, then storing the tip id on the XM_任务单 row.
        /// Returns false when no tip could be created or the TipID update failed.
        /// </summary>
        public static bool TaskDistribute(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv, int id)
        {
            //下达人待办提醒
            if (nv["任务状态"] != "0")
                return true;

            int tipKey = MsgTip.InsertTip_One(MsgTip.TipType.List, Convert.ToInt64(nv["执行人编号"]), "新的任务单", nv["任务名称"], SystemRootConfig.UrlTrans("<BIZ>/hdgrid/hdgrid.aspx?fc=OA_XM_MyTask&dw=任务状态<2"));
            if (tipKey > 0)
            {
                // Mail errors are swallowed so the task still gets its tip id.
                try
                {
                    //发邮件
                    string email = QUALARA.Components.Database.StaticSqlDbOperator.ExecuteScalarForNotNull(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr, string.Format(@"SELECT Email FROM dbo.ZZ_Person WHERE UserID={0}", nv["执行人编号"]));

                    InformTool.Common.CSSendEmail(email
                        , string.Format("{0}-{1}", "新的任务单", nv["任务名称"])
                        , string.Format(@"<div style='padding:0px 0px 5px 0px;'><b>{0}:</b></div>
<div>{1}</div>
<div style='padding-tp[:10px;'>{2}:{3}</div>
<div><a href='{4}' target='_blank'>{5}</a></div>", nv["任务名称"], nv["任务描述"], "下达人", nv["下达人"], SystemRootConfig.UrlTrans("<BIZ>/hdgrid/hdgrid.aspx?fc=OA_XM_MyTask&dw=任务状态=0"), "打开系统链接查看"), nv["附件"], Convert.ToInt32(nv["CorpID"]));
                }
                catch { }

                if (objDB.ExecSqlCommand(string.Format(@"UPDATE XM_任务单 SET TipID={0} WHERE 编号={1}", tipKey, id)) == true)
                    return true;
            }
            else
                return false;

            return false;
        }
        /// <summary>
        /// Advances a task when its executor responds. From 任务状态 0 it moves to 1 (accepted); from 1
        /// it moves to 3 (closing requested). In both cases it disables the old tip, sends the
        /// issuer (the row's UserID) a message tip, and stores the new tip id. Any other state
        /// changes nothing and returns true.
        /// </summary>
        public static bool TaskFeedback(object id)
        {
            bool bResult = true;
            DbOperator objDB = DbBridge.GetDbOperator();
            // do { } while(false) acts as a block that break can leave early, so every failure
            // path still reaches Dispose below.
            do
            {
                DataRow DR = objDB.ExecSqlForDataRow(string.Format("SELECT 编号,任务单号,任务名称,执行人,任务状态,UserID FROM XM_任务单 WHERE 编号={0}", id));
                // A missing task row ends with false.
                if (DR == null)
                {
                    bResult = false;
                    break;
                }

                //通知下达人
                int taskState = Convert.ToInt32(DR["任务状态"]);
                if (taskState == 0)
                {//任务确认接受
                    bResult = objDB.ExecSqlCommand(string.Format(@"UPDATE XM_任务单 SET 任务状态=1 WHERE 编号={0}", id));
                    if (!bResult)
                        break;

                    // TipID is read back after the status update; an empty value means there is no
                    // earlier tip to disable.
                    string tipKey = objDB.ExecuteScalarForNotNull(string.Format("SELECT TipID FROM XM_任务单 WHERE 编号={0}", id));
                    if (!string.IsNullOrEmpty(tipKey))
                    {
                        bResult = objDB.ExecSqlCommand("UPDATE CO_MsgTip SET Enabled=0 WHERE ID=" + tipKey);
                        if (!bResult)
                            break;
                    }

                    int newTipKey = MsgTip.InsertTip_One(MsgTip.TipType.Message, Convert.ToInt64(DR["UserID"]), null, string.Format("{0}已接受您下达的任务（任务名称：{1}，任务单号：{2}）", DR["执行人"], DR["任务名称"], DR["任务单号"]), SystemRootConfig.UrlTrans(string.Format("<BIZ>/hdgrid/hdgrid.aspx?fc=OA_XM_TaskAssign&dw=编号={0}", DR["编号"])));
                    // If the new tip cannot be created the method still returns true and TipID is
                    // left as it was.
                    if (newTipKey > 0)
                    {
                        bResult = objDB.ExecSqlCommand(string.Format(@"UPDATE XM_任务单 SET TipID={0} WHERE 编号={1}", newTipKey, id));
                        if (!bResult)
                            break;
                    }
                }
                else if (taskState == 1)
                {//任务确认结单
                    bResult = objDB.ExecSqlCommand(string.Format(@"UPDATE XM_任务单 SET 任务状态=3 WHERE 编号={0}", id));
                    if (!bResult)
                        break;

                    string tipKey = objDB.ExecuteScalarForNotNull(string.Format("SELECT TipID FROM XM_任务单 WHERE 编号={0}", id));
                    if (!string.IsNullOrEmpty(tipKey))
                    {
                        bResult = objDB.ExecSqlCommand("UPDATE CO_MsgTip SET Enabled=0 WHERE ID=" + tipKey);
                        if (!bResult)
                            break;
                    }

                    int newTipKey = MsgTip.InsertTip_One(MsgTip.TipType.Message, Convert.ToInt64(DR["UserID"]), null, string.Format("{0}申请结单（任务名称：{1}，任务单号：{2}）", DR["执行人"], DR["任务名称"], DR["任务单号"]), SystemRootConfig.UrlTrans(string.Format("<BIZ>/hdgrid/hdgrid.aspx?fc=OA_XM_TaskAssign&dw=编号={0}", DR["编号"])));
                    if (newTipKey > 0)
                    {
                        bResult = objDB.ExecSqlCommand(string.Format(@"UPDATE XM_任务单 SET TipID={0} WHERE 编号={1}", newTipKey, id));
                        if (!bResult)
                            break;
                    }
                }
            }
            while(false);

            objDB.Dispose();
            return bResult;
        }

        /// <summary>
        /// Save hook for finishing a task: only 任务状态 2 or 4 disable the task's stored tip, and the
        /// result reflects that update.
        /// </summary>
        public static bool TaskEnd(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv, string keyWhere)
        {
            if (nv["任务状态"] != "2" && nv["任务状态"] != "4")
            {
                return true;
            }
            //下达人待办提醒
            string tipKey = objDB.ExecuteScalarForNotNull("SELECT TipID FROM XM_任务单 WHERE " + keyWhere);

            bool result = true;
            if (!string.IsNullOrEmpty(tipKey))
            {
                result = objDB.ExecSqlCommand("UPDATE CO_MsgTip SET Enabled=0 WHERE ID=" + tipKey);
            }
            return result;
        }
        #endregion ----任务单

        #region ----问题反馈

        /// <summary>
        /// Save hook for a new question. While 处理状态 is "0" it sends the receiver a list tip and
        /// stores its id on the XM_问题反馈 row, matching 编号 as a quoted string. False when no tip was
        /// created or the update failed.
        /// </summary>
        public static bool QuestionSubmit(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv)
        {
            //处理人待办提醒
            if (nv["处理状态"] != "0")
                return true;

            int tipKey = MsgTip.InsertTip_One(MsgTip.TipType.List, Convert.ToInt64(nv["接收人编号"]), "新的问题反馈", nv["标题"], SystemRootConfig.UrlTrans("<BIZ>/hdgrid/hdgrid.aspx?fc=OA_XM_MyQuestionDeal&dw=处理状态=0"));
            if (tipKey > 0)
            {
                if (objDB.ExecSqlCommand(string.Format(@"UPDATE XM_问题反馈 SET TipID={0} WHERE 编号='{1}'", tipKey, SqlText(nv["编号"]))) == true)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Save hook for handling a question: only 处理状态 2 or 4 disable the question's stored tip;
        /// other states return true unchanged.
        /// </summary>
        public static bool QuestionSolve(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv, string keyWhere)
        {
            if (nv["处理状态"] != "2" && nv["处理状态"] != "4")
            {
                return true;
            }
            //待办提醒
            string tipKey = objDB.ExecuteScalarForNotNull("SELECT TipID FROM XM_问题反馈 WHERE " + keyWhere);

            bool result = true;
            if (!string.IsNullOrEmpty(tipKey))
            {
                result = objDB.ExecSqlCommand("UPDATE CO_MsgTip SET Enabled=0 WHERE ID=" + tipKey);
            }
            if (result)
                return true;
            return false;
        }
        #endregion ----问题反馈

        #endregion ----项目管理

        #region ----新通知管理

        /// <summary>
        /// Save hook for a new announcement. It sends a review tip to the reviewers listed in 审核人编号
        /// through InsertTip_Some and stores the tip id on the OA_公告通知 row whose AI equals id.
        /// False when no tip was created or the update failed.
        /// </summary>
        public static bool Notice_Add(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv, int id)
        {
            //审核待办提醒
            int tipKey = MsgTip.InsertTip_Some(MsgTip.TipType.List, nv["审核人编号"], "公告通知审核", nv["标题"], "<BIZ>/hdgrid/hdgrid.aspx?fc=OA_NoticeAudit");
            if (tipKey > 0)
            {
                if (objDB.ExecSqlCommand(string.Format(@"UPDATE OA_公告通知 SET TipID={0} WHERE AI={1}", tipKey, id)) == true)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Save hook for reviewing an announcement: disables the stored review tip when there is
        /// one and returns false only if that update fails.
        /// </summary>
        public static bool Notice_Audit(DbOperator objDB, System.Collections.Specialized.NameValueCollection nv, string keyWhere)
        {
            bool result = true;
            //审核待办提醒
            string tipKey = objDB.ExecuteScalarForNotNull("SELECT TipID FROM OA_公告通知 WHERE " + keyWhere);
            if (!string.IsNullOrEmpty(tipKey))
            {
                result = objDB.ExecSqlCommand("UPDATE CO_MsgTip SET Enabled=0 WHERE ID=" + tipKey);
                if (!result)
                    return false;
            }

            if (nv["状态"] == "2")
                return true;
            return result;
        }
        /// <summary>
        /// Sets 状态=3 on the announcement whose AI equals ai; unlike the other members this is an
        /// instance method, so callers need an AjaxInvoke object.
        /// </summary>
        public bool ShieldNotice(long ai)
        {
            return StaticSqlDbOperator.ExecSqlCommand(string.Format(@"UPDATE OA_公告通知 SET 状态=3 WHERE AI={0}", ai));
        }

        #endregion ----新通知管理
    }
}
