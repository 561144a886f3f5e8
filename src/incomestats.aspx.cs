/*
 * Computes salesman income for a requested year and month, for all salesmen or one user id, and
 * returns ZXTManager's JSON string as the whole response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DorraTor.WebAdmin;

using DRASANEX.JXC.Lib;

public partial class incomestats : DorraTor.WebAdmin.BasePage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string action = Request.QueryString["action"];
        // Any other or missing action matches no case, so the page renders normally.
        switch (action)
        {
            case "CalAll":
                Response.Write(CalAll());
                // Ending here keeps the page markup out, so only the JSON is sent.
                Response.End();
                break;
            case "CalOne":
                Response.Write(CalOne());
                Response.End();
                break;

        }
    }

    private string CalAll()
    {
        // A missing year becomes 0, while non-numeric text or values outside -32768..32767 throw.
        int _year = Convert.ToInt16(Request.QueryString["year"]);
        int _m = Convert.ToInt16(Request.QueryString["month"]);
        // Only the exact text "1" sets the flag.
        bool _flag = Request.QueryString["flag"] == "1";

        string json = "";

        json = ZXTManager.CalculateAllSalesmenIncome(_year, _m, _flag);

        return json;
    }

    private string CalOne()
    {
        int _year = Convert.ToInt16(Request.QueryString["year"]);
        int _m = Convert.ToInt16(Request.QueryString["month"]);
        string _userid = Request.QueryString["userid"];
        bool _flag = Request.QueryString["flag"] == "1";

        string json = "";

        json = ZXTManager.CalculateOneSalesmanIncome(_year, _m, _userid, _flag);

        return json;
    }
}
