/*
 * Serves two AJAX actions for a sales-trend chart page, chosen by the "act" query value. One
 * action returns the user's config and a label pack as a JSON object. The other builds a SQL query
 * from the date range, time unit and measure in the query string, and runs it. It then turns the
 * rows into an OpenFlashChart element and writes the serialized chart as the whole response. Each
 * action ends the response itself, so only one body is written per request.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DorraTor.EaLogin;
using DorraTor.WebAdmin;
using System.Collections;
using System.Collections.Generic;
using DorraTor.FrameWork.Utility;
using QUALARA.AjaxPro;
using OpenFlashChart;

public partial class inv_stats_saletrend : DorraTor.WebAdmin.PageBase
{

    protected void Page_Load(object sender, EventArgs e)
    {
        string act = Request.QueryString["act"];
        // Any other or missing "act" value does nothing, and the page renders normally.
        switch (act)
        {
            case "getconfiginfo":
                getconfiginfo();
                break;
            case "query":
                getChartData();
                break;
            default:
                break;
        }
    }


    private void getconfiginfo()
    {
        EaUser usr = EaUser.Instance;
        // A UserID of 0 gets an empty body instead of config, and the response ends there.
        if (usr.UserID == 0)
        {
            Response.Write("");
            Response.End();
            return;
        }
        JavaScriptObject obj = new JavaScriptObject();
        obj.Add("CorpID", new JavaScriptString(usr.CorpID.ToString()));
        obj.Add("Style", new JavaScriptString(usr.StyleName));
        obj.Add("DateFormat", new JavaScriptString(CorpCache.Get(usr.CorpID).GetConfig("DateFormat")));
        // The client's default start date is one month before the server's current time, formatted
        // like 2024-05-17.
        obj.Add("DateFrom", new JavaScriptString(DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd")));
        obj.Add("LanPack", getLanPack());
        string res = JavaScriptSerializer.Serialize(obj);
        Response.Write(res);
        Response.End();
    }

    /// <summary>
    /// Each label maps to itself, so the client can look labels up by their own text.
    /// </summary>
    private JavaScriptObject getLanPack()
    {
        JavaScriptObject obj = new JavaScriptObject();
        obj.Add("统计单位", new JavaScriptString("统计单位"));
        obj.Add("天", new JavaScriptString("天"));
        obj.Add("日", new JavaScriptString("日"));
        obj.Add("月", new JavaScriptString("月"));
        obj.Add("年", new JavaScriptString("年"));
        obj.Add("统计项目", new JavaScriptString("统计项目"));
        obj.Add("销售额", new JavaScriptString("销售额"));
        obj.Add("利润", new JavaScriptString("利润"));
        obj.Add("用品数量", new JavaScriptString("用品数量"));
        obj.Add("时间", new JavaScriptString("时间"));
        obj.Add("从", new JavaScriptString("从"));
        obj.Add("到", new JavaScriptString("到"));
        obj.Add("查询", new JavaScriptString("查询"));
        obj.Add("图表分析", new JavaScriptString("图表分析"));
        obj.Add("查看数据", new JavaScriptString("查看数据"));
        obj.Add("曲线图", new JavaScriptString("曲线图"));
        obj.Add("柱状图", new JavaScriptString("柱状图"));
        obj.Add("3D柱状图", new JavaScriptString("3D柱状图"));
        return obj;
    }


    private void getChartData()
    {
        List<string> lw = new List<string>();
        string wh = "";
        string ti = "";
        string sql = "";
        string g_a = "";
        string g_b = "";
        string df = Request.QueryString["df"];
        // Doubling single quotes keeps the user's text inside the SQL literal, so O'Brien becomes
        // O''Brien.
        if (!string.IsNullOrEmpty(df)) lw.Add(string.Format("单据日期>='{0}'", df.Replace("'", "''")));
        string dt = Request.QueryString["dt"];
        if (!string.IsNullOrEmpty(dt)) lw.Add(string.Format("单据日期<='{0}'", dt.Replace("'", "''")));
        // When both df and dt are given, wh becomes " AND (单据日期>='df' AND 单据日期<='dt')". When
        // neither is given, it stays empty and there is no date filter.
        if (lw.Count > 0) wh = string.Format(" AND ({0})", string.Join(" AND ", lw.ToArray()));
        string s_unit = Request.QueryString["su"] ?? "day";
        switch (s_unit)
        {
            case "hour":
                break;
            // Style 120 yields yyyy-mm-dd, so char(10) groups by day and varchar(7) groups by
            // month.
            case "day":
                g_a = "CONVERT(char(10),单据日期,120)";
                g_b = "CONVERT(char(10),入库时间,120)";
                break;
            case "month":
                g_a = "CONVERT(varchar(7),单据日期,120)";
                g_b = "CONVERT(varchar(7),入库时间,120)";
                break;
            case "year":
                g_a = "YEAR(单据日期)";
                g_b = "YEAR(入库时间)";
                break;
            default:
                break;
        }
        string s_item = Request.QueryString["si"] ?? "sales";
        switch (s_item)
        {
            case "sales":
                // Sums shipped quantity times price per period from sales order details. It
                // subtracts quantity times price of stock-in rows with 入库状态=1 and 业务类型=2, filtered
                // on 入库时间 instead of 单据日期, and regroups the union so each period has one net row.
                sql = string.Format(@"SELECT DD,SUM(SS) AS SS FROM (
SELECT {3} AS DD,SUM(已出库数量*单价) AS SS FROM JXCX_销售订单明细 T
INNER JOIN JXCX_销售订单 T1 ON T.CorpID={0} AND T.单号=T1.单号{1} GROUP BY {3}
UNION ALL
SELECT {4} AS DD,-SUM(数量*单价) AS SS FROM JXC_入库单明细 T
INNER JOIN JXC_入库单 T1 ON T.CorpID={0} AND T.入库状态=1 AND T.单号=T1.单号 AND 业务类型=2{2} GROUP BY {4}) TT
GROUP BY DD ORDER BY DD", CorpID, wh, wh.Replace("单据日期", "入库时间"), g_a, g_b);
                // ti is used as the first part of the chart title.
                ti = "销售额";
                break;
            case "number":
                sql = string.Format(@"SELECT DD,SUM(SS) AS SS FROM (
SELECT {3} AS DD,SUM(已出库数量) AS SS FROM JXCX_销售订单明细 T
INNER JOIN JXCX_销售订单 T1 ON T.CorpID={0} AND T.单号=T1.单号{1} GROUP BY {3}
UNION ALL
SELECT {4} AS DD,-SUM(数量) AS SS FROM JXC_入库单明细 T
INNER JOIN JXC_入库单 T1 ON T.CorpID={0} AND T.入库状态=1 AND T.单号=T1.单号 AND 业务类型=2{2} GROUP BY {4}) TT
GROUP BY DD ORDER BY DD", CorpID, wh, wh.Replace("单据日期", "入库时间"), g_a, g_b);
                ti = "用品数量";
                break;
            default:
                break;
        }
        DataTable dtSource = QUALARA.Components.Database.StaticSqlDbOperator.ExecSqlForTable(sql);
        if (dtSource == null)
        {
            Response.Write("");
            Response.End();
            return;
        }
        string c_type = Request.QueryString["ct"];

        List<string> lb = new List<string>();
        List<object> lt = new List<object>();
        ArrayList pv = new ArrayList();
        int n = dtSource.Rows.Count;
        object nMax = 0;
        object ss = 0;
        for (int i = 0; i < n; i++)
        {
            switch (s_unit)
            {
                case "day":
                    // Day keys are yyyy-mm-dd strings, parsed back into dates to show as MM-dd.
                    // Month and year keys are shown as they are.
                    lb.Add(Convert.ToDateTime(dtSource.Rows[i]["DD"]).ToString("MM-dd"));
                    break;
                case "month":
                    lb.Add(dtSource.Rows[i]["DD"].ToString());
                    break;
                case "year":
                    lb.Add(dtSource.Rows[i]["DD"].ToString());
                    break;
                default:
                    break;
            }
            ss = dtSource.Rows[i]["SS"];
            // Both sides go through Convert.ToInt32, so decimal sums are rounded before comparing.
            // Because nMax starts at 0, all-negative data leaves it at 0.
            if (Convert.ToInt32(ss) > Convert.ToInt32(nMax)) nMax = ss;
            switch (c_type)
            {
                case "line":
                    break;
                case "bar":
                    pv.Add(new BarValue(Convert.ToInt32(ss), OpenFlashChart.BarValue.BarColors[1]));
                    // continue skips lt.Add, so bar and 3D bar points go only to pv, while line
                    // and other types go only to lt.
                    continue;
                case "3dbar":
                    pv.Add(new BarValue(Convert.ToInt32(ss), OpenFlashChart.BarValue.BarColors[2]));
                    continue;
                default:
                    break;
            }
            lt.Add(ss);
        }
        // With no rows, a placeholder label and a zero point go into the line data so the axis
        // still has one entry.
        if (n == 0)
        {
            lb.Add("暂无数据");
            lt.Add(0);
        }
        OpenFlashChart.OpenFlashChart c = new OpenFlashChart.OpenFlashChart();
        switch (c_type)
        {
            case "bar":
                OpenFlashChart.Bar barChart = new OpenFlashChart.Bar();
                barChart.Values = pv;
                c.AddElement(barChart);
                break;
            case "3dbar":
                OpenFlashChart.Bar3D bar3DChart = new OpenFlashChart.Bar3D();
                bar3DChart.Values = pv;
                c.AddElement(bar3DChart);
                break;
            case "pie":
                OpenFlashChart.Pie pieChart = new OpenFlashChart.Pie();
                pieChart.Values = pv;
                pieChart.Tooltip = "#label#,#val# of #total#,#percent#";
                c.AddElement(pieChart);
                break;
            // A missing or unknown "ct" value falls through to a line chart.
            case "line":
            default:
                OpenFlashChart.Line lineChart = new OpenFlashChart.Line();
                lineChart.DotStyleType.Type = "solid-dot";
                lineChart.Values = lt;
                c.AddElement(lineChart);
                break;
        }
        c.Bgcolor = "#F0F0EE";
        c.X_Axis.GridColour = "#C7C7C7";
        c.Y_Axis.GridColour = "#C7C7C7";
        c.Title = new OpenFlashChart.Title(string.Format("{0}-{1}", ti, "趋势图"));
        c.Title.Style += "color:#000000;";
        c.X_Axis.SetLabels(lb);
        c.X_Axis.Labels.Vertical = true;

        if (n > 0)
        {
            // The step is roughly a tenth of the largest value's order of magnitude, raised to
            // nMax/n when that is larger. For nMax=25000 and n=10, v_y starts at 1000, becomes
            // 2500, and the axis runs from 0 to 27500 in steps of 2500.
            int v_y = 1;
            if (Convert.ToInt32(nMax) > 1000000) v_y = 100000;
            else if (Convert.ToInt32(nMax) > 100000) v_y = 10000;
            else if (Convert.ToInt32(nMax) > 10000) v_y = 1000;
            else if (Convert.ToInt32(nMax) > 1000) v_y = 100;
            else if (Convert.ToInt32(nMax) > 100) v_y = 10;
            if (v_y < Convert.ToInt32(nMax) / n) v_y = Convert.ToInt32(nMax) / n;
            c.Y_Axis.SetRange(0, Convert.ToDouble(nMax) + v_y, v_y);
        }
        c.Y_Axis.Offset = false;
        c.Y_Axis.TickLength = 4;
        // Clearing discards anything already buffered, so the body holds only the serialized
        // chart.
        Response.Clear();
        Response.CacheControl = "no-cache";
        Response.Write(c.ToPrettyString());
        Response.End();
    }
}
