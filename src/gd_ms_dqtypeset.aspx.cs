/*
 * Serves two modes chosen by the act query value. By default, init reads every row of SBI_电器类别
 * ordered by 序号 into TreeData as script node assignments, and reads the corp's current selections
 * into CheckedNodes. With act=save, the page adds or removes SBS_电器类别设置 rows for CorpID and ends
 * the response with an empty body.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DorraTor.WebAdmin;
using QUALARA.Components.Database;
using DorraTor.FrameWork.Utility;

public partial class gd_ms_dqtypeset : PageBase, IRequiresSessionState
{
	protected string TreeData="";
	protected string CheckedNodes = "";

	protected System.Web.Profile.DefaultProfile Profile
	{
		get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
	}

	protected HttpApplication ApplicationInstance
	{
		get { return this.Context.ApplicationInstance; }
	}

	protected void Page_Load(object sender, EventArgs e)
	{
		string strAct = Request.QueryString["act"];

		switch (strAct)
		{
			case "save":
				Response.Write(save());
				// Ending the response here stops the page from rendering its markup, so the save
				// request returns only the empty result.
				Response.End();
				break;
			default:
				init();
				break;
		}
	}

	private void init()
	{
		DbOperator db = DbBridge.GetDbOperator(Common.EACommonConnStr);
		DataTable dt = db.ExecSqlForTable("SELECT ID,电器类别,序号 FROM SBI_电器类别 ORDER BY 序号");
		CheckedNodes = db.GetDataList(string.Format("SELECT 电器类别 FROM SBS_电器类别设置 WHERE CorpID={0}", CorpID));
		db.Dispose();

		StringBuilder sb = new StringBuilder();
		// Quotes are emitted backslash-escaped. Row ID 5 yields
		// this.nodes['1_x5']=\"text:name;nt:0;showno:n;\"; under the root key '0_1'.
		sb.Append(string.Format("this.nodes['0_1'] = \\\"text:{0}\\\";", "电器类别"));
		foreach (DataRow dr in dt.Rows)
		{
			sb.AppendFormat("this.nodes['1_x{0}']=\\\"", dr["ID"]);
			sb.Append("text:" + dr["电器类别"] + ";");
			sb.Append("nt:0;");
			sb.Append("showno:" + dr["序号"] + ";");
			sb.Append("\\\";");
		}
		TreeData = sb.ToString();
	}

    private string save()
    {
		string addids = Request.QueryString["addids"];
		string delids = Request.QueryString["delids"];

		List<string> sqls = new List<string>();

		// Only one list is applied per request, and addids takes precedence when both are present.
		if (!string.IsNullOrEmpty(addids))
		{
			string[] ids = addids.Split(',');
			foreach (string id in ids)
			{
				long value;
				// Empty or non-integer entries are skipped, so "3,,x,7" produces statements for 3
				// and 7. IF NOT EXISTS keeps repeated ids from inserting duplicate rows.
				if (!string.IsNullOrEmpty(id) && long.TryParse(id, out value))
					sqls.Add(string.Format("IF NOT EXISTS(SELECT 1 FROM SBS_电器类别设置 WHERE CorpID={0} AND 电器类别={1}) INSERT INTO SBS_电器类别设置(电器类别,CorpID)VALUES('{1}',{0})",CorpID,value));
			}
		}
		else if (!string.IsNullOrEmpty(delids))
		{
			string[] ids = delids.Split(',');
			foreach (string id in ids)
			{
				long value;
				if (!string.IsNullOrEmpty(id) && long.TryParse(id, out value))
					sqls.Add(string.Format("DELETE FROM SBS_电器类别设置 WHERE CorpID={0} AND 电器类别={1}", CorpID, value));
			}
		}

		// All statements are joined with ";" and sent in a single call.
		QUALARA.Components.Database.StaticSqlDbOperator.ExecSqlCommand(DorraTor.FrameWork.Utility.Common.EACommonConnStr, string.Join(";",sqls.ToArray()));
        return string.Empty;
    }

}
