/*
 * Lists the contents of the application-wide ASP.NET cache in a grid and lets a user remove one
 * entry or every entry. The grid is bound to the cache's key/value entries on first load, and each
 * delete handler removes entries and then rebinds so the grid shows only what remains.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

namespace DorraTor.FrameWork.Web
{
    public class Cache : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected LinkButton btnDeleteAll;
        protected GridView gvCache;
        protected HtmlForm form1;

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
            // Binding only on the first request leaves postbacks to the grid's view state, so the
            // delete events still find their rows.
            if (!IsPostBack)
            {
                gvCache.DataSource = this.Cache;
                gvCache.DataBind();
            }
        }

        protected void gvCache_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // The entry's key comes from a Label with ID "key" in the deleted row.
            string key = ((Label)gvCache.Rows[e.RowIndex].FindControl("key")).Text;
            this.Cache.Remove(key);
            gvCache.DataSource = this.Cache;
            gvCache.DataBind();
        }

        protected void btnDeleteAll_Click(object sender, EventArgs e)
        {
            // Each enumerated entry is removed by its key's string form.
            foreach (DictionaryEntry de in this.Cache)
            {
                this.Cache.Remove(de.Key.ToString());
            }
            gvCache.DataSource = this.Cache;
            gvCache.DataBind();
        }
    }
}
