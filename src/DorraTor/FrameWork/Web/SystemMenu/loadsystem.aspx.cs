/*
 * Shows the signed-in user's granted menu entries as a list bound to the repeater. Without a
 * SystemCode query value it lists the top-level entries, whose MenuCode is three characters long.
 * With a SystemCode it switches the title and lists the six-character entries that begin with that
 * code. The whole flow runs in Page_Load on each request.
 */
#pragma warning disable 1591

namespace DorraTor.FrameWork.Web.SystemMenu {
    
    
    /// <summary>
    /// LoadSystem
    /// </summary>
    public class LoadSystem : DorraTor.FrameWork.Web.PageBase, System.Web.SessionState.IRequiresSessionState {
        protected System.Web.UI.WebControls.Label lblTitle;
        protected System.Web.UI.WebControls.Repeater repeater;
        private long userID;
        private DorraTor.EaLogin.EaUser eaUser = DorraTor.EaLogin.EaUser.Instance;

        /// <summary>
        /// Profile 属性。
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// ApplicationInstance 属性。
        /// </summary>
        protected global::System.Web.HttpApplication ApplicationInstance {
            get {
                return this.Context.ApplicationInstance;
            }
        }

        protected void Page_Load(object sender, System.EventArgs e)
        {
            this.userID = this.eaUser.UserID;
            // The grant tree is fetched for the current user, so the entries listed depend on that
            // user's grants.
            System.Collections.Generic.List<DorraTor.FrameWork.Entity.EnSystemGrantTreeItem> grantTree = DorraTor.FrameWork.Business.BizMenuGrant.GetTree(this.eaUser.UserID);

            System.Collections.Generic.List<DorraTor.FrameWork.Entity.EnSystemGrantTreeItem> items = new System.Collections.Generic.List<DorraTor.FrameWork.Entity.EnSystemGrantTreeItem>();
            bool isSubMenu = false;
            // A missing or empty SystemCode leaves isSubMenu false and selects top-level mode.
            string systemCode = base.Request.QueryString["SystemCode"];
            if (!string.IsNullOrEmpty(systemCode))
            {
                isSubMenu = true;
            }
            if (isSubMenu)
            {
                this.lblTitle.Text = "请选要操作的子菜单";
            }


            foreach (DorraTor.FrameWork.Entity.EnSystemGrantTreeItem item in grantTree)
            {
                if (!isSubMenu)
                {
                    // Menu depth is read from code length, e.g. "ABC" is top level.
                    if (item.MenuCode.Length == 3)
                    {
                        items.Add(item);
                    }
                }
                else
                {
                    if (item.MenuCode.Length == 6)
                    {
                        // The prefix match keeps a child under its parent, e.g. SystemCode "ABC"
                        // keeps "ABC012" and drops "ABD012".
                        if (item.MenuCode.StartsWith(systemCode))
                        {
                            items.Add(item);
                        }
                    }
                }
            }
            // If nothing matches, an empty list is bound and the repeater renders no items.
            this.repeater.DataSource = items;
            this.repeater.DataBind();
        }
    }
}

#pragma warning restore 1591
