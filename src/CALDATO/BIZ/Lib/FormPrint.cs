/*
 * Turns an HTML print template plus data rows into printable form HTML. GetDataListHTML first cuts
 * the repeating item row (and optional alternate and footer rows) out of the template tables and
 * leaves a [DataList] marker in their place. GetFormHTML then renders every item row through
 * GetListRowHTML, pads the last page with blank rows, and drops the joined rows into [DataList].
 * After that it fills the remaining [column] placeholders from the order row through ReplaceVar.
 * When there are more items than one page holds, it emits one hidden div per page with pager links
 * and running totals, and can add a trailing terms page.
 */
using System;
using System.Text;
using System.Data;
using System.Text.RegularExpressions;
using QUALARA.Components;
using QUALARA.Components.Utility;
using InformTool.Utility;
using System.Web;

namespace CALDATO.BIZ.Lib
{
    /// <summary>
    /// Static helpers only; no instance state is kept, so callers pass every template fragment in
    /// and receive the rewritten strings back.
    /// </summary>
    public class FormPrint
    {
        /// <summary>
        /// 替换{[]}可编辑区域
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public static string GetReplaceEditable(string template)
        {
            //替换{[]}格式可编辑占位符 使可编辑区域背景变色
            Regex r = new Regex(@"\{(\[[^\]]+\])\}", RegexOptions.Multiline);
            // Turns {[Name]} into an editable span that still contains [Name], so a later
            // ReplaceVar pass fills the value inside the span and the printed value stays editable
            // on screen.
            template = r.Replace(template, "<span contentEditable=true style=\"min-width:20px;\">$1</span>");
            //替换{Edit}格式默认可编辑占位符 使可编辑区域背景变色
            template = template.Replace("{Edit}", "<span contentEditable=true style=\"min-width:20px;min-height:16px;display:inline-block;\">&nbsp;&nbsp;&nbsp;&nbsp;</span>");
            // {Edit} gives a small inline editable blank; {Edit100} gives one that spans the full
            // width of its container. Both are plain string replacements, so only exact,
            // case-sensitive matches are changed.
            template = template.Replace("{Edit100}", "<span contentEditable=true style=\"width:100%;min-height:16px;display:inline-block;\">&nbsp;&nbsp;&nbsp;&nbsp;</span>");
            return template;
        }

        /// <summary>
        /// The noprint class hides the pager links and the button bar on paper. page_break-before
        /// is used by GetFormHTML on every page div after the first, and div_center styles the
        /// page-number line.
        /// </summary>
        public static string PrintStyle = "<style media='print'> .noprint { display: none; } </style>"
                                          + " <style media='screen'> .print { } </style>"
                                          +
                                          "<style>div.page_break-after {page-break-after: always} div.page_break-before {page-break-before: always} </style>"
                                          + "<style>.div_center{text-align:center;padding-bottom:10px;}</style>";

        /// <summary>
        /// Built once through string.Format, which fills {0} and {1} with the two button captions.
        /// The print button calls the PrintForm script function from the loaded scripts. The close
        /// button closes parent.child when the parent page exposes it, and otherwise closes the
        /// current window.
        /// </summary>
        public static string PrintBtnBarHTML =
            string.Format(
                "<div class='noprint' id='btnbar' style='text-align:center;height:50px; line-height:50px;white-space: nowrap;clear: both;padding-bottom: 10px;'>"
                +
                "<script type='text/javascript' src='/HDGrid/QUALARA/js/jquery.pack.js'></script><script type='text/javascript' src='/HDGrid/QUALARA/js/jquery.webprint.js'></script>"
                +
                "<script type='text/javascript' src='/form/js/formprint.js'></script>"
                +
                "<object id=\"WB\" width=0 height=0 classid=\"clsid:8856F961-340A-11D0-A96B-00C04FD705A2\"></object>"
                +
                "<input id='btnPrint' type='button' value='{0}' style='width: 80px;height:30px;' onclick=\"PrintForm();\" />"
                + "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;"
                + "<input id='btnClose' type='button' value='{1}' style='width: 80px;height:30px;' onclick=\"if(parent.child) parent.child.close();else window.close();\" /></div>",
                "打印", "关闭");

