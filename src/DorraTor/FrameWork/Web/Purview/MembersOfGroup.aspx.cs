/*
 * Lists the members of one user group for a permission or menu code and reports what the current
 * user may do with that group. Page_Load checks access, reads GroupCode and code from the query
 * string, and resolves code first as a system function, then as a last-level menu. It encodes both
 * values for the front end and loads one 20-row page of user entries, which GetJson turns into a
 * JavaScript object literal. With action=ajax that literal is the whole response; otherwise the
 * page renders from the protected fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using DorraTor.ClassLib;
using DorraTor.FrameWork;

namespace DorraTor.FrameWork.Web.Purview
{
	/// <summary>
	/// MembersOfGroup 的摘要说明。
	/// </summary>
	public partial class MembersOfGroup : PageBase
	{
       
        /// <summary>
        /// Filled from BizUserGroup.GetUserCount, which also receives whether code is a menu.
        /// </summary>
        protected int allCount;//所有用户数量
		protected string GroupCode;
        /// <summary>
        /// type=Group 说明是查看组下面的用户，type=User说明是查看用户组
        /// </summary>
        protected string type = "";
        protected string json = "";       
		/// <summary>
		/// 加密的权限表的代码（机构对应表的代码）
		/// </summary>
		protected string code = "";
        protected string ec_code;
        protected string name;
        protected string tip = "拥有此权限的人员";
        protected string zone = "";
        protected int isMenu=0;//当查看某个菜单的时候，那么isMenu=1
        protected string ec_groupCode = "";
        #region Property

        protected System.Web.Profile.DefaultProfile Profile 
        {
            get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
        }

        protected System.Web.HttpApplication ApplicationInstance
        {
            get { return this.Context.ApplicationInstance; }
        }
        #endregion
        /// <summary>
        /// 是否某某组拥有这个权限
        /// </summary>
        protected int isTheGroupHasThePurview;
        /// <summary>
        /// 是否可以对组成员进行操作
        /// </summary>
        protected int isCanDoGroupMember;
        /// <summary>
        /// 是否可以对组权限进行操作
        /// </summary>
        protected int isCanDoGroupPurview;
        protected void Page_Load(object sender, EventArgs e)
        {
            if(!this.CheckPurview(PurviewConst.PURVIEW_TO_GROUP))
            {
                this.SetErrorMsg("您没有查看拥有某权限的组/人员的权限，请联系管理人员开通 *^_^*");
            }

            // Both values are fixed here, so this page always shows a group's members.
            type = "Group";
            tip = "成员";
            this.GroupCode = Request.QueryString["GroupCode"];
			this.GroupCode = StringHelper.FilterSql(this.GroupCode + "");

            if (string.IsNullOrEmpty(GroupCode))
            {
                this.SetErrorMsg("组号参数错误");
            }
            // Stored as 1/0 integers rather than bools for the markup to read.
            this.isCanDoGroupMember = Tools.IsCanDoGroupMember(this.GroupCode) ? 1 : 0;
            this.isCanDoGroupPurview = Tools.IsCanDoGroupPurview(this.GroupCode) ? 1 : 0;
			
			#region 判断访问参数是否正确

			this.code = StringHelper.FilterSql(this.Request.QueryString["code"] + "");      
            EnSystemFunction ensf = BizSystemFunction.GetEntryByFunctionCode(this.code);
            if (ensf != null)
            {
                this.zone = ensf.TypeSelectionZone;
                this.name = ensf.FunctionName;
            }
            else if (BizSystemMenuLast.GetEntryByMenuCode(this.code)!=null)
            {
                // Marks code as a menu code rather than a function code.
                this.isMenu = 1;
            }
            else
            {
                this.SetErrorMsg("Code参数错误");
            }
            // The two codes are encoded with different keys, "upm" and "+gmem".
            this.ec_code = Tools.Encode(this.code, "upm");

            this.ec_groupCode = Tools.Encode(this.GroupCode, "+gmem");
		   #endregion

            #region 加载用户
            int page = PTNRequest.GetQueryInt32("page", 1);
            List<string> list = new List<string>();            
            // The count is told whether code is a menu, but the page query below is not.
            allCount = BizUserGroup.GetUserCount(GroupCode, this.code, this.isMenu==1);
            list = BizUserGroup.GetUserIDListPageData(GroupCode, page, 20, this.code);
            json = this.GetJson(list);
            // Response.End stops the request here, so AJAX calls skip the group-ownership check
            // below.
            if (Request.QueryString["action"] == "ajax")
            {               
                Response.Write(json);
                Response.End();
            }

            List<string> glist = BizUserGroup.GetGroupListByPurviewCode(this.code);
            // Set to 1 when this group is one of the groups returned for code.
            this.isTheGroupHasThePurview = glist.Contains(this.GroupCode) ? 1 : 0;
            #endregion
        }

        /// <summary>
        /// 前台显示用户组下成员
        /// </summary>
        /// <returns></returns>
		protected string GetJson(List<string> userIDList)
		{
			if(userIDList.Count==0)
			{
				// An empty list gives an empty array without looking up any names.
				return "{list:[]}";
			}
			StringBuilder sb=new StringBuilder();

			string[] list;
			string username = "";
			foreach (string userid in userIDList)
			{
                // Each entry is pipe-separated: numeric user ID, inherit flag, then user-defined
                // flag; list[0] must parse as a long.
                list = userid.Split('|');
                username = DorraTor.WebAdmin.HRDataProvider.UserNameDescript(long.Parse(list[0]), true);

                // Users whose name lookup comes back empty are left out of the list.
                if (!string.IsNullOrEmpty(username))
                {
                    sb.AppendFormat("{{username:'{0}',userid:'{1}',isInherit:'{2}',ec_userid:'{3}',userDefinedFlag:'{4}'}},\n"
                    , HttpUtility.JavaScriptStringEncode(username), list[0], HttpUtility.JavaScriptStringEncode(list[1]), Tools.Encode(list[0], "uid"), HttpUtility.JavaScriptStringEncode(list[2]));
                }
			}
			if(sb.Length>0)
			{
				// Each object ends with ",\n"; removing one character at Length-2 drops the last
				// comma, so "},\n" becomes "}\n".
				sb.Remove(sb.Length-2,1);
			}
			return "{list:["+sb.ToString()+"]}";
		}
	}
}
