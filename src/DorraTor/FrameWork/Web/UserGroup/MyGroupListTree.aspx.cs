/*
 * Builds a JavaScript snippet that draws one user's groups as a tree of webfxPlainTextTreeItem
 * nodes. Page_Load loads the user's group entries, sorts them by GroupCode and removes duplicate
 * codes. It then writes one node per group into the tree field. Each three-character segment of a
 * GroupCode is one tree level.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using Partner.Util;

namespace DorraTor.FrameWork.Web.UserGroup
{
    public class MyGroupListTree : PageBase, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Holds the generated script; stays null when the userid query value is missing or zero.
        /// </summary>
        protected string tree;
        protected string UserName;

        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
        }

        protected System.Web.HttpApplication ApplicationInstance
        {
            get { return this.Context.ApplicationInstance; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            long userid = PTNRequest.GetQueryInt64("userid", 0);
            if (userid == 0) return;
            this.UserName = Request.QueryString["UserName"];
            StringBuilder sb = new StringBuilder();
            List<EnUserGroupUser> list = BizUserGroupUser.GetGroupListByUserID(userid);
            //增加排序
            list.Sort(CompareDinosByLength);
            int i, j;
            EnUserGroupUser temp;
            // Compares each entry with every later entry that has the same GroupCode, so only one
            // node per group is left; the later duplicate is removed unless the earlier entry has
            // IsInherit -1, in which case the earlier one goes.
            for (i = 0; i < list.Count - 1; i++)
            {
                temp = (EnUserGroupUser)list[i];
                for (j = (list.Count - 1); j > i; j--)
                {
                    if (list[j].GroupCode == temp.GroupCode)
                    {
                        if (temp.IsInherit == -1)
                        {
                            list.Remove(temp);
                        }
                        else
                        {
                            list.Remove(list[j]);
                        }
                    }
                }
            }
            string text = "";
            foreach (EnUserGroupUser model in list)
            {
                if (!string.IsNullOrEmpty(model.GroupCode))
                {
                    // IsInherit 1 and 0 get different colours, and 0 also gets the "(不继承)" suffix;
                    // any other value shows the plain name.
                    if (model.IsInherit ==1)
                    {
                        text = "<font color=\"#F43EF8\">" + model.GroupName + "</font>";
                    }
                    else if (model.IsInherit ==0)
                    {
                        text = "<font color=\"#0086E3\">" + model.GroupName + "(不继承)</font>";
                    }
                    else
                    {
                        text = model.GroupName;
                    }

                    // A three-character code is a top-level node, e.g. "001" becomes tree001,
                    // tagged "001-1" when IsInherit is 1.
                    if (model.GroupCode.Length == 3)
                    {
                        sb.AppendFormat("var tree{1} = new webfxPlainTextTreeItem('{0}',null,null,'{1}-{3}');tree.add(tree{1});{2}", text, model.GroupCode, Environment.NewLine, model.IsInherit);
                    }
                    else
                    {
                        // A child is added to its parent's variable, e.g. "001002" joins tree001;
                        // the sort makes sure the parent's declaration comes first.
                        sb.AppendFormat("var tree{1} = new webfxPlainTextTreeItem('{0}',null,null,'{1}-{4}');{3}.add(tree{1});{2}", text, model.GroupCode, Environment.NewLine, "tree" + model.GroupCode.Substring(0, model.GroupCode.Length - 3), model.IsInherit);
                    }
                }
            }
            tree = sb.ToString();
        }
        /// <summary>
        /// Orders entries by GroupCode with string.Compare, so a prefix like "001" sorts before
        /// "001002".
        /// </summary>
        private static int CompareDinosByLength(EnUserGroupUser x, EnUserGroupUser y)
        {
            return string.Compare(x.GroupCode, y.GroupCode);
        }
    }
}
