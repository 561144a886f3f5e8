/*
 * Serves a stock-by-warehouse report page. Page_Load either builds category tree data for the page
 * itself or, when act is getdatalist, writes a bare HTML table and ends the response. For the
 * table, t equal to "0" gives one row per child category of sid; any other t gives one row per
 * item in category sid. Each branch runs five queries up front, then writes a two-row header, one
 * body row per category or item, and a footer of totals, matching rows to warehouse columns
 * through DataTable.Select lookups.
 */
using System;
using HDGrid;
using System.Data;
using System.Text;
using QUALARA.Components.Database;
using DorraTor.WebAdmin;

public partial class inv_storedistribute : HDGrid.BasePage
{
    /// <summary>
    /// Filled only by InitControl, so it stays empty on getdatalist requests.
    /// </summary>
    protected string TreeData = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing act or any value other than getdatalist falls through to InitControl.
        string act = Request.QueryString["act"];
        switch (act)
        {
            case "getdatalist": getDataList(); break;
            default: InitControl(); break;
        }
    }

    void InitControl()
    {
        // RootName and TableName are set before GetTreeNodes is called, which then reads the
        // JXCI_商品分类 table.
        CommonTree ct = new CommonTree();
        ct.RootName = "商品分类";
        ct.TableName = "JXCI_商品分类";
        this.TreeData = ct.GetTreeNodes();
    }

    void getDataList()
    {
        string t = Request.QueryString["t"];
        string sid = Request.QueryString["sid"];
        long sidValue;
        // TryParse leaves 0 on failure, so a missing or non-numeric sid such as "abc" becomes "0",
        // while "12" stays "12"; sid is always numeric text when it is formatted into the SQL
        // below.
        long.TryParse(sid, out sidValue);
        sid = sidValue.ToString();

        StringBuilder sb = new StringBuilder();
        string corpID =base.CorpID;
        DbOperator op = DbBridge.GetDbOperator();
        // Reused for every Select lookup in both branches.
        DataRow[] rows = null;

        decimal total_count1 = 0;
        decimal total_money1 = 0;

        // Shared row counter; it is displayed as rownum + 1, so the first row shows 1.
        int rownum = 0;

        // Exact string compare: a null or any other t takes the item-level branch.
        if (t == "0")
        {
            // dt_aggre feeds the per-warehouse footer cells, and drow_aggre feeds the last two
            // footer cells; both cover every row for the CorpID.
            DataTable dt_aggre = op.ExecSqlForTable(string.Format("SELECT 仓库,SUM(库存数量) AS 库存数量,SUM(进货单价) AS 库存金额 FROM JXC_库存状况表 WHERE CorpID={0} GROUP BY 仓库", corpID));
            DataRow drow_aggre = op.ExecSqlForDataRow(string.Format("SELECT SUM(库存数量) AS 库存数量,SUM(进货单价) AS 库存金额 FROM JXC_库存状况表 WHERE CorpID={0}", corpID));
            
            // The inner query sums per warehouse and item, the join adds each item's 类别编号, and the
            // outer query regroups by category and warehouse; each category and warehouse pair
            // therefore has one row, so the lookup below reads only rows[0].
            DataTable dt_store1 = op.ExecSqlForTable(string.Format("SELECT 类别编号,仓库,SUM(库存数量) AS 库存数量,SUM(库存金额) AS 库存金额 FROM (SELECT T1.类别编号,T.仓库,T.库存数量,T.库存金额 FROM (SELECT 仓库,商品编号,SUM(库存数量) AS 库存数量,SUM(进货单价) AS 库存金额 FROM JXC_库存状况表 WHERE CorpID={0} GROUP BY 仓库,商品编号) T INNER JOIN JXCI_商品信息 T1 ON T.商品编号=T1.ID) TT GROUP BY 类别编号,仓库", corpID));
            // Only categories whose PID equals sid become body rows; a sid of 0 from a failed
            // parse selects those with PID 0.
            DataTable dt_goodstype = op.ExecSqlForTable(string.Format("SELECT ID,Name FROM JXCI_商品分类 WHERE PID={0} AND CorpID={1}", sid, corpID));
            // Only warehouses with 禁用=0 get columns, ordered by 排序号; the header, body and footer
            // all iterate this same table, so their cells line up.
            DataTable dt_store2 = op.ExecSqlForTable(string.Format("SELECT Item,仓库名称 FROM JXCI_仓库信息 WHERE 禁用=0 AND CorpID={0} ORDER BY 排序号", corpID));
            sb.Append("<table class=\"TableList\" border=\"1\" cellpadding=\"3\" cellspacing=\"0\" >");

            #region 报表表头
            // NO. and the category cell span both header rows; each warehouse spans two columns,
            // which the second header row splits into count and amount.
            sb.Append("<tr class=\"bg\">");
            sb.AppendFormat("<th rowspan=\"2\" class=\"no\">NO.</th><th rowspan=\"2\" class=\"classname\">{0}</th>", "商品类别");
            foreach (DataRow srow in dt_store2.Rows)
            {
                sb.AppendFormat("<th colspan=\"2\">{0}</th>", Server.HtmlEncode(Convert.ToString(srow["仓库名称"])));
            }

            sb.AppendFormat("<th colspan=\"2\">{0}</th>", "合计");
            sb.Append("</tr>");

            sb.Append("<tr class=\"bg\">");
            foreach (DataRow srow in dt_store2.Rows)
            {
                sb.AppendFormat("<th class=\"count\">{0}</th><th class=\"money\">{1}</th>", "库存数量", "库存金额");
            }

            sb.AppendFormat("<th class=\"count\">{0}</th><th class=\"money\">{1}</th>", "库存数量", "库存金额");
            sb.Append("</tr>");
            #endregion           

            foreach (DataRow grow in dt_goodstype.Rows)
            {
                // Reset per body row so the total cells cover only this category.
                total_count1 = 0;
                total_money1 = 0;

                sb.Append("<tr>");
                sb.AppendFormat("<td class=\"no\">{0}</td><td class=\"classname\">{1}</td>", rownum + 1, Server.HtmlEncode(Convert.ToString(grow["Name"])));

                foreach (DataRow srow in dt_store2.Rows)
                {
                    // Matches 类别编号 to the category ID and 仓库 to the warehouse Item. Example: 5
                    // units and 100 in warehouse A and nothing in B gives cells 5, 100, 0, 0 and
                    // totals 5, 100.
                    rows = dt_store1.Select(string.Format("类别编号={0} AND 仓库={1}", grow["ID"], srow["Item"]));
                    if (rows.Length > 0)
                    {
                        sb.AppendFormat("<td>{0}</td><td>{1}</td>", rows[0]["库存数量"], rows[0]["库存金额"]);
                        total_count1 += Convert.ToDecimal(rows[0]["库存数量"]);
                        total_money1 += Convert.ToDecimal(rows[0]["库存金额"]);
                    }
                    else
                    {
                        // A category with no stock in a warehouse shows zeros here.
                        sb.AppendFormat("<td>0</td><td>0</td>");
                    }
                }
                sb.AppendFormat("<td>{0}</td><td>{1}</td>", total_count1, total_money1);
                sb.Append("</tr>");

                rownum++;
            }

            sb.Append("<tr>");
            sb.AppendFormat("<td colspan=\"2\" style=\"text-align:center;\">{0}</td>", "合计");
            foreach (DataRow srow in dt_store2.Rows)
            {
                // The footer reads dt_aggre, which is not limited to the categories listed above,
                // so it can differ from the column sums of the body rows.
                rows = dt_aggre.Select(string.Format("仓库={0}", srow["Item"]));
                if (rows.Length > 0)
                {
                    sb.AppendFormat("<td>{0}</td><td>{1}</td>", rows[0]["库存数量"], rows[0]["库存金额"]);
                }
                else
                {
                    sb.AppendFormat("<td>0</td><td>0</td>");
                }
            }

            // drow_aggre is not filtered by 禁用, so it includes stock in warehouses that have no
            // column.
            sb.AppendFormat("<td>{0}</td><td>{1}</td>", drow_aggre["库存数量"], drow_aggre["库存金额"]);
            sb.Append("</tr>");

        }
        else
        {
            // All three stock queries in this branch filter by 类别编号 = sid through the join's ON
            // clause, so only items of that category are counted.
            DataTable dt_aggre = op.ExecSqlForTable(string.Format("SELECT 仓库,SUM(库存数量) AS 库存数量,SUM(进货单价) AS 库存金额 FROM JXC_库存状况表 T INNER JOIN JXCI_商品信息 T1 ON T.CorpID={0} AND T1.类别编号={1} AND T.商品编号=T1.ID GROUP BY 仓库", corpID, sid));
            DataRow drow_aggre = op.ExecSqlForDataRow(string.Format("SELECT SUM(库存数量) AS 库存数量,SUM(进货单价) AS 库存金额 FROM JXC_库存状况表 T INNER JOIN JXCI_商品信息 T1 ON T.CorpID={0} AND T1.类别编号={1} AND T.商品编号=T1.ID", corpID, sid));

            DataTable dt_store1 = op.ExecSqlForTable(string.Format("SELECT 仓库,商品编号,SUM(库存数量) AS 库存数量,SUM(进货单价) AS 库存金额 FROM JXC_库存状况表 T INNER JOIN JXCI_商品信息 T1 ON T.CorpID={0} AND T1.类别编号={1} AND T.商品编号=T1.ID GROUP BY 仓库,商品编号", corpID, sid));
            // Body rows here are the items themselves, keyed by ID, which matches 商品编号 in
            // dt_store1.
            DataTable dt_goodstype = op.ExecSqlForTable(string.Format("SELECT ID,名称,型号 FROM JXCI_商品信息 WHERE 类别编号={0} AND CorpID={1}", sid, CorpID));
            DataTable dt_store2 = op.ExecSqlForTable(string.Format("SELECT Item,仓库名称 FROM JXCI_仓库信息 WHERE 禁用=0 AND CorpID={0} ORDER BY 排序号", corpID));
            sb.Append("<table class=\"TableList\" border=\"1\" cellpadding=\"3\" cellspacing=\"0\" >");

            #region 报表表头
            sb.Append("<tr class=\"bg\">");
            sb.AppendFormat("<th rowspan=\"2\" class=\"no\">NO.</th><th rowspan=\"2\" class=\"goodsid\">{0}</th><th rowspan=\"2\" class=\"goodsname\">{1}</th>", "商品编号", "商品名称");
            foreach (DataRow srow in dt_store2.Rows)
            {
                sb.AppendFormat("<th colspan=\"2\">{0}</th>", Server.HtmlEncode(Convert.ToString(srow["仓库名称"])));
            }

            sb.AppendFormat("<th colspan=\"2\">{0}</th>", "合计");
            sb.Append("</tr>");

            sb.Append("<tr class=\"bg\">");
            foreach (DataRow srow in dt_store2.Rows)
            {
                sb.AppendFormat("<th class=\"count\">{0}</th><th class=\"money\">{1}</th>", "库存数量", "库存金额");
            }

            sb.AppendFormat("<th class=\"count\">{0}</th><th class=\"money\">{1}</th>", "库存数量", "库存金额");
            sb.Append("</tr>");
            #endregion

            foreach (DataRow grow in dt_goodstype.Rows)
            {
                total_count1 = 0;
                total_money1 = 0;

                sb.Append("<tr>");
                // Three leading cells per row, which is why the footer label spans three columns.
                sb.AppendFormat("<td class=\"no\">{0}</td><td class=\"goodsid\">{1}</td><td class=\"goodsname\">{2}</td>", rownum + 1, Server.HtmlEncode(Convert.ToString(grow["ID"])), Server.HtmlEncode(Convert.ToString(grow["名称"])));

                foreach (DataRow srow in dt_store2.Rows)
                {
                    // Grouping by 仓库 and 商品编号 leaves at most one row per pair, so rows[0] is the
                    // whole match.
                    rows = dt_store1.Select(string.Format("商品编号={0} AND 仓库={1}", grow["ID"], srow["Item"]));
                    if (rows.Length > 0)
                    {
                        sb.AppendFormat("<td>{0}</td><td>{1}</td>", rows[0]["库存数量"], rows[0]["库存金额"]);
                        total_count1 += Convert.ToDecimal(rows[0]["库存数量"]);
                        total_money1 += Convert.ToDecimal(rows[0]["库存金额"]);
                    }
                    else
                    {
                        // This branch leaves cells empty rather than writing 0 when an item has no
                        // stock in a warehouse.
                        sb.AppendFormat("<td></td><td></td>");
                    }
                }
                sb.AppendFormat("<td>{0}</td><td>{1}</td>", total_count1, total_money1);
                sb.Append("</tr>");

                rownum++;
            }

            sb.Append("<tr>");
            sb.AppendFormat("<td colspan=\"3\" style=\"text-align:center;\">{0}</td>", "合计");
            foreach (DataRow srow in dt_store2.Rows)
            {
                rows = dt_aggre.Select(string.Format("仓库={0}", srow["Item"]));
                if (rows.Length > 0)
                {
                    sb.AppendFormat("<td>{0}</td><td>{1}</td>", rows[0]["库存数量"], rows[0]["库存金额"]);
                }
                else
                {
                    // Empty cells again, in contrast to the zeros in the category branch.
                    sb.AppendFormat("<td></td><td></td>");
                }
            }

            sb.AppendFormat("<td>{0}</td><td>{1}</td>", drow_aggre["库存数量"], drow_aggre["库存金额"]);
            sb.Append("</tr>");
        }

        // The operator is disposed only after every query has run, since both branches read their
        // tables while building the HTML.
        op.Dispose();
        Response.Write(sb.ToString());
        // Response.End stops the rest of the page from rendering, so the client receives only the
        // table fragment.
        Response.End();
    }
}
