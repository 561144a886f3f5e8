namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 末级菜单（EA_SystemMenu 中 IsLastMenu=1 的行）
    /// </summary>
    public class EnSystemMenuLast
    {
        /// <summary> 自动编号 </summary>
        public int AutoCode { get; set; }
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
        /// <summary> 打开方式 </summary>
        public int Type { get; set; }
        /// <summary> 是否开放 </summary>
        public int IsOpen { get; set; }
        /// <summary> 是否开发中 </summary>
        public int Deving { get; set; }
        /// <summary> 可否代理 </summary>
        public int CanAgent { get; set; }
        /// <summary> 可否删除 </summary>
        public int CanDel { get; set; }
        /// <summary> 关联菜单编码 </summary>
        public string RelateCode { get; set; }
    }
}
