/*
 * Builds, on page load, a JavaScript script that fills a WebFXTreeItem tree with the user groups
 * the current user may grant, and stores it in the tree field. It first checks the group-grant
 * purview, then exits early on a bad MenuCode. It then filters groups by the user's CorpRoleGroup.
 */
using System;
using System.Text.RegularExpressions;
using System.Text;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using Partner.Util;
using DorraTor.EaLogin;

namespace DorraTor.FrameWork.Web.Purview
{
	public class UserGroupGrant : PageBase, System.Web.SessionState.IRequiresSessionState
	{
		protected DorraTor.FrameWork.Web.Common.UserControl.PurviewSettingTip Tip1;
		protected string tree;
		protected string json;

		protected System.Web.Profile.DefaultProfile Profile
		{
			get { return Context.Profile as System.Web.Profile.DefaultProfile; }
		}

		protected System.Web.HttpApplication ApplicationInstance
		{
			get
			{
				return this.Context.ApplicationInstance;
			}
		}
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			#region 判断权限
			//判断权限
			if (!base.CheckPurview(PurviewConst.PURVIEW_GROUP_GRANT_MANAGE))
			{
				//没有权限 提示到该模块 重新设置用户的模块权限
				base.SetErrorMsg("您没有组可授权管理的权限，请联系管理人员开通 *^_^*");
			}
			#endregion

			#region 菜单编码 读取对应页面 授权区
			string MenuCode = base.PTNRequest.GetQueryString("MenuCode");
			// Only an empty MenuCode or one of exactly three characters goes on; any other length
			// returns with tree left unset.
			if ((MenuCode != "") && (MenuCode.Length != 3))
			{
				return;
			}
			#endregion
			StringBuilder strTree = new StringBuilder();
			EaUser eu = EaUser.Instance;
			string UserGroup = eu.CorpRoleGroup;
			bool NotManager = string.IsNullOrEmpty(UserGroup);
			foreach (EnUserGroup ug in BizUserGroup.GetList())
			{
				#region 控制授权树结构，使经管员看不到系统级的角色
				// With an empty CorpRoleGroup, groups whose first three characters hold a digit
				// are hidden, and ADMSUP is shown only to user 999999; otherwise only codes
				// starting with CorpRoleGroup remain.
				if (NotManager)//标识为超级管理员 且非系统管理员
				{
					//判断分支是否为数字开头 不显示
					if (TypeParse.IsNumeric(ug.GroupCode.Substring(0, 3)) || new Regex(@"\d").IsMatch(ug.GroupCode.Substring(0, 3))) continue;
					if ((eu.UserID != 999999L) && (ug.GroupCode == "ADMSUP")) continue;
				}
				else   //是普通管理员
				{
					//不以当前管理员的CorpRoleGroup开头
					if (!ug.GroupCode.StartsWith(UserGroup)) continue;
				}
				#endregion
				// Children are added to the script variable "tree"+ParentCode, so a parent's line
				// must already have been emitted earlier in the list.
				if ((ug.ParentCode == "0") || (ug.ParentCode == ""))
				{
					// The last argument joins the encoded GroupCode and IsLastLevel, e.g.
					// "<encoded>-True" for a last-level group.
					strTree.AppendFormat("var tree{1} = new WebFXTreeItem('{0}',null,null,'','','{4}-{3}');tree.add(tree{1});{2}", System.Web.HttpUtility.JavaScriptStringEncode(ug.GroupName), ug.GroupCode, Environment.NewLine, ug.IsLastLevel, Tools.Encode(ug.GroupCode, "gpm"));
				}
				else
				{
					strTree.AppendFormat("var tree{1} = new WebFXTreeItem('{0}',null,null,'','','{5}-{4}');{3}.add(tree{1});{2}", System.Web.HttpUtility.JavaScriptStringEncode(ug.GroupName), ug.GroupCode, Environment.NewLine, "tree" + ug.ParentCode, ug.IsLastLevel, Tools.Encode(ug.GroupCode, "gpm"));
				}
			}
			tree = strTree.ToString();
		}
	}
}
