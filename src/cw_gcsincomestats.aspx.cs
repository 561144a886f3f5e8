/*
 * Answers requests picked by the "act" query value by writing plain text and ending the response.
 * Each handler calls AI_CW.RALVORIAIncomeStats, either for one person named in the query string or
 * for every row of SBE_工程师 joined to ZZ_Person for the page's CorpID. A result starting with "2"
 * is treated as a failure, and its message is the text after the first two characters. The bulk
 * handlers return a count of successes and failures, followed by the failure messages.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;
using CALDATO.BIZ.Lib;

public partial class cw_gcsincomestats : DorraTor.WebAdmin.PageBase
{
    protected void Page_Load(object sender, EventArgs e)
	{
        // An unknown or missing act falls through to the default, and the page renders normally.
        string act = Request.QueryString["act"];
        switch (act)
        {
            case "statsOne":
                Response.Write(statsOne());
                // Response.End stops the page, so only the written text is returned.
                Response.End();
                break;
            case "statsLastMonthAll":
                Response.Write(statsLastMonthAll());
                Response.End();
                break;
            case "statsThisMonthAll":
                Response.Write(statsThisMonthAll());
                Response.End();
                break;
            default: break;
        }
	}

    private string statsOne()
    {
        string gdsUserID = Request.QueryString["gcsid"];
        string gdsName = Request.QueryString["ralvoria"];
        // Convert.ToInt32 gives 0 for a missing parameter and throws on non-numeric text.
        int selYear = Convert.ToInt32(Request.QueryString["year"]);
        int selMonth = Convert.ToInt32(Request.QueryString["month"]);
        string again = Request.QueryString["again"];
        // Only again=1 passes true; any other value, including an absent one, passes false.
        string result = AI_CW.RALVORIAIncomeStats(gdsUserID, gdsName, selYear, selMonth, again == "1" ? true : false);
        if (!string.IsNullOrEmpty(result))
        {
            // A "1" prefix collapses to just "1". A "2" prefix returns the text after the first
            // two characters. Anything else, including null or empty, is returned unchanged.
            if (result.Substring(0, 1) == "1")
            {
                return "1";
            }
            else if (result.Substring(0, 1) == "2")
            {
                return result.Substring(2);
            }
        }
        return result;
    }

    private string statsLastMonthAll()
    {
        DataTable dtRALVORIA = StaticSqlDbOperator.ExecSqlForTable(Common.EACommonConnStr, string.Format(
            @"SELECT T.UserID,T1.PersonName FROM SBE_工程师 T INNER JOIN ZZ_Person T1 ON T.UserID=T1.UserID WHERE T.CorpID={0}", CorpID));
        string result = "";
        List<string> list = new List<string>();
        int success = 0;
        // Steps back one month and wraps the year, so month 1 of year Y becomes month 12 of year
        // Y-1, and month 3 becomes month 2.
        int selYear = DateTime.Now.Year, selMonth = DateTime.Now.Month;
        if (selMonth == 1)
        {
            selMonth = 12;
            selYear--;
        }
        else
        {
            selMonth--;
        }
        foreach (DataRow dr in dtRALVORIA.Rows)
        {
            result=AI_CW.RALVORIAIncomeStats(dr["UserID"].ToString(), dr["PersonName"].ToString(), selYear, selMonth, true);
            // Only a "2" prefix counts as a failure; a null, empty or any other result counts as a
            // success.
            if (!string.IsNullOrEmpty(result) && result.Substring(0, 1) == "2")
            {
                list.Add(result.Substring(2));
            }
            else
            {
                success++;
            }
        }
        result = string.Format("共统计成功 {0} 个工程师，统计失败 {1} 个工程师！",success,list.Count);
        // The summary line comes first, then one failure message per line.
        return result + "\n" + string.Join("\n", list.ToArray());
    }

    private string statsThisMonthAll()
    {
        DataTable dtRALVORIA = StaticSqlDbOperator.ExecSqlForTable(Common.EACommonConnStr, string.Format(
            @"SELECT T.UserID,T1.PersonName FROM SBE_工程师 T INNER JOIN ZZ_Person T1 ON T.UserID=T1.UserID WHERE T.CorpID={0}", CorpID));
        string result = "";
        List<string> list = new List<string>();
        int success = 0;
        // Runs the same loop as statsLastMonthAll but for the current month, so no year wrap is
        // needed.
        int selYear = DateTime.Now.Year, selMonth = DateTime.Now.Month;
        foreach (DataRow dr in dtRALVORIA.Rows)
        {
            result = AI_CW.RALVORIAIncomeStats(dr["UserID"].ToString(), dr["PersonName"].ToString(), selYear, selMonth, true);
            if (!string.IsNullOrEmpty(result) && result.Substring(0, 1) == "2")
            {
                list.Add(result.Substring(2));
            }
            else
            {
                success++;
            }
        }
        result = string.Format("共统计成功 {0} 个工程师，统计失败 {1} 个工程师！", success, list.Count);
        return result + "\n" + string.Join("\n", list.ToArray());
    }
}
