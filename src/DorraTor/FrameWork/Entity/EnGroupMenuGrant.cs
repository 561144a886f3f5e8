namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 组的可授权菜单（EA_GroupMenuGrant）
    /// </summary>
    public class EnGroupMenuGrant
    {
        /// <summary> 组编码 </summary>
        public string GroupCode { get; set; }
        /// <summary> 菜单（系统）编码 </summary>
        public string MenuCode { get; set; }
    }
}
