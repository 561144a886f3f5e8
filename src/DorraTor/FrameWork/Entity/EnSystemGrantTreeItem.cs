namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 用户可授权（可访问）的系统菜单树节点
    /// </summary>
    public class EnSystemGrantTreeItem
    {
        /// <summary> 菜单编码 </summary>
        public string MenuCode { get; set; }
        /// <summary> 菜单名称 </summary>
        public string MenuName { get; set; }
        /// <summary> 类型：1 菜单，2 末级菜单，3 功能 </summary>
        public int Type { get; set; }
        /// <summary> 可选的分类权限 </summary>
        public string TypeSelectionZone { get; set; }
    }
}
