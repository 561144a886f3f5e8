/*
 * Builds HTML pager markup whose links call a named client-side JavaScript function with a page
 * number instead of navigating to a URL. There are two styles. CreatePagingBar overloads all go
 * through BuildCountPagingBar, which shows a sliding window of numbered pages, 10 wide unless
 * itemCount is given. CreateCommonPagingBar shows only first, previous, next and last links.
 * Overloads that take raw numbers wrap them in a PagingInfoEntity and forward to the same
 * builders. Every public method is static, builds its own StringBuilder and shares no state
 * between calls.
 */
using System;

using Partner.Util.Generic;

namespace Partner.Util.Web {
    internal class PagingBuilder {
        #region PagingType enum
        private enum PagingType {
            Normal = 1,
            Default = 2
        }
        #endregion

        private System.Text.StringBuilder _TxtBuilder = new System.Text.StringBuilder();

        /// <summary>
        /// Returns a div holding the record summary followed by first/previous links, a window of
        /// at most itemCount page numbers, next/last links and a jump box. clientCallBack must name
        /// a JavaScript function taking a page number.
        /// </summary>
        private static string BuildCountPagingBar(
            PagingInfoEntity pagingInfo,
            string clientCallBack,
            int itemCount) {
            var pagingBarBuilder = new System.Text.StringBuilder();
            var pagingCount = itemCount;
            var curPage = pagingInfo.CurrentPageIndex;
            var totalPage = pagingInfo.PageTotal;
            int showPageCount, startPaging, middlePaging, i;
            var showCountPagingBar = string.Empty;

            // Clamp the current page so the links and window never point past the last page; the
            // summary below still prints the unclamped CurrentPageIndex.
            if (curPage > totalPage)
                curPage = totalPage;

            // Window width is itemCount, shrunk to the page total when there are fewer pages than
            // that.
            showPageCount = pagingInfo.PageTotal > pagingCount ? pagingCount : pagingInfo.PageTotal;

            // On page 1 the first and previous entries are plain text rather than links.
            if (curPage > 1) {
                pagingBarBuilder.Append(
                    string.Format(
                        "<span title=\"第一页\"><a href=\"javascript:;\" onclick=\"{0}({1})\" >首页</a></span>&nbsp;",
                        clientCallBack,
                        1)
               );

                pagingBarBuilder.Append(
                    string.Format(
                        "<span title=\"上一页\"><a href=\"javascript:;\" onclick=\"{0}({1})\" >上一页</a></span>&nbsp;",
                        clientCallBack,
                        curPage - 1)
               );
            }
            else {
                // 如果为当前为首页，则改为未超链接的文本
                pagingBarBuilder.Append("<span title=\"第一页\">首页</span>&nbsp;");
                pagingBarBuilder.Append("<span title=\"第一页\">上一页</span>&nbsp;");
            }

            startPaging = 0;
            // Half the window, rounded up: 10 gives 5, 5 gives 3.
            middlePaging = (pagingCount % 2 == 0) ? (pagingCount / 2) : (pagingCount / 2 + 1);
            // startPaging is one below the first page shown, because the loop increments before
            // use. Example with itemCount 10 and 30 pages: on page 15 it becomes 10, so pages 11
            // to 20 show with 15 fifth; on page 3 it stays 0, so pages 1 to 10 show.
            if (totalPage > pagingCount && curPage > middlePaging) {
                startPaging = (curPage % middlePaging == 0) ?
                    (curPage - middlePaging) : curPage - middlePaging;

                // Near the end the window is pinned to the last itemCount pages. Example: page 28
                // of 30 first gives 23, is then reset to 20, and pages 21 to 30 show.
                if ((curPage <= totalPage) && (curPage > totalPage - itemCount))
                    startPaging = (totalPage - itemCount) > 0 ? (totalPage - itemCount) : 1;
            }

            for (i = 1; i <= showPageCount; i++) {
                startPaging += 1;

                // Stops early if the window would run past the last page.
                if (startPaging > totalPage)
                    break;

                // The current page is still a link but gets the curpage class and red text.
                if (startPaging == curPage)
                    pagingBarBuilder.Append(
                        string.Format(
                            "<span class=\"curpage\" style=\"color:red\"><a href=\"javascript:;\" onclick=\"{0}({1})\" >{1}</a></span> ",
                            clientCallBack,
                            startPaging)
                   );
                else
                    pagingBarBuilder.Append(
                        string.Format(
                            "<span><a href=\"javascript:;\" onclick=\"{0}({1})\" >{1}</a></span> ",
                            clientCallBack,
                            startPaging)
                   );

            }

            // Next and last become plain text once the current page is the last one.
            if (curPage < totalPage) {
                pagingBarBuilder.Append(
                    string.Format(
                        " <span><a href=\"javascript:;\" onclick=\"{0}({1})\" >下一页</a></span>&nbsp;<span title=\"最后一页\"><a href=\"javascript:;\" onclick=\"{0}({2})\" >尾页</a></span>",
                        clientCallBack,
                        curPage + 1,
                        totalPage)
               );
            }
            else {
                pagingBarBuilder.Append("<span>下一页</span>&nbsp;");
                pagingBarBuilder.Append("<span>尾页</span>");
            }

            // Summary of total records and current/total pages, placed before the links in the
            // returned div.
            showCountPagingBar = string.Format(
                "<span>总记录数：{0}</span> <span>{1}/{2}</span>",
                pagingInfo.TotalRecord,
                pagingInfo.CurrentPageIndex,
                pagingInfo.PageTotal);

            // Jump box. On Enter a positive value is passed to the callback when it is within the
            // page total, otherwise the last page is passed. Keyup calls a page-side numonly
            // function.
            pagingBarBuilder.Append(
                    "&nbsp;<span style=\"padding:0px; margin:0px;line-height:100%;\"><input type=\"text\" style=\"width:30px;\" onkeyup=\"numonly(this); \" onkeydown=\"if(event.keyCode==13) { if(this.value>0){ if(parseInt(this.value)<=" +
                    totalPage +
                    "){ " +
                    clientCallBack +
                    "(this.value);} else {" +
                    clientCallBack +
                    "(" +
                    totalPage +
                    ");}  } return false;}\" /></span>");

            return string.Format("<div class=\"paging\">{0} {1}</div>", showCountPagingBar, pagingBarBuilder.ToString());
        }

