/*
 * Reads a user id and optional menu code from the query string, redirects away when the id is not
 * numeric, fills UserName from the first matching user row, and builds the tree string only for a
 * valid menu code.
 */
using System;
using System.Data;
using Partner.Util;

namespace DorraTor.FrameWork.Web.UserGroup
{
    public partial class UserPurview:PageBase
    {
        protected string UserId;
        protected string UserName;
        protected string tree;

        protected void Page_Load(object sender, EventArgs e)
        {
            UserId = PTNRequest.GetQueryString("userid");
            // A missing or non-numeric id sends the browser back to the selection page, and
            // Response.End stops the rest of Page_Load.
            if (!TypeParse.IsInt64(UserId))
            {
                Response.Redirect("UserPurview_SelectUser.aspx");
                Response.End();
            }

            DataRow[] users = Tools.GetUserListByUserIdList(UserId);
            // When no user matches, UserName stays null.
            if (users!=null && users.Length > 0)
            {
                UserName = users[0]["UserName"].ToString();
            }

            string strMenuCode = PTNRequest.GetQueryString("MenuCode");
            // The menu code must be empty or exactly three characters; any other length returns
            // early and leaves tree null.
            if ((strMenuCode != "") && (strMenuCode.Length != 3))
            {
                return;
            }

            tree = Tools.GetTreeString(strMenuCode);

        }
    }
}
