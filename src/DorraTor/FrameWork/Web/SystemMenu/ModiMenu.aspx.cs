/*
 * Loads an existing menu entry, named by the menuCode query string, into the edit form's controls.
 * After a purview check it reads the entry. For a code longer than six characters it also reads
 * the parent at the first six characters, and the parent's type limits which type radio buttons
 * stay enabled. It then fills the text fields and radio pairs from the entry. It hides the type
 * row for three-character codes and finally writes a converted AutoCode into the hidden id field.
 */
using System;
using System.Web.SessionState;
using DorraTor.FrameWork;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;


namespace DorraTor.FrameWork.Web.SystemMenu
{
    public class ModiMenu : PageBase, IRequiresSessionState
    {
        protected System.Web.UI.HtmlControls.HtmlInputHidden id;
        protected System.Web.UI.WebControls.Literal LiParentCode;
        protected System.Web.UI.HtmlControls.HtmlInputText MenuCode;
        protected System.Web.UI.HtmlControls.HtmlInputText MenuName;
        protected System.Web.UI.HtmlControls.HtmlInputText MenuTip;
        protected System.Web.UI.HtmlControls.HtmlInputText LinkUrl;
        protected System.Web.UI.HtmlControls.HtmlTableRow trLinkUrl;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton type0;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton type1;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton type9;
        protected System.Web.UI.HtmlControls.HtmlTableRow MenuType;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton CanDel1;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton CanDel0;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton Deving1;
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton Deving0;
        protected System.Web.UI.HtmlControls.HtmlInputText OrderNum;

        protected new System.Web.Profile.DefaultProfile Profile
        {
            get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
        }

        protected System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }
        protected string ParentCode;
        /// <summary>
        /// Caption for the link row; Page_Load replaces it for three-character (top-level) menu
        /// codes.
        /// </summary>
        protected string LinkUrlText = "连接地址";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Requires the menu-management purview; without it an error message is set through
            // SetErrorMsg.
            if (!CheckPurview(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE))
            {
                SetErrorMsg("您没有修改菜单的权限，请联系管理人员开通 *^_^*");
            }
            String menuCode = PTNRequest.GetQueryString("menuCode");
            trLinkUrl.Visible = true;
            EnSystemMenu EnSystemMenu = BizSystemMenu.GetEntryByMenuCode(menuCode);
            if (EnSystemMenu == null)
            {
                SetErrorMsg();
            }
           
            // Stays 0 unless the parent lookup below runs; only the third-level branch reads it.
            int parentType = 0; //父类菜单类型

            int length = menuCode.Length;
            // Codes carry three characters per level, as the six-character parent prefix shows;
            // e.g. "001002003" has parent "001002".
            if (length > 6) //第三级菜单
            {
                String _parentCode = menuCode.Substring(0, 6);
                EnSystemMenu _EnSystemMenu = BizSystemMenu.GetEntryByMenuCode(_parentCode);
                parentType = _EnSystemMenu.Type;
                // A parent of type 0 disables type 1, and type 1 disables type 0. Type 9 forces
                // type 9 and disables both others; any other parent type leaves every choice
                // enabled.
                switch (parentType)
                {
                    case 0:
                        type1.Disabled = true;
                        break;
                    case 1:
                        type0.Disabled = true;
                        break;
                    case 9:
                        type9.Attributes.Add("title", "父系菜单设置为隐藏类型，这里也必须是隐藏类型");
                        type9.Checked = true;
                        type1.Disabled = type0.Disabled = true;
                        break;
                }
            }
            
            ParentCode = EnSystemMenu.ParentCode + "";
                
            // Only the last three characters, the code's own level, go into the editable field;
            // e.g. "001002003" shows "003".
            MenuCode.Value = EnSystemMenu.MenuCode.Substring(EnSystemMenu.MenuCode.Length - 3);
            MenuName.Value = EnSystemMenu.MenuName;
            MenuTip.Value = EnSystemMenu.MenuTip;
            LinkUrl.Value = EnSystemMenu.LinkUrl;
            OrderNum.Value = EnSystemMenu.OrderNum.ToString();
            id.Value = EnSystemMenu.AutoCode.ToString();
            // Any type other than 0 or 1 is shown as type 9.
            if (EnSystemMenu.Type == 0)
            {
                type0.Checked = true;
            }
            else if (EnSystemMenu.Type == 1)
            {
                type1.Checked = true;
            }
            else
            {
                type9.Checked = true;
            }
            // Any nonzero CanDel (and likewise Deving below) checks the "1" button.
            if (EnSystemMenu.CanDel == 0)
            {
                CanDel0.Checked = true;
            }
            else
            {
                CanDel1.Checked = true;
            }
            if (EnSystemMenu.Deving == 0)
            {
                Deving0.Checked = true;
            }
            else
            {
                Deving1.Checked = true;
            }


            LiParentCode.Text = StringUtil.Process(ParentCode + "");
            // A three-character code is top level, so the link row is relabelled and the type
            // choice is hidden.
            if ((menuCode + "").Length == 3) {
                LinkUrlText = "默认首页";
                MenuType.Visible = false;
            }
            // Replaces the plain AutoCode set earlier. The hidden field ends up holding the value
            // returned through the ref argument of Tools.EncodeOrDecode, called with true and the
            // string "*m".
            string autoCode = EnSystemMenu.AutoCode.ToString();
            Tools.EncodeOrDecode(true, "*m", ref autoCode);
            id.Value = autoCode;
        }
    }
}
