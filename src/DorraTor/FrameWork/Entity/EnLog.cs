using System;

namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 操作日志（EA_Log）
    /// </summary>
    public class EnLog
    {
        /// <summary> 编号 </summary>
        public int AutoCode { get; set; }
        /// <summary> 操作人 </summary>
        public long UserID { get; set; }
        /// <summary> 操作人姓名 </summary>
        public string UserName { get; set; }
        /// <summary> 代理人（0 为本人操作） </summary>
        public long AgentUserID { get; set; }
        /// <summary> 代理人姓名 </summary>
        public string AgentUserName { get; set; }
        /// <summary> 日志类型（DorraTor.WebAdmin.Log.LogType） </summary>
        public int LogType { get; set; }
        /// <summary> 内容 </summary>
        public string LogDetail { get; set; }
        /// <summary> 来源地址 </summary>
        public string Url { get; set; }
        /// <summary> 事件（相关的权限编码，EA_Log.EventID） </summary>
        public string FunctionCode { get; set; }
        /// <summary> IP 地址 </summary>
        public string IP { get; set; }
        /// <summary> 日志时间 </summary>
        public DateTime AddTime { get; set; }
    }
}
