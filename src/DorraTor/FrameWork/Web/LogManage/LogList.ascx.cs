/*
 * Fills the log list control's inputs on each page load. It computes a default date range from
 * today, exposed as protected "yyyy-MM-dd" strings, and binds the SystemCode dropdown to the
 * systems returned for the current user's log-select purview.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using DorraTor.FrameWork.Business;
using System.Collections;
using DorraTor.EaLogin;
using Partner.Util.Generic;
using DorraTor.FrameWork.Entity;

namespace DorraTor.FrameWork.Web.LogManage
{
	public partial class LogList : PageBase, System.Web.SessionState.IRequiresSessionState
	{
		protected string today;
		protected string defaultBeginDate;
		protected System.Web.UI.HtmlControls.HtmlSelect SystemCode;

		protected void Page_Load(object sender, EventArgs e)
		{

			DateTime thisTime = System.DateTime.Now;
			DateTime beginTime = new DateTime();
			// The begin date is one month back for February to May and July to December, for
			// example 2024-03-15 gives 2024-02-15. June starts at June 1 and January at January 1
			// of the current year.
			if (thisTime.Month >= 7 || (thisTime.Month > 1 && thisTime.Month < 6))
			{
				beginTime = thisTime.AddMonths(-1);
			}
			else if (thisTime.Month >= 6 && thisTime.Month < 7)
			{
				beginTime = DateTime.Parse(thisTime.Year + "-6-1");
			}
			else
			{
				beginTime = DateTime.Parse(thisTime.Year + "-1-1");
			}

			today = System.DateTime.Now.ToString("yyyy-MM-dd");
			defaultBeginDate = beginTime.ToString("yyyy-MM-dd");
			bindSelect();


		}

		private void bindSelect()
		{
			IList<string> syscodeList = UserHandle.GetPurviewClassCode(PurviewConst.LOG_SELECT ,"SubSystems");

			EntityList<EnSystemMenu> lstQy = (EntityList<EnSystemMenu>)BizSystemMenu.GetSystemList(syscodeList);

			// When no system matches, a single entry with value "-1" and a blank name is bound, so
			// the dropdown still has one option.
			if (lstQy.Count == 0)
			{
				EnSystemMenu empty = new EnSystemMenu();
				empty.MenuCode = "-1";
				empty.MenuName = " ";
				lstQy.Add(empty);
			}


			SystemCode.DataSource = lstQy;
			SystemCode.DataValueField = "MenuCode";
			SystemCode.DataTextField = "MenuName";
			SystemCode.DataBind();			
		}
	}
}
