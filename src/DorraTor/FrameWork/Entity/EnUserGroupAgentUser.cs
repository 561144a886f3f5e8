using System;

namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 代理（EA_UserGroupAgentUser）的一项。UserID 为对方：取“我的代理人”时是代理人，取“我代理的人”时是被代理人
    /// </summary>
    public class EnUserGroupAgentUser
    {
        /// <summary> 对方用户编号（代理人或被代理人） </summary>
        public long UserID { get; set; }
        /// <summary> 代理组编码（#被代理人编号）；页面上也用来放编码后的用户号 </summary>
        public string GroupCode { get; set; }
        /// <summary> 代理开始时间（不限制为 1900-1-1） </summary>
        public DateTime BeginTime { get; set; }
        /// <summary> 代理结束时间（不限制为 9999-12-31） </summary>
        public DateTime EndTime { get; set; }
        /// <summary> 1 启用，0 禁用 </summary>
        public int IsInherit { get; set; }
        /// <summary> 代理说明 </summary>
        public string Memo { get; set; }
        /// <summary> 添加时间 </summary>
        public DateTime AddTime { get; set; }
    }
}
