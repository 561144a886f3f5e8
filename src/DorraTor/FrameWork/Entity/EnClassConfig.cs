namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 周边分类（权限范围）的配置（EA_ClassConfig），如 SubSystems 子系统
    /// </summary>
    public class EnClassConfig
    {
        /// <summary> 分类名称 </summary>
        public string Name { get; set; }
        /// <summary> 分类类型（编码） </summary>
        public string Type { get; set; }
    }
}