        // 生成标准分页
        public static string CreateCommonPagingBar(
            PagingInfoEntity pagingInfo,
            string clientCallBack) {
            // Builds the simple pager: a summary of page, record count and page size, four
            // navigation entries and a GO box.
            var sb = new System.Text.StringBuilder();
            var curPageIndex = pagingInfo.CurrentPageIndex;
            var pageTotal = pagingInfo.PageTotal;
            var totalRecord = pagingInfo.TotalRecord;
            var pageSize = pagingInfo.PageSize;

            // Clamp to the page total before choosing which of the four branches below applies.
            if (curPageIndex > pageTotal)
                curPageIndex = pageTotal;

            sb.Append(string.Format("<span>页次:{0}/{1}页 共{2}条记录 {3}条记录/页</span>&nbsp;&nbsp;&nbsp;&nbsp;", curPageIndex, pageTotal, totalRecord, pageSize));

            // Middle pages get all four entries as links.
            if (curPageIndex > 1 && curPageIndex < pageTotal) {
                sb.Append(string.Format("<a href=\"javascript:;\" onclick=\"{0}({1})\">第一页</a> ", clientCallBack, 1));
                sb.Append(string.Format("<a href=\"javascript:;\" onclick=\"{0}({1})\">上一页</a> ", clientCallBack, curPageIndex - 1));
                sb.Append(string.Format("<a href=\"javascript:;\" onclick=\"{0}({1})\">下一页</a> ", clientCallBack, curPageIndex + 1));
                sb.Append(string.Format("<a href=\"javascript:;\" onclick=\"{0}({1})\">尾页</a> ", clientCallBack, pageTotal));
            }
            else if (curPageIndex == 1 && pageTotal > 1) {
                // On the first page of several, first and previous are plain text and only next
                // and last are links.
                sb.Append("第一页 ");
                sb.Append("上一页 ");
                sb.Append(string.Format("<a href=\"javascript:;\" onclick=\"{0}({1})\">下一页</a> ", clientCallBack, curPageIndex + 1));
                sb.Append(string.Format("<a href=\"javascript:;\" onclick=\"{0}({1})\">尾页</a> ", clientCallBack, pageTotal));
            }
            else if (curPageIndex == 1 && pageTotal == 1) {
                // A single page leaves all four entries as plain text.
                sb.Append("第一页 ");
                sb.Append("上一页 ");
                sb.Append("下一页 ");
                sb.Append("尾页 ");
            }
            else {
                // Reached on the last page and for any index below 1: first and previous are
                // links, next and last are plain text.
                sb.Append(string.Format("<a href=\"javascript:;\" onclick=\"{0}({1})\">第一页</a> ", clientCallBack, 1));
                sb.Append(string.Format("<a href=\"javascript:;\" onclick=\"{0}({1})\">上一页</a> ", clientCallBack, curPageIndex - 1));
                sb.Append("下一页 ");
                sb.Append("尾页 ");
            }

            // A fresh GUID gives the input a unique id, so several pagers on one page don't
            // collide when GO reads it by getElementById. The box starts filled with the current
            // page.
            string guid = System.Guid.NewGuid().ToString();
            sb.Append(string.Format("转到<span><input id=\"Go_{0}\" type=\"text\" style=\"width:35px; \" value=\"{2}\"> <a href=\"javascript:;\" onclick=\"var page=document.getElementById('Go_{0}').value;{1}(page);\">GO</a></span>", guid, clientCallBack, curPageIndex));

            return string.Format("<div style=\"text-align:center\">{0}</div>", sb.ToString());

        }

