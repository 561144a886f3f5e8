/*
 * Renders an income-calculation HTML report for the logged-in user. A request with action=Query
 * gets only the report for the year and month in its query string. Any other request gets last
 * month's report placed in the page.
 */
using System;
using System.Web.UI.WebControls;
using System.Web;
using System.Web.SessionState;
using DorraTor.WebAdmin;
using DorraTor.EaLogin;
public partial class zxtd_ywyselfincomecalculate : DorraTor.WebAdmin.BasePage, System.Web.SessionState.IRequiresSessionState
{
    protected Literal ltProcess;
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }
    protected new System.Web.HttpApplication ApplicationInstance
    {
        get { return Context.ApplicationInstance; }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        string action = Request.QueryString["action"];

        switch (action)
        {
            case "Query":
                Response.Write(Query());
                // Response.End stops the request here, so a Query request never reaches the
                // page-level report assignment below.
                Response.End();
                break;
            default:
                break;
        }

            // Both the year and the month come from the same date one month back, so in January
            // the year also rolls back.
            ltProcess.Text = DRASANEX.JXC.Lib.ZXTManager.GetIncomeCalculateHTML(DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month, DorraTor.EaLogin.EaUser.Instance.UserID.ToString());


    }

    private string Query()
    {
        // A missing parameter converts to 0. A non-numeric value or one outside the Int16 range
        // throws.
        int year = Convert.ToInt16(Request.QueryString["year"]);
        int month = Convert.ToInt16(Request.QueryString["month"]);

        return DRASANEX.JXC.Lib.ZXTManager.GetIncomeCalculateHTML(year, month, DorraTor.EaLogin.EaUser.Instance.UserID.ToString());

    }




}
