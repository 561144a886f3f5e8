namespace DorraTor.FrameWork
{
    /// <summary>
    /// 组成员页面对组设置（GroupType）的检查位
    /// </summary>
    public static class GroupAdminFlag
    {
        /// <summary> 可在此管理成员 </summary>
        public const int All = 64;
        /// <summary> 只有超级管理员可管理成员 </summary>
        public const int SuperAdminOnly = 128;
    }
}
