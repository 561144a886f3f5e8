namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 分类权限的分类（EA_ClassConfig）：如 SubSystems 子系统
    /// </summary>
    public class EnClassConfig
    {
        /// <summary> 分类类型 </summary>
        public string Type { get; set; }
        /// <summary> 分类名称 </summary>
        public string Name { get; set; }
    }
}
