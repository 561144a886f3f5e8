/*
 * Shows a stored HTML block picked by the "id" query value, preferring the current corporation's
 * row over a shared one, or redirects when the row holds a target path; users with a given
 * permission also get an edit link.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using DorraTor.WebAdmin;
using QUALARA.Components.Database;
using DorraTor.EaLogin;

public class oa_htmlview : BasePage
{
    protected Literal ltEdit;
    protected Literal ltContent;

    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)base.Context.Profile; }
    }
    protected HttpApplication ApplicationInstance
    {
        get { return this.Context.ApplicationInstance; }
    }

    protected string Title = "";


    protected void Page_Load(object sender, EventArgs e)
    {
        string id = (Request.QueryString["id"] ?? "").Replace("'", "''");
        // Matching c={CorpID} OR c=0 and sorting by c descending puts the corporation's own row
        // ahead of the c=0 row when both exist.
        DataRow r = StaticSqlDbOperator.ExecSqlForDataRow(string.Format( "SELECT k,n,h,p,subs FROM CO_HtmlVar TBN WHERE k='{0}' AND (c={1} OR c=0) ORDER BY c DESC" , id, CorpID ));
        if (r != null)
        {
            Title = r["n"].ToString();
            if (!string.IsNullOrEmpty(r["p"].ToString()))
            {
                // Passing true ends the response, so the content below is never set when p is
                // non-empty.
                Response.Redirect(r["p"].ToString(), true);
            }
            ltContent.Text = r["h"].ToString();
        }

        if (EaUser.CheckPurview("EAFXSZQSC"))
        {
            // Uses the raw id, URL-encoded, rather than the quote-doubled copy; subs is empty when
            // no row was found.
            ltEdit.Text = "<a href=\"/hdgrid/aspx/htmleditor.aspx?k=" + HttpUtility.UrlEncode(Request.QueryString["id"]) + "&subs=" + (r != null ? r["subs"] : "") + "\" target=\"_blank\" style=\" position:absolute;top:10px;right:10px;\">编辑</a>";
        }
    }

}
