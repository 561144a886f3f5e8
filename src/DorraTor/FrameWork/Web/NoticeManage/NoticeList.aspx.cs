/*
 * Fills the SystemCode drop-down when the page loads: it gets the user's class codes under
 * AFFICHE_MANAGE for "SubSystems", looks up the matching system menu entries, and binds them to
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using DorraTor.FrameWork.Business;
using Partner.Util.Generic;
using DorraTor.FrameWork.Entity;
using System.Collections;

namespace DorraTor.FrameWork.Web.NoticeManage {
	/// <summary>
	/// 描述：NoticeList 页面后台
	/// </summary>
	public partial class NoticeList : PageBase {
        protected void Page_Load(object sender, EventArgs e) {

			bindSelect();
		}

        private void bindSelect() {
            IList<string> systemClass = DorraTor.EaLogin.UserHandle.GetPurviewClassCode(DorraTor.FrameWork.Web.PurviewConst.AFFICHE_MANAGE, "SubSystems");
            IList<EnSystemMenu> EnSystemMenu = BizSystemMenu.GetSystemList(systemClass);
            // With no permitted systems, one placeholder item with code "-1" and a blank name is
            // added, so the list always shows an entry.
            if (EnSystemMenu.Count == 0) {
                EnSystemMenu enSystemMenu = new EnSystemMenu();
                enSystemMenu.MenuCode = "-1";
                enSystemMenu.MenuName = " ";
                EnSystemMenu.Add(enSystemMenu);
            }
            SystemCode.DataSource = EnSystemMenu;
            // Each item's value is MenuCode and its text is MenuName.
            SystemCode.DataValueField = "MenuCode";
            SystemCode.DataTextField = "MenuName";
            SystemCode.DataBind();
        }
	}
}