        public static string CreateCommonPagingBar(
            int curPageIndex,
            int pageSize,
            int totalRecord,
            string clientCallBack) {

            // Wraps index, page size and record total in a PagingInfoEntity and builds the simple
            // pager.
            return CreateCommonPagingBar(new PagingInfoEntity(curPageIndex, pageSize, totalRecord), clientCallBack);
        }

        // 生成标准分页
        public static string CreatePagingBar(
            PagingInfoEntity pagingInfo,
            string clientCallBack) {

            // Uses a default window of 10 page numbers.
            return BuildCountPagingBar(pagingInfo, clientCallBack, 10);
        }

        // 生成数量分页
        public static string CreatePagingBar(
            PagingInfoEntity pagingInfo,
            string clientCallBack,
            int itemCount) {

            // Same as above, but the caller sets the window width.
            return BuildCountPagingBar(pagingInfo, clientCallBack, itemCount);
        }

        public static string CreatePagingBar(
            int curPageIndex,
            int pageSize,
            int totalRecord,
            string clientCallBack) {

            // Wraps the raw numbers in a PagingInfoEntity and uses the default window of 10.
            return BuildCountPagingBar(new PagingInfoEntity(curPageIndex, pageSize, totalRecord), clientCallBack, 10);
        }

        public static string CreatePagingBar(
            int curPageIndex,
            int pageSize,
            int totalRecord,
            string clientCallBack,
            int itemCount) {

            // Wraps the raw numbers and passes the caller's window width through.
            return BuildCountPagingBar(new PagingInfoEntity(curPageIndex, pageSize, totalRecord), clientCallBack, itemCount);
        }
    }
}
