/*
 * Renders a two-level checkbox tree of work order categories and their service categories for the
 * current CorpID, and saves which service categories that corp selects. A plain request runs init,
 * which builds JavaScript node assignments into TreeData and loads the corp's stored selections
 * into CheckedNodes for the page markup. A request with act=save runs save instead, which turns
 * the comma-separated addids and delids query values into one SQL batch and writes an empty
 * response.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Collections.Generic;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

public class gd_ms_servicetypeset : DorraTor.WebAdmin.PageBase, System.Web.SessionState.IRequiresSessionState
{
    protected string TreeData = "";
    protected string CheckedNodes = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        string backtype = Request.QueryString["act"];
        // Any act value other than "save", including a missing one, falls through to init.
        switch (backtype)
        {
            case "save":
                Response.Write(save());
                // Ending the response here means only save's output is sent back.
                Response.End();
                break;

            default:
                init();
                break;
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void init()
    {
        DbOperator db = DbBridge.GetDbOperator(Common.EACommonConnStr);
        DataTable jgdlb = db.ExecSqlForTable("SELECT ID,工单类别,序号 FROM SBI_工单类别 ORDER BY 序号");
        DataTable jgdlxb = db.ExecSqlForTable("SELECT ID,服务类别,工单类别,序号 FROM SBI_服务类别 ORDER BY 序号");
        CheckedNodes = db.GetDataList(string.Format("SELECT 服务类别 FROM SBS_服务类别设置 WHERE CorpID={0}",this.CorpID));
        db.Dispose();
        StringBuilder sb = new StringBuilder();
        DataRow[] jgdlx_row = null;
        sb.Append(string.Format("this.nodes['0_1'] = \\\"text:{0}\\\";", "服务类别"));
        foreach (DataRow row in jgdlb.Rows)
        {
            jgdlx_row = jgdlxb.Select("工单类别=" + row["ID"]);
            // Work order categories with no service categories are skipped, so the tree shows no
            // empty parents.
            if (jgdlx_row.Length > 0)
            {
                // Parent keys look like '1_x3' and child keys like 'x3_xx7', so for work order ID
                // 3 and service ID 7 the child's prefix matches the parent's suffix; nt:1 marks a
                // parent and nt:0 marks a leaf.
                sb.AppendFormat("this.nodes['1_x{0}']=\\\"", row["ID"]);
                sb.Append("text:" + row["工单类别"] + ";");
                sb.Append("nt:1;");
                sb.Append("showno:" + row["序号"] + ";");
                sb.Append("\\\";");
                foreach (DataRow r in jgdlx_row)
                {
                    sb.AppendFormat("this.nodes['x{0}_xx{1}']=\\\"", row["ID"], r["ID"]);
                    sb.Append("text:" + r["服务类别"] + ";");
                    sb.Append("nt:0;");
                    sb.Append("showno:" + r["序号"] + ";");
                    sb.Append("\\\";");
                }
            }
        }
        TreeData = sb.ToString();
    }

    private string save()
    {
        string jgdlx_add_ids = Request.QueryString["addids"];
        string jgdlx_del_ids = Request.QueryString["delids"];
        List<string> sqlList = new List<string>();
        int parsedId;
        if (!string.IsNullOrEmpty(jgdlx_add_ids))
        {
            string[] add_ids = jgdlx_add_ids.Split(',');
            foreach (string id in add_ids)
            {
                // Empty or non-numeric entries are dropped, so "5,,abc,8" yields only 5 and 8.
                if (!string.IsNullOrEmpty(id) && int.TryParse(id, out parsedId))
                {
                    // The existence check keeps a repeated add from inserting a second row.
                    sqlList.Add(string.Format("IF NOT EXISTS(SELECT 1 FROM SBS_服务类别设置 WHERE CorpID={0} AND 服务类别={1}) INSERT INTO SBS_服务类别设置(服务类别,CorpID)VALUES('{1}',{0})",this.CorpID, parsedId));
                }
            }
        }
        if (!string.IsNullOrEmpty(jgdlx_del_ids))
        {
            string[] del_ids = jgdlx_del_ids.Split(',');
            foreach (string id in del_ids)
            {
                if (!string.IsNullOrEmpty(id) && int.TryParse(id, out parsedId))
                {
                    sqlList.Add(string.Format("DELETE FROM SBS_服务类别设置 WHERE CorpID={0} AND 服务类别={1}",this.CorpID,parsedId));
                }
            }
        }
        // Adds run before deletes in the batch, so an ID present in both lists ends up removed.
        StaticSqlDbOperator.ExecSqlCommand(Common.EACommonConnStr, string.Join(";", sqlList.ToArray()));
        return string.Empty;
    }

    protected DefaultProfile Profile
    {
        get
        {
            return ((DefaultProfile)(this.Context.Profile));
        }
    }
    protected HttpApplication ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance;
        }
    }
}