        /// <summary>
        /// 替换Var
        /// </summary>
        /// <param name="html"></param>
        /// <param name="dr"></param>
        /// <returns></returns>
        public static string ReplaceVar(string html, DataRow dr, string dateFormat)
        {
            #region RegexVar

            // Used to remove any HTML tags that an editor inserted inside a placeholder, so
            // "[<b>金额</b>]" is looked up as the column 金额.
            Regex r = new Regex(@"<[^>]+>", RegexOptions.Multiline);

            // str and val are declared outside the match delegate, so each match overwrites the
            // values left by the previous one.
            string str = "";
            string val = "";
            Regex RegexVar = new Regex(@"\[([^\]]+)\]", RegexOptions.Multiline);
            html = RegexVar.Replace(html,
                                    delegate(Match mc)
                                        {
                                            // With no data row, every bracketed token becomes a
                                            // non-breaking space. ReplaceItem relies on this to
                                            // render blank padding rows.
                                            if (dr == null) return "&nbsp;";
                                            str = r.Replace(mc.Groups[1].Value, "");
                                            // Tokens that are neither a column of the row nor
                                            // @-prefixed are written back as [name] with their
                                            // inner tags stripped. This lets a later ReplaceVar
                                            // pass against a different row, such as the order row,
                                            // still resolve them.
                                            if (!dr.Table.Columns.Contains(str) && !str.StartsWith("@")) return string.Format("[{0}]", str);
                                            if (str.StartsWith("@"))
                                            {
                                                // "@CU" plus a column name passes that column's text
                                                // to Util.MoneyToUpper; for example, [@CU金额] reads
                                                // the 金额 column.
                                                if (str.StartsWith("@CU")) val = Util.MoneyToUpper(dr[str.Substring(3)].ToString());
                                            }else{
                                                // The value is HTML-encoded before any formatting,
                                                // so cell text cannot inject markup into the printed
                                                // form.
                                                val = HttpUtility.HtmlEncode(dr[str].ToString());
                                                // The 税率 column is shown as a percentage: the stored
                                                // fraction is multiplied by 100, rounded to three
                                                // decimals and followed by "%", so 0.13 prints as 13
                                                // with a percent sign.
                                                if (str == "税率") { if (!string.IsNullOrEmpty(val)) val = (Math.Round(Convert.ToDecimal(val) * 100, 3)).ToString() + "%"; }
                                                else if (!string.IsNullOrEmpty(dateFormat) && !string.IsNullOrEmpty(val) && dr.Table.Columns[str].DataType.ToString() == "System.DateTime")
                                                {
                                                    // For DateTime columns whose name contains 日期, only
                                                    // the part of dateFormat before its first space is
                                                    // used. For example, "yyyy-MM-dd HH:mm" becomes
                                                    // "yyyy-MM-dd", which drops the time.
                                                    if (str.IndexOf("日期") != -1)
                                                        val = Util.FormatDate(dr[str], dateFormat.Substring(0, dateFormat.IndexOf(" ") == -1 ? dateFormat.Length : dateFormat.IndexOf(" ")));
                                                    else val = Util.FormatDate(dr[str], dateFormat);
                                                    // Trailing ":00" groups are stripped repeatedly, so
                                                    // a time of 10:30:00 prints as 10:30, while 08:00:00
                                                    // prints as just 08.
                                                    val = Regex.Replace(val, "(:00)+$", "");
                                                }
                                                else if (!string.IsNullOrEmpty(val) && dr.Table.Columns[str].DataType.ToString() == "System.DateTime")
                                                {
                                                    // Without a dateFormat, as when ReplaceItem passes
                                                    // null, the fallback is a date-only format for 日期
                                                    // columns and a full timestamp for other DateTime
                                                    // columns.
                                                    if (str.IndexOf("日期") != -1)
                                                        val = Util.FormatDate(dr[str], "yyyy-MM-dd");
                                                    else val = Util.FormatDate(dr[str], "yyyy-MM-dd HH:mm:ss");
                                                    val = Regex.Replace(val, "(:00)+$", "");
                                                }
                                            }
                                            // Empty results print as &nbsp; so that table cells
                                            // keep their height.
                                            if (string.IsNullOrEmpty(val))
                                                val = "&nbsp;";

                                            return val;
                                        });

            #endregion

            return html;
        }

