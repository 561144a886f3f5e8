/*
 * Serves two AJAX actions picked by the act query parameter. One returns JSON client settings for
 * the logged-in user. The other returns an Open Flash Chart JSON document of sales totals grouped
 * by product class or brand. In the chart path, the df/dt dates become a SQL filter and si picks
 * quantity or amount. sb then picks the grouping and loads an id-to-name lookup, and the query
 * result is turned into labels and values for the chart type named by ct. Each action writes its
 * body and ends the response; any other act value writes nothing from here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

public class inv_stats_saleelement : global::DorraTor.WebAdmin.PageBase, global::System.Web.SessionState.IRequiresSessionState {

    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing or unknown act matches neither case, so neither handler runs.
        string act = Request.QueryString["act"];
        switch (act){
            case "getconfiginfo":
                getconfiginfo();
                break;
            case "query":
                getChartData();
                break;
        }
    }


    private void getconfiginfo()
    {
        var user = DorraTor.EaLogin.EaUser.Instance;
        // A UserID of 0 counts as not logged in: an empty body is written and the request ends
        // before any settings are read.
        if (user.UserID == 0)
        {
            Response.Write("");
            Response.End();
            return;
        }
        var id  = Request.QueryString["sid"];

        var jo = new QUALARA.AjaxPro.JavaScriptObject();
        jo.Add("CorpID", new QUALARA.AjaxPro.JavaScriptString(user.CorpID.ToString()));
        jo.Add("Style", new QUALARA.AjaxPro.JavaScriptString(user.StyleName));
        // DateFormat is read from the cached configuration of the user's corp.
        jo.Add("DateFormat", new QUALARA.AjaxPro.JavaScriptString(DorraTor.FrameWork.Utility.CorpCache.Get(user.CorpID).GetConfig("DateFormat")));
        // The default start is one month before the server's current date; AddMonths clamps to the
        // last valid day, so the 31st falls back to the 30th when the previous month is shorter.
        jo.Add("DateFrom", new QUALARA.AjaxPro.JavaScriptString(DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd")));
        jo.Add("LanPack", getLanPack());

        string json = QUALARA.AjaxPro.JavaScriptSerializer.Serialize(jo);
        Response.Write(json);
        Response.End();
    }

    /// <summary>
    /// Builds the label pack sent to the client; each key is the text the client looks up and each
    /// value is the text it shows.
    /// </summary>
    private QUALARA.AjaxPro.JavaScriptObject getLanPack()
    {
        var jo = new QUALARA.AjaxPro.JavaScriptObject();
        jo.Add("全部仓库", new QUALARA.AjaxPro.JavaScriptString("全部门店"));
        jo.Add("按", new QUALARA.AjaxPro.JavaScriptString("按"));
        jo.Add("商品类别", new QUALARA.AjaxPro.JavaScriptString("商品类别"));
        jo.Add("品牌", new QUALARA.AjaxPro.JavaScriptString("品牌"));
        jo.Add("收银员", new QUALARA.AjaxPro.JavaScriptString("收银员"));
        jo.Add("付款方式", new QUALARA.AjaxPro.JavaScriptString("付款方式"));
        jo.Add("是否会员", new QUALARA.AjaxPro.JavaScriptString("是否会员"));
        jo.Add("导购员", new QUALARA.AjaxPro.JavaScriptString("导购员"));
        jo.Add("显示", new QUALARA.AjaxPro.JavaScriptString("显示"));
        jo.Add("销售额", new QUALARA.AjaxPro.JavaScriptString("销售额"));
        jo.Add("利润", new QUALARA.AjaxPro.JavaScriptString("利润"));
        jo.Add("商品数量", new QUALARA.AjaxPro.JavaScriptString("商品数量"));
        jo.Add("时间", new QUALARA.AjaxPro.JavaScriptString("时间"));
        jo.Add("从", new QUALARA.AjaxPro.JavaScriptString("从"));
        jo.Add("到", new QUALARA.AjaxPro.JavaScriptString("到"));
        jo.Add("图表分析", new QUALARA.AjaxPro.JavaScriptString("图表分析"));
        jo.Add("查询", new QUALARA.AjaxPro.JavaScriptString("查询"));
        jo.Add("查看数据", new QUALARA.AjaxPro.JavaScriptString("查看数据"));

        jo.Add("曲线图", new QUALARA.AjaxPro.JavaScriptString("曲线图"));
        jo.Add("柱状图", new QUALARA.AjaxPro.JavaScriptString("柱状图"));
        jo.Add("3D柱状图", new QUALARA.AjaxPro.JavaScriptString("3D柱状图"));
        jo.Add("构成统计数据", new QUALARA.AjaxPro.JavaScriptString("构成统计数据"));
        return jo;
    }


    private void getChartData()
    {
        // Collects date conditions that are later joined with AND and appended to the JOIN ON
        // clauses of the chart query.
        List<string> lstWhere = new List<string>();
        var sqlWhere = "";
        var ColumnCaption = "";
        var DimCaption = "";
        var sqlAllData = "";
        var ValueCaption = "";

        var DateFrom = Request.QueryString["df"];
        DateTime dateFromValue;
        // Only a date that parses adds a bound; an empty or unparseable value just leaves that
        // side open. Invariant formatting keeps the SQL literal the same on any server culture.
        if (!string.IsNullOrEmpty(DateFrom) && DateTime.TryParse(DateFrom, out dateFromValue))
        {
            lstWhere.Add(string.Format("单据日期>='{0}'", dateFromValue.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
        }
        var DateTo = Request.QueryString["dt"];
        DateTime dateToValue;
        if (!string.IsNullOrEmpty(DateTo) && DateTime.TryParse(DateTo, out dateToValue))
        {
            lstWhere.Add(string.Format("单据日期<='{0}'", dateToValue.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
        }

        // With both dates given this yields " AND (a>='…' AND b<='…')"; with neither it stays
        // empty and the query has no date filter.
        if (lstWhere.Count > 0) sqlWhere = string.Format(" AND ({0})", string.Join(" AND ", lstWhere.ToArray()));

        Dictionary<string, string> dicClass = new Dictionary<string, string>();
        Dictionary<string, string> dicBrand = new Dictionary<string, string>();

        // The si value defaults to sales when absent.
        var ShowItem = Request.QueryString["si"] ?? "sales";

        switch (ShowItem)
        {
            case "sales":
                // ValueCaption names the inner column that the outer query sums ({3});
                // ColumnCaption is used only in the chart title.
                ValueCaption = "销售金额";
                ColumnCaption = "销售额";
                break;
            case "number":
                ValueCaption = "销售数量";
                ColumnCaption = "商品数量";
                break;
        }

        // The sb value defaults to class when absent.
        var StaticBy = Request.QueryString["sb"] ?? "class";
        switch (StaticBy)
        {
            case "class":
                DimCaption = "商品类别";
                // The inner UNION ALL gives per-product shipped quantity and amount, plus negated
                // totals from stock-in rows with status 1 and business type 2. The outer query
                // then nets them per class. The same date filter is reused for the stock-in branch
                // by renaming the date column. Example: 10 shipped at 5 and 2 entered at 5 give 50
                // − 10 = 40.
                sqlAllData = string.Format(@"SELECT TT1.类别编号 AS DD,SUM({3}) AS SS FROM (
SELECT 商品编号,SUM(已出库数量) AS 销售数量,SUM(已出库数量*单价) AS 销售金额 FROM JXCX_销售订单明细 T
INNER JOIN JXCX_销售订单 T1 ON T.CorpID={0} AND T.单号=T1.单号{1} GROUP BY 商品编号
UNION ALL
SELECT 商品编号,-SUM(数量) AS 销售数量,-SUM(数量*单价) AS 销售金额 FROM JXC_入库单明细 T
INNER JOIN JXC_入库单 T1 ON T.CorpID={0} AND T.入库状态=1 AND T.单号=T1.单号 AND 业务类型=2{2} GROUP BY 商品编号) TT
INNER JOIN JXCI_商品信息 TT1 ON TT.商品编号=TT1.ID GROUP BY TT1.类别编号", base.CorpID, sqlWhere, sqlWhere.Replace("单据日期", "入库时间"), ValueCaption);
                // Maps class id to class name for this corp; Dictionary.Add throws on a repeated
                // ID.
                var dtClass = QUALARA.Components.Database.StaticSqlDbOperator.ExecSqlForTable(string.Format("SELECT ID,Name FROM JXCI_商品分类  WHERE CorpID={0}", DorraTor.EaLogin.EaUser.Instance.CorpID));
                foreach (DataRow row in dtClass.Rows)
                {
                    dicClass.Add(row["ID"].ToString(), row["Name"].ToString());
                }
                break;
            case "brand":
                DimCaption = "品牌";
                sqlAllData = string.Format(@"SELECT TT1.品牌 AS DD,SUM({3}) AS SS FROM (
SELECT 商品编号,SUM(已出库数量) AS 销售数量,SUM(已出库数量*单价) AS 销售金额 FROM JXCX_销售订单明细 T
INNER JOIN JXCX_销售订单 T1 ON T.CorpID={0} AND T.单号=T1.单号{1} GROUP BY 商品编号
UNION ALL
SELECT 商品编号,-SUM(数量) AS 销售数量,-SUM(数量*单价) AS 销售金额 FROM JXC_入库单明细 T
INNER JOIN JXC_入库单 T1 ON T.CorpID={0} AND T.入库状态=1 AND T.单号=T1.单号 AND 业务类型=2{2} GROUP BY 商品编号) TT
INNER JOIN JXCI_商品信息 TT1 ON TT.商品编号=TT1.ID GROUP BY TT1.品牌", base.CorpID, sqlWhere, sqlWhere.Replace("单据日期", "入库时间"), ValueCaption);
                
                // Brand names come from a generic type-name table, filtered to the brand field of
                // the product table and to this corp.
                var dtBrand = QUALARA.Components.Database.StaticSqlDbOperator.ExecSqlForTable(string.Format("SELECT i AS [ID],v AS [Name] FROM CO_TypeName2 WHERE t='JXCI_商品信息' AND f='品牌' AND d={0} ORDER BY s",DorraTor.EaLogin.EaUser.Instance.CorpID));
                foreach (DataRow row in dtBrand.Rows)
                {
                    dicBrand.Add(row["ID"].ToString(), row["Name"].ToString());
                }
                break;
        }

        
        var dtSearch = QUALARA.Components.Database.StaticSqlDbOperator.ExecSqlForTable(sqlAllData);
        // A null table makes the response empty.
        if (dtSearch == null)
        {
            Response.Write("");
            Response.End();
            return;
        }

        var ChartType = Request.QueryString["ct"];
        
        List<string> xLabel = new List<string>();
        List<object> series = new List<object>();
        ArrayList seriesv = new ArrayList();
        int rowcount = dtSearch.Rows.Count;
        // Tracks the largest total; it starts at 0, so all-negative totals leave it at 0.
        object maxValue = 0;
        object v = 0;
	    string d;          // 横坐标值
        for (int i = 0; i < rowcount ; i++)
        {
            // DD holds the raw class id or brand value; a value missing from the lookup is shown
            // under the catch-all label.
            d = dtSearch.Rows[i]["DD"].ToString();

            if (StaticBy == "class")
            {
                if (dicClass.ContainsKey(d))
                {
                    d = dicClass[d];
                }
                else
                {
                    d = "其它";
                }
            }

            if (StaticBy == "brand")
            {
                if (dicBrand.ContainsKey(d))
                {
                    d = dicBrand[d];
                }
                else
                {
                    d = "其它";
                }
            }

            // An empty key, as DBNull gives through ToString, also gets the catch-all label.
            if (string.IsNullOrEmpty(d)) d = "其它";
            xLabel.Add(d);
            v = dtSearch.Rows[i]["SS"];
            // Totals are compared as Int32, so fractional amounts are rounded for this check and
            // for bar heights.
            if (Convert.ToInt32(v) > Convert.ToInt32(maxValue))
            {
                maxValue = v;
            }
            // Bar, 3D bar and pie add typed values to seriesv and skip the plain series. Line and
            // any other value fall through to series. For pie, xLabel[i] is the label just added,
            // since each row adds exactly one label.
            switch (ChartType)
            {
                case "line":
                    break;
                case "bar":
                    seriesv.Add(new OpenFlashChart.BarValue(Convert.ToInt32(v), OpenFlashChart.BarValue.BarColors[1]));
                    continue;
                case "3dbar":
                    seriesv.Add(new OpenFlashChart.BarValue(Convert.ToInt32(v), OpenFlashChart.BarValue.BarColors[2]));
                    continue;
                case "pie":
                    seriesv.Add(new OpenFlashChart.PieValue(Convert.ToDouble(v), xLabel[i]));
                    continue;
            }

            series.Add(v);
        }
        // With no rows, a placeholder label and a zero point go only into series, so only the line
        // chart shows them.
        if (rowcount == 0)
        {
            xLabel.Add("暂无数据");
            series.Add(0);
        }
        
        OpenFlashChart.OpenFlashChart chart1 = new OpenFlashChart.OpenFlashChart();
        // A missing or unknown ct renders a line chart.
        switch (ChartType)
        {
            case "bar":
                var bar = new OpenFlashChart.Bar();
                bar.Values = seriesv;
                chart1.AddElement(bar);
                break;
            case "3dbar":
                var bar3d = new OpenFlashChart.Bar3D();
                bar3d.Values = seriesv;
                chart1.AddElement(bar3d);
                break;
            case "pie":
                var pie = new OpenFlashChart.Pie();
                pie.Values = seriesv;
                pie.Tooltip = "#label#,#val# of #total#,#percent#";
                chart1.AddElement(pie);
                break;
            case "line":
            default:
                var line = new OpenFlashChart.Line();
                line.DotStyleType.Type = "solid-dot";
                line.Values = series;
                chart1.AddElement(line);
                break;
        }
        chart1.Bgcolor = "#F0F0EE";

        chart1.X_Axis.GridColour = "#C7C7C7";
        chart1.Y_Axis.GridColour = "#C7C7C7";
        // The title joins the dimension caption and the measure caption.
        chart1.Title = new OpenFlashChart.Title(string.Format("{0}[{1}]-{2}", DimCaption, ColumnCaption, "构成图"));
        chart1.Title.Style += "color:#000000;";
        chart1.X_Axis.SetLabels(xLabel);
        chart1.X_Axis.Labels.Vertical = true;
        // The y-axis range is set only when there is data.
        if (rowcount > 0)
        {
            // The step grows with the maximum: above 1,000,000 it is 100,000, above 100,000 it is
            // 10,000, and so on down to 1 for a maximum of 100 or less.
            int intMaxValueSplit = 1;
            if (Convert.ToInt32(maxValue) > 1000000)
            {
                intMaxValueSplit = 100000;
            }
            else if (Convert.ToInt32(maxValue) > 100000)
            {
                intMaxValueSplit = 10000;
            }
            else if (Convert.ToInt32(maxValue) > 10000)
            {
                intMaxValueSplit = 1000;
            }
            else if (Convert.ToInt32(maxValue) > 1000)
            {
                intMaxValueSplit = 100;
            }
            else if (Convert.ToInt32(maxValue) > 100)
            {
                intMaxValueSplit = 10;  
            }

            // The step is raised to maximum/rowcount when that is larger. Example: max 5000 over 3
            // rows gives 100 first, then 1666, so the range runs 0 to 6666.
            if (intMaxValueSplit < Convert.ToInt32(maxValue)/rowcount)
            {
                intMaxValueSplit = Convert.ToInt32(maxValue) / rowcount;
            }
            // The top is the maximum plus one step, so the highest value stays below the top of
            // the axis.
            chart1.Y_Axis.SetRange(0, Convert.ToDouble(maxValue) + intMaxValueSplit, intMaxValueSplit);
        }
        chart1.Y_Axis.Offset = false; 
        chart1.Y_Axis.TickLength = 4;

        // Clear drops any buffered output, and no-cache makes every query fetch fresh data.
        Response.Clear();
        Response.CacheControl = "no-cache";
        Response.Write(chart1.ToPrettyString());
        Response.End();
    }
}
