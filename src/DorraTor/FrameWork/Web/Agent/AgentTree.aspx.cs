/*
 * Lists the agent users linked to the logged-in user and binds them to a repeater, overwriting
 * each entry's GroupCode with its encoded UserID. Page_Load also encodes an optional setAgentID
 * query value and a "#"-prefixed login ID, using the operating user's ID as the third argument of
 * every Tools.Encode call.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Business;
using DorraTor.EaLogin;



namespace DorraTor.FrameWork.Web.Agent
{
    /// <summary>
    /// 代理组织树
    /// </summary>
    public class AgentTree : PageBase, System.Web.SessionState.IRequiresSessionState
    {

        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
        }

        protected HttpApplication ApplicationInstance
        {
            get { return this.Context.ApplicationInstance; }
        }


        protected Repeater userlist;
        protected string groupCode;
        /// <summary>
        /// Set when the page object is built, before Page_Load runs.
        /// </summary>
        protected string operatingUserID = EaUser.Instance.UserID.ToString();
        protected string defaultAgentID = "";

        protected void Page_Load(object sender, EventArgs e)
        {

            UserID = EaUser.Instance.LoginUserID;
            var reult = BizUserGroupAgentUser.GetList
                (UserID);

            // A missing or zero setAgentID leaves defaultAgentID empty, while setAgentID=42
            // encodes "42" under "uid".
            long viewAgentSeat = base.PTNRequest.GetQueryInt64("setAgentID", 0);
            if (viewAgentSeat!=0)
                this.defaultAgentID = Tools.Encode(viewAgentSeat.ToString(), "uid", this.operatingUserID);

            EnUserGroupAgent userGroup = BizUserGroupAgent.Get(UserID);
            foreach (EnUserGroupAgentUser x in reult)
            {
                // Done before DataBind so the repeater renders the encoded values.
                x.GroupCode = Tools.Encode(x.UserID.ToString(), "uid", this.operatingUserID);
            }
            userlist.DataSource = reult;
            userlist.DataBind();
            this.groupCode = Tools.Encode("#" + UserID, "gum", this.operatingUserID);//编码为#开头，用户后边的数字为当前登录用户的id
        }

        protected string tree, json;
        /// <summary>
        /// 用户ID
        /// </summary>
        protected long UserID;
    }

}
