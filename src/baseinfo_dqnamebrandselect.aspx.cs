/*
 * Builds a three-level tree from the company's configured appliance categories, names and
 * name–brand pairs, as a string of JavaScript assignments to this.nodes that is stored in TreeData
 * for the page. Page_Load runs three queries on one database operator and then nests loops over
 * category, name and brand rows. A category or name gets a node only when something is configured
 * beneath it.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using QUALARA.Components.Database;
using DorraTor.FrameWork;
using DorraTor.FrameWork.Utility;
using DorraTor.WebAdmin;
using System.Text;

public partial class baseinfo_dqnamebrandselect : BasePage
{
    /// <summary>
    /// Stays empty when the company has no configured categories or names, because Page_Load
    /// returns before anything is built.
    /// </summary>
    protected string TreeData = "";
    protected string CheckedNodes = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        DbOperator dbo = DbBridge.GetDbOperator(Common.EACommonConnStr);

        DataTable dt_lx = dbo.ExecSqlForTable(string.Format("SELECT ID,电器类别,序号 FROM SBI_电器类别 WHERE ID IN(SELECT 电器类别 FROM SBS_电器类别设置 WHERE CorpID={0}) ORDER BY 序号", this.CorpID));
        // The operator is disposed before each early return, since otherwise it is released only
        // after the third query.
        if (dt_lx == null || dt_lx.Rows.Count == 0) { dbo.Dispose(); return; }
        DataTable dt_name = dbo.ExecSqlForTable(string.Format("SELECT ID,电器名称,电器类别,序号 FROM SBI_电器名称 WHERE ID IN(SELECT 电器名称 FROM SBS_电器名称设置 WHERE CorpID={0}) ORDER BY 序号", this.CorpID));
        if (dt_name == null || dt_name.Rows.Count == 0) { dbo.Dispose(); return; }
        DataTable dt_brand = dbo.ExecSqlForTable(string.Format("SELECT T.ID,T.电器类别,T.电器名称,T1.电器品牌,T.序号 FROM SBI_电器名称品牌 T INNER JOIN SBI_电器品牌 T1 ON T.电器品牌=T1.ID WHERE T.ID IN(SELECT 电器名称品牌 FROM SBS_电器名称品牌设置 WHERE CorpID={0}) ORDER BY 序号", this.CorpID));
        dbo.Dispose();

        StringBuilder sb = new StringBuilder();
        DataRow[] lx_rows = null, name_rows = null;


        // The output holds a backslash before each quote so the node text can sit inside an
        // enclosing quoted string.
        sb.Append(string.Format("this.nodes['0_1'] = \\\"text:{0}\\\";", "电器名称品牌"));

        foreach (DataRow drlx in dt_lx.Rows)
        {
            // A category with no configured names produces no node at all.
            lx_rows = dt_name.Select("电器类别=" + drlx["ID"]);
            if (lx_rows.Length == 0) continue;
            sb.AppendFormat("this.nodes['1_l{0}']=\\\"", drlx["ID"]);
            sb.Append("text:" + drlx["电器类别"] + ";");
            sb.Append("nt:1;");
            sb.Append("showno:" + drlx["序号"] + ";");
            sb.Append("\\\";");

            foreach (DataRow drname in lx_rows)
            {
                name_rows = dt_brand.Select("电器名称=" + drname["ID"]);
                if (name_rows.Length == 0) continue;
                // Each key's right half is reused as the next level's left half, so category 3,
                // name 7 and brand 12 give '1_l3', 'l3_n7' and 'n7_p12'.
                sb.AppendFormat("this.nodes['l{0}_n{1}']=\\\"", drlx["ID"], drname["ID"]);
                sb.Append("text:" + drname["电器名称"] + ";");
                sb.Append("nt:1;");
                sb.Append("showno:" + drname["序号"] + ";");
                sb.Append("\\\";");

                foreach (DataRow drbrand in name_rows)
                {

                    sb.AppendFormat("this.nodes['n{0}_p{1}']=\\\"", drname["ID"], drbrand["ID"]);
                    sb.Append("text:" + drbrand["电器品牌"] + ";");
                    // Brand nodes get nt:0, unlike the nt:1 written for category and name nodes.
                    sb.Append("nt:0;");
                    sb.Append("showno:" + drbrand["序号"] + ";");
                    sb.Append("\\\";");

                }
            }
        }
        TreeData = sb.ToString();

    }
}
