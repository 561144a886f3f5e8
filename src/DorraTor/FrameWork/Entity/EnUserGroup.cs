namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 用户组（EA_UserGroup）
    /// </summary>
    public class EnUserGroup
    {
        /// <summary> 自动编号 </summary>
        public int AutoCode { get; set; }
        /// <summary> 组编码（每级 3 位） </summary>
        public string GroupCode { get; set; }
        /// <summary> 组名称 </summary>
        public string GroupName { get; set; }
        /// <summary> 上级组编码（根组为 '0'） </summary>
        public string ParentCode { get; set; }
        /// <summary> 说明 </summary>
        public string GroupMemo { get; set; }
        /// <summary> 组类型 </summary>
        public int GroupType { get; set; }
        /// <summary> 是否继承 </summary>
        public int IsInherit { get; set; }
        /// <summary> 是否末级组 </summary>
        public int IsLastLevel { get; set; }
        /// <summary> 用户类型 </summary>
        public int UserType { get; set; }
        /// <summary> 建组人 </summary>
        public long UserID { get; set; }
        /// <summary> 排序 </summary>
        public int Sort { get; set; }
    }
}
