namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 系统菜单（EA_SystemMenu）
    /// </summary>
    public class EnSystemMenu
    {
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
    }
}
