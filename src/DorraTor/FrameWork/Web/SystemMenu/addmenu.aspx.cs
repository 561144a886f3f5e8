/*
 * Prepares the add-menu form on page load. It checks a permission and reads ParentCode from the
 * query string. For codes of six or more characters, it presets the menu-type radio buttons from
 * the menu whose code is the first six characters. It then fills the parent-code literal and
 * adjusts labels when there is no parent. Last, it hands ParentCode by reference to
 * Tools.EncodeOrDecode.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Partner.Util;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Web;
using System.Web.SessionState;


namespace DorraTor.FrameWork.Web.SystemMenu
{
    /// <summary>
    /// 添加菜单节点 
    /// </summary>
    public class AddMenu : PageBase, IRequiresSessionState
    {
        /// <summary>
        /// Label for the link row; replaced by the home-page text when no parent code is given.
        /// </summary>
        protected string LinkUrlText = "连接地址";
        new protected global::System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        protected global::System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }
        protected global::System.Web.UI.WebControls.Literal LiParentCode;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trLinkUrl;

        protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton type0;

        protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton type1;

        protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton type9;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow MenuType;

        /// <summary>
        /// Holds the raw query value until the end of Page_Load, then the value from
        /// EncodeOrDecode.
        /// </summary>
        protected string ParentCode;
        protected int type;
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!CheckPurview(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE))
            {
                SetErrorMsg("您没有增加菜单的权限，请联系管理人员开通 *^_^*");
            }

            ParentCode = PTNRequest.GetQueryString("ParentCode");
            if (!string.IsNullOrEmpty(ParentCode))
            {
                EnSystemMenu menu = BizSystemMenu.GetEntryByMenuCode(ParentCode);
                if (menu == null) SetErrorMsg();

                // A code such as "001002003" (nine characters) is cut to "001002", and that menu's
                // Type decides which radio buttons are checked or disabled.
                int len = ParentCode.Length;
                if (len > 5)
                {
                    string menu_code = ParentCode.Substring(0, 6);
                    menu = BizSystemMenu.GetEntryByMenuCode(menu_code);
                    type = menu.Type;
                    // A Type other than 0, 1 or 9 leaves every radio button in its default state.
                    switch (type)
                    {
                        case 0:
                            type0.Checked = true;
                            type1.Disabled = true;
                            break;
                        case 1:
                            type1.Checked = true;
                            type0.Disabled = true;
                            break;
                        case 9:
                            // The tooltip says a hidden parent means the child must be hidden too,
                            // so type9 is checked and both other choices are disabled.
                            type9.Attributes.Add("title", "父系菜单设置为隐藏类型，这里也必须是隐藏类型");
                            type9.Checked = true;
                            type1.Disabled = true;
                            type0.Disabled = true;
                            break;
                    }

                }
            }
            trLinkUrl.Visible = true;
            // Runs before encoding, so the literal is built from the query value.
            LiParentCode.Text = StringUtil.Process(ParentCode);


            if (string.IsNullOrEmpty(ParentCode))
            {
                LinkUrlText = "默认首页";
                MenuType.Visible = false;
            }
            //加密
            Tools.EncodeOrDecode(true,"+m",ref ParentCode);

        }
    }
}
