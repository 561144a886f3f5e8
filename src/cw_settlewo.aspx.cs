/*
 * Answers settlement requests chosen by the act query value by passing one or many 工单号 values to
 * AI_CW.WOSettle and writing a plain-text reply, after which the response is ended. settleone
 * relays a single result. The two batch methods read rows of SGD_工单信息 for the current CorpID and
 * sort each WOSettle reply: an empty reply counts as a success, a reply starting with "2" as a
 * failure, and any other reply as the middle figure.
 */
using DorraTor.WebAdmin;
using System;
using System.Collections.Generic;
using System.Data;
using QUALARA.Components.Database;
using CALDATO.BIZ.Lib;

public partial class cw_settlewo : PageBase, System.Web.SessionState.IRequiresSessionState
{
	protected void Page_Load(object sender, EventArgs e)
	{
		string act = Request.QueryString["act"];
		switch(act)
		{
			case "settleone":
				Response.Write(settleone());
				// Ending here keeps the page markup out of the plain-text reply; an unknown or
				// missing act falls through and the page renders normally.
				Response.End();
				break;

			case "settleallunsettled":
				Response.Write(settleallunsettled());
				Response.End();
				break;

			case "settleallunpaid":
				Response.Write(settleallunpaid());
				Response.End();
				break;

			default:
				break;
		}
	}

	private string settleone()
	{
		string gdh = Request.QueryString["gdh"];
		string again = Request.QueryString["again"];
		string ret = AI_CW.WOSettle(gdh, again == "1");
		if(!string.IsNullOrEmpty(ret))
		{
			// A reply starting with "1" is reduced to just "1", a reply starting with "2" loses
			// its first two characters, and any other reply, including an empty one, is returned
			// unchanged.
			if(ret.Substring(0, 1) == "1")
			{
				return "1";
			}
			else if(ret.Substring(0, 1) == "2")
			{
				return ret.Substring(2);
			}
		}
		return ret;
	}

	private string settleallunsettled()
	{
		DataTable dt = StaticSqlDbOperator.ExecSqlForTable(string.Format("SELECT 工单号 FROM SGD_工单信息 WHERE CorpID={0} AND 工单状态=14 AND 审核通过=1 AND 工单号 NOT LIKE '%-%'", CorpID));
		string temp = "";
		List<string> all = new List<string>();
		List<string> err = new List<string>();
		int ok = 0;

		// For example, replies "", "1x" and "2:y" give ok=1, all.Count=1 and err.Count=1, and the
		// failure text recorded is "y".
		foreach(DataRow dr in dt.Rows)
		{
			temp = AI_CW.WOSettle(dr["工单号"].ToString(), false);
			if(!string.IsNullOrEmpty(temp))
			{
				if(temp.Substring(0, 1) == "2")
				{
					err.Add(temp.Substring(2));
				}
				else
				{
					all.Add(temp);
				}
			}
			else
			{
				ok++;
			}
		}
		temp = string.Format("共结算成功 {0} 个工单，忽略 {1} 个工单，结算失败 {2} 个工单！", ok, all.Count, err.Count);

		// The summary line, then the other replies, then the failure texts, separated by newlines;
		// the separators are written even when a list is empty.
		return temp + "\n" + string.Join("\n", all.ToArray()) + "\n" + string.Join("\n", err.ToArray());
	}

	private string settleallunpaid()
	{
		DataTable dt = StaticSqlDbOperator.ExecSqlForTable(string.Format("SELECT 工单号 FROM SGD_工单信息 WHERE CorpID={0} AND 工单状态=16 AND 工单号 NOT LIKE '%-%'", CorpID));
		string temp = "";
		List<string> all = new List<string>();
		List<string> err = new List<string>();
		int ok = 0;

		foreach(DataRow dr in dt.Rows)
		{
			// Unlike the other batch, this one passes true as WOSettle's second argument, the same
			// flag settleone sets when again is "1".
			temp = AI_CW.WOSettle(dr["工单号"].ToString(), true);
			if(!string.IsNullOrEmpty(temp))
			{
				if(temp.Substring(0, 1) == "2")
				{
					err.Add(temp.Substring(2));
				}
				else
				{
					all.Add(temp);
				}
			}
			else
			{
				ok++;
			}
		}
		temp = string.Format("共重新结算成功 {0} 个工单，忽略 {1} 个工单，重新结算失败 {2} 个工单！", ok, all.Count, err.Count);

		return temp + "\n" + string.Join("\n", all.ToArray()) + "\n" + string.Join("\n", err.ToArray());
	}

}
