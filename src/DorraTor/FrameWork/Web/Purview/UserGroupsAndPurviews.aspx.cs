/*
 * Builds client-side script that draws a tree of the user groups one user belongs to, coloring
 * each group by its inheritance state. Page_Load picks the user from the query string or the
 * logged-in user, loads that user's group links, sorts them by group code and drops entries that
 * repeat a code. It then writes one JavaScript statement per group into the tree field. Group
 * codes nest in three-character segments, so each node is added to the script variable named after
 * its code minus the last three characters.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Web.Profile;
using Partner.Util;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Business;
using DorraTor.EaLogin;
using System.Collections.Generic;

namespace DorraTor.FrameWork.Web.Purview
{
    public class UserGroupsAndPurviews : PageBase, IRequiresSessionState
    {
        protected DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
        protected HttpApplication ApplicationInstance { get { return Context.ApplicationInstance; } }
        /// <summary>
        /// ID of the current user as text, read once when the page object is created.
        /// </summary>
        protected string operatingUserID = EaUser.Instance.UserID.ToString();
        protected string tree;
        protected long UserID;
        protected void Page_Load(object sender, EventArgs e)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            //根据用户ID取得用户组列表
            UserID = PTNRequest.GetQueryInt64("userid", 0);
            // A missing or zero userid parameter falls back to the logged-in user.
            if (UserID == 0)
            {
                UserID = EaUser.Instance.LoginUserID;
            }
            List<EnUserGroupUser> list = BizUserGroupUser.GetGroupListByUserID(UserID);
            // A parent code is a prefix of its children's codes, so it sorts before them. This
            // means each parent's script variable is declared before a child adds to it.
            list.Sort(CompareDinosByLength);

            ///去掉许可和用户组的相同数据

            int hi, ni;
            EnUserGroupUser groupUser;

            for (hi = 0; hi < list.Count - 1; hi++)
            {
                groupUser = list[hi];
                for (ni = list.Count - 1; ni > hi; ni--)
                {
                    if (list[ni].GroupCode == groupUser.GroupCode)
                    {
                        // When two entries share a code, the earlier one is dropped if its
                        // IsInherit is -1; otherwise the later duplicate is dropped.
                        if (groupUser.IsInherit == -1)
                        {
                            list.Remove(groupUser);
                        }
                        else
                        {
                            list.Remove(list[ni]);
                        }
                    }
                }
            }


            string groupLogo = "";

            foreach (EnUserGroupUser entity in list)
            {
                if (!string.IsNullOrEmpty(entity.GroupCode))
                {
                    string groupName = HttpUtility.HtmlEncode(entity.GroupName);
                    if (entity.IsInherit == 1)
                    {
                        groupLogo = "<font color=\"\" style=\"color:#F43EF8;\">" + groupName + "</font>";
                    }
                    else if (entity.IsInherit == 0)
                    {
                        groupLogo = "<font color=\"\" style=\"color:#0086E3;\">" + groupName + "(不继承)</font>";
                    }
                    else
                    {
                        groupLogo = groupName;
                    }
                    // The HTML label is escaped again because it sits inside a single-quoted
                    // JavaScript literal.
                    groupLogo = HttpUtility.JavaScriptStringEncode(groupLogo);
                    // -1 becomes 100 so these entries take the plain-text branches below, which
                    // need IsInherit above 2; the node id then reads '{code}-100'.
                    if (entity.IsInherit == -1) { entity.IsInherit = 100; }
                    if (entity.GroupCode.Length == 3 && entity.IsInherit > 2)
                    {
                        sb.AppendFormat("var tree{1} = new webfxPlainTextTreeItem('{0}',null,null,'{1}-{3}');tree.add(tree{1});{2}", groupLogo, entity.GroupCode, Environment.NewLine, entity.IsInherit);
                    }
                    else if (entity.IsInherit > 2)
                    {
                        // The parent variable is tree plus the code without its last three
                        // characters, e.g. code 001002 is added to tree001.
                        sb.AppendFormat("var tree{1} = new webfxPlainTextTreeItem('{0}',null,null,'{1}-{4}');{3}.add(tree{1});{2}", groupLogo, entity.GroupCode, Environment.NewLine, "tree" + entity.GroupCode.Substring(0, entity.GroupCode.Length - 3), entity.IsInherit);
                    }
                    else
                    {
                        // Entries with IsInherit of 2 or less become WebFXTreeItem nodes; for a
                        // three-character code the prefix is empty, so the node is added to tree
                        // itself.
                        sb.AppendFormat("var tree{1} = new WebFXTreeItem('{0}',null,null,'','','{1}-{4}');{3}.add(tree{1});{2}", groupLogo, entity.GroupCode, Environment.NewLine, "tree" + entity.GroupCode.Substring(0, entity.GroupCode.Length - 3), entity.IsInherit);
                    }
                }
            }
            tree = sb.ToString();
        }

        private static int CompareDinosByLength(EnUserGroupUser x, EnUserGroupUser y)
        {
            // Orders entries by their GroupCode string.
            return x.GroupCode.CompareTo(y.GroupCode);
        }
    }
}
