/*
 * Binds the list control to the groups returned for the user ID read from the userid query string,
 * and skips binding when that ID is zero.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using DorraTor.FrameWork.Business;

namespace DorraTor.FrameWork.Web.UserGroup
{
    public partial class MyGroupList : DorraTor.FrameWork.Web.PageBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The fallback 0 also serves as the no-user marker tested below.
            long userid = PTNRequest.GetQueryInt64("userid", 0);
            if (userid != 0)
            {
                // Binding happens on every load, postbacks included.
                list.DataSource = DorraTor.FrameWork.Business.BizUserGroupUser.GetGroupListByUserID(userid);
                list.DataBind();
            }
        }
    }
}
