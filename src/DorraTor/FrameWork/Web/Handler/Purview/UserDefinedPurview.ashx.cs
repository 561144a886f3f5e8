/*
 * Handles a request that updates one user's custom permission for a menu or function code. The
 * request is served only when the query string action is UpdateUserDefinedPurview. The handler
 * decodes the agent ID, code and user ID from the form using the current operator's ID, and checks
 * the operator's permission unless a valid agent ID was decoded. It then saves the change, clears
 * that user's cached permission for the code, and writes a log entry whose wording depends on the
 * option bits.
 */
using DorraTor.EaLogin;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using DorraTor.WebAdmin;
using System.Collections.Generic;
using System.Web;

namespace DorraTor.FrameWork.Web.Handler.Purview
{
    public class UserDefinedPurview : WebHandlerBase, IHttpHandler
    {
        /// <summary>
        /// Read when the handler is constructed and used as the decoding key for every encoded form
        /// value. Because IsReusable returns false, ASP.NET creates a new instance for each
        /// request, so this value belongs to that request's user.
        /// </summary>
        private string operatingUserID = EaUser.Instance.UserID.ToString();

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Buffer = true;
            // The expiry is set one day in the past and caching is disabled in the headers, so the
            // browser or a proxy never reuses an old result.
            context.Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
            context.Response.AddHeader("pragma", "no-cache");
            context.Response.AddHeader("cache-control", "");
            context.Response.CacheControl = "no-cache";

            // Any other action value writes nothing, and the request ends with an empty body.
            switch (Action)
            {
                case "UpdateUserDefinedPurview":
                    //更新用户自定义权限
                    context.Response.Write(UpdateUserDefinedPurview());
                    break;
            }

            context.Response.End();
        }
        /// <summary>
        /// 更新用户自定义权限
        /// </summary>
        private string UpdateUserDefinedPurview()
        {
            // hvaeAgent becomes true only when a non-empty agentID decodes to text that parses as
            // a long; otherwise agentID stays 0.
            bool hvaeAgent = false;
            string agentIdCode = PTNRequest.GetFormString("agentID");
            long agentID = 0;
            if (!string.IsNullOrEmpty(agentIdCode))
            {
                Tools.EncodeOrDecode(false, "uid", ref agentIdCode, this.operatingUserID);
                if (!long.TryParse(agentIdCode, out agentID))
                {
                    hvaeAgent = false;
                }
                else
                {
                    hvaeAgent = true;
                }
            }
            else
            {
                hvaeAgent = false;
            }
            //验证是否有管理人员可授权使用范围的权限
            if (!hvaeAgent && !CheckPurview(PurviewConst.PURVIEW_USER_USE_MANAGE_MANAGE))
            {
                SetErrorMsg("您没有操作人员自定义权限管理的权限，请联系管理人员开通 *^_^*");
            }

            string from = PTNRequest.GetFormString("from");
            string code = PTNRequest.GetFormString("Code");
            // Code is decoded in place; if the result is empty, the request is rejected.
            Tools.EncodeOrDecode(false, "upm", ref code, this.operatingUserID);
            if (string.IsNullOrEmpty(code))
            {
                return "Code参数错误";
            }
            agentIdCode = PTNRequest.GetFormString("UserID");
            Tools.EncodeOrDecode(false, "uid", ref agentIdCode, this.operatingUserID);
            // If decoding gives an empty string, the raw UserID form value is used instead.
            if (agentIdCode == "")
            {
                agentIdCode = PTNRequest.GetFormString("UserID");
            }
            long userID;
            if (!long.TryParse(agentIdCode, out userID))
            {
                return "用户ID错误";
            }
            // For the operator's own ID, any code that starts with a key from the
            // can't-grant-to-self list is refused.
            if (agentIdCode == this.operatingUserID)
            {
                Dictionary<string, string> dic = Tools.GetCantGrantToSelfFuncsOrMenus();
                foreach (KeyValuePair<string, string> item in dic)
                {
                    if (code.StartsWith(item.Key))
                    {
                        return "您不能对自己进行此操作";
                    }
                }
            }
            // These flags are true only for the exact text "true".
            bool isMenu = PTNRequest.GetFormString("IsMenu") == "true";
            int type = PTNRequest.GetFormString("type") == "true" ? 1 : 0;
            string classXml = PTNRequest.GetFormString("classXml");
            bool isXmlChanged = PTNRequest.GetFormString("IsXmlChanged") == "true";

            int option = PTNRequest.GetFormInt32("option", 0);

            // When the XML has changed, bit 2 is added to option. For example, 0 becomes 2 and 4
            // becomes 6, while 2 stays 2.
            if (isXmlChanged && (option & 2) != 2)
            {
                option += 2;
            }

            EnUserDefinedPurview userPurview = new EnUserDefinedPurview();
            userPurview.UserID = userID;
            userPurview.Code = code;
            // ClassXml is assigned only when option is exactly 2, so a combined value such as 6
            // leaves it unset.
            if (option == 2)
            {
                userPurview.ClassXml = classXml;
            }

            userPurview.IsMenu = isMenu;
            userPurview.AgentID = agentID;
            userPurview.Type = type;

            BizUserPurview.UpdateUserDefinedPurview(userPurview, option);

            // The cached permission is removed after the save, so the next check reads the new
            // setting.
            UserHandle.RemovePurview(userID, code);

            //记日志
            string menuCode;
            if (isMenu)
            {
                menuCode = code;
            }
            else
            {
                // A function code is its menu code followed by three characters. For example,
                // "ABC001" gives menu code "ABC".
                menuCode = code.Substring(0, code.Length - 3);
            }

            string menuName = BizSystemMenuLast.GetEntryByMenuCode(menuCode).MenuName;
            string title = "";

            // The wording depends on option: 0 means add, 4 means cancel, 2 means a class-range
            // change with the XML HTML-encoded, and any other value means a general change.
            switch (option)
            {
                case 0:
                    title = "增加 {0} 对《{1}({2})》的自定义使用权限";
                    break;
                case 4:
                    title = "取消 {0} 对《{1}({2})》的自定义使用权限";
                    break;
                case 2:
                    title = "修改 {0} 对《{1}({2})》的自定义使用权限的分类范围:<br /><pre>" + System.Web.HttpUtility.HtmlEncode(classXml) + "</pre>";
                    break;
                default:
                    title = "变更 {0} 对《{1}({2})》的自定义使用权限";
                    break;
            }
            // An empty "from" value logs under the group-manage category, otherwise under
            // person-manage. The arguments are the user name, the menu name and the code.
            Log.Instance.Add(Log.LogType.Database, string.IsNullOrEmpty(from) ? PurviewConst.PURVIEW_TO_GROUP_MANAGE : PurviewConst.PURVIEW_TO_PERSON_MANAGE,
                            string.Format(title, HRDataProvider.GetUserName(userID), menuName, code));
            

            return "操作成功";
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
