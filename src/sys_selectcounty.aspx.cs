/*
 * Builds a script string that defines a two-level tree: one root node for the current unit's city
 * and one child node per district of that city. Page_Load loads both from the database and stores
 * the text in the public TreeData field.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using QUALARA.Components.Database;
using DorraTor.FrameWork.Utility;
using System.Text;

public partial class sys_selectcounty : HDGrid.BasePage
{
    public string TreeData = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        DbOperator dbo = DbBridge.GetDbOperator(Common.EACommonConnStr);
        DataRow city = dbo.ExecSqlForDataRow("SELECT City AS CityID,(SELECT CityName FROM COD_City WHERE CityID=T.City) AS CityName FROM ZZ_Unit T WHERE ID="+this.CorpID);
        DataTable district = dbo.ExecSqlForTable("SELECT DistrictID AS ID,DistrictName AS Name,Sort FROM COD_District WHERE CityID="+city["CityID"]);
        // The query results are already held in the DataRow and DataTable, so the connection can
        // be released first.
        dbo.Dispose();

        // If there is no district table, TreeData stays empty.
        if (district == null) return;

        StringBuilder sb = new StringBuilder();
        DataRow row = null;

        // Each \\\" in the C# source emits the two characters \", so the output is quote-escaped
        // script text.
        sb.Append("this.nodes['0_1'] = \\\"text:" + city["CityName"] + "\\\";");

        for (int i = 0, len = district.Rows.Count; i < len; i++)
        {
            row = district.Rows[i];

            // For example, district ID 5, Name East, Sort 2 gives
            // this.nodes['1_5']=\"text:East;nt:0;showno:2;\";
            sb.Append("this.nodes['1_" + row["ID"] + "']=\\\"");
            sb.Append("text:" + row["Name"] + ";");
            sb.Append("nt:0;");
            sb.Append("showno:" + row["Sort"] + ";");
            sb.Append("\\\";");
        }

        TreeData = sb.ToString();
    }
}
