/*
 * On page load, builds a script string of tree nodes for the current unit's city, its service
 * districts and their towns, and stores it in TreeData for the page markup. The unit's row
 * supplies the city and county. Configured district IDs, or else the county alone, choose the
 * districts. Configured town IDs, or else those districts, choose the towns. ToIdList normalizes
 * both configured lists before they go into the SQL.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using QUALARA.Components.Database;
using DorraTor.FrameWork.Utility;
using HDGrid;

using System.Text;

public partial class baseinfo_serviceareaselect : HDGrid.BasePage
{
    /// <summary>
    /// Stays empty when either the district query or the town query returns null, because Page_Load
    /// returns before assigning it.
    /// </summary>
    public string TreeData = "";

    protected void Page_Load(object sender, EventArgs e)
    {

        DbOperator dbo = DbBridge.GetDbOperator(Common.EACommonConnStr);
        string sql = "";

        //默认只能看到当前单位所在区域;
        DataRow dr_city_county = dbo.ExecSqlForDataRow(string.Format
            ("SELECT City AS CityID,(SELECT CityName FROM COD_City WHERE CityID=T.City) AS CityName"
            + ",County FROM ZZ_Unit T WHERE ID={0}", this.CorpID));
        // The comma list is rebuilt from numeric parts only; an empty result falls back to the
        // county-only query below.
        string districtids = ToIdList(CorpCache.Get(this.CorpID).GetConfig("SYS_ServiceDistrictID"));//获取业务单位 服务区域的配置
        if (string.IsNullOrEmpty(districtids))
        {
            sql = string.Format("SELECT DistrictID,DistrictName,Sort FROM COD_District WHERE CityID={0} AND DistrictID={1}", dr_city_county["CityID"], dr_city_county["County"]);
        }
        else
        {
            //如果业务单位配置了就读取他配置的区县
            sql = string.Format("SELECT DistrictID,DistrictName,Sort FROM COD_District WHERE CityID={0} AND DistrictID IN({1})", dr_city_county["CityID"], districtids);
        }
        DataTable dt_districts = dbo.ExecSqlForTable(sql);
        if (dt_districts == null)
        {
            // The early return skips the later Dispose, so the operator is released here.
            dbo.Dispose();
            return;
        }
       
        string townids = ToIdList(CorpCache.Get(this.CorpID).GetConfig("SYS_ServiceTownID"));
        if (string.IsNullOrEmpty(townids))
        {
            // Without configured towns, towns come from the same district set chosen above.
            sql = string.Format("SELECT TownID,TownName,DistrictID,Sort FROM COD_Town WHERE DistrictID IN({0}) ORDER BY Sort"
                ,string.IsNullOrEmpty(districtids) ? dr_city_county["County"].ToString() : districtids);
        }
        else
        {
            sql = string.Format("SELECT TownID,TownName,DistrictID,Sort FROM COD_Town WHERE TownID IN({0}) ORDER BY Sort",townids);
        }

        DataTable dt_towns = dbo.ExecSqlForTable(sql);
        // All data is now in memory, so the connection is released before the string is built.
        dbo.Dispose();
        if (dt_towns == null)
        {
            return;
        }

        StringBuilder sb = new StringBuilder();
        DataRow dr_district = null;
        DataRow[] drs_town = null;

        //取得市，区域ID
        sb.Append(string.Format("this.nodes['0_1'] = \\\"text:{0}\\\";", dr_city_county["CityName"]));
        for (int i = 0, j = dt_districts.Rows.Count; i < j; i++)
        {
            dr_district = dt_districts.Rows[i];
            // District keys hang under the city node '0_1'; town keys below use the form
            // 'd{district}_t{town}' to link to their district.
            sb.Append("this.nodes['1_d" + dr_district["DistrictID"] + "']=\\\"");
            sb.Append("text:" + dr_district["DistrictName"] + ";");
            sb.Append("nt:0;");
            sb.Append("showno:" + dr_district["Sort"] + ";");
            sb.Append("\\\";");
            // A district with no matching towns keeps its own node and simply gets no children.
            drs_town = dt_towns.Select("DistrictID=" + dr_district["DistrictID"]);
            if (drs_town.Length == 0)
                continue;
            foreach (DataRow dr_town in drs_town)
            {
                sb.Append(string.Format("this.nodes['d{0}_t{1}']=\\\"", dr_district["DistrictID"], dr_town["TownID"]));
                sb.Append("text:" + dr_town["TownName"] + ";");
                sb.Append("nt:0;");
                sb.Append("showno:" + dr_town["Sort"] + ";");
                sb.Append("\\\";");
            }
        }

        TreeData = sb.ToString();
    }

    /// <summary>
    /// Keeps only the comma-separated parts that parse as long, so " 12, x,3" becomes "12,3"; null
    /// or empty input is returned as is.
    /// </summary>
    private static string ToIdList(string ids)
    {
        if (string.IsNullOrEmpty(ids))
            return ids;
        List<string> list = new List<string>();
        foreach (string part in ids.Split(','))
        {
            long id;
            if (long.TryParse(part.Trim(), out id))
                list.Add(id.ToString());
        }
        return string.Join(",", list.ToArray());
    }
}
