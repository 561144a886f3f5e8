/*
 * Serves income-statistics requests chosen by the "act" query parameter, each running
 * AI_CW.XXYIncomeStats and writing its text as the whole response. statsOne runs it for one person
 * with the year and month taken from the query string. The two batch methods load every engineer
 * row for the current CorpID and run it for each one, for the previous or the current calendar
 * month. The first character of each result is read as a status code, where "2" marks a failure
 * whose text starts at index 2.
 */
using QUALARA.Components.Database;
using DorraTor.FrameWork.Utility;
using CALDATO.BIZ.Lib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

public partial class cw_xxyincomestats : DorraTor.WebAdmin.PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing or unknown act falls through the switch and the page renders normally;
        // Response.End stops the page right after a result is written.
        string act = Request.QueryString["act"];
        switch (act)
        {
            case "statsOne":
                Response.Write(statsOne());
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
            default:
                break;
        }
    }

    private string statsOne()
    {
        string usreid = Request.QueryString["xxyid"];
        string name = Request.QueryString["xxy"];
        // Convert.ToInt32 turns a missing parameter into 0, so an absent year or month reaches
        // XXYIncomeStats as 0.
        int year = Convert.ToInt32(Request.QueryString["year"]);
        int month = Convert.ToInt32(Request.QueryString["month"]);
        string again = Request.QueryString["again"];
        // Only again equal to "1" passes true; any other value, including a missing one, passes
        // false.
        string message = AI_CW.XXYIncomeStats(usreid, name, year, month, again == "1" ? true : false);
        if (!string.IsNullOrEmpty(message))
        {
            // A leading "1" is reduced to just "1" and a leading "2" returns the text from index
            // 2, so "2:abc" gives "abc"; any other message passes through unchanged.
            if (message.Substring(0, 1) == "1")
            {
                return "1";
            }
            if (message.Substring(0, 1) == "2")
            {
                return message.Substring(2);
            }
        }
        return message;
    }

    private string statsLastMonthAll()
    {
        string sql = string.Format("SELECT T.UserID,T1.PersonName FROM SBE_工程师 T INNER JOIN ZZ_Person T1 ON T.UserID=T1.UserID WHERE T.CorpID={0}", CorpID);
        DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.EACommonConnStr, sql);
        string message = "";
        List<string> list = new List<string>();
        int sucCount = 0;
        int year = DateTime.Now.Year;
        int month = DateTime.Now.Month;
        // January rolls back to December of the previous year, so year 2024 and month 1 become
        // year 2023 and month 12.
        if (month == 1)
        {
            month = 12;
            year = year - 1;
        }
        else
        {
            month = month - 1;
        }
        foreach (DataRow dr in dt.Rows)
        {
            // Batch runs always pass true for the again flag.
            message = AI_CW.XXYIncomeStats(dr["UserID"].ToString(), dr["PersonName"].ToString(), year, month, true);
            // Only a "2" prefix counts as a failure, so an empty result or any other prefix is
            // counted as a success.
            if (!string.IsNullOrEmpty(message) && message.Substring(0, 1) == "2")
            {
                list.Add(message.Substring(2));
            }
            else
            {
                sucCount += 1;
            }
        }
        message = string.Format("共统计成功 {0} 个工程师，统计失败 {1} 个工单！", sucCount, list.Count);
        // The first line holds the two counts, followed by one line for each failure text.
        return message + "\n" + string.Join("\n", list.ToArray());
    }

    private string statsThisMonthAll()
    {
        string sql = string.Format("SELECT T.UserID,T1.PersonName FROM SBE_工程师 T INNER JOIN ZZ_Person T1 ON T.UserID=T1.UserID WHERE T.CorpID={0}", CorpID);
        DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.EACommonConnStr, sql);
        string message = "";
        List<string> list = new List<string>();
        int sucCount = 0;
        int year = DateTime.Now.Year;
        // Unlike statsLastMonthAll, the current month is used as it is.
        int month = DateTime.Now.Month;
        foreach (DataRow dr in dt.Rows)
        {
            message = AI_CW.XXYIncomeStats(dr["UserID"].ToString(), dr["PersonName"].ToString(), year, month, true);
            if (!string.IsNullOrEmpty(message) && message.Substring(0, 1) == "2")
            {
                list.Add(message.Substring(2));
            }
            else
            {
                sucCount += 1;
            }
        }
        message = string.Format("共统计成功 {0} 个工程师，统计失败 {1} 个工单！", sucCount, list.Count);
        return message + "\n" + string.Join("\n", list.ToArray());
    }
}
