using System;
using System.Data;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using Partner.Util.Generic;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 操作日志查询（EA_Log）
    /// </summary>
    public static class BizLogAdmin
    {
        /// <summary>
        /// 单位在时间段 [span.Begin, span.End) 内某系统的日志，按时间倒序分页；
        /// eventID 为空、logType 小于 0、userID 不大于 0 时不按该项筛选
        /// </summary>
        public static EntityList<EnLog> GetLogList(string systemCode, string eventID, int logType, SpanEntity<DateTime> span, long userID, int corpID,
            int pageIndex, int pageSize, ref int totalCount)
        {
            string where = string.Format("CorpID={0} AND SystemCode='{1}' AND AddTime>='{2:yyyy-MM-dd HH:mm:ss}' AND AddTime<'{3:yyyy-MM-dd HH:mm:ss}'",
                corpID, (systemCode ?? "").Replace("'", "''"), span.Begin, span.End);
            if (!string.IsNullOrEmpty(eventID))
                where += string.Format(" AND EventID='{0}'", eventID.Replace("'", "''"));
            if (logType >= 0)
                where += string.Format(" AND LogType={0}", logType);
            if (userID > 0)
                where += string.Format(" AND UserID={0}", userID);

            EntityList<EnLog> list = new EntityList<EnLog>();
            using (DbOperator db = DbBridge.GetDbOperator(Common.LogSqlConnStr))
            {
                DataTable dt = db.GetPagingDataTable("EA_Log", "AutoCode,UserID,UserName,AgentUserID,AgentUserName,LogType,LogDetail,Url,EventID,IP,AddTime",
                    "AutoCode", pageSize, pageIndex, where, "ORDER BY AddTime DESC,AutoCode DESC", ref totalCount);
                if (dt == null) return list;
                foreach (DataRow dr in dt.Rows)
                {
                    EnLog en = new EnLog();
                    en.AutoCode = Convert.ToInt32(dr["AutoCode"]);
                    en.UserID = dr["UserID"] == DBNull.Value ? 0 : Convert.ToInt64(dr["UserID"]);
                    en.UserName = dr["UserName"].ToString();
                    en.AgentUserID = dr["AgentUserID"] == DBNull.Value ? 0 : Convert.ToInt64(dr["AgentUserID"]);
                    en.AgentUserName = dr["AgentUserName"].ToString();
                    en.LogType = dr["LogType"] == DBNull.Value ? 0 : Convert.ToInt32(dr["LogType"]);
                    en.LogDetail = dr["LogDetail"].ToString();
                    en.Url = dr["Url"].ToString();
                    en.FunctionCode = dr["EventID"].ToString();
                    en.IP = dr["IP"].ToString();
                    en.AddTime = Convert.ToDateTime(dr["AddTime"]);
                    list.Add(en);
                }
            }
            return list;
        }
    }
}
