namespace DorraTor.FrameWork.Web
{
    public partial class Login
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl title;
        protected global::System.Web.UI.HtmlControls.HtmlInputText userID;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl loginContainer;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl loginbtnContainer;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl li_loginCheck_word;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl li_loginCheck;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl checkLoginedIE6Bug;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl sysCheck;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl li_loginCheck2;
    }
}
