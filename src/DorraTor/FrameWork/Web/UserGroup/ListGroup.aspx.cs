/*
 * Builds JavaScript source for a WebFXTreeItem tree of user groups, keeping only those the current
 * EaUser may see, and stores it in the tree field for the page markup to emit. Root groups attach
 * to a top-level tree object and child groups attach to their parent's generated variable.
 */
using System;
using DorraTor.FrameWork;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using System.Web.Security;
using DorraTor.EaLogin;
using Partner.Util;
using System.Web;
using System.Collections.Generic;
using System.Text;
namespace DorraTor.FrameWork.Web.UserGroup
{
	public class ListGroup : PageBase, System.Web.SessionState.IRequiresSessionState
	{
		protected string tree;
		protected string json;
		protected System.Web.HttpApplication ApplicationInstance
		{
			get
			{
				return this.Context.ApplicationInstance;
			}
		}

		protected System.Web.Profile.DefaultProfile Profile
		{
			get
			{
				return (System.Web.Profile.DefaultProfile)this.Context.Profile;
			}
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{

			if (!CheckPurview(PurviewConst.GROUP_CONFIG))
			{
        SetErrorMsg("您没有访问组配置的权限，请联系管理人员开通 *^_^*");
			}



			// An empty MenuCode or one of exactly three characters continues; any other length
			// returns early and leaves tree null.
			string MenuCode = PTNRequest.GetQueryString("MenuCode");

			// 限定菜单编码为3位
			if (MenuCode != "" && MenuCode.Length != 3)
				return;

			StringBuilder TreeJson = new StringBuilder();

      EaUser eauser = EaUser.Instance;

      string CorpRoleGroup = eauser.CorpRoleGroup;
      bool noCorpGroupFlag = string.IsNullOrEmpty(CorpRoleGroup);

			// 组
			List<EnUserGroup> ugroup = BizUserGroup.GetList();

			foreach (EnUserGroup row in ugroup)
			{

        if (noCorpGroupFlag)
        {
          // With no corp role group, codes whose first three characters contain a digit are
          // skipped, e.g. "A1B…".
          if (TypeParse.IsNumeric(row.GroupCode.Substring(0, 3)) || System.Text.RegularExpressions.Regex.IsMatch(row.GroupCode.Substring(0, 3), @"\d"))
            continue;

          // 非超级管理员不能加上超级管理员的组
          if (eauser.UserID != 999999 && row.GroupCode == "ADMSUP")
            continue;
        }
        else
        {
          // With a corp role group, only codes prefixed by it are kept, and the digit and ADMSUP
          // rules do not apply.
          if (!row.GroupCode.StartsWith(CorpRoleGroup))
            continue;
        }

				// 主目录
        if (row.ParentCode == "0" || row.ParentCode == "")
        {

          // Each group becomes a JavaScript variable named "tree" plus its GroupCode; the last
          // argument joins GroupCode, IsLastLevel and GroupType with hyphens.
          TreeJson.AppendFormat("var tree{1} = new WebFXTreeItem('{0}',null,null,'','','{1}-{3}-{4}');tree.add(tree{1});{2}"
            , HttpUtility.JavaScriptStringEncode(row.GroupName), row.GroupCode, Environment.NewLine, row.IsLastLevel
            , row.GroupType);

        }

				// 其他子目录
				else
				{
          // The add call names the parent's variable, so the parent row must come earlier in
          // GetList's order or the script fails on an undefined variable.
          TreeJson.AppendFormat("var tree{1} = new WebFXTreeItem('{0}',null,null,'','','{1}-{4}-{5}');{3}.add(tree{1});{2}"
            , HttpUtility.JavaScriptStringEncode(row.GroupName), row.GroupCode, Environment.NewLine
            , "tree" + row.ParentCode, row.IsLastLevel, row.GroupType);
        }
			}

			this.tree = TreeJson.ToString();
		}

	}
}
