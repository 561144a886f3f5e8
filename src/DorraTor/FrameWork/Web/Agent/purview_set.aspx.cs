/*
 * Builds the JavaScript text for a page where the logged-in user assigns their permissions to an
 * agent. Page_Load decodes the agent ID from the query string, then turns the user's grant tree
 * into checkbox-tree script in tree. It then turns the agent's current permission items into a D
 * object script in json. Both scripts are emitted into the page for its client code to use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Profile;
using System.Web.SessionState;
using System.Text;
using Partner.Util.Generic;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;

namespace DorraTor.FrameWork.Web.Agent
{
    /// <summary>
    /// 代理人分配权限
    /// </summary>
    public class Purview_Set : PageBase, IRequiresSessionState
    {
        protected string tree;

        /// <summary>
        /// 组
        /// </summary>
        protected string GroupCode;

        /// <summary>
        /// 代理组名称
        /// </summary>
        protected string GroupName;

        /// <summary>
        /// 原菜单
        /// </summary>
        protected string oldArr_Menu;

        /// <summary>
        /// 原功能
        /// </summary>
        protected string oldArr_Func;

        protected string json;
        /// <summary>
        /// 后台管理权限
        /// </summary>
        public int IsHaveAdminPurview = 0;

        protected long agentID;
        protected long userID;
        protected string agentID_encoded;
        protected string userID_Encoded;//页面上保存时使用

        protected new DefaultProfile Profile
        {
            get
            {
                return (DefaultProfile)Context.Profile;
            }
        }


        protected new HttpApplication ApplicationInstance
        {
            get
            {
                return Context.ApplicationInstance;
            }
        }

        /// <summary>
        /// Set when the page object is built, before Page_Load; every Encode and Decode call below
        /// passes it as the last argument.
        /// </summary>
        protected string operatingUserID = EaUser.Instance.UserID.ToString();

        protected void Page_Load(object sender, EventArgs e)
        {

            this.IsHaveAdminPurview = 1;
            agentID_encoded = Request.QueryString["agentID"];

            // The agentID query value must decode, with the "uid" key, to a long; otherwise an
            // error message is set.
            if (!long.TryParse(Tools.Decode(agentID_encoded, "uid", operatingUserID), out agentID))
                SetErrorMsg("错误的参数");

            //登录的用户ID
            userID = EaUser.Instance.LoginUserID;

            StringBuilder sb = new StringBuilder();

            List<EnTreeItem> list = BizUserGrantToAgent.GetAgentGrantTree(userID);

            //菜单类型
            string typeName = string.Empty;
            // Inside this loop, tree is the list item and hides the field; "tree.add" in the
            // emitted text refers to a script object, not to either.
            foreach (EnTreeItem tree in list)
            {
                Tools.GetMenuIco(tree.Type, ref  typeName);

                // Codes grow three characters per level: "001" is added to the root, and "001002"
                // is added to tree001. A parent must therefore come before its children in the
                // list.
                if (tree.Code.Length == 3)//菜单类型
                {
                    sb.AppendFormat("var tree{1} = new WebFXCheckBoxTreeItem('{0}',null,null,'','{5}','','{4}-{3}');tree.add(tree{1});{2}", tree.Name, tree.Code, Environment.NewLine, tree.Type, Tools.Encode(tree.Code, "upm", operatingUserID), typeName);

                }
                else
                {
                    sb.AppendFormat("var tree{1} = new WebFXCheckBoxTreeItem('{0}',null,null,'','{6}','','{5}-{4}');{3}.add(tree{1});{2}", tree.Name, tree.Code, Environment.NewLine, "tree" + tree.Code.Substring(0, tree.Code.Length - 3), tree.Type, Tools.Encode(tree.Code, "upm", operatingUserID), typeName);

                }

            }

            tree = sb.ToString();

            //权限列表
            EntityList<EnPurviewItem> entlst = BizUserGrantToAgent.GetUserAgentPurviewList(userID, agentID);

            // The builder is cleared and reused for the permission script.
            sb.Remove(0, sb.Length);
            sb.Append("var D={};" + Environment.NewLine);
            string purviewCode ="";
            foreach (EnPurviewItem item in entlst)
            {
                purviewCode=Tools.Encode(item.MenuCodeOrFunctionCode, "upm", operatingUserID);
                sb.AppendFormat(@"D[""{0}""]=D[""{0}""]||{{}};D[""{0}""].I= ( {3} || 0 ) + {1};{2}", purviewCode, item.PurviewType, Environment.NewLine, item.GroupCode == "" ? @"D[""" + purviewCode + @"""].I" : "0");
                // G collects group codes after a leading '0': groups "A" then "" give "0,A,".
                sb.AppendFormat(@"D[""{0}""].G= ( D[""{0}""].G || '0' ) + ','+ '{1}';{2}", purviewCode, item.GroupCode, Environment.NewLine);
            }
            json = sb.ToString();
            userID_Encoded = Tools.Encode(operatingUserID, "uid", operatingUserID);

        }


    }
}
