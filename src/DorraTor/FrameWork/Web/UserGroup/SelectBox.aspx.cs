/*
 * Fills the SelectUserID list with users whose ids arrive in the posted UserId form field, and
 * keeps query-string options (callback name, button text, disabled flag) in protected fields.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace DorraTor.FrameWork.Web.UserGroup
{
    public class SelectBox : PageBase
    {
        protected HtmlSelect SelectUserID;
        protected string CallBackFunctionName;
        protected string ButtonText;
        /// <summary>
        /// Held as the string "true" or "false" rather than a bool.
        /// </summary>
        protected string Disabled = "false";

        protected void Page_Load(object sender, EventArgs e)
        {
            CallBackFunctionName = PTNRequest.GetQueryString("CallBackFunctionName");
            string userids = PTNRequest.GetFormString("UserId");
            ButtonText = PTNRequest.GetQueryString("ButtonText");
            if (string.IsNullOrEmpty(ButtonText))
            {
                ButtonText = "选择好了，保存吧";
            }
            // Only the exact lowercase value "true" switches it on; any other value leaves
            // "false".
            if (Request.QueryString["Disabled"] == "true")
            {
                Disabled = "true";
            }
            DataRow[] userList = Tools.GetUserListByUserIdList(userids);
            // A null result adds no items.
            if (userList != null)
            {
                ListItem li;
                foreach (DataRow dr in userList)
                {
                    // The shown text falls back to userid when username is empty; the item value
                    // is always userid.
                    li = new ListItem(string.IsNullOrEmpty(dr["username"].ToString()) ? dr["userid"].ToString() : dr["username"].ToString(), dr["userid"].ToString());
                    this.SelectUserID.Items.Add(li);
                }
            }
        }

    }
}
