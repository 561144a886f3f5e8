namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 权限树的节点
    /// </summary>
    public class EnTreeItem
    {
        /// <summary> 编码 </summary>
        public string Code { get; set; }
        /// <summary> 名称 </summary>
        public string Name { get; set; }
        /// <summary> 备用（是否已授权等） </summary>
        public int Standby { get; set; }
        /// <summary> 类型 </summary>
        public int Type { get; set; }
        /// <summary> 可选的分类权限 </summary>
        public string TypeSelectionZone { get; set; }
    }
}
