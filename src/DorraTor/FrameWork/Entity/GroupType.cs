namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 组的设置（EnUserGroup.GroupType 的位）：允许在管理页面中进行的操作
    /// </summary>
    public static class GroupType
    {
        /// <summary> 可修改 </summary>
        public const int Modify = 1;
        /// <summary> 可添加子组 </summary>
        public const int AddChild = 2;
        /// <summary> 可删除 </summary>
        public const int Delete = 8;
        /// <summary> 角色组：可设置它可管理的组 </summary>
        public const int RoleGroup = 16;
        /// <summary> 可管理成员 </summary>
        public const int Member = 64;
    }

    /// <summary>
    /// 组的设置（另一版本页面所用的名称）
    /// </summary>
    public static class EnumGroupType
    {
        /// <summary> 可设置它可管理的组 </summary>
        public const int Department = GroupType.RoleGroup;
    }

    /// <summary>
    /// 组的设置（修改组页面所用的名称）
    /// </summary>
    public enum GROUTP
    {
        /// <summary> 角色组：可修改 </summary>
        ROLE = GroupType.Modify
    }
}
