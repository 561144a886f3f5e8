/*
 * Builds a JavaScript script that draws the agent grant tree of the logged-in user for the user
 * group named in the query string, and loads that group's current menu and function purviews.
 * Page_Load first converts the GroupCode value with Tools and looks up the group name. It then
 * walks the tree items to emit script lines, and encodes the existing purviews with the same
 * "gume" key used for node ids.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Business;
using DorraTor.EaLogin;
using System.Collections.Generic;
using System.Text;

namespace DorraTor.FrameWork.Web.Agent
{
    public class GroupPurview_Set : PageBase, System.Web.SessionState.IRequiresSessionState
    {
        protected string tree;
        protected string GroupCode;
        protected string GroupName;

        protected string oldArr_Menu;
        protected string oldArr_Func;
        protected string json;
        public int IsHaveAdminPurview;

        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
        }
        protected System.Web.HttpApplication ApplicationInstance
        {
            get { return Context.ApplicationInstance; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.IsHaveAdminPurview = 1;
            // Appending "" turns a missing query value into an empty string before it is
            // converted.
            GroupCode = Request.QueryString["GroupCode"] + "";
            
                
            // The ref call rewrites GroupCode in place, and every lookup below uses the rewritten
            // value.
            Tools.EncodeOrDecode(false, "gum", ref GroupCode);

            EnUserGroup userGroup = BizUserGroup.GetEntryByGroupCode(GroupCode);
            if (null != userGroup)
            {
                GroupName = userGroup.GroupName;
            }

            StringBuilder sbResult = new StringBuilder();
            // This local shadows the tree field, which is why the script is stored through
            // this.tree.
            List<EnTreeItem> tree = BizUserGrantToAgent.GetAgentGrantTree(EaUser.Instance.LoginUserID);
            string ico = string.Empty;
            foreach (EnTreeItem item in tree)
            {
                Tools.GetMenuIco(item.Type, ref ico);
                // Codes grow by three characters per level, so code "001002" attaches to the
                // variable tree001; a parent must appear earlier in the list for the script to
                // run.
                if (item.Code.Length == 3)
                {
                    // Only the name is JavaScript-encoded; the node id combines the "gume"-encoded
                    // code with the item type.
                    sbResult.AppendFormat("var tree{1} = new _t('{0}',null,null,'','{5}','','{4}-{3}');tree.add(tree{1});{2}", HttpUtility.JavaScriptStringEncode(item.Name), item.Code, System.Environment.NewLine, item.Type, Tools.Encode(item.Code, "gume"),ico);
                }
                else
                {
                    sbResult.AppendFormat("var tree{1} = new _t('{0}',null,null,'','{6}','','{5}-{4}');{3}.add(tree{1});{2}", HttpUtility.JavaScriptStringEncode(item.Name), item.Code, System.Environment.NewLine, "tree" + item.Code.Substring(0, item.Code.Length - 3), item.Type, Tools.Encode(item.Code, "gume"),ico);
                }
                
            }
            this.tree = sbResult.ToString();
            oldArr_Menu = Tools.GetEncodeString(BizGroupMenuPurview.GetMenuListByGroupCode(GroupCode), "gume");
            oldArr_Func = Tools.GetEncodeString(BizGroupFunctionPurview.GetFunctionListByGroupCode(GroupCode), "gume");
        }
    }
}
