/*
 * Serves a page that lists appliance brands from SBI_电器品牌 as tree-node script, and stores which
 * brands the current CorpID has selected in SBS_电器品牌设置. Page_Load sends act=save requests to
 * save(), writes its empty result and ends the response. Every other request runs init(), which
 * fills TreeData and CheckedNodes for the page to render. save() turns comma-separated ids from
 * the query string into per-brand statements and runs them as one batch.
 */
using System;
using System.Data;
using System.Text;
using System.Web.Security;
using System.Collections.Generic;
using System.Web.Profile;
using System.Xml.Schema;
using QUALARA.Components.Database;
using DorraTor.FrameWork.Utility;

public class gd_ms_dqbrandset : DorraTor.WebAdmin.PageBase, System.Web.SessionState.IRequiresSessionState
{
    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }

    protected System.Web.HttpApplication ApplicationInstance { get { return Context.ApplicationInstance; } }

    protected void Page_Load(object sender, EventArgs e)
    {
        string act = Request.QueryString["act"];
        switch (act)
        {
            case "save":
                Response.Write(save());
                // Ending here keeps the page markup from being rendered after the save response.
                Response.End();
                return;
        }
        init();
    }

    protected string TreeData = "";
    protected string CheckedNodes = "";
    /// <summary>
    /// 初始化
    /// </summary>
    private void init()
    {
        DbOperator dbOper = DbBridge.GetDbOperator(Common.EACommonConnStr);
        DataTable dt = dbOper.ExecSqlForTable("SELECT ID,电器品牌,序号 FROM SBI_电器品牌 ORDER BY 序号");

        // CheckedNodes holds the brands already set for this CorpID and is read before the
        // operator is disposed.
        CheckedNodes = dbOper.GetDataList(string.Format("SELECT 电器品牌 FROM SBS_电器品牌设置 WHERE CorpID={0}", CorpID));
        dbOper.Dispose();

        StringBuilder sb = new StringBuilder();
        sb.Append(string.Format("this.nodes['0_1'] = \\\"text:{0}\\\";", "电器品牌"));
        foreach (DataRow dr in dt.Rows)
        {
            // Node keys are '1_x' plus the brand ID, so ID 7 with 序号 2 gives
            // this.nodes['1_x7']=\"text:...;nt:0;showno:2;\"; with backslash-escaped quotes around
            // the value.
            sb.AppendFormat("this.nodes['1_x{0}']=\\\"", dr["ID"]);
            sb.Append("text:" + dr["电器品牌"] + ";");
            sb.Append("nt:0;");
            sb.Append("showno:" + dr["序号"] + ";");
            sb.Append("\\\";");
        }
        TreeData = sb.ToString();
    }
    /// <summary>
    /// 保存
    /// </summary>
    private string save()
    {
        string addids = Request.QueryString["addids"];
        string delids = Request.QueryString["delids"];
        List<string> sqls = new List<string>();

        // When addids is non-empty, delids is ignored for that request.
        if (!string.IsNullOrEmpty(addids))
        {
            string[] arryAddId = addids.Split(',');
            foreach (var id in arryAddId)
            {
                int brandId;
                // Non-integer entries are skipped, so "3,x,5" yields statements for 3 and 5 only.
                if (int.TryParse(id, out brandId))
                {
                    // IF NOT EXISTS keeps a repeated id from inserting a duplicate row.
                    sqls.Add(string.Format("IF NOT EXISTS(SELECT 1 FROM SBS_电器品牌设置 WHERE CorpID={0} AND 电器品牌={1}) INSERT INTO SBS_电器品牌设置(电器品牌,CorpID)VALUES('{1}',{0})", CorpID, brandId));
                }
            }
        }
        else if (!string.IsNullOrEmpty(delids))
        {
            string[] arryDelId = delids.Split(',');
            foreach (var id in arryDelId)
            {
                int brandId;
                if (int.TryParse(id, out brandId))
                {
                    sqls.Add(string.Format("DELETE FROM SBS_电器品牌设置 WHERE CorpID={0} AND 电器品牌={1}", CorpID, brandId));
                }
            }
        }

        // All statements run as one command text joined by ';'.
        StaticSqlDbOperator.ExecSqlCommand(Common.EACommonConnStr, string.Join(";", sqls.ToArray()));
        return string.Empty;
    }
}
