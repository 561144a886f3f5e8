/*
 * Loads the role group named by the "Code" query string and builds strings for the page's script:
 * a group tree and the list of groups this group manages. Groups shown depend on the current
 * user's CorpRoleGroup. With none, groups whose code begins with three numeric characters are
 * skipped. Otherwise only codes starting with that prefix are kept. Group codes go through
 * Tools.Encode with "+ga" before output.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Text;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using Partner.Util;
using DorraTor.EaLogin;

namespace DorraTor.FrameWork.Web.UserGroup
{
    public class AdminGroup : PageBase, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Script text that declares one tree variable per listed group.
        /// </summary>
        protected string tree;
        protected string json;
        protected string name;
        /// <summary>
        /// Starts with "0", then ",&lt;encoded code&gt;" per managed group, plus "|1" when branches
        /// are included, e.g. "0,A|1,B".
        /// </summary>
        protected string adminCodes;
        protected string Code;
        protected string sAdminType;

        protected System.Web.Profile.DefaultProfile Profile
        { get { return (System.Web.Profile.DefaultProfile)Context.Profile; } }
        protected System.Web.HttpApplication ApplicationInstance
        { get { return Context.ApplicationInstance; } }

        protected void Page_Load(object sender, EventArgs e)
        {
            Code = PTNRequest.GetQueryString("Code");
            if (!Tools.IsCanCreateModiDelGroup(Code))
            {
                SetErrorMsg("您没有设置可管理组的权限，请联系管理人员开通 *^_^*");
            }
            sAdminType = Tools.Encode("0", "admintp");
            EnUserGroup group = BizUserGroup.GetEntryByGroupCode(Code);
            if (null == group)
            {
                SetErrorMsg();
            }
            name = group.GroupName;
            if (!Tools.CheckGroupType(group.GroupType, GroupType.RoleGroup))
            {
                SetErrorMsg("组的设置不允许在此设置组可管理的组");
            }
            StringBuilder sb = new StringBuilder();
            EaUser user = EaUser.Instance;
            string corpRoleGroup = user.CorpRoleGroup;

            // An empty CorpRoleGroup is treated as the manager view.
            bool isManager = string.IsNullOrEmpty(corpRoleGroup);
            List<EnUserGroup> groups = BizUserGroup.GetList();
            foreach (EnUserGroup item in groups)
            {
                if (isManager)
                {
                    // Substring(0, 3) requires every group code to have at least three characters.
                    if (TypeParse.IsNumeric(item.GroupCode.Substring(0, 3)))
                    {
                        continue;
                    }
                }
                else
                {
                    if (!item.GroupCode.StartsWith(corpRoleGroup))
                    {
                        continue;
                    }
                }
                // A parent code of "0" or empty makes the group a root added to the script
                // variable tree.
                if (item.ParentCode == "0" || item.ParentCode == "")
                {
                    sb.AppendFormat("var tree{1} = new _t('{0}',null,null,null,'','','{3}');tree.add(tree{1});{2}", HttpUtility.JavaScriptStringEncode(item.GroupName), item.GroupCode, Environment.NewLine, Tools.Encode(item.GroupCode, "+ga"));
                }
                else
                {
                    // This adds to the variable tree plus ParentCode, so the parent's line must
                    // come earlier in GetList order or the call fails when the script runs.
                    sb.AppendFormat("var tree{1} = new _t('{0}',null,null,null,'','','{4}');{3}.add(tree{1});{2}", HttpUtility.JavaScriptStringEncode(item.GroupName), item.GroupCode, Environment.NewLine, "tree" + item.ParentCode, Tools.Encode(item.GroupCode, "+ga"));
                }
            }
            tree = sb.ToString();
            // Clears the builder so it can be reused for adminCodes.
            sb.Remove(0, sb.Length);

            sb.Append("0");
            List<EnGroupGroupAdmin> beAdminGroups = BizGroupGroupAdmin.GetBeAdminGroups(Code);
            foreach (EnGroupGroupAdmin item in beAdminGroups)
            {
                // Only entries with AdminType 0 are listed.
                if (item.AdminType == 0)
                {
                    sb.Append("," + Tools.Encode(item.BeAdminGroupCode, "+ga"));
                    if (item.IsContainsBranch == 1)
                    {
                        sb.Append("|1");
                    }
                }
            }
            adminCodes = sb.ToString();
            // Code is rewritten only after all lookups that used its raw value.
            Tools.EncodeOrDecode(true, "+ga", ref Code);
        }
    }
}
