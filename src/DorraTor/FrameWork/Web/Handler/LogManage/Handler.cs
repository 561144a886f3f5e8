/*
 * Serves the log search used by the admin pages and returns the result as one HTML table string,
 * though the response is marked as plain text. ProcessRequest picks the work from the Action value
 * held by the base class, and GetLogList reads the filter fields from the posted form and checks
 * them. It then asks BizLogAdmin for one page of EnLog rows for the current user's company and
 * hands them to a ViewRepeater. The repeater calls the formatter methods below once for each row
 * to build the cells.
 */
using System;
using System.Web;
using Partner.Util;

using DorraTor.ClassLib;
using DorraTor.WebAdmin;
using DorraTor.EaLogin;

using System.Text;

using Partner.Util.Web.UI.Controls ;
using Partner.Util.Generic;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
namespace DorraTor.FrameWork.Web.Handler.LogManage
{
	/// <summary>
	/// Summary description for LogHandler
	/// </summary>
	public class Handler :WebHandlerBase,IHttpHandler 
	{
        /// <summary>
        /// 处理前台的请求
        /// </summary>
        /// <param name="context"></param>
		public void ProcessRequest (HttpContext context) 
		{
            // The table markup is written into a plain-text response, so the calling script must
            // insert it into the page itself.
            context.Response.ContentType = "text/plain";

            // Any Action other than GetLogList falls through the switch, and the response body
            // stays empty.
            switch (Action)
            {
                case "GetLogList":
                    context.Response.Write(GetLogList());
                    break;
            }
		}
        /// <summary>
        /// 判断请求是否可用
        /// </summary>
		public bool IsReusable 
		{
			get 
			{
				// False tells ASP.NET not to reuse this instance, so every request gets a new
				// handler.
				return false;
			}
		}

        #region 获取日志列表
        /// <summary>
        /// 获取日志列表
        /// </summary>
        private string GetLogList()
        {
            //获取请求参数
            int curPageIndex = PTNRequest.GetFormInt32("CurPageIndex", 1);
            //开始时间
            DateTime fromTime = PTNRequest.GetFormDateTime("BeginDate", DateTime.MinValue);
            //结束时间
            DateTime toTime = PTNRequest.GetFormDateTime("EndDate", DateTime.MinValue);
            //用户ID
            long userId = PTNRequest.GetFormInt64("UserID");
            //系统编码
            string systemCode = PTNRequest.GetFormString("SystemCode");
            //日志类型
            int logType = PTNRequest.GetFormInt32("LogType");
            //事件ID
            string eventID = PTNRequest.GetFormString("EventID");

            //当开始时间与结束时间不同时为null值判断
            if ((fromTime.CompareTo(DateTime.MinValue) <= 0) || (toTime.CompareTo(DateTime.MinValue) <= 0))
            {
                // A date that is missing or cannot be read falls back to DateTime.MinValue, and
                // the check above rejects it, so both ends of the range must be given.
                return "请选择完整的日志时间段";
            }

            if (string.IsNullOrEmpty(systemCode))
            {
                return "请选择所要查询的系统";
            }

            // Each page holds 20 rows; recordCount starts at zero and is filled by the query
            // through ref, so the pager can count the pages.
            int count = 20;
            int recordCount = 0;

            //定义一个时间范围的实体对象
            SpanEntity<DateTime> span = new SpanEntity<DateTime>();

            span.Begin = fromTime;
            // The end bound moves one day forward, so a date-only EndDate at midnight still covers
            // every log entry made later that same day.
            span.End = toTime.AddDays(1);

            //查询时调用业务获取日志信息
            EntityList<EnLog> _entityList = BizLogAdmin.GetLogList(systemCode, eventID, logType, span, userId,EaUser.Instance.CorpID, curPageIndex, count, ref recordCount);

            //创建一个ViewRepeater
            ViewRepeater _viewRepeater = new ViewRepeater("vrQuestionList", "TableList", "width:100%;text-align:center;");

            // These attributes call the page's script functions for hover highlighting and row
            // clicks.
            _viewRepeater.Attributes.Add("onMouseover", "MouseOver(event)");
            _viewRepeater.Attributes.Add("onMouseout", "MouseOut(event)");
            _viewRepeater.Attributes.Add("onclick", "MouseClick(event)");

            //设置分页信息
            _viewRepeater.IsPaging = true;
            // The pager uses the same page index and size as the query, so the page it shows
            // matches the rows that were fetched.
            _viewRepeater.PagingInfo = new PagingInfoEntity(curPageIndex, count, recordCount, "getLogList");
            _viewRepeater.HeaderMembers = new HeaderColumnParameter[] {
                new HeaderColumnParameter("类型","width:5%;",string.Empty),
                new HeaderColumnParameter("事件ID","width:15%",string.Empty),
                new HeaderColumnParameter("操作人","width:15%",string.Empty),
                new HeaderColumnParameter("内容","width:35%",string.Empty),
                new HeaderColumnParameter("IP地址","width:15%",string.Empty),
                new HeaderColumnParameter("日志时间","width:15%",string.Empty)
                };
            // Each column comes either from a formatter method that receives the row object or
            // from a property name string; the order must match the six headers above.
            _viewRepeater.ItemMembers = new ItemColumnParameter[] { 
                new ItemColumnParameter(LogType),
                new ItemColumnParameter("FunctionCode"),
                new ItemColumnParameter(Operator),
                new ItemColumnParameter(LogDetail,"text-align:left;",string.Empty),
                new ItemColumnParameter("IP"),
                new ItemColumnParameter(GetFormatAddTime)                
            };

            //设置空提示信息
            _viewRepeater.NullEmptyInfo = " 对不起,暂时没有您要查找日志记录";
            //绑定数据源
            _viewRepeater.DataSource = _entityList;
            //绑定数据
            _viewRepeater.DataBind();

            _entityList = null;

            return _viewRepeater.ToString();


        }

