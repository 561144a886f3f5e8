namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 用户的代理组：组编码为 “#用户编号”，其成员为该用户的代理人
    /// </summary>
    public class EnUserGroupAgent
    {
        /// <summary> 被代理人 </summary>
        public long UserID { get; set; }
        /// <summary> 代理组编码（#用户编号） </summary>
        public string GroupCode { get; set; }
        /// <summary> 代理组名称 </summary>
        public string GroupName { get; set; }
        /// <summary> 代理人数 </summary>
        public int AgentCount { get; set; }
    }
}
