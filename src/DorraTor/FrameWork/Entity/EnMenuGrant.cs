namespace DorraTor.FrameWork.Entity
{
    /// <summary>
    /// 个人的可授权菜单（EA_UserMenuGrant）：Type 1 可授权，0 拒绝（不继承组的可授权菜单）
    /// </summary>
    public class EnMenuGrant
    {
        /// <summary> 用户编号 </summary>
        public long UserID { get; set; }
        /// <summary> 菜单（系统）编码 </summary>
        public string MenuCode { get; set; }
        /// <summary> 1 可授权，0 拒绝 </summary>
        public int Type { get; set; }
    }
}
