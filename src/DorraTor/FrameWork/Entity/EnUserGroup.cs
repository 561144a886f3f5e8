namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 用户组/角色组（EA_UserGroup）：每级 3 位编码，GroupCode = ParentCode + 本级 3 位；根组的 ParentCode 为 '0'
    /// </summary>
    public class EnUserGroup
    {
        /// <summary> 自动编号 </summary>
        public int AutoCode { get; set; }
        /// <summary> 组编码 </summary>
        public string GroupCode { get; set; }
        /// <summary> 组名称 </summary>
        public string GroupName { get; set; }
        /// <summary> 父组编码 </summary>
        public string ParentCode { get; set; }
        /// <summary> 说明 </summary>
        public string GroupMemo { get; set; }
        /// <summary> 组的设置（按位：允许在此进行的操作，0 为全部） </summary>
        public int GroupType { get; set; }
        /// <summary> 成员是否继承权限 </summary>
        public int IsInherit { get; set; }
        /// <summary> 是否末级组（没有下级组） </summary>
        public int IsLastLevel { get; set; }
        /// <summary> 建组人 </summary>
        public long UserID { get; set; }
    }
}
