using System;
using System.Web;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;
using System.Data.SqlClient;

namespace DorraTor.WebAdmin
{
    /// <summary>
    /// 操作日志（EA_Log）
    /// </summary>
    public class Log
    {
        /// <summary>
        /// 日志类型
        /// </summary>
        public enum LogType { Info = 0, Warning = 1, Error = 2, Database = 3, ADMIN = 4 }

        private static readonly Log _instance = new Log();
        /// <summary> 实例 </summary>
        public static Log Instance { get { return _instance; } }

        /// <summary> 写一条信息日志 </summary>
        public void Add(string detail)
        {
            Add(LogType.Info, "", detail);
        }
        /// <summary> 写一条日志 </summary>
        public void Add(LogType logType, string detail)
        {
            Add(logType, "", detail);
        }
        /// <summary> 写一条与权限编码（事件）相关的信息日志 </summary>
        public void Add(string eventID, string detail)
        {
            Add(LogType.Info, eventID, detail);
        }
        /// <summary> 写一条与子系统相关的日志 </summary>
        public void Add(string systemCode, string eventID, string detail)
        {
            Write(LogType.Info, systemCode, eventID, detail);
        }
        /// <summary> 写一条与权限编码（事件）相关的日志 </summary>
        public void Add(LogType logType, string eventID, string detail)
        {
            Write(logType, Const.SystemCode, eventID, detail);
        }

        private void Write(LogType logType, string systemCode, string eventID, string detail)
        {
            EaUser ea = EaUser.Instance;
            HttpContext context = HttpContext.Current;
            StaticSqlDbOperator.ExecSqlCommand(Common.LogSqlConnStr,
                "INSERT INTO EA_Log(CorpID,UserID,UserName,AgentUserID,AgentUserName,LogType,LogDetail,Url,SystemCode,EventID,IP) VALUES(@CorpID,@UserID,@UserName,@AgentUserID,@AgentUserName,@LogType,@LogDetail,@Url,@SystemCode,@EventID,@IP)",
                new SqlParameter[] {
                    new SqlParameter("@CorpID", ea.CorpID), new SqlParameter("@UserID", ea.UserID),
                    new SqlParameter("@UserName", ea.UserName ?? ""), new SqlParameter("@AgentUserID", ea.AgentUserID),
                    new SqlParameter("@AgentUserName", ea.AgentUserName ?? ""), new SqlParameter("@LogType", (int)logType),
                    new SqlParameter("@LogDetail", detail ?? ""), new SqlParameter("@Url", context == null ? "" : context.Request.RawUrl),
                    new SqlParameter("@SystemCode", systemCode ?? ""), new SqlParameter("@EventID", eventID ?? ""),
                    new SqlParameter("@IP", Const.ClientIP) });
        }
    }
}
