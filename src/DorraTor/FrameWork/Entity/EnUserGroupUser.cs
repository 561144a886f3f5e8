namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 组成员（EA_UserGroupUser），带组名称
    /// </summary>
    public class EnUserGroupUser
    {
        /// <summary> 自动编号 </summary>
        public string AutoCode { get; set; }
        /// <summary> 组编码 </summary>
        public string GroupCode { get; set; }
        /// <summary> 组名称 </summary>
        public string GroupName { get; set; }
        /// <summary> 是否继承权限（1 继承，0 不继承；-1 表示只是成员所在组的上级组） </summary>
        public int IsInherit { get; set; }
        /// <summary> 用户号 </summary>
        public long UserID { get; set; }
        /// <summary> 成员类型（1、9 为系统内置的管理员，不在此管理） </summary>
        public int UserType { get; set; }
    }
}
