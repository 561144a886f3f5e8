namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 系统功能（EA_SystemFunction）
    /// </summary>
    public class EnSystemFunction
    {
        /// <summary> 自动编号 </summary>
        public int AutoCode { get; set; }
        /// <summary> 功能编码 </summary>
        public string FunctionCode { get; set; }
        /// <summary> 功能名称 </summary>
        public string FunctionName { get; set; }
        /// <summary> 功能提示 </summary>
        public string FunctionTip { get; set; }
        /// <summary> 排序号 </summary>
        public int OrderNum { get; set; }
        /// <summary> 所属菜单编码 </summary>
        public string ParentCode { get; set; }
        /// <summary> 可选的分类权限 </summary>
        public string TypeSelectionZone { get; set; }
    }
}