        //日志类型
        string LogType(object dataSoruce)
        {
            EnLog _log = dataSoruce as EnLog;

            // The stored integer is cast to the Log.LogType enum: Error and Warning get their own
            // icons, and any other value, including one not in the enum, gets the information
            // icon.
            switch ((DorraTor.WebAdmin.Log.LogType)_log.LogType)
            {
                case DorraTor.WebAdmin.Log.LogType.Error:
                    return "<image src ='/Lib/Skin/ComImages/Error.gif' />";
                case DorraTor.WebAdmin.Log.LogType.Warning:
                    return "<image src ='/Lib/Skin/ComImages/Warning.gif' />";
                default:
                    return "<image src ='/Lib/Skin/ComImages/Information.gif' />";
            }
        }

        /// <summary>
        /// 转换为时间格式
        /// </summary>
        /// <param name="dataSoruce"></param>
        /// <returns></returns>
        string GetFormatAddTime(object dataSoruce)
        {
            EnLog _log = dataSoruce as EnLog;

            // Shows month, day, hours and minutes in 24-hour form with no year, for example 03-07
            // 14:05.
            return _log.AddTime.ToString("MM-dd HH:mm");
        }

        /// <summary>
        /// 操作人
        /// </summary>
        /// <param name="dataSoruce"></param>
        /// <returns></returns>
        string Operator(object dataSoruce)
        {
            EnLog _log = dataSoruce as EnLog;

            // An AgentUserID above zero marks an entry made on someone's behalf, so a second line
            // names the agent; otherwise only the user is shown. The names are HTML-encoded and
            // the numeric IDs are written as they are.
            if (_log.AgentUserID > 0)
            {
                return string.Format(@"{0}({1})<br /><br />{2}({3})代", HttpUtility.HtmlEncode(_log.UserName), _log.UserID, HttpUtility.HtmlEncode(_log.AgentUserName), _log.AgentUserID);
            }
            else
            {
                return string.Format(@"{0}({1})<br /><br />", HttpUtility.HtmlEncode(_log.UserName), _log.UserID);
            }
        }

        /// <summary>
        /// 日志明细
        /// </summary>
        /// <param name="dataSoruce"></param>
        /// <returns></returns>
        string LogDetail(object dataSoruce)
        {
            EnLog _log = dataSoruce as EnLog;
            StringBuilder content = new StringBuilder();

            //绑定日志明细
            content.Append(_log.LogDetail);

            // The detail text is appended as it is, while the source URL after it is HTML-encoded
            // before it goes into the cell.
            content.Append("<br /><br />Source:");
            content.Append(HttpUtility.HtmlEncode(_log.Url));

            return content.ToString();

        }
        #endregion
    }
}
