/*
 * Builds a three-level tree of appliance category, appliance name and brand for the page's client
 * script, and saves which name-brand entries the current corporation has checked. Page_Load either
 * handles an act=save request or calls init. init filters every query by CorpID, writes node
 * definitions into TreeData and the saved selections into CheckedNodes, and the page markup emits
 * both. save adds or removes rows in the name-brand settings table, and both paths use
 * Common.EACommonConnStr.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Text;
using QUALARA.Components.Database;
using DorraTor.FrameWork.Utility;
using DorraTor.WebAdmin;

public class gd_ms_dqnamebrandset : PageBase
{
    protected HtmlGenericControl TreeView;
    protected string TreeData = "";
    protected string CheckedNodes = "";
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)Context.Profile;
        }
    }
    protected new HttpApplication ApplicationInstance
    {
        get
        {
            return Context.ApplicationInstance;
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        string act = Request.QueryString["act"];
        switch (act)
        {
            // Response.End stops the rest of the request, so neither init nor the page markup runs
            // on a save call.
            case "save":
                Response.Write(save());
                Response.End();
                return;
        }
        init();
    }

    private void init()
    {
        DbOperator db = DbBridge.GetDbOperator(Common.EACommonConnStr);
        DataTable dt = db.ExecSqlForTable(
            string.Format("SELECT ID,电器类别,序号 FROM SBI_电器类别 WHERE ID IN(SELECT 电器类别 FROM SBS_电器类别设置 WHERE CorpID={0}) ORDER BY 序号", CorpID));
        // An empty category list ends the build early with a message in place of the tree, so the
        // later queries are skipped and the connection is disposed here.
        if (dt == null || dt.Rows.Count == 0)
        {
            TreeView.InnerHtml = "请先设置电器类别 *^_^*";
            db.Dispose();
            return;
        }
        DataTable dt1 = db.ExecSqlForTable(
            string.Format("SELECT ID,电器名称,电器类别,序号 FROM SBI_电器名称 WHERE ID IN(SELECT 电器名称 FROM SBS_电器名称设置 WHERE CorpID={0}) ORDER BY 序号", CorpID));
        if (dt1 == null || dt1.Rows.Count == 0)
        {
            TreeView.InnerHtml = "请先设置电器名称 *^_^*";
            db.Dispose();
            return;
        }
        // The join swaps each brand id for its brand name, and only brands enabled for this CorpID
        // are kept.
        DataTable dt2 = db.ExecSqlForTable(
            string.Format("SELECT T.ID,T.电器类别,T.电器名称,T1.电器品牌,T.序号 FROM SBI_电器名称品牌 T INNER JOIN SBI_电器品牌 T1 ON T.电器品牌=T1.ID WHERE T.电器品牌 IN(SELECT 电器品牌 FROM SBS_电器品牌设置 WHERE CorpID={0}) ORDER BY 序号", CorpID));
        // Holds the name-brand ids already saved for this CorpID, which the client uses to
        // pre-check leaf nodes.
        CheckedNodes = db.GetDataList(string.Format("SELECT 电器名称品牌 FROM SBS_电器名称品牌设置 WHERE CorpID={0}", CorpID));
        db.Dispose();

        StringBuilder sb = new StringBuilder();
        DataRow[] rows = null;
        DataRow[] rows1 = null;

        // Each entry is keyed parent_child and its value is wrapped in escaped quotes (\" in the
        // output), so it can sit inside a double-quoted script string.
        sb.Append(string.Format("this.nodes['0_1'] = \\\"text:{0}\\\";", "电器名称品牌"));
        foreach (DataRow row in dt.Rows)
        {
            // Worked keys: category 3 becomes '1_x3', name 7 under it becomes 'x3_xx7', and
            // name-brand row 12 under that becomes 'xx7_xxx12'. Categories with no names are left
            // out.
            rows = dt1.Select("电器类别=" + row["ID"]);
            if (rows.Length > 0)
            {
                sb.AppendFormat("this.nodes['1_x{0}']=\\\"", row["ID"]);
                sb.Append("text:" + row["电器类别"] + ";");
                sb.Append("nt:1;");
                sb.Append("showno:" + row["序号"] + ";");
                sb.Append("\\\";");
                foreach (DataRow row1 in rows)
                {
                    // Names with no brand rows are left out, so every name node that is emitted
                    // has leaves.
                    rows1 = dt2.Select("电器名称=" + row1["ID"]);
                    if (rows1.Length > 0)
                    {
                        sb.AppendFormat("this.nodes['x{0}_xx{1}']=\\\"", row["ID"], row1["ID"]);
                        sb.Append("text:" + row1["电器名称"] + ";");
                        sb.Append("nt:1;");
                        sb.Append("showno:" + row1["序号"] + ";");
                        sb.Append("\\\";");
                        foreach (DataRow row2 in rows1)
                        {
                            sb.AppendFormat("this.nodes['xx{0}_xxx{1}']=\\\"", row1["ID"], row2["ID"]);
                            sb.Append("text:" + row2["电器品牌"] + ";");
                            // Brand nodes get nt:0, while category and name nodes get nt:1.
                            sb.Append("nt:0;");
                            sb.Append("showno:" + row2["序号"] + ";");
                            sb.Append("\\\";");
                        }
                    }
                }
            }
        }
        TreeData = sb.ToString();
    }

    private string save()
    {
        // Only one list is applied per request: if addids is present, delids is ignored.
        string addids = Request.QueryString["addids"];
        string delids = Request.QueryString["delids"];
        List<string> l = new List<string>();
        if (!string.IsNullOrEmpty(addids))
        {
            string[] ids = addids.Split(',');
            foreach (string id in ids)
            {
                long idValue;
                // Empty or non-numeric pieces are dropped, so "5,,x,9" yields statements only for
                // 5 and 9.
                if (!string.IsNullOrEmpty(id) && long.TryParse(id, out idValue))
                {
                    // The existence check keeps a repeated add from inserting a duplicate row.
                    l.Add(string.Format(
@"IF NOT EXISTS(SELECT 1 FROM SBS_电器名称品牌设置 WHERE CorpID={0} AND 电器名称品牌={1})
BEGIN
INSERT INTO SBS_电器名称品牌设置(电器名称品牌,CorpID)VALUES('{1}',{0})
END", CorpID, idValue));
                }
            }
        }
        else if (!string.IsNullOrEmpty(delids))
        {
            string[] ids1 = delids.Split(',');
            foreach (string id1 in ids1)
            {
                long idValue1;
                if (!string.IsNullOrEmpty(id1) && long.TryParse(id1, out idValue1))
                {
                    l.Add(string.Format(
@"DELETE FROM SBS_电器名称品牌设置
WHERE CorpID={0} AND 电器名称品牌={1}", CorpID, idValue1));
                }
            }
        }
        // All statements are joined with ';' and run as one batch.
        StaticSqlDbOperator.ExecSqlCommand(Common.EACommonConnStr, string.Join(";", l.ToArray()));
        return string.Empty;
    }
}
