/*
 * Builds the HTML for four desktop modules (bulletins, email, to-do items and event notices) and
 * supplies their paged list data. getModuleBodyHTML and getModuleData dispatch on module IDs 1 to
 * 4 to a per-module pair of methods. The HTML builder lays out a type-filter bar, a fixed-height
 * container, an optional upward-scrolling marquee and a list. The data method runs a paged query
 * scoped to the current EaUser and renders list items. Every data method returns the total record
 * count, a "$" separator, then the <li> markup, and each builder splits that string at the first
 * "$" to put the count in the list's totalcount attribute.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Web;
using QUALARA.Components.Database;
using DorraTor.FrameWork.Business;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Utility;
using DorraTor.WebAdmin;

namespace DRASANEX.Webs.Lib
{
    /// <summary>
    /// 业务类-工作台相关
    /// </summary>
    public class BizMydesk
    {
        #region 模块html拼接

        /// <summary>
        /// Chooses the builder from the row's ModuleID. IDs other than 1 to 4 yield an empty
        /// string, so an unknown module renders nothing instead of throwing.
        /// </summary>
        public static string getModuleBodyHTML(DataRow dr)
        {
            switch (Convert.ToInt32(dr["ModuleID"]))
            {
                case 1: //系统公告
                    return getModuleHTML_Bulletin(dr);
                case 2: //电子邮件
                    return getModuleHTML_Email(dr);
                case 3: //待办事宜
                    return getModuleHTML_ToDoWork(dr);
                case 4: //事件通知
                    return getModuleHTML_EventInform(dr);
                default:
                    return string.Empty;
            }
        }

        #endregion

        #region 模块数据获取

        /// <summary>
        /// Uses the same ID mapping as getModuleBodyHTML but returns the raw "count$items" string
        /// for a given page size, page index and filter type. An unknown ID returns an empty
        /// string, which contains no "$" separator.
        /// </summary>
        public static string getModuleData(int moduleID,int pageSize,int curPageIndex,string type)
        {
            switch (moduleID)
            {
                case 1: //系统公告
                    return getModuleData_Bulletin(pageSize, curPageIndex, type);
                case 2: //电子邮件
                    return getModuleData_Email(pageSize, curPageIndex, type);
                case 3: //待办事宜
                    return getModuleData_ToDoWork(pageSize, curPageIndex, type);
                case 4: //事件通知
                    return getModuleData_EventInform(pageSize, curPageIndex, type);
                default:
                    return string.Empty;
            }
        }

        #endregion

        #region 系统公告

        /// <summary>
        /// 获取系统公告模块html
        /// </summary>
        private static string getModuleHTML_Bulletin(DataRow dr)
        {
            int moduleID=Convert.ToInt32(dr["ModuleID"]);

            StringBuilder sbModuleHTML = new StringBuilder();

            //类型div
            sbModuleHTML.AppendFormat("<div id=\"module_{0}_type\" class=\"moduleType\">",moduleID);
            // The two links carry the filter codes that getModuleData_Bulletin handles: '' for all
            // and '0' for unread. The all link starts with the active class.
            sbModuleHTML.AppendFormat("<div id=\"module_{0}_type_link\" class=\"moduleTypeLink\"><a id=\"module_{0}_type_\" class=\"active\" href=\"javascript:getData({0},'');\">{1}</a> | <a id=\"module_{0}_type_0\" href=\"javascript:getData({0},'0');\">{2}</a></div>", moduleID, "全部", "未读");
            sbModuleHTML.Append("</div>");

            //主体div
            sbModuleHTML.AppendFormat("<div id=\"module_{0}_con\" class=\"module_div\" style=\"height:{1}px;\">",moduleID,Convert.ToInt32(dr["LineCount"])*20);
            //是否滚动
            if (dr["ShowType"].ToString() == "1")
            {
                // The box height was computed from the configured LineCount before this block, so
                // LineCount 8 gives a 160px box. In scrolling mode the row's LineCount is then
                // overwritten with 30, which is written into the caller's DataRow, so the marquee
                // has 30 items to cycle through.
                sbModuleHTML.AppendFormat("<marquee height=\"100%\" border=\"0\" onmouseout=\"this.start()\" onmouseover=\"this.stop()\" scrolldelay=\"100\" scrollamount=\"2\" behavior=\"scroll\" direction=\"up\" id=\"module_{0}_marquee\">",moduleID);
                //默认显示30条
                dr["LineCount"] = 30;
            }
            // Only an open module (IsClosing "0") queries data. It always requests page 1, using
            // the row's current LineCount as the page size.
            if (dr["IsClosing"].ToString() == "0")
            {
                string totalCount="";
                string result="";
                result=getModuleData_Bulletin(Convert.ToInt32(dr["LineCount"]),1,"");
                // The count is formatted from an integer, so the first "$" is always the separator
                // even when item text contains "$".
                int lD=result.IndexOf("$");
                totalCount = result.Substring(0, lD);
                result=result.Substring(lD+1);
                sbModuleHTML.AppendFormat("<ul id=\"module_{0}_ul\" totalcount=\"{1}\">",moduleID,totalCount);
                sbModuleHTML.Append(result);
            }
            else
            {
                // A closed module gets an empty list with no totalcount attribute.
                sbModuleHTML.AppendFormat("<ul id=\"module_{0}_ul\">", moduleID);
            }
            sbModuleHTML.Append("</ul>");
            // ShowType is tested again so the marquee opened above is closed before the container
            // div.
            if (dr["ShowType"].ToString() == "1")
                sbModuleHTML.Append("</marquee>");
            sbModuleHTML.Append("</div>");
            return sbModuleHTML.ToString();
        }

        /// <summary>
        /// 获取系统公告模块数据
        /// </summary>
        private static string getModuleData_Bulletin(int PageSize, int CurPageIndex, string type)
        {
            // The current user's CorpID and UserID scope the query.
            EaUser eaUser = EaUser.Instance;
            string strWhere = "";
            string noDataInfo = "";
            switch (type)
            {
                // Unread means bulletins of the user's corp whose AutoCode has no row for this
                // user in EA_SystemNewsRead. Any other type, including empty, lists all bulletins
                // of the corp.
                case "0":
                    strWhere = string.Format("CorpID={0} AND AutoCode NOT IN(SELECT ID FROM EA_SystemNewsRead WHERE UserID={1})", eaUser.CorpID, eaUser.UserID);
                   noDataInfo = "暂无未读公告通知";
                    break;
                default:
                    strWhere = string.Format("CorpID={0}", eaUser.CorpID);
                    noDataInfo = "暂无公告通知";
                    break;
            }
            StringBuilder sbModuleData=new StringBuilder();
            int totalRecords = 0;
            DbOperator dbo = DbBridge.GetDbOperator(Common.FrameWorkSqlConnStr);
            // Pinned items come first (TopDays descending), then the newest AddTime. totalRecords
            // receives the count of all matching rows, not just this page, and that count is what
            // goes before the "$".
            DataTable dt = dbo.GetPagingDataTable("EA_SystemNews", "AutoCode,Title,AddTime,Type,Depts,Persons,Roles,ValidDate,TitleColor,TopDays,ReadCount", "AutoCode", PageSize, CurPageIndex, strWhere, "ORDER BY TopDays DESC,AddTime DESC",ref totalRecords);
            // The operator is disposed once the table is in memory, so the rows below are read
            // only from the DataTable.
            dbo.Dispose();
            int cnt = dt.Rows.Count;
            sbModuleData.Append(string.Format("{0}$", totalRecords));
            // An empty page still carries the count prefix plus one placeholder item, so callers
            // splitting on "$" always find the separator.
            if (cnt == 0)
                sbModuleData.Append(string.Format("<li>{0}</li>", noDataInfo));
            else
            {
                DataRow newsRow = null;
                for (int i = 0; i < cnt; i++)
                {
                    newsRow = dt.Rows[i];
                    // The title is HTML-encoded for display. For the dialog title it is first
                    // JavaScript-string-encoded and then HTML-encoded, because it sits in a quoted
                    // JS string inside an onclick attribute. A TopDays of "0" wraps the title in
                    // span and any other value in b. Doubled braces emit literal braces for the
                    // options object.
                    sbModuleData.AppendFormat("<li><a href=\"javascript:;\" onclick=\"(parent||window).OpenR('/NoticeManage/NoticeView.aspx?id={0}',{{title:'{7}'}})\" ><font color=\"{1}\"><{2}>{3}</{2}></font></a><label title=\"{4}:{5}\">({5})</label>&nbsp;({6})</li>", newsRow["AutoCode"], HttpUtility.HtmlEncode(newsRow["TitleColor"].ToString()), newsRow["TopDays"].ToString() == "0" ? "span" : "b", HttpUtility.HtmlEncode(newsRow["Title"].ToString()),"阅读人数",newsRow["ReadCount"],Convert.ToDateTime(newsRow["AddTime"]).ToString("yyyy-MM-dd HH:mm"), HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(newsRow["Title"].ToString())));
                }
            }
            return sbModuleData.ToString();
        }
        #endregion

        #region 电子邮件

        /// <summary>
        /// 获取电子邮件模块html
        /// </summary>
        private static string getModuleHTML_Email(DataRow dr)
        {
            int moduleID = Convert.ToInt32(dr["ModuleID"]);

            StringBuilder sbModuleHTML = new StringBuilder();

            //类型div
            sbModuleHTML.AppendFormat("<div id=\"module_{0}_type\" class=\"moduleType\">", moduleID);
            // Three filters are offered here: '' for all, '0' for unread and '1' for read,
            // matching the cases in getModuleData_Email.
            sbModuleHTML.AppendFormat("<div id=\"module_{0}_type_link\" class=\"moduleTypeLink\"><a id=\"module_{0}_type_\" class=\"active\" href=\"javascript:getData({0},'');\">{1}</a> | <a id=\"module_{0}_type_0\" href=\"javascript:getData({0},'0');\">{2}</a> | <a id=\"module_{0}_type_1\" href=\"javascript:getData({0},'1');\">{3}</a></div>", moduleID, "全部", "未读", "已读");
            sbModuleHTML.Append("</div>");

            //主体div
            sbModuleHTML.AppendFormat("<div id=\"module_{0}_con\" class=\"module_div\" style=\"height:{1}px;\">", moduleID, Convert.ToInt32(dr["LineCount"]) * 20);
            //是否滚动
            if (dr["ShowType"].ToString() == "1")
            {
                // As in the bulletin builder, scrolling mode fetches 30 rows regardless of the
                // configured LineCount, while the box height still uses the configured value.
                sbModuleHTML.AppendFormat("<marquee height=\"100%\" border=\"0\" onmouseout=\"this.start()\" onmouseover=\"this.stop()\" scrolldelay=\"100\" scrollamount=\"2\" behavior=\"scroll\" direction=\"up\" id=\"module_{0}_marquee\">", moduleID);
                //默认显示30条
                dr["LineCount"] = 30;
            }
            if (dr["IsClosing"].ToString() == "0")
            {
                string totalCount = "";
                string result = "";
                // The initial email load uses the all filter ('').
                result = getModuleData_Email(Convert.ToInt32(dr["LineCount"]), 1, "");
                int lD = result.IndexOf("$");
                totalCount = result.Substring(0, lD);
                result = result.Substring(lD + 1);
                sbModuleHTML.AppendFormat("<ul id=\"module_{0}_ul\" totalcount=\"{1}\">", moduleID, totalCount);
                sbModuleHTML.Append(result);
            }
            else
            {
                sbModuleHTML.AppendFormat("<ul id=\"module_{0}_ul\">", moduleID);
            }
            sbModuleHTML.Append("</ul>");
            if (dr["ShowType"].ToString() == "1")
                sbModuleHTML.Append("</marquee>");
            sbModuleHTML.Append("</div>");
            return sbModuleHTML.ToString();
        }

        /// <summary>
        /// Lists sent (邮件状态=2), undeleted mail addressed to the current user. The user must match a
        /// whole entry of the comma-separated 内部收件人账号 list, because both sides are wrapped in
        /// commas. For example, for user 5 the list "3,15,7" becomes ",3,15,7,", which does not
        /// contain ",5,", while user 15 matches. Filter '0' adds BRead=0, '1' adds BRead=1, and
        /// anything else applies no read filter.
        /// </summary>
        private static string getModuleData_Email(int PageSize, int CurPageIndex, string type)
        {
            EaUser eaUser = EaUser.Instance;
            string strWhere = "";
            string noDataInfo = "";
            switch (type)
            {
                case "0":
                    strWhere = string.Format("邮件状态=2 AND isdel=0 AND CHARINDEX(',{0},',','+内部收件人账号+',')>0 AND BRead=0", eaUser.UserID);
                    noDataInfo = "暂无未读电子邮件";
                    break;
                case "1":
                    strWhere = string.Format("邮件状态=2 AND isdel=0 AND CHARINDEX(',{0},',','+内部收件人账号+',')>0 AND BRead=1", eaUser.UserID);
                    noDataInfo = "暂无已读电子邮件";
                    break;
                default:
                    strWhere = string.Format("邮件状态=2 AND isdel=0 AND CHARINDEX(',{0},',','+内部收件人账号+',')>0", eaUser.UserID);
                    noDataInfo = "暂无电子邮件";
                    break;
            }
            StringBuilder sbModuleData = new StringBuilder();
            int totalRecords = 0;
            // Email comes from the V_OA_Email view through DataSqlConnStr, not the framework
            // connection used for bulletins.
            DbOperator dbo = DbBridge.GetDbOperator(Common.DataSqlConnStr);
            DataTable dt = dbo.GetPagingDataTable("V_OA_Email", "编号,发件人,邮件主题,发送时间,BRead", "编号", PageSize, CurPageIndex, strWhere, "ORDER BY 发送时间 DESC", ref totalRecords);
            dbo.Dispose();
            int cnt = dt.Rows.Count;
            sbModuleData.Append(string.Format("{0}$", totalRecords));
            if (cnt == 0)
                sbModuleData.Append(string.Format("<li>{0}</li>", noDataInfo));
            else
            {
                DataRow emailRow = null;
                for (int i = 0; i < cnt; i++)
                {
                    emailRow = dt.Rows[i];
                    // Links point to the read page under the configured OA root URL and open in a
                    // new window. Unread rows (BRead "0") get a new-mail icon after the subject.
                    sbModuleData.AppendFormat("<li>{0} <a href=\"{1}/oa/email/read.aspx?id={2}\" target=\"_blank\">{3}</a>{4}</li>", HttpUtility.HtmlEncode(emailRow["发件人"].ToString()),SystemRootConfig.GetRootConfigByKey("OA").Url, emailRow["编号"], HttpUtility.HtmlEncode(emailRow["邮件主题"].ToString()), emailRow["BRead"].ToString() == "0" ? "<img align=\"absmiddle\" alt=\"未读\" src=\"/Lib/Skin/images/email_new.gif\" style=\"padding: 0px 3px 4px;\">" : "");
                }
            }
            return sbModuleData.ToString();
        }
        #endregion

        #region 待办事宜

        /// <summary>
        /// 获取待办事宜模块html
        /// </summary>
        private static string getModuleHTML_ToDoWork(DataRow dr)
        {
            int moduleID = Convert.ToInt32(dr["ModuleID"]);

            StringBuilder sbModuleHTML = new StringBuilder();

            //类型div
            sbModuleHTML.AppendFormat("<div id=\"module_{0}_type\" class=\"moduleType\">", moduleID);
            // The to-do module has no filter links, so its type div is left empty.
            sbModuleHTML.Append("</div>");

            //主体div
            sbModuleHTML.AppendFormat("<div id=\"module_{0}_con\" class=\"module_div\" style=\"height:{1}px;\">", moduleID, Convert.ToInt32(dr["LineCount"]) * 20);
            //是否滚动
            if (dr["ShowType"].ToString() == "1")
            {
                sbModuleHTML.AppendFormat("<marquee height=\"100%\" border=\"0\" onmouseout=\"this.start()\" onmouseover=\"this.stop()\" scrolldelay=\"100\" scrollamount=\"2\" behavior=\"scroll\" direction=\"up\" id=\"module_{0}_marquee\">", moduleID);
                //默认显示30条
                dr["LineCount"] = 30;
            }
            if (dr["IsClosing"].ToString() == "0")
            {
                string totalCount = "";
                string result = "";
                // Type "0" is passed here, but getModuleData_ToDoWork never reads its type
                // argument.
                result = getModuleData_ToDoWork(Convert.ToInt32(dr["LineCount"]), 1, "0");
                int lD = result.IndexOf("$");
                totalCount = result.Substring(0, lD);
                result = result.Substring(lD + 1);
                sbModuleHTML.AppendFormat("<ul id=\"module_{0}_ul\" totalcount=\"{1}\">", moduleID, totalCount);
                sbModuleHTML.Append(result);
            }
            else
            {
                sbModuleHTML.AppendFormat("<ul id=\"module_{0}_ul\">", moduleID);
            }
            sbModuleHTML.Append("</ul>");
            if (dr["ShowType"].ToString() == "1")
                sbModuleHTML.Append("</marquee>");
            sbModuleHTML.Append("</div>");
            return sbModuleHTML.ToString();
        }

        /// <summary>
        /// 获取待办事宜模块数据
        /// </summary>
        private static string getModuleData_ToDoWork(int PageSize, int CurPageIndex, string type)
        {
            EaUser eaUser = EaUser.Instance;
            string strWhere = "";
            string noDataInfo = "";
            // Each of the user's group names becomes an extra Roles condition. Single quotes are
            // doubled before a name is embedded in the SQL literal.
            List<string> userGroups = BizUserGroup.GetGroupsOfUser(eaUser.UserID);
            List<string> userGroupsConds = new List<string>();
            foreach (string userGroup in userGroups)
            {
                userGroupsConds.Add(string.Format("CHARINDEX(',{0},',','+Roles+',')>0", userGroup == null ? null : userGroup.Replace("'", "''")));
            }
            // Matches enabled type-1 tips of the user's corp that target the user in one of three
            // ways: directly by UserID, as a whole entry of the comma-separated Persons list, or
            // through any of the user's groups appearing in Roles. When the user has no groups,
            // the Roles clause is left out entirely instead of producing an empty OR group.
            strWhere = string.Format("CorpID={0} AND [Type]=1 AND [Enabled]=1 AND (UserID={1} OR (Persons IS NOT NULL AND CHARINDEX(',{1},',','+Persons+',')>0){2})", eaUser.CorpID, eaUser.UserID, userGroupsConds.Count == 0 ? "" : string.Format(" OR (Roles IS NOT NULL AND ({0}))", string.Join(" OR ", userGroupsConds.ToArray())));
            noDataInfo = "暂无待办工作";
             
            StringBuilder sbModuleData = new StringBuilder();
            int totalRecords = 0;
            DbOperator dbo = DbBridge.GetDbOperator(Common.DataSqlConnStr);
            // Results are newest first by Rectime and paged on ID.
            DataTable dt = dbo.GetPagingDataTable("CO_MsgTip", "Title,Detail,Url,Rectime", "ID", PageSize, CurPageIndex, strWhere, "ORDER BY Rectime DESC", ref totalRecords);
            dbo.Dispose();
            int cnt = dt.Rows.Count;
            sbModuleData.Append(string.Format("{0}$", totalRecords));
            if (cnt == 0)
                sbModuleData.Append(string.Format("<li>{0}</li>", noDataInfo));
            else
            {
                DataRow toDoWorkRow = null;
                string detail="";
                for (int i = 0; i < cnt; i++)
                {
                    toDoWorkRow = dt.Rows[i];
                    // The displayed text is "Title - Detail", or just Detail when Title is empty.
                    detail = string.Format("{0}{1}", string.IsNullOrEmpty(toDoWorkRow["Title"].ToString()) ? "" : toDoWorkRow["Title"].ToString() + " - ", toDoWorkRow["Detail"]);
                    // The link text is cut to 30 characters plus "...", so a 45-character detail
                    // shows its first 30 characters followed by "...". The title attribute keeps
                    // the full text and the time. The URL passes through SystemRootConfig.UrlTrans
                    // and is then JS-string-encoded and HTML-encoded, because it sits in
                    // &quot;-delimited JS inside onclick. The dialog opens at 850 by 600.
                    sbModuleData.AppendFormat("<li><a href=\"javascript:;\" onclick=\"(parent||window).OpenR(&quot;{0}&quot;,{{title:'{4}',width:850,height:600}})\" title=\"{1}({3})\">{2}</a>({3})</li>", HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(SystemRootConfig.UrlTrans(toDoWorkRow["Url"].ToString()))), HttpUtility.HtmlEncode(detail), HttpUtility.HtmlEncode(detail.Length > 30 ? detail.Substring(0, 30) + "..." : detail), Convert.ToDateTime(toDoWorkRow["Rectime"]).ToString("yyyy-MM-dd HH:mm"), HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(detail)));
                }
            }
            return sbModuleData.ToString();
        }
        #endregion

        #region 事件通知

        /// <summary>
        /// 获取事件通知模块html
        /// </summary>
        private static string getModuleHTML_EventInform(DataRow dr)
        {
            int moduleID = Convert.ToInt32(dr["ModuleID"]);

            StringBuilder sbModuleHTML = new StringBuilder();

            //类型div
            sbModuleHTML.AppendFormat("<div id=\"module_{0}_type\" class=\"moduleType\">", moduleID);
            // Event notices have no filter links either.
            sbModuleHTML.Append("</div>");

            //主体div
            sbModuleHTML.AppendFormat("<div id=\"module_{0}_con\" class=\"module_div\" style=\"height:{1}px;\">", moduleID, Convert.ToInt32(dr["LineCount"]) * 20);
           
            //是否滚动
            if (dr["ShowType"].ToString() == "1")
            {
                sbModuleHTML.AppendFormat("<marquee height=\"100%\" border=\"0\" onmouseout=\"this.start()\" onmouseover=\"this.stop()\" scrolldelay=\"100\" scrollamount=\"2\" behavior=\"scroll\" direction=\"up\" id=\"module_{0}_marquee\">", moduleID);
                //默认显示30条
                dr["LineCount"] = 30;
            }
            if (dr["IsClosing"].ToString() == "0")
            {
                string totalCount = "";
                string result = "";
                // As with to-do items, the type "0" passed here is not read by the data method.
                result = getModuleData_EventInform(Convert.ToInt32(dr["LineCount"]), 1, "0");
                int lD = result.IndexOf("$");
                totalCount = result.Substring(0, lD);
                result = result.Substring(lD + 1);
                sbModuleHTML.AppendFormat("<ul id=\"module_{0}_ul\" totalcount=\"{1}\">", moduleID, totalCount);
                sbModuleHTML.Append(result);
            }
            else
            {
                sbModuleHTML.AppendFormat("<ul id=\"module_{0}_ul\">", moduleID);
            }
            sbModuleHTML.Append("</ul>");
            if (dr["ShowType"].ToString() == "1")
                sbModuleHTML.Append("</marquee>");
            sbModuleHTML.Append("</div>");
            return sbModuleHTML.ToString();
        }

        /// <summary>
        /// 获取事件通知模块数据
        /// </summary>
        private static string getModuleData_EventInform(int PageSize, int CurPageIndex, string type)
        {
            EaUser eaUser = EaUser.Instance;
            string strWhere = "";
            string noDataInfo = "";
            // Event notices are enabled type-2 tips addressed only to the user's own UserID.
            // Unlike to-do items, the query does not consult corp, Persons or Roles, and the type
            // argument is unused.
            strWhere = string.Format("[Type]=2 AND UserID={0} AND [Enabled]=1", eaUser.UserID);
            noDataInfo = "暂无事件提醒";

            StringBuilder sbModuleData = new StringBuilder();
            int totalRecords = 0;
            DbOperator dbo = DbBridge.GetDbOperator(Common.DataSqlConnStr);
            DataTable dt = dbo.GetPagingDataTable("CO_MsgTip", "Title,Detail,Url,Rectime", "ID", PageSize, CurPageIndex, strWhere, "ORDER BY Rectime DESC", ref totalRecords);
            dbo.Dispose();
            int cnt = dt.Rows.Count;
            sbModuleData.Append(string.Format("{0}$", totalRecords));
            if (cnt == 0)
                sbModuleData.Append(string.Format("<li>{0}</li>", noDataInfo));
            else
            {
                DataRow toDoWorkRow = null;
                string detail = "";
                for (int i = 0; i < cnt; i++)
                {
                    toDoWorkRow = dt.Rows[i];
                    // Builds the same "Title - Detail" text as to-do items.
                    detail = string.Format("{0}{1}", string.IsNullOrEmpty(toDoWorkRow["Title"].ToString()) ? "" : toDoWorkRow["Title"].ToString() + " - ", toDoWorkRow["Detail"]);
                    // Unlike to-do items, the text is shown untruncated in both the link and its
                    // title attribute, with the time appended in parentheses.
                    sbModuleData.AppendFormat("<li><a href=\"javascript:;\" onclick=\"(parent||window).OpenR(&quot;{0}&quot;,{{title:'{3}',width:850,height:600}})\" title=\"{1}({2})\">{1}</a>({2})</li>", HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(SystemRootConfig.UrlTrans(toDoWorkRow["Url"].ToString()))), HttpUtility.HtmlEncode(detail), Convert.ToDateTime(toDoWorkRow["Rectime"]).ToString("yyyy-MM-dd HH:mm"), HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(detail)));
                }
            }
            return sbModuleData.ToString();
        }
        #endregion
    }
}
