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
        /// <summary> 用户编号 </summary>
        public long UserID { get; set; }
        /// <summary> 1 继承（成员在组中），0 不继承；-1 为成员所在组的上级组（由下级继承而来） </summary>
        public int IsInherit { get; set; }
        /// <summary> 用户类型 </summary>
        public int UserType { get; set; }
    }
}
