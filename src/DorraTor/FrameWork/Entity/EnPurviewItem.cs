namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 用户拥有的一项菜单或功能权限及其来源
    /// </summary>
    public class EnPurviewItem
    {
        /// <summary> 菜单或功能编码 </summary>
        public string MenuCodeOrFunctionCode { get; set; }
        /// <summary> 来源的组编码（个人自定义时为空） </summary>
        public string GroupCode { get; set; }
        /// <summary>
        /// 来源（按位）：1 组的菜单，2 个人授予的菜单，4 个人收回的菜单，8 组的功能，16 个人授予的功能，32 个人收回的功能
        /// </summary>
        public int PurviewType { get; set; }
    }
}
