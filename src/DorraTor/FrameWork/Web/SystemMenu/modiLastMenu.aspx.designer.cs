namespace DorraTor.FrameWork.Web.SystemMenu
{
    /// <summary>
    /// 修改末级菜单页的服务器控件（modiLastMenu.aspx）
    /// </summary>
    public partial class ModiLastMenu
    {
        protected global::System.Web.UI.WebControls.Literal LiParentCode;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden id;
        protected global::System.Web.UI.HtmlControls.HtmlInputText MenuCode;
        protected global::System.Web.UI.HtmlControls.HtmlInputText MenuName;
        protected global::System.Web.UI.HtmlControls.HtmlInputText MenuTip;
        protected global::System.Web.UI.HtmlControls.HtmlInputText LinkUrl;
        protected global::System.Web.UI.HtmlControls.HtmlInputText OrderNum;
        protected global::System.Web.UI.HtmlControls.HtmlInputText RelateCode;
        protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton type0;
        protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton type1;
        protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton type9;
        protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton CanDel0;
        protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton CanDel1;
        protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton IsOpen0;
        protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton IsOpen1;
        protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton CanAgent0;
        protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton CanAgent1;
        protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton Deving0;
        protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton Deving1;
    }
}
