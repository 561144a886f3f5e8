/*
 * Serves the notice (announcement) management page. ProcessRequest reads Action and routes to
 * listing, deletion or add/edit, writing each result as plain text. Listing loads one page of
 * EnSystemNews rows for the current user's CorpID and renders them through a ViewRepeater. Its
 * column callbacks each get one row and return that cell's HTML. Deletion and saving reply with
 * dollar-separated strings that begin with 1 on success or 0 on failure. On success, saving also
 * carries the new notice's id, or 0 for an edit, as the middle field.
 */
using System.Web;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Web;
using Partner.Util.Generic;
using Partner.Util.Web.UI.Controls;
using DorraTor.ClassLib;
using DorraTor.EaLogin;
using DorraTor.WebAdmin;

namespace DorraTor.FrameWork.Web.Handler.NoticeManage
{
    public class Handler : WebHandlerBase, IHttpHandler
    {
        /// <summary>
        /// Read from the current user when the handler is constructed; Operator uses it to build
        /// icon paths under /lib/skin/&lt;style&gt;/images.
        /// </summary>
        protected string style = EaUser.Instance.StyleName;

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            // An unrecognised action writes nothing and leaves an empty text/plain response; "add"
            // and "edit" share Edit, which checks Action again itself.
            switch (Action)
            {
                case "GetNoticeList":  //获取公告列表
                    context.Response.Write(GetNoticeList());
                    break;
                case "Del":
                    context.Response.Write(Del());
                    break;
                case "add":
                case "edit":
                    context.Response.Write(Edit());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returning false makes ASP.NET build a new handler per request, so the style field always
        /// belongs to the user of that request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        #region [获取公告列表]
        private string GetNoticeList()
        {
            // The page index falls back to the given default of 1 when the form field gives no
            // number.
            int curPageIndex = PTNRequest.GetFormInt32("CurPageIndex", 1);
            string systemCode = PTNRequest.GetFormString("SystemCode");

            //获取数据源
            int pageSize = 20, PTNRecordCount = 0;
            // Page size is fixed at 20; the total number of matching notices comes back through
            // the ref argument and feeds the paging info below.
            EntityList<EnSystemNews> tableSource = BizNoticeAdmin.GetLogList(systemCode, curPageIndex, pageSize,
                                                                            ref PTNRecordCount, EaUser.Instance.CorpID);
            //创建控件数据集合
            ViewRepeater viewsource = new ViewRepeater("vrQuestionList", "TableList", "width:100%;text-align:center;");
            // These attributes name client-side script functions, so the page that loads this
            // table must define MouseOver, MouseOut and MouseClick.
            viewsource.Attributes.Add("onMouseover", "MouseOver(event)");
            viewsource.Attributes.Add("onMouseout", "MouseOut(event)");
            viewsource.Attributes.Add("onclick", "MouseClick(event)");
            viewsource.IsPaging = true;
            viewsource.PagingInfo = new PagingInfoEntity(curPageIndex, pageSize, PTNRecordCount, "getLogList");
            // Headers and item columns are matched by position, so both arrays must keep the same
            // four-column order: title, publisher, operations, publish time.
            viewsource.HeaderMembers = new HeaderColumnParameter[] {
                new HeaderColumnParameter("公告标题","width:55%;",string.Empty),
                new HeaderColumnParameter("发布人","width:15%","") ,
                new HeaderColumnParameter("操作","width:10%",""),
                new HeaderColumnParameter("发布时间","width:20%","")
            };  //设置头部列

            viewsource.ItemMembers = new ItemColumnParameter[] {
                new ItemColumnParameter(Title, @"text-align:left;",string.Empty)
                ,new ItemColumnParameter(UserName)
                ,new ItemColumnParameter(Operator)
                ,new ItemColumnParameter(GetFormatAddTime)
            };  //设置子栏

            // Shown in place of rows when the data source is empty.
            viewsource.NullEmptyInfo = "暂无公告";
            viewsource.DataSource = tableSource;
            viewsource.DataBind();
            tableSource = null;
            return viewsource.ToString();
        }
        /// <summary>
        /// Builds a link that opens the client edit window for this notice's AutoCode; the title is
        /// cut by StrLib.LeftStr to 60 and HTML-encoded before insertion.
        /// </summary>
        string Title(object dataSoruce)
        {
            EnSystemNews entry = dataSoruce as EnSystemNews;

            return "<a href='###' onclick=\"edit_window('edit'," + entry.AutoCode + ")\" >" + HttpUtility.HtmlEncode(StrLib.LeftStr(entry.Title, 60, true)) + "</a>";
        }
        /// <summary>
        /// Renders two icons side by side: the view icon opens the same edit window as the title
        /// link, the delete icon calls the client del function with the notice id.
        /// </summary>
        string Operator(object dataSoruce)
        {
            EnSystemNews entry = dataSoruce as EnSystemNews;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("<image style='cursor:pointer;' src='/lib/skin/");
            sb.Append(style);
            sb.Append("/images/view.gif' onclick=\"edit_window('edit'," + entry.AutoCode + ")\" />");
            sb.Append("&nbsp;&nbsp;&nbsp;&nbsp;");

            sb.Append("<image style='cursor:pointer;' src='/lib/skin/");
            sb.Append(style);
            sb.Append("/images/del.gif' onclick='del(" + entry.AutoCode + ")' />");

            return sb.ToString();
        }

        /// <summary>
        /// Formats the add time to minute precision with a 24-hour clock.
        /// </summary>
        string GetFormatAddTime(object dataSoruce)
        {
            EnSystemNews entry = dataSoruce as EnSystemNews;

            return entry.AddTime.ToString("yyyy-MM-dd HH:mm");
        }

        /// <summary>
        /// Shows the publisher as real name followed by user id in brackets, e.g. RealName "Ops"
        /// and UserID 7 give "Ops(7)".
        /// </summary>
        string UserName(object dataSoruce)
        {
            EnSystemNews entry = dataSoruce as EnSystemNews;

            return entry.RealName + "(" + entry.UserID + ")";
        }

        #endregion



        /// <summary>
        /// A missing or non-positive NoticeCode is rejected before the business layer is called.
        /// </summary>
        string Del()
        {
            int id = PTNRequest.GetFormInt32("NoticeCode", 0);
            if (id <= 0)
            {
                return "0$公告编号错误";
            }

            if (BizNoticeAdmin.Del(id))
            {
                return "1$操作成功";
            }
            return "0$操作失败";
        }

        /// <summary>
        /// All text fields are trimmed before validation, so whitespace-only input counts as empty;
        /// checks run in order and the first failure is the reply.
        /// </summary>
        string Edit()
        {
            EnSystemNews entry = new EnSystemNews();

            entry.SystemCode = PTNRequest.GetFormString("SystemCode").Trim();
            entry.Title = PTNRequest.GetFormString("Title").Trim();
            entry.Content = PTNRequest.GetFormString("Content").Trim();
            entry.AutoCode = PTNRequest.GetFormInt32("NoticeCode", 0);

            // Only edit requires a positive NoticeCode; add does not check it.
            if (Action == "edit" && entry.AutoCode <= 0)
            {
                return "0$参数非法";
            }
            if (string.IsNullOrEmpty(entry.SystemCode))
            {
                return "0$系统编号不能为空";
            }
            if (string.IsNullOrEmpty(entry.Title))
            {
                return "0$公告标题不能为空";
            }
            if (string.IsNullOrEmpty(entry.Content))
            {
                return "0$公告内容不能为空";
            }

            //操作人信息
            EaUser user = EaUser.Instance;
            // The operator stamp always comes from the logged-in user, not from the form.
            entry.RealName = user.UserName;
            entry.UserID = user.UserID;
            entry.CorpID = user.CorpID;

            if (Action == "edit")
            {
                if (BizNoticeAdmin.Edit(entry))
                {
                    // A log entry is written only after the business call succeeds.
                    Log.Instance.Add("修改公告《" + entry.Title + "》(ID:" + entry.AutoCode + ")");
                    return "1$0$操作成功";
                }
            }
            else
            {
                // Add returns the new notice id; any value of 0 or less is treated as failure.
                int autoID = BizNoticeAdmin.Add(entry);
                if (autoID > 0)
                {
                    Log.Instance.Add("添加公告《" + entry.Title + "》(ID:" + autoID + ")");
                    return "1$" + autoID + "$操作成功";
                }
            }

            // Reached when the edit call returns false or the add call returns no positive id.
            return "0$操作失败";
        }
    }
}
