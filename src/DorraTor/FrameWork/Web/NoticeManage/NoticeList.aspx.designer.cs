namespace DorraTor.FrameWork.Web.NoticeManage
{
    public partial class NoticeList
    {
        /// <summary> 可管理公告的系统 </summary>
        protected System.Web.UI.HtmlControls.HtmlSelect SystemCode;
    }
}
