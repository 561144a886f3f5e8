namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 分类的选项（EA_ClassOption）：编码分级，下级编码以上级编码开头
    /// </summary>
    public class EnOption
    {
        /// <summary> 选项值（编码） </summary>
        public string Value { get; set; }
        /// <summary> 选项文字 </summary>
        public string Text { get; set; }
        /// <summary> 上级选项值（顶级为空） </summary>
        public string ParentValue { get; set; }
        /// <summary> 备用标记（页面用于标记选中等） </summary>
        public int Standby { get; set; }
    }
}
