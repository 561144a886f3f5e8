/*
 * Builds the agent-switch page's list of users the signed-in person may act for, with one radio
 * button per agent relationship. Page_Load works out the real user and whoever they currently act
 * for, then fetches that user's agent list. It hides the confirm button when the list is empty and
 * renders each row through setItem. setItem enables a radio only when the agent relationship is
 * switched on and the current time falls inside its window. It also pre-checks the row for the
 * user currently being acted for.
 */
namespace DorraTor.FrameWork.Web.Agent {
    using System;
    using System.Text;
    using DorraTor.FrameWork.Business;
    using DorraTor.FrameWork.Entity;
    using DorraTor.EaLogin;
    using DorraTor.WebAdmin;
    using Partner.Util.Web.UI;
    using Partner.Util.Web.UI.Controls;
    using Partner.Util.Generic;

    /// <summary>
    /// 【代理人切换】
    /// </summary>
    public partial class ChangeAgent : DorraTor.FrameWork.Web.PageBase 
    {
        /// <summary>
        /// Id of the user currently being acted for, or 0 when acting as oneself; Page_Load sets it
        /// before DataBind so that setItem can pre-check the matching row.
        /// </summary>
        public long BeAgentUserID = 0;

        protected void Page_Load(object sender, EventArgs e)
        { 
            long userID;
            EaUser Op = DorraTor.EaLogin.EaUser.Instance;
            // An AgentUserID of 0 means the session is the user's own; otherwise UserID is the
            // person being acted for and AgentUserID is the real user, so the list is always
            // fetched for the real user.
            if (Op.AgentUserID == 0)
            {
                userID = Op.UserID;
                BeAgentUserID = 0;
            }
            else
            {
                userID = Op.AgentUserID;//本人
                BeAgentUserID = Op.UserID;//被代理人
            }


            EntityList<EnUserGroupAgentUser> list = BizUserGroupAgentUser.GetAgentList(userID);
            // With no rows there is nothing to switch to; the repeater shows NullEmptyInfo
            // instead.
            if (list == null || list.Count == 0)
                btnConfirm.Visible = false;

            ViewRepeater listView = new ViewRepeater("vrList", "TableList", "width: 100%;");
            listView.Attributes.Add("onMouseover", "MouseOver(event)");
            listView.Attributes.Add("onMouseout", "MouseOut(event)");
            listView.Attributes.Add("onclick", "MouseClick(event)");
            listView.HeaderMembers = new HeaderColumnParameter[] { };
            listView.ItemMembers = new ItemColumnParameter[] { 
                new ItemColumnParameter(setItem)
            };
            listView.NullEmptyInfo = "对不起，您无可用的代理对象！ *^_^*";
            listView.DataSource = list;
            listView.DataBind();
            agentList.InnerHtml = listView.ToString();
        }

        #region Datagrid表格列函数

        private String setItem(object item)
        {
            EnUserGroupAgentUser _item = (EnUserGroupAgentUser)item;
            StringBuilder sb = new StringBuilder();

            string userName = HRDataProvider.GetUserName(_item.UserID);
            string disabled = "disabled=\"disabled\"";
            string color = "red";
            string disInfo = string.Empty;
            DateTime now = DateTime.Now;
            if (_item.IsInherit == 1)
            {
                // Both bounds are inclusive: for a window of 09:00 to 17:00, a request at exactly
                // 17:00 still gets an enabled green row. Rows whose IsInherit is not 1 stay
                // disabled and red whatever the time.
                if (_item.BeginTime <= now && _item.EndTime >= now)
                {
                    disabled = string.Empty;
                    color = "green";
                    disInfo = "代理时间内";
                }
                else
                {
                    disInfo = "代理时间外";
                }
            }
            else
            {
                disInfo = "代理未启用";
            }

            // The checked state depends only on BeAgentUserID, so a row can be rendered both
            // checked and disabled if its window has passed.
            sb.AppendFormat("<input type=\"radio\" id=\"agent_{0}\" name=\"agentName\" agentUserID=\"{0}\" {1} {2} />",
                _item.UserID, 
                BeAgentUserID == _item.UserID ? "checked=\"checked\"" : string.Empty,
                disabled);
            sb.AppendFormat("<label for=\"agent_{0}\" style=\"color: {1}\">{2}({3})</label>",
                _item.UserID, color, userName, disInfo);

            return sb.ToString();
        }

        #endregion
    }
}
