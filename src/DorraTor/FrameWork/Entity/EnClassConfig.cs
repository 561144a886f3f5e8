namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 周边分类（权限范围）的配置（EA_ClassConfig）：如 SubSystems 子系统
    /// </summary>
    public class EnClassConfig
    {
        /// <summary> 分类类型（ClassXml 中 Class 的 Type） </summary>
        public string Type { get; set; }
        /// <summary> 名称 </summary>
        public string Name { get; set; }
        /// <summary> 选择分类项的页面地址 </summary>
        public string SelectUrl { get; set; }
        /// <summary> 说明 </summary>
        public string Memo { get; set; }
    }
}
