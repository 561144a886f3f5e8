/*
 * Lists the users who hold a given function or menu permission code, twenty to a page. Page_Load
 * checks the viewer's permissions, reads and SQL-filters the code from the query string, and looks
 * it up first as a system function and then as a menu. It fills the protected fields that the
 * markup reads. It then gets the total count and the requested page of user entries, and GetJson
 * turns them into a JavaScript list. With action=ajax, that text is written alone and the response
 * is ended.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using DorraTor.ClassLib;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Business;
using DorraTor.WebAdmin;

namespace DorraTor.FrameWork.Web.Purview
{
    /// <summary>
    /// 拥有某权限的人
    /// </summary>
	public class MembersOfPurview : PageBase
	{
        protected DorraTor.FrameWork.Web.Common.UserControl.PurviewSettingTip Tip1;

        /// <summary>
        /// 搜索类型（依据权限or依据组）
        /// </summary>
        protected string type = "Purview";

        /// <summary>
        /// 传入给AJAX的JSON
        /// </summary>
        protected string json = "";

        /// <summary>
        /// Total number of users holding the code, counted across all pages rather than just the
        /// current one.
        /// </summary>
        protected int allCount;
        /// <summary>
        /// 权限编号
        /// </summary>
        protected string code = "";
        /// <summary>
        /// 提示：拥有此权限的人员
        /// </summary>
        protected string tip = "拥有此权限的人员";

        protected string zone = "";

        /// <summary>
        /// ENCODE CODE
        /// </summary>
        protected string ec_code;
        /// <summary>
        /// Stays 0 when the code is a function code; set to 1 only when the code matches a menu
        /// entry instead.
        /// </summary>
        protected int isMenu;
        protected string name;

        /// <summary>
        /// Hides the base Profile and casts the context profile to DefaultProfile.
        /// </summary>
        protected new System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return (System.Web.Profile.DefaultProfile)base.Context.Profile;
            }
        }

        protected HttpApplication ApplicationInstance
        {
            get
            {
                return base.Context.ApplicationInstance;
            }
        }
        

        protected void Page_Load(object sender, EventArgs e)
		{
            // The error is set if either the group check or the person check fails, so the viewer
            // needs both.
            if (!base.CheckPurview(PurviewConst.PURVIEW_TO_GROUP) || !base.CheckPurview(PurviewConst.PURVIEW_TO_PERSON))
            {
                base.SetErrorMsg("您没有查看拥有某权限的组/人员的权限，请联系管理人员开通 *^_^*");
            }

            code = Request.QueryString["code"];
            code = StringHelper.FilterSql(code + "");

            if (String.IsNullOrEmpty(code))
            {
                SetErrorMsg("组号参数错误");
            }

            //功能权限
            code = StringHelper.FilterSql(Request.QueryString["code"] + "");
            EnSystemFunction func = BizSystemFunction.GetEntryByFunctionCode(code);
            if (func != null)
            {
                zone = func.TypeSelectionZone;
                name = func.FunctionName;
            }
            else
            {
                //菜单权限
                if (BizSystemMenuLast.GetEntryByMenuCode(code) != null)
                {
                    isMenu = 1;
                }
                else
                {
                    base.SetErrorMsg("Code参数错误");
                }
            }
            ec_code = Tools.Encode(code, "upm");

            // The page number defaults to 1, and each page holds 20 entries.
            int pagenum = base.PTNRequest.GetQueryInt32("page", 1);            
            List<string> listUsers = new List<string>();
			allCount=BizUserPurview.GetUserCountWhoHasThePurview(code);
            listUsers = BizUserPurview.GetUserIDListPageData(code, pagenum, 20);
            json = GetJson(listUsers);

            if (base.Request.QueryString["action"] == "ajax")
            {
                base.Response.Write(this.json);
                base.Response.End();
            }
		}

        protected string GetJson(List<string> userIDList)
        {
            // Returning early on an empty list keeps the comma trimming below from running on an
            // empty builder.
            if (userIDList.Count == 0) return "{list:[]}";

            StringBuilder userJson = new StringBuilder();
            foreach (string user in userIDList)
            {
                string[] users;
                // Each entry has the form "userid|flag". The first part must parse as a long for
                // the name lookup, and the second becomes isForbid.
                users = user.Split('|');
                userJson.AppendFormat("{{username:'{0}',userid:'{1}',isForbid:'{2}',ec_userid:'{3}'}},\n", HttpUtility.JavaScriptStringEncode(HRDataProvider.UserNameDescript((long.Parse(users[0])), true)), HttpUtility.JavaScriptStringEncode(users[0]), HttpUtility.JavaScriptStringEncode(users[1]), HttpUtility.JavaScriptStringEncode(Tools.Encode(users[0], "uid")));
            }
            // Each entry ends with ",\n", so Length-2 is the last comma. Removing it keeps the
            // final newline, so with two entries the text ends "...}\n".
            if (userJson.Length > 0) userJson.Remove(userJson.Length - 2, 1); //清除最后一个"," 

            return "{list:[" + userJson.ToString() + "]}";  //加上{}才能取得
        }
	}
}
