using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Data;
using QUALARA.Components.Database;
using DorraTor.FrameWork.Utility;

public partial class sys_selecttown : HDGrid.BasePage
{
    public string TreeData = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        DbOperator dbOpr = DbBridge.GetDbOperator(Common.EACommonConnStr);
        // Looks up the city of unit CorpID; its CityName labels the root node '0_1' when several
        // districts are requested.
        DataRow drCorp = dbOpr.ExecSqlForDataRow(string.Format("SELECT City AS CityID,(SELECT CityName FROM COD_City WHERE CityID=T.City) AS CityName FROM ZZ_Unit T WHERE ID={0}", CorpID));
        // The district and town queries share one id list, taken from districtids when present and
        // from districtid otherwise, after SafeIdList has filtered it.
        DataTable dt = dbOpr.ExecSqlForTable(string.Format("SELECT DistrictID,DistrictName,Sort FROM COD_District WHERE DistrictID IN({0}) ORDER BY Sort", SafeIdList(Request.QueryString["districtids"] ?? Request.QueryString["districtid"])));
        DataTable dtTown = dbOpr.ExecSqlForTable(string.Format("SELECT TownID,TownName,DistrictID,Sort FROM COD_Town WHERE DistrictID IN({0}) ORDER BY Sort", SafeIdList(Request.QueryString["districtids"] ?? Request.QueryString["districtid"])));//区对应的街道
        // The connection is released before any tree building, because everything needed is
        // already in drCorp, dt and dtTown.
        dbOpr.Dispose();

        // When the town query yields no table, the method returns early and TreeData keeps its
        // empty initial value.
        if (dtTown == null)
        {
            return;
        }

        StringBuilder sbNodes = new StringBuilder();

        DataRow dr = null;
        DataRow[] rows = null;
        // With districtids, the tree has a city root, then district nodes, then their towns; with
        // only districtid, that district is the root and its towns hang directly below it.
        if (Request.QueryString["districtids"] != null)
        {
            // The escaped \" pairs put each node description inside a quoted string in the
            // rendered script.
            sbNodes.Append(string.Format("this.nodes['0_1'] = \\\"text:{0}\\\";", drCorp["CityName"]));

            for (int i = 0, l = dt.Rows.Count; i < l; i++)
            {
                dr = dt.Rows[i];
                rows = dtTown.Select("DistrictID=" + dr["DistrictID"]);
                // A district with no matching towns gets no node at all.
                if (rows.Length > 0)//取得街道
                {
                    // Each key is parent id, underscore, own id: district 5 becomes '1_x5' under
                    // root '0_1', and its town 12 becomes 'x5_xx12' under it.
                    sbNodes.Append("this.nodes['1_x" + dr["DistrictID"] + "']=\\\"");
                    sbNodes.Append("text:" + dr["DistrictName"] + ";");
                    // The nt value is 1 for district nodes and 0 for town nodes.
                    sbNodes.Append(string.Format("nt:{0};", "1"));
                    sbNodes.Append("showno:" + dr["Sort"] + ";");
                    sbNodes.Append("\\\";");
                    foreach (DataRow row in rows)
                    {
                        sbNodes.AppendFormat("this.nodes['x{0}_xx{1}']=\\\"", dr["DistrictID"], row["TownID"]);
                        sbNodes.Append("text:" + row["TownName"] + ";");
                        sbNodes.Append(string.Format("nt:{0};", "0"));
                        sbNodes.Append("showno:" + row["Sort"] + ";");
                        sbNodes.Append("\\\";");
                    }
                }
            }

        }
        else if (Request.QueryString["districtid"] != null)//区
        {
            // Only the first district row is used, even if the list held several ids.
            dr = dt.Rows[0];
            sbNodes.Append(string.Format("this.nodes['0_1'] = \\\"text:{0}\\\";", dr["DistrictName"]));
            rows = dtTown.Select("DistrictID=" + dr["DistrictID"]);
            foreach (DataRow row in rows)
            {
                // Towns attach straight to the root, so town 12 becomes '1_x12'.
                sbNodes.AppendFormat("this.nodes['1_x{0}']=\\\"", row["TownID"]);
                sbNodes.Append("text:" + row["TownName"] + ";");
                sbNodes.Append(string.Format("nt:{0};", "0"));
                sbNodes.Append("showno:" + row["Sort"] + ";");
                sbNodes.Append("\\\";");
            }
        }

        TreeData = sbNodes.ToString();
    }

    /// <summary>
    /// Returns null or empty input unchanged; otherwise keeps only the comma-separated parts that
    /// parse as long and rejoins them, so " 3, a,7" gives "3,7".
    /// </summary>
    private static string SafeIdList(string ids)
    {
        if (string.IsNullOrEmpty(ids))
        {
            return ids;
        }
        List<string> list = new List<string>();
        foreach (string part in ids.Split(','))
        {
            long id;
            if (long.TryParse(part.Trim(), out id))
            {
                list.Add(id.ToString());
            }
        }
        return string.Join(",", list);
    }
}