        /// <summary>
        /// 替换List数据
        /// </summary>
        /// <param name="html"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public static string ReplaceVar_List(string html, string list)
        {
            // Inserts the already rendered item rows. GetFormHTML calls this before
            // ReplaceVar_Order, so any bracket left unresolved in the item rows gets a second pass
            // against the order row.
            return html.Replace("[DataList]", list);
        }

        /// <summary>
        /// 替换Order
        /// </summary>
        /// <param name="html"></param>
        /// <param name="drOrder"></param>
        /// <returns></returns>
        public static string ReplaceVar_Order(string html, DataRow drOrder, string dateFormat)
        {
            // [NowTime] and [NowDate] are replaced before the null check, so they are filled even
            // when no order row is given.
            html = html.Replace("[NowTime]", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")).Replace("[NowDate]", DateTime.Now.ToString("yyyy-MM-dd"));

            // With no order row, the other [..] tokens are left untouched rather than blanked.
            if (drOrder == null) return html;

            return ReplaceVar(html, drOrder, dateFormat);
        }

        /// <summary>
        /// 替换Page Order
        /// </summary>
        /// <param name="html"></param>
        /// <param name="drOrder"></param>
        /// <returns></returns>
        public static string ReplaceVar_PageOrder(string html, DataRow drOrder, decimal Subtotal, string dateFormat)
        {
            // Subtotal is the running total of all pages up to and including this one, as
            // accumulated in GetFormHTML, and not only this page's sum.
            html = html.Replace("[Subtotal]", Subtotal.ToString()).Replace("[NowTime]", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")).Replace("[NowDate]", DateTime.Now.ToString("yyyy-MM-dd"));

            if (drOrder == null) return html;

            return ReplaceVar(html, drOrder, dateFormat);
        }

        /// <summary>
        /// 替换List项目
        /// </summary>
        /// <param name="listHTML"></param>
        /// <param name="drItemData"></param>
        /// <returns></returns>
        public static string ReplaceItem(string listHTML, DataRow drItemData, int no)
        {
            // Padding rows (null data) show a blank number; real rows show the one-based position
            // within the current page, because callers pass i + 1 where i restarts at 0 on each
            // page.
            if (drItemData == null)
                listHTML = listHTML.Replace("[NO]", "&nbsp;");
            else
                listHTML = listHTML.Replace("[NO]", no.ToString());
            // A null dateFormat makes ReplaceVar use its built-in date formats for item rows.
            return ReplaceVar(listHTML, drItemData, null);
        }

        #region 输出HTML

        /// <summary>
        /// 获得列表每行HTML
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="i"></param>
        /// <param name="bStyle"></param>
        /// <param name="iTotal"></param>
        /// <param name="arrListHtml"></param>
        /// <param name="listHTML2"></param>
        /// <param name="dr"></param>
        /// <param name="pageSize"></param>
        public static void GetListRowHTML(StringBuilder sb, int i, bool bStyle, int iTotal, string[] arrListHtml, string listHTML2, DataRow dr, int pageSize)
        {
            // In alternating mode, even indexes use arrListHtml[0] and odd ones use
            // arrListHtml[1], so arrListHtml must hold at least two entries here. In both modes,
            // the last row of a page also pads the page and ends with the footer template
            // listHTML2.
            if (bStyle)
            {
                if (i % 2 == 0)
                {
                    // This branch handles an even index, which uses the first template; it pads
                    // only when this is the page's last row.
                    sb.Append(ReplaceItem(arrListHtml[0], dr, i + 1));
                    if (i == iTotal - 1)
                    {
                        // Example: pageSize 6 and iTotal 3, with the last row at i=2. The code
                        // adds row 3, then a blank odd row, then (6-3-1)/2 = 1 pair made of a
                        // blank even row and a blank footer, giving 6 rows. A pageSize of 9999
                        // means no paging, so no padding is added.
                        if (pageSize != 9999 && iTotal + 1 < pageSize)
                        {
                            sb.Append(ReplaceItem(arrListHtml[1], null, 0));
                            // Padding is added in even/odd pairs so the alternating shading
                            // continues; the last pair closes with listHTML2 instead of the odd
                            // template.
                            for (int j = 0; j < (pageSize - iTotal - 1) / 2; j++)
                            {
                                sb.Append(ReplaceItem(arrListHtml[0], null, 0));
                                if (j == (pageSize - iTotal - 1) / 2 - 1)
                                    sb.Append(ReplaceItem(listHTML2, null, 0));
                                else
                                    sb.Append(ReplaceItem(arrListHtml[1], null, 0));
                            }
                        }
                        else
                        {
                            // When no padding fits, a blank footer row is still added after the
                            // last data row.
                            sb.Append(ReplaceItem(listHTML2, null, 0));
                        }
                    }
                }
                else
                {
                    // For an odd index, only the page's last row needs special handling; other odd
                    // rows just use the second template.
                    if (i == iTotal - 1)
                    {
                        // Example: pageSize 6 and iTotal 4, with the last row at i=3. The code
                        // adds row 4 using the odd template, then (6-4)/2 = 1 pair of a blank even
                        // row and a blank footer, giving 6 rows.
                        if (pageSize != 9999 && iTotal < pageSize)
                        {
                            sb.Append(ReplaceItem(arrListHtml[1], dr, i + 1));
                            for (int j = 0; j < (pageSize - iTotal) / 2; j++)
                            {
                                sb.Append(ReplaceItem(arrListHtml[0], null, 0));
                                if (j == (pageSize - iTotal) / 2 - 1)
                                    sb.Append(ReplaceItem(listHTML2, null, 0));
                                else
                                    sb.Append(ReplaceItem(arrListHtml[1], null, 0));
                            }
                        }
                        else
                        {
                            // With no padding, the last data row itself is drawn with the footer
                            // template.
                            sb.Append(ReplaceItem(listHTML2, dr, i + 1));
                        }
                    }
                    else
                        sb.Append(ReplaceItem(arrListHtml[1], dr, i + 1));
                }
            }
            else
            {
                // In single-style mode, every row uses arrListHtml[0] and only the final row of
                // the page gets special handling.
                if (i == iTotal - 1)
                {
                    if (iTotal < pageSize)
                    {
                        sb.Append(ReplaceItem(arrListHtml[0], dr, i + 1));
                        // Example: pageSize 5 and iTotal 3. The code adds row 3, then one blank
                        // template row, then a blank footer, giving 5 rows. With pageSize 9999 the
                        // loop never runs, so no footer row is added.
                        for (int j = 0; pageSize != 9999 && j < pageSize - iTotal; j++)
                        {
                            if (j == pageSize - iTotal - 1)
                                sb.Append(ReplaceItem(listHTML2, null, 0));
                            else
                                sb.Append(ReplaceItem(arrListHtml[0], null, 0));
                        }
                    }
                    else
                    {
                        // When the page is exactly full, the last data row is drawn with
                        // listHTML2.
                        sb.Append(ReplaceItem(listHTML2, dr, i + 1));
                    }
                }
                else
                {
                    sb.Append(ReplaceItem(arrListHtml[0], dr, i + 1));
                }
            }
        }

        /// <summary>
        /// 获得List数据
        /// </summary>
        /// <param name="html0"></param>
        /// <param name="html1"></param>
        /// <param name="listHTML"></param>
        /// <param name="listHTML2"></param>
        /// <param name="idx"></param>
        public static void GetDataListHTML(ref string html0, ref string html1, ref string listHTML, ref string listHTML2, int idx)
        {
            // idx is a caller-supplied position inside the item row of html0. Extraction runs only
            // when idx is set and either listHTML is blank or html0 has no [DataList] yet, so a
            // template that already has a [DataList] marker and a supplied listHTML is left as it
            // is.
            if ((string.IsNullOrEmpty(listHTML.Trim()) || html0.IndexOf("[DataList]") == -1) && idx != -1)
            {
                // s1 is the text before the marker and s2 is the text from the marker on. The <tr>
                // that encloses the marker is found by scanning back in s1 and forward in s2, with
                // case-insensitive tag matching through ToLower.
                string s1 = html0.Substring(0, idx);
                string s2 = html0.Substring(idx);
                int i1 = s1.ToLower().LastIndexOf("<tr");
                int i2 = s2.ToLower().IndexOf("</table");
                int i3 = s2.ToLower().IndexOf("</tr>");
                string s3 = s1.Substring(i1);
                string s4 = s2.Substring(0, i3 + 5);
                // listHTML now holds the whole item row, from its opening <tr to the end of its
                // closing </tr>.
                listHTML = s3 + s4; //返回tr+tds

                s2 = s2.Substring(i3 + 5);
                i2 = s2.ToLower().IndexOf("</table");
                int i4 = s2.ToLower().IndexOf("<tr");
                int i5 = s2.ToLower().IndexOf("</tr");
                string s5 = s2.Substring(i4, i5 - i4 + 4) + ">";
                // If the next row also contains [ItemName], it is treated as an alternate-shade
                // template and appended after '^'. GetFormHTML later splits on '^' to turn on
                // alternating mode.
                if (s5.IndexOf("[ItemName]") != -1) listHTML += "^" + s5; //有间隔行样式

                string s0 = s1.Substring(0, i1);
                // s2 is cut at </table, so a </tbody> that sits less than 12 characters before it
                // would be lost; in that case the tag is put back in front of the tail.
                string s9 = (i2 - s2.ToLower().IndexOf("</tbody>") < 12 ? "</tbody>" : "") + s2.Substring(i2);
                string s8 = s2.Substring(0, i2);

                // Without a [Subtotal] marker, all rows between the item rows and </table are
                // dropped. Only the last of those rows is kept, as the footer template, and only
                // if it contains [ItemName].
                int i7 = s8.IndexOf("[Subtotal]");
                if (i7 == -1)
                {
                    int i8 = s8.ToLower().LastIndexOf("<tr");
                    int i9 = s8.ToLower().LastIndexOf("</tr");
                    string s10 = s8.Substring(i8, i9 - i8 + 4) + ">";

                    if (s10.IndexOf("[ItemName]") != -1) listHTML2 = s10; //无fotter样式 为间隔亮度样式 或相同样式
                }
                else
                {
                    // With [Subtotal], the row holding it and everything after it stay in the page
                    // tail. The row just before the subtotal row becomes the footer template
                    // listHTML2.
                    string s11 = s8.Substring(0, i7);
                    string s12 = s8.Substring(i7);
                    int i10 = s11.ToLower().LastIndexOf("<tr");
                    string s13 = s8.Substring(i10);
                    s9 = s13 + s2.Substring(i2);

                    s12 = s11.Substring(0, i10);

                    int i11 = s12.ToLower().LastIndexOf("<tr");
                    int i12 = s12.ToLower().LastIndexOf("</tr");
                    listHTML2 = s12.Substring(i11, i12 - i11 + 4) + ">"; //页尾样式
                }
                // The item rows and any trailing template rows are replaced by the single
                // [DataList] marker.
                html0 = s0 + "[DataList]" + s9;
            }

            // html1, the template for non-final pages, is rewritten on its own using the first
            // [ItemName] occurrence. Only its data region is replaced; no row templates are taken
            // from it.
            idx = html1.IndexOf("[ItemName]");
            if (!string.IsNullOrEmpty(html1.Trim()) && html1.IndexOf("[DataList]") == -1 && idx != -1)
            {
                string s1 = html1.Substring(0, idx);
                string s2 = html1.Substring(idx);
                int i1 = s1.ToLower().LastIndexOf("<tr");
                int i2 = s2.ToLower().IndexOf("</table");

                string s0 = s1.Substring(0, i1);
                // This uses the same </tbody> restoration rule as for html0.
                string s9 = (i2 - s2.ToLower().IndexOf("</tbody>") < 12 ? "</tbody>" : "") + s2.Substring(i2);
                string s8 = s2.Substring(0, i2);

                int i7 = s8.IndexOf("[Subtotal]");
                // A [Subtotal] row in html1 is kept so that each non-final page can show the
                // running total.
                if (i7 != -1)
                {
                    string s11 = s8.Substring(0, i7);
                    string s12 = s8.Substring(i7);
                    int i10 = s11.ToLower().LastIndexOf("<tr");
                    string s13 = s8.Substring(i10);
                    s9 = s13 + s2.Substring(i2);
                }
                // Everything from the first item row up to that point is replaced by [DataList].
                html1 = s0 + "[DataList]" + s9;
            }
        }

        /// <summary>
        /// 处理后HTML
        /// </summary>
        /// <param name="drTemplate"></param>
        /// <param name="drOrder"></param>
        /// <param name="dtOrderList"></param>
        /// <param name="html0"></param>
        /// <param name="html1"></param>
        /// <param name="listHTML"></param>
        /// <param name="listHTML2"></param>
        /// <returns></returns>
        public static string GetFormHTML(DataRow drTemplate, DataRow drOrder, DataTable dtOrderList, string html0, string html1, string listHTML, string listHTML2)
        {
            // When no separate template is given for non-final pages, every page uses html0.
            if (string.IsNullOrEmpty(html1)) html1 = html0;
            string dateFormat = string.IsNullOrEmpty(drTemplate["日期格式"].ToString()) ? "yyyy-MM-dd" : drTemplate["日期格式"].ToString();
            int pageSize = drTemplate["单页显示项目数"] == DBNull.Value ? 0 : Convert.ToInt32(drTemplate["单页显示项目数"]);
            // A missing or zero 单页显示项目数 becomes 9999. GetListRowHTML treats 9999 as "not paged"
            // and adds no padding rows.
            if (pageSize == 0) pageSize = 9999; //不分页
            string[] arrListHtml = listHTML.Split('^');
            int len = arrListHtml.Length;
            // Alternating mode is on only when GetDataListHTML, or the caller, joined two row
            // templates with '^'.
            bool bStyle = len > 1; //是否二种间隔亮度样式
            if (string.IsNullOrEmpty(listHTML2.Trim()))
            {
                //直接取一样或第二个(间隔亮度样式)
                if (bStyle)
                    listHTML2 = arrListHtml[1];
                else
                    listHTML2 = arrListHtml[0];
            }
            // A non-blank 备注条款 adds an extra page after the items, with a page break before it.
            bool hasTermsAboutPayment = !string.IsNullOrEmpty(drTemplate["备注条款"].ToString().Trim());

            int dtOrderListCount = dtOrderList.Rows.Count;
            DataRow drOrderList = null;
            StringBuilder sbList = new StringBuilder();
            string resultHTML = "";
            // All items fit on one page, so html0 is used once and no pager line is added.
            if (dtOrderListCount <= pageSize)
            {
                resultHTML = html0;
                for (int i = 0; i < dtOrderListCount; i++)
                {
                    drOrderList = dtOrderList.Rows[i];
                    GetListRowHTML(sbList, i, bStyle, dtOrderListCount, arrListHtml, listHTML2, drOrderList, pageSize);
                }
                resultHTML = ReplaceVar_List(resultHTML, sbList.ToString());
                resultHTML = ReplaceVar_Order(resultHTML, drOrder, dateFormat);
                //有备注条款
                if (hasTermsAboutPayment)
                    resultHTML += "<div id='print_page2' name='print_page' class='page_break-before'>"
                                  + drTemplate["备注条款"].ToString() + "</div>";
            }
            else
            {
                //当前显示项目数<=总项目数 然后分页显示
                int totalPage = Convert.ToInt32(Math.Ceiling(1.0 * dtOrderListCount / pageSize));
                DataRow[] drOrderListArr = null;
                StringBuilder sbResult = new StringBuilder();

                decimal subTotal = 0;
                decimal total = 0;

                // Pages are numbered from k=0. For example, 25 items with pageSize 10 give 3
                // pages: the first two use html1 and the last uses html0.
                for (int k = 0; k < totalPage; k++)
                {
                    sbList.Length = 0;
                    // The final page uses html0, which keeps the full footer; earlier pages use
                    // html1.
                    if (k == (totalPage - 1))
                        resultHTML = html0;
                    else
                        resultHTML = html1;
                    // DataHelper.GetPagingDataRowArray is asked for page k + 1 of dtOrderList at
                    // pageSize rows per page.
                    drOrderListArr = DataHelper.GetPagingDataRowArray(dtOrderList, pageSize, k + 1);
                    int drOrderListArrCount = drOrderListArr.Length;
                    for (int i = 0; i < drOrderListArrCount; i++)
                    {
                        drOrderList = drOrderListArr[i];
                        GetListRowHTML(sbList, i, bStyle, drOrderListArrCount, arrListHtml, listHTML2, drOrderList,
                                       pageSize);
                        // Each row's amount comes from the first of these that exists: 小计, then
                        // 金额, then 数量 times 单价, and otherwise 0.
                        subTotal = Convert.ToDecimal(drOrderList.Table.Columns.Contains("小计")
                                                         ? drOrderList["小计"].ToString()
                                                         : drOrderList.Table.Columns.Contains("金额")
                                                               ? drOrderList["金额"].ToString()
                                                               :
                                                                   (drOrderList.Table.Columns.Contains("数量") &&
                                                                    drOrderList.Table.Columns.Contains("单价"))
                                                                       ?
                                                                           (Convert.ToInt32(drOrderList["数量"]) *
                                                                            Convert.ToDecimal(drOrderList["单价"])).
                                                                               ToString()
                                                                       : "0");
                        // total is never reset between pages, so [Subtotal] on page k is the sum
                        // of every row up to the end of that page.
                        total += subTotal;
                    }
                    resultHTML = ReplaceVar_List(resultHTML, sbList.ToString());
                    //计算小计与合计
                    //总页数加 合计页
                    if (!hasTermsAboutPayment && k == totalPage - 1)
                    {
                        // The last page, when no terms page follows, shows a previous link and
                        // "n/n" but no next link. It is filled through ReplaceVar_Order, so any
                        // [Subtotal] token on it is not replaced.
                        resultHTML = ReplaceVar_Order(resultHTML, drOrder, dateFormat);
                        resultHTML +=
                            string.Format("<div class='div_center'>{0} {1}/{2}</div>",
                                          string.Format("<a class='noprint' href='javascript:void(0)' onclick=\"prepage({0})\">上页</a>",
                                                        k + 1), k + 1, totalPage);
                    }
                    else
                    {
                        // Other pages show the running total, plus a previous link (except on page
                        // 1) and a next link. The shown page count includes the terms page when
                        // there is one.
                        resultHTML = ReplaceVar_PageOrder(resultHTML, drOrder, total, dateFormat);
                        resultHTML +=
                            string.Format("<div class='div_center'>{0} {1}/{2} {3}</div>",
                                          k == 0
                                              ? ""
                                              : string.Format(
                                                  "<a class='noprint' href='javascript:void(0)' onclick=\"prepage({0})\">上页</a>",
                                                  k + 1), k + 1, totalPage + (hasTermsAboutPayment ? 1 : 0),
                                         string.Format(
                                             "<a class='noprint' href='javascript:void(0)' onclick=\"nextpage({0})\">下页</a>",
                                             k + 1));
                    }

                    // Only the first page is visible on screen; later pages are hidden divs with a
                    // page break before each. The print_page ids count up from 1 and are the
                    // targets of the pager links.
                    if (k == 0)
                        sbResult.Append("<div id='print_page" + (k + 1) + "' name='print_page'>" + resultHTML + "</div>");
                    else
                        sbResult.Append("<div id='print_page" + (k + 1) + "' name='print_page' class='page_break-before' style='display:none;'>"
                                        + resultHTML + "</div>");
                }

                // The terms page comes last. Its id is totalPage + 1 and it shows only a previous
                // link.
                if (hasTermsAboutPayment)
                {
                    resultHTML = drTemplate["备注条款"].ToString();
                    resultHTML +=
                        string.Format("<div class='div_center'>{0} {1}/{2}</div>",
                                      string.Format("<a class='noprint' href='javascript:void(0)' onclick=\"prepage({0})\">上页</a>",
                                                    totalPage + 1), totalPage + 1, totalPage + 1);
                    sbResult.Append("<div id='print_page" + (totalPage + 1) + "' name='print_page' class='page_break-before' style='display:none;'>"
                                    + resultHTML + "</div>");
                }
                resultHTML = sbResult.ToString();
            }
            return resultHTML;
        }

        #endregion

        /// <summary>
        /// 获得LogoHTML
        /// </summary>
        /// <param name="logoPath"></param>
        /// <returns></returns>
        public static string GetLogoHtml(string logoPath)
        {
            if (string.IsNullOrEmpty(logoPath)) return "";
            // An absolute http URL is built from the current request's host and port, so logoPath
            // must start with "/" and a current HttpContext must exist. An empty path gives an
            // empty string, which means no image.
            return string.Format("<img src=\"http://{0}{1}\" border=\"0\" style=\"height:100%;\"/>", HttpContext.Current.Request.Url.Authority, logoPath);
        }
    }

}
