/*
 * Fills the edit form for one bottom-level menu entry named by the menuCode query string. After a
 * purview check it loads the entry and sets each pair of radio buttons from its flags. The parent
 * menu's type then overrides and locks the type choice, and the text fields and an encoded id are
 * copied into the form.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Business;

namespace DorraTor.FrameWork.Web.SystemMenu
{
    public partial class ModiLastMenu : PageBase
    {
        /// <summary>
        /// Parent code for the page markup, taken from entry.ParentCode with null turned into an
        /// empty string.
        /// </summary>
        protected string ParentCode;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!CheckPurview(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE))
            {
                SetErrorMsg("您没有修改末级菜单的权限，请联系管理人员开通 *^_^*");
            }
            string menuCode = string.Concat((PTNRequest.GetQueryString("menuCode")), "");

            EnSystemMenuLast entry = BizSystemMenuLast.GetEntryByMenuCode(menuCode);
            // Bottom-level codes are expected to be at least nine characters, since later steps
            // take the first six and the last three.
            if (entry == null || menuCode.Length < 9)
            {
                SetErrorMsg("不存在");
            }

            // Any type value other than 0 or 1 selects type9.
            if (entry.Type == 0)
            {
                this.type0.Checked = true;
            }
            else if (entry.Type == 1)
            {
                this.type1.Checked = true;
            }
            else
            {
                this.type9.Checked = true;
            }

            if (entry.CanDel == 0)
            {
                this.CanDel0.Checked = true;
            }
            else
            {
                this.CanDel1.Checked = true;
            }
            if (entry.IsOpen == 0)
            {
                this.IsOpen0.Checked = true;
            }
            else
            {
                this.IsOpen1.Checked = true;
            }
            if (entry.CanAgent == 0)
            {
                this.CanAgent0.Checked = true;
            }
            else
            {
                this.CanAgent1.Checked = true;
            }
            if (entry.Deving == 0)
            {
                this.Deving0.Checked = true;
            }
            else
            {
                this.Deving1.Checked = true;
            }
            ParentCode = string.Concat(entry.ParentCode, "");
            this.LiParentCode.Text = StringUtil.Process(string.Concat(ParentCode, ""));

            // The first six characters name the parent menu, so "001002003" gives "001002".
            string ParentMenuCode = menuCode.Substring(0, 6);
            EnSystemMenu pentry = BizSystemMenu.GetEntryByMenuCode(ParentMenuCode);
            int pType = pentry.Type;
            // Runs after the entry's own type was applied, so the parent's type wins. A parent
            // type outside 0, 1 and 9 leaves the entry's choice and all buttons enabled.
            switch (pType)
            {
                case 0:
                    this.type0.Checked = true;
                    this.type1.Disabled = true;
                    break;
                case 1:
                    this.type1.Checked = true;
                    this.type0.Disabled = true;
                    break;
                case 9:
                    this.type9.Attributes.Add("title", "父系菜单设置为隐藏类型，这里也必须是隐藏类型");
                    this.type9.Checked = true;
                    this.type1.Disabled = this.type0.Disabled = true;
                    break;
            }
            // Only the last three characters are shown for editing, so "001002003" gives "003".
            this.MenuCode.Value = entry.MenuCode.Substring(entry.MenuCode.Length - 3);
            this.MenuName.Value = entry.MenuName;
            this.MenuTip.Value = entry.MenuTip;
            this.LinkUrl.Value = entry.LinkUrl;
            this.OrderNum.Value = entry.OrderNum.ToString();

            this.id.Value = entry.AutoCode.ToString();
            this.RelateCode.Value = entry.RelateCode;
            string sid = entry.AutoCode.ToString();
            // The id field ends up holding the encoded AutoCode, replacing the plain value set
            // above.
            Tools.EncodeOrDecode(true, "*ml", ref sid);
            this.id.Value = sid;

        }
    }
}
