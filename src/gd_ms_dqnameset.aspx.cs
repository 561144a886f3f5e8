/*
 * On a plain request, the page builds a two-level tree of categories and their names for the
 * current CorpID, with the names saved for that CorpID as the checked set. With act=save, it adds
 * or removes those saved names instead. init runs three queries on one DbOperator, disposes it,
 * and then fills TreeData and CheckedNodes for the markup. save turns comma-separated numeric IDs
 * from the query string into one SQL statement per ID and runs them as a single batch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using QUALARA.Components.Database;
using DorraTor.FrameWork.Utility;
using DorraTor.WebAdmin;

public partial class gd_ms_dqnameset : PageBase
{
    protected string TreeData = "";
    protected string CheckedNodes = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        // Any act other than "save", including a missing one, renders the tree.
        string act = Request.QueryString["act"];
        switch (act)
        {
            case "save":
                // Response.End stops the page here, so the caller receives only save's empty
                // string and no page markup.
                Response.Write(save());
                Response.End();
                return;
            default:
                init();
                break;
        }
    }

    private void init()
    {
        DbOperator sqldb = DbBridge.GetDbOperator(Common.EACommonConnStr);

        DataTable dt_lb = sqldb.ExecSqlForTable(string.Format(@"SELECT ID,电器类别,序号 FROM SBI_电器类别 WHERE ID IN(SELECT 电器类别 FROM SBS_电器类别设置 WHERE CorpID={0}) ORDER BY 序号", this.CorpID));
        // With no categories, the tree area shows a message and TreeData stays empty.
        if (dt_lb == null || dt_lb.Rows.Count == 0)
        {
            TreeView.InnerHtml = "请先设置电器类别 *^_^*";
            sqldb.Dispose();
            return;
        }

        DataTable dt_mc = sqldb.ExecSqlForTable(string.Format(@"SELECT ID,电器名称,电器类别,序号 FROM SBI_电器名称 WHERE 电器类别 IN(SELECT 电器类别 FROM SBS_电器类别设置 WHERE CorpID={0}) ORDER BY 序号", this.CorpID));
        CheckedNodes = sqldb.GetDataList(string.Format(@"SELECT 电器名称 FROM SBS_电器名称设置 WHERE CorpID={0}", CorpID));

        sqldb.Dispose();

        StringBuilder sb = new StringBuilder();

        DataRow[] drs = null;

        sb.Append(string.Format("this.nodes['0_1'] = \\\"text:{0}\\\";", "电器名称"));

        foreach (DataRow r in dt_lb.Rows)
        {
            // A category with no names is skipped, so it never appears as an empty branch.
            drs = dt_mc.Select("电器类别=" + r["ID"]);
            if (drs.Length == 0)
                continue;

            // A parent key's suffix matches its children's key prefix: category 3 with name 7
            // gives '1_x3' and 'x3_xx7'. nt is 1 for a category and 0 for a name.
            sb.AppendFormat("this.nodes['1_x{0}']=\\\"", r["ID"]);
            sb.Append("text:" + r["电器类别"] + ";");
            sb.Append("nt:1;");
            sb.Append("showno:" + r["序号"] + ";");
            sb.Append("\\\";");
            foreach (DataRow cr in drs)
            {
                sb.AppendFormat("this.nodes['x{0}_xx{1}']=\\\"", r["ID"], cr["ID"]);
                sb.Append("text:" + cr["电器名称"] + ";");
                sb.Append("nt:0;");
                sb.Append("showno:" + cr["序号"] + ";");
                sb.Append("\\\";");
            }
        }

        TreeData = sb.ToString();
    }

    private string save()
    {
        string addids = Request.QueryString["addids"];
        string delids = Request.QueryString["delids"];

        List<string> sqls = new List<string>();
        long parsedId;

        if (!string.IsNullOrEmpty(addids))
        {
            var newids = addids.Split(',');
            foreach (var newid in newids)
            {
                // Entries that are empty or not numeric are dropped. IF NOT EXISTS stops a
                // repeated add from inserting a second row.
                if (!string.IsNullOrEmpty(newid) && long.TryParse(newid, out parsedId))
                    sqls.Add(string.Format("IF NOT EXISTS(SELECT 1 FROM SBS_电器名称设置 WHERE CorpID={0} AND 电器名称={1}) INSERT INTO SBS_电器名称设置(电器名称,CorpID)VALUES('{1}',{0})", CorpID, parsedId));
            }
        }
        else if (!string.IsNullOrEmpty(delids))
        {
            // delids is read only when addids is empty.
            var oldids = delids.Split(',');
            foreach (var oldid in oldids)
            {
                if (!string.IsNullOrEmpty(oldid) && long.TryParse(oldid, out parsedId))
                    sqls.Add(string.Format("DELETE FROM SBS_电器名称设置 WHERE CorpID={0} AND 电器名称={1}", CorpID, parsedId));
            }
        }

        // When no ID is valid, an empty command string is passed.
        StaticSqlDbOperator.ExecSqlCommand(Common.EACommonConnStr, string.Join(";", sqls.ToArray()));

        return string.Empty;
    }
}
