/*
 * Builds JavaScript source that creates a WebFXTreeItem tree of user groups and stores it in the
 * protected field tree. Page_Load reads name and MenuCode from the query string and stops before
 * building anything if MenuCode is non-empty but not three characters long. It then writes one
 * statement per group returned by BizUserGroup.GetList, in list order.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DorraTor.FrameWork.Business;
using System.Collections.Generic;
using DorraTor.FrameWork.Entity;
using System.Text;
namespace DorraTor.FrameWork.Web.SystemMenu
{
    public class SelectMenu : PageBase
    {
        protected string tree;
        protected string json;

        protected string MenuCode;

        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return Context.Profile as global::System.Web.Profile.DefaultProfile; }
        }

        protected System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }

        protected string name;
        protected void Page_Load(object sender, EventArgs e)
        {
            name = this.PTNRequest.GetQueryString("name");

            MenuCode = this.PTNRequest.GetQueryString("MenuCode");
            // An empty MenuCode passes this check. A value such as "01" returns early and leaves
            // tree null.
            if (MenuCode != "" && MenuCode.Length != 3)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            List<EnUserGroup> obj = BizUserGroup.GetList();
            foreach (var item in obj)
            {
                // Groups whose ParentCode is "0" or empty attach to the root variable tree. Every
                // other group calls add on the variable "tree" plus its ParentCode, so a parent's
                // statement must come earlier in the list than its children's.
                if (item.ParentCode == "0" || item.ParentCode == "")
                {
                    // GroupCode becomes part of a variable name, so code 101 declares tree101.
                    // Only GroupName is JavaScript-encoded.
                    sb.AppendFormat("var tree{1} = new WebFXTreeItem('{0}',null,null,'','','{1}-{3}');tree.add(tree{1});{2}", HttpUtility.JavaScriptStringEncode(item.GroupName), item.GroupCode, Environment.NewLine, item.IsLastLevel);
                }
                else
                {
                    sb.AppendFormat("var tree{1} = new WebFXTreeItem('{0}',null,null,'','','{1}-{4}');{3}.add(tree{1});{2}", HttpUtility.JavaScriptStringEncode(item.GroupName), item.GroupCode, Environment.NewLine, "tree" + item.ParentCode, item.IsLastLevel);
                }
            }
            tree = sb.ToString();
        }
    }
}
