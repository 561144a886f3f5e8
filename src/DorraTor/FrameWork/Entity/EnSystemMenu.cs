namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 系统菜单（EA_SystemMenu）
    /// </summary>
    public class EnSystemMenu
    {
        /// <summary>
        /// 菜单的链接类型（Type）
        /// </summary>
        public enum EnumLinkType { 普通菜单 = 0, 单位菜单 = 1, 系统管理菜单 = 2 }
        /// <summary> 是否直接链接到页面（有链接地址为 1） </summary>
        public string IsLinkFinalMenu { get { return string.IsNullOrEmpty(LinkUrl) ? "0" : "1"; } }
        /// <summary> 用户在该系统最后点击的菜单（常用菜单/管理菜单） </summary>
        public string LastMenuCode { get; set; }
        /// <summary> 菜单编码 </summary>
        public string MenuCode { get; set; }
        /// <summary> 上级菜单编码 </summary>
        public string ParentCode { get; set; }
        /// <summary> 菜单名称 </summary>
        public string MenuName { get; set; }
        /// <summary> 菜单提示 </summary>
        public string MenuTip { get; set; }
        /// <summary> 链接地址 </summary>
        public string LinkUrl { get; set; }
        /// <summary> 排序号 </summary>
        public int OrderNum { get; set; }
        /// <summary> 类型 </summary>
        public int Type { get; set; }
        /// <summary> 是否可删除 </summary>
        public int CanDel { get; set; }
        /// <summary> 是否开发中 </summary>
        public int Deving { get; set; }
        /// <summary> 自动编码 </summary>
        public int AutoCode { get; set; }
        /// <summary> 是否按子菜单动态加载 </summary>
        public int IsLoading { get; set; }
    }
}
