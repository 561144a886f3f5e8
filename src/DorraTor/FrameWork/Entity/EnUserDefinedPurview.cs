namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 个人自定义权限（EA_UserPurview）
    /// </summary>
    public class EnUserDefinedPurview
    {
        /// <summary> 用户编号 </summary>
        public long UserID { get; set; }
        /// <summary> 代理人（0 为本人） </summary>
        public long AgentID { get; set; }
        /// <summary> 菜单或功能编码 </summary>
        public string Code { get; set; }
        /// <summary> 是否菜单 </summary>
        public bool IsMenu { get; set; }
        /// <summary> 1 授予，0 收回 </summary>
        public int Type { get; set; }
        /// <summary> 周边分类 XML </summary>
        public string ClassXml { get; set; }
    }
}
