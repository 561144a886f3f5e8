/*
 * Builds the HTML agent list for the logged-in user and places it in a page panel. On load, the
 * page reads the current user's ID and fetches that user's EnUserGroupAgentUser records. It then
 * sets up a ViewRepeater with six header columns and six matching item columns, binds the records
 * to it, and writes the rendered markup into agentPanel's InnerHtml. Each item column except Memo
 * is a callback that casts the row object to EnUserGroupAgentUser and returns an HTML fragment for
 * that cell.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using Partner.Util.Generic;
using Partner.Util.Web.UI;
using Partner.Util.Web.UI.Controls;
using DorraTor.WebAdmin;

namespace DorraTor.FrameWork.Web.Agent
{
    public class AgentList : DorraTor.FrameWork.Web.PageBase
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl agentPanel;
        /// <summary>
        /// Set at the start of Page_Load to the logged-in user's ID and then used as the key for
        /// fetching that user's agent list.
        /// </summary>
        public long UserID;

        protected void Page_Load(object sender, EventArgs e)
        {
            this.UserID = EaUser.Instance.LoginUserID;

            #region 取代理人数据

            // 取数据
            EntityList<EnUserGroupAgentUser> agentList = BizUserGroupAgentUser.GetList(this.UserID);

            #endregion

            #region 设置ViewRepeater格式

            // 设置表格格式
            ViewRepeater vr = new ViewRepeater("vrList", "TableList", "width:100%; text-align:center;");
            // These attributes refer to client-side functions by name and pass the browser event,
            // so the page script must define MouseOver, MouseOut and MouseClick.
            vr.Attributes.Add("onMouseover", "MouseOver(event)");
            vr.Attributes.Add("onMouseout", "MouseOut(event)");
            vr.Attributes.Add("onclick", "MouseClick(event)");
            vr.HeaderMembers = new HeaderColumnParameter[]
            {
                new HeaderColumnParameter("代理人", "width: 15%"),
                new HeaderColumnParameter("状态", "width: 15%"),
                new HeaderColumnParameter("代理说明", "width: 20%"),
                new HeaderColumnParameter("代理时间段", "width: 20%"),
                new HeaderColumnParameter("添加时间", "width: 15%"),
                new HeaderColumnParameter("操作", "width: 15%"),
            };
            // Item columns pair with header columns by position. The third column binds the Memo
            // property by name, and the others are methods called once per bound row.
            vr.ItemMembers = new ItemColumnParameter[]
            {
                new ItemColumnParameter(this.getAgentName),
                new ItemColumnParameter(this.getAgentStatus),
                new ItemColumnParameter("Memo"),
                new ItemColumnParameter(this.getAgentTimeSpan),
                new ItemColumnParameter(this.getAddTime),
                new ItemColumnParameter(this.getUserHandle),
            };

            #endregion

            // 绑定数据
            vr.NullEmptyInfo = "您暂时没有代理人员 *^_^*";
            // If agentList has no rows, the repeater shows the NullEmptyInfo text instead of data
            // rows.
            vr.DataSource = agentList;
            vr.DataBind();

            // 显示数据
            this.agentPanel.InnerHtml = vr.ToString();
        }

        /// <summary>
        /// 代理人
        /// </summary>
        protected string getAgentName(object item)
        {
            EnUserGroupAgentUser _data = (EnUserGroupAgentUser)item;
            // The agentID attribute puts the agent's UserID into the markup, and
            // HRDataProvider.UserNameDescript supplies the visible name.
            string _content = "<span agentID=\"" + _data.UserID + "\">" +
                              HRDataProvider.UserNameDescript(_data.UserID, true) +
                              "</span>";

            return _content;
        }

        /// <summary>
        /// 是否启用
        /// </summary>
        protected string getAgentStatus(object item)
        {
            EnUserGroupAgentUser _data = (EnUserGroupAgentUser)item;
            // 禁用
            string _statusTemp = "已禁用";
            string _statusText = "red";

            // Only IsInherit == 1 counts as enabled, so 0 or any other value keeps the red
            // disabled text. An enabled row shows green only when the current time falls within
            // BeginTime and EndTime, both ends inclusive; outside that window the label changes
            // but the color stays red.
            if (_data.IsInherit == 1)
            {
                if (_data.BeginTime <= DateTime.Now && _data.EndTime >= DateTime.Now)
                {
                    // 在制定的代理时间内可用
                    _statusTemp = "已启用(代理时间内)";
                    _statusText = "green";
                }
                else
                {
                    // 指定了代理时间段，但此刻不在时间段内
                    _statusTemp = "已启用(代理时间外)";
                }
            }

            // The status attribute holds the raw IsInherit value, not the displayed label.
            string _content = string.Format("<span status=\"{0}\" style=\"color: {1}\">{2}</span>",
                                            _data.IsInherit, _statusText, _statusTemp);

            return _content;
        }

        /// <summary>
        /// 代理时间段
        /// </summary>
        protected string getAgentTimeSpan(object item)
        {
            EnUserGroupAgentUser _data = (EnUserGroupAgentUser)item;
            string _content = string.Empty;

            // A row shows the unlimited label only when BeginTime is exactly 1900-01-01 and
            // EndTime is exactly 9999-12-31. If only one bound matches, both dates are printed.
            if (_data.BeginTime.Equals(new DateTime(1900, 1, 1)) &&
                _data.EndTime.Equals(new DateTime(9999, 12, 31)))
            {
                _content = "<span style=\"color: green\">不限制</span>";
            }
            else
            {
                // Both dates are formatted to the minute and share one color: green when the
                // current time is inside the inclusive window, otherwise red.
                _content = string.Format(
                    "<span style=\"color: {2}\">{0}</span>" +
                    "<span>&nbsp;~&nbsp;</span>" +
                    "<span style=\"color: {2}\">{1}</span>",
                    _data.BeginTime.ToString("yyyy-MM-dd HH:mm"),
                    _data.EndTime.ToString("yyyy-MM-dd HH:mm"),
                    (_data.BeginTime <= DateTime.Now && _data.EndTime >= DateTime.Now) ? "green" : "red"
                );
            }

            return _content;
        }

        /// <summary>
        /// 添加时间
        /// </summary>
        protected string getAddTime(object item)
        {
            EnUserGroupAgentUser _data = (EnUserGroupAgentUser)item;
            // The added time is shown to the second, unlike the agent window, which is shown to
            // the minute.
            return _data.AddTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 操作
        /// </summary>
        protected string getUserHandle(object item)
        {
            EnUserGroupAgentUser _data = (EnUserGroupAgentUser)item;
            System.Text.StringBuilder _content = new System.Text.StringBuilder();
            // 授权
            _content.Append("<input type=\"button\" value=\"授权\" class=\"btn\" onclick=\"GrantAgent(this)\" />");
            // 变更
            _content.Append("<input type=\"button\" value=\"变更\" class=\"btn\" onclick=\"ChangeAgent(this)\" />");
            // 启用/禁用
            _content.Append("<span>");
            // The toggle offers enabling only when IsInherit is exactly 0, so any other value,
            // including values other than 1, gets the disable button that calls
            // ChangeAgentStatus(this, 0).
            if (_data.IsInherit == 0)
            {
                _content.Append("<input type=\"button\" value=\"启用\" style=\"color: red\" onclick=\"ChangeAgentStatus(this, 1)\" class=\"btn\" />");
            }
            else
            {
                _content.Append("<input type=\"button\" value=\"禁用\" onclick=\"ChangeAgentStatus(this, 0)\" class=\"btn\" />");
            }
            // The span wraps only the toggle button, keeping it separate from the fixed grant,
            // change and delete buttons.
            _content.Append("</span>");
            // 删除
            _content.Append("<input type=\"button\" value=\"删除\" class=\"btn\" onclick=\"DelAgent(this)\" />");

            return _content.ToString();
        }
    }
}
