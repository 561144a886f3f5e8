/*
 * Renders the page where a department group's manageable groups are chosen, turning the group list
 * into client-side script strings that the markup reads from protected fields. Page_Load reads the
 * group code from the query string, runs the permission and group-type checks, then walks the list
 * from GroupHelper once. That walk fills the json map of selectable groups and the tree-building
 * statements. A second list from BizGroupGroupAdmin supplies the groups already assigned, and the
 * code field is encoded last.
 */
namespace DorraTor.FrameWork.Web.UserGroup
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Xml.XPath;
    using System.Xml.Xsl;

    public class AdminMyGroup : PageBase, IRequiresSessionState
    {
        /// <summary>
        /// JavaScript statements that build the node tree, one per group kept by the role filter.
        /// </summary>
        protected string tree;
        protected string name;
        /// <summary>
        /// Comma list starting with "0", then each assigned group's encoded code, with "|1" added
        /// when that assignment includes branches.
        /// </summary>
        protected string adminCodes;
        protected string Code;
        /// <summary>
        /// Encoded integer value of the chosen admin type, unlike the raw query value held in the
        /// local of the same name.
        /// </summary>
        protected string sAdminType;
        /// <summary>
        /// 1 when the current user holds the GROUP_CONFIG purview, else 0, so script can compare it
        /// as a number.
        /// </summary>
        protected int isEaGroupAdmin;

        /// <summary>
        /// Casts the context profile to DefaultProfile; the cast throws if the configured profile
        /// is of another type.
        /// </summary>
        protected DefaultProfile Profile
        {
            get
            {
                return (DefaultProfile) this.Context.Profile;
            }
        }

        protected HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.Code = base.PTNRequest.GetQueryString("Code");
            if (!DorraTor.FrameWork.Web.Tools.IsCanCreateModiDelGroup(this.Code))
            {
                base.SetErrorMsg("您没有设置可管理组的权限，请联系管理人员开通 *^_^*");
            }
            // Every check before the admin type is chosen uses the raw query code; it is encoded
            // only at the end of this method.
            this.isEaGroupAdmin = base.CheckPurview(PurviewConst.GROUP_CONFIG) ? 1 : 0;
            DorraTor.FrameWork.Entity.EnUserGroup useGroup = DorraTor.FrameWork.Business.BizUserGroup.GetEntryByGroupCode(this.Code);
            if (useGroup == null)
            {
                base.SetErrorMsg();
            }
            this.name = useGroup.GroupName;
            if (!DorraTor.FrameWork.Web.Tools.CheckGroupType(useGroup.GroupType, DorraTor.FrameWork.Entity.EnumGroupType.Department))
            {
                base.SetErrorMsg("组的设置不允许在此设置组可管理的组");
            }
            string sAdminType = base.Request.QueryString["adminType"];
            // Any adminType value other than "member", including a missing one, selects
            // BrowseGroup.
            DorraTor.FrameWork.Entity.EnGroupGroupAdmin.EnumAdminType adminType = (sAdminType == "member") ? DorraTor.FrameWork.Entity.EnGroupGroupAdmin.EnumAdminType.AdminUser : DorraTor.FrameWork.Entity.EnGroupGroupAdmin.EnumAdminType.BrowseGroup;
            this.sAdminType = DorraTor.FrameWork.Web.Tools.Encode(((int) adminType).ToString(), "admintp");
            StringBuilder sbTree = new StringBuilder();
            DorraTor.EaLogin.EaUser curUser = DorraTor.EaLogin.EaUser.Instance;
            string roleGCode = curUser.CorpRoleGroup;
            // An empty CorpRoleGroup marks the user as admin. Admins see only codes starting with
            // "ADM", and others only codes with their role group code as prefix.
            bool IsAdmin = string.IsNullOrEmpty(roleGCode);
            List<GroupHelperEntry> all = new GroupHelper().GetTheList(adminType);
            this.json.Append("var p={};");
            foreach (GroupHelperEntry entry in all)
            {
                if (IsAdmin)
                {
                    if (!entry.GroupEntry.GroupCode.StartsWith("ADM"))
                    {
                        continue;
                    }
                }
                else if (!entry.GroupEntry.GroupCode.StartsWith(roleGCode))
                {
                    continue;
                }
                string enCode = DorraTor.FrameWork.Web.Tools.Encode(entry.GroupEntry.GroupCode, "+ga");
                // f is 1 for groups in the branch list and 0 for single-admin groups. Groups that
                // are neither get no entry in p, so script can treat them as not selectable.
                if (entry.IsInBranchList)
                {
                    this.json.AppendFormat("p._{0}={{ f:{2},t:{3} }};{1}", new object[] { enCode, Environment.NewLine, 1, entry.AdminType });
                }
                else if (entry.IsBeSingleAdmin)
                {
                    this.json.AppendFormat("p._{0}={{ f:{2},t:{3} }};{1}", new object[] { enCode, Environment.NewLine, 0, entry.AdminType });
                }
                // A parent code of "0" or empty makes the group a root node. Selectable groups use
                // _t with their encoded code, and the rest use _ts shown in grey.
                if ((entry.GroupEntry.ParentCode == "0") || (entry.GroupEntry.ParentCode == ""))
                {
                    if (entry.IsInBranchList || entry.IsBeSingleAdmin)
                    {
                        sbTree.AppendFormat("var tree{1} = new _t('{0}',null,null,null,null,null,'{3}');tree.add(tree{1});{2}", new object[] { HttpUtility.JavaScriptStringEncode(entry.GroupEntry.GroupName), entry.GroupEntry.GroupCode, Environment.NewLine, enCode });
                    }
                    else
                    {
                        sbTree.AppendFormat("var tree{1} = new _ts('{0}',null,null,null,'color:#808080; ');tree.add(tree{1});{2}", HttpUtility.JavaScriptStringEncode(entry.GroupEntry.GroupName), entry.GroupEntry.GroupCode, Environment.NewLine);
                    }
                }
                else if (entry.IsInBranchList || entry.IsBeSingleAdmin)
                {
                    // A child is added to the variable named "tree" plus its parent code. The
                    // parent's statement must come earlier in the list, or the script calls add on
                    // an undefined variable.
                    sbTree.AppendFormat("var tree{1} = new _t('{0}',null,null,null,null,null,'{4}');{3}.add(tree{1});{2}", new object[] { HttpUtility.JavaScriptStringEncode(entry.GroupEntry.GroupName), entry.GroupEntry.GroupCode, Environment.NewLine, "tree" + entry.GroupEntry.ParentCode, enCode });
                }
                else
                {
                    sbTree.AppendFormat("var tree{1} = new _ts('{0}',null,null,null,'color:#808080; ');{3}.add(tree{1});{2}", new object[] { HttpUtility.JavaScriptStringEncode(entry.GroupEntry.GroupName), entry.GroupEntry.GroupCode, Environment.NewLine, "tree" + entry.GroupEntry.ParentCode });
                }
            }
            this.tree = sbTree.ToString();
            // The builder is reused: tree has already taken its text, so clearing here starts
            // adminCodes from empty.
            sbTree.Remove(0, sbTree.Length);
            sbTree.Append("0");
            List<DorraTor.FrameWork.Entity.EnGroupGroupAdmin> list = DorraTor.FrameWork.Business.BizGroupGroupAdmin.GetBeAdminGroups(this.Code, adminType);
            foreach (DorraTor.FrameWork.Entity.EnGroupGroupAdmin entry in list)
            {
                // For example, assigned groups A (no branch) and B (with branch) give
                // "0,encA,encB|1", each code encoded with the "+ga" key.
                sbTree.Append(string.Concat(new object[] { ",", DorraTor.FrameWork.Web.Tools.Encode(entry.BeAdminGroupCode, "+ga"), (entry.IsContainsBranch == 1) ? "|1" : "" }));
            }
            this.adminCodes = sbTree.ToString();
            DorraTor.FrameWork.Web.Tools.EncodeOrDecode(true, "+ga", ref this.Code);
        }

        /// <summary>
        /// Starts empty for each page instance; Page_Load writes "var p={};" before adding any
        /// entry.
        /// </summary>
        protected StringBuilder json = new StringBuilder();
    }
}
