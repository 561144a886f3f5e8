namespace DorraTor.FrameWork.Web
{
    public partial class Organ_Unit
    {
        protected global::System.Web.UI.WebControls.TextBox Name;
        protected global::System.Web.UI.WebControls.TextBox Leader;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden LeaderID;
        protected global::System.Web.UI.WebControls.TextBox Tel;
        protected global::System.Web.UI.WebControls.TextBox Fax;
        protected global::System.Web.UI.HtmlControls.HtmlSelect Province;
        protected global::System.Web.UI.HtmlControls.HtmlSelect City;
        protected global::System.Web.UI.HtmlControls.HtmlSelect County;
        protected global::System.Web.UI.WebControls.TextBox Addr;
        protected global::System.Web.UI.WebControls.TextBox PostCode;
        protected global::System.Web.UI.WebControls.TextBox WebSite;
        protected global::System.Web.UI.WebControls.TextBox Email;
        protected global::System.Web.UI.WebControls.TextBox KaiHuHang;
        protected global::System.Web.UI.WebControls.TextBox KaiHuMing;
        protected global::System.Web.UI.WebControls.TextBox BankAccount;
        protected global::System.Web.UI.WebControls.TextBox CheckHeader;
        protected global::System.Web.UI.WebControls.TextBox Intro;
        protected global::System.Web.UI.WebControls.TextBox Logo;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hrefViewLogo;
        protected global::System.Web.UI.WebControls.TextBox dOrganChart;
        protected global::System.Web.UI.WebControls.TextBox OrganChart;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hrefViewChart;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
