/*
 * Builds a script fragment for the current user's system-selection menu tree and hands the
 * requested URL on to the page markup. Page_Load gets the granted items for the EaUser singleton's
 * user ID from BizMenuGrant and writes them as `_t` nodes into tree, then copies the url query
 * value.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DorraTor.EaLogin;
using System.Collections.Generic;
using DorraTor.FrameWork.Entity;
using System.Text;
using DorraTor.FrameWork.Business;

namespace DorraTor.FrameWork.Web.SystemMenu
{
    public class SelectSystem : PageBase, System.Web.SessionState.IRequiresSessionState
    {
        protected string tree;
        protected string url;

        private EaUser eaUser = EaUser.Instance;

        /// <summary>
        /// 当前用户ID
        /// </summary>
        private long userID;      

        protected void Page_Load(object sender, EventArgs e)
        {
            userID = eaUser.UserID;

            StringBuilder sb = new StringBuilder();
            List<EnSystemGrantTreeItem> list = BizMenuGrant.GetTree(eaUser.UserID);
            string img = string.Empty;
            foreach (EnSystemGrantTreeItem item in list)
            {
                Tools.GetMenuIco(item.Type, ref img);
                // Only items with a three-character MenuCode become nodes. For code "001", the
                // format yields "var tree001 = new
                // _t('name',null,null,null,null,'001');tree.add(tree001);".
                if (item.MenuCode.Length == 3)
                    sb.AppendFormat(@"var tree{1} = new _t('{0}',null,null,null,null,'{3}');tree.add(tree{1});{2}", item.MenuName, item.MenuCode, Environment.NewLine, item.MenuCode);
            }

            tree = sb.ToString();

            // Null when the query string has no url key.
            url = Request.QueryString["url"];
            // An expiry one day in the past marks the response as already stale.
            Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
        }

        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return ((System.Web.Profile.DefaultProfile)Context.Profile);
            }
        }

        protected System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }
    }
}
