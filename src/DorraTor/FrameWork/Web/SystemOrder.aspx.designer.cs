namespace DorraTor.FrameWork.Web
{
    public partial class SystemOrder
    {
        /// <summary> 页面上输出的系统列表 </summary>
        protected System.Text.StringBuilder sb;
        /// <summary> 当前用户 </summary>
        protected DorraTor.EaLogin.EaUser ea;
        /// <summary> 首页显示的系统数 </summary>
        protected int defaultNum;
    }
}
