namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 组对组的管理关系（EA_GroupGroupAdmin）：GroupCode 组的成员可管理 BeAdminGroupCode 组
    /// </summary>
    public class EnGroupGroupAdmin
    {
        /// <summary>
        /// 管理类型（按位组合：1 建组、2 权限、4 成员；0 所有）
        /// </summary>
        public enum EnumAdminType
        {
            NONE = -1,
            所有 = 0,
            有建组权限 = 1,
            有配置权限 = 2,
            有成员权限 = 4,
            删除组 = 8,
            BrowseGroup = 16,
            UsePurview = 32,
            AdminUser = 64
        }
        /// <summary> 管理组 </summary>
        public string GroupCode { get; set; }
        /// <summary> 被管理的组 </summary>
        public string BeAdminGroupCode { get; set; }
        /// <summary> 管理类型 </summary>
        public int AdminType { get; set; }
        /// <summary> 是否包含下级组 </summary>
        public int IsContainsBranch { get; set; }
    }
}
