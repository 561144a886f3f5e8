/*
 * Shows and changes the menu permissions of one user. The Search action looks up the target user,
 * loads the menu list, the group-inherited grants and the user's custom grants, and renders them
 * as nested HTML. Each block is a top-level menu with a checkbox for every direct child. Menu
 * codes in that markup pass through Tools.Encode with "ugm" and the operator's own ID.
 * ChangeUserGrant runs the posted code back through Tools.EncodeOrDecode with the same arguments
 * before calling the business layer. It replies "result$opType$opResult" and writes a log entry
 * when the change succeeds. Every response is marked non-cacheable and ended explicitly.
 */
using DorraTor.EaLogin;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using Partner.Util.Generic;
using DorraTor.WebAdmin;
using System.Text;
using System.Web;
using DorraTor.FrameWork.Web;

namespace DorraTor.FrameWork.Web.Handler.Purview
{
    public class UserGrant : WebHandlerBase, IHttpHandler
    {
        /// <summary>
        /// This is the logged-in operator's ID, captured at construction and used only as an
        /// argument to the menu-code encoding; the user being edited comes from the form field
        /// UserID.
        /// </summary>
        private string userID = EaUser.Instance.UserID.ToString();
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Buffer = true;
            context.Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
            context.Response.AddHeader("pragma", "no-cache");
            context.Response.AddHeader("cache-control", "");
            context.Response.CacheControl = "no-cache";

            switch (Action)
            {
                case "Search":
                    context.Response.Write(GetUserMenuGrant());
                    break;
                case "ChangeUserGrant":
                    context.Response.Write(ChangeUserGrant());
                    break;
                default:
                    break;
            }

            // Ends the response after writing; in ASP.NET this stops the rest of the request
            // pipeline.
            context.Response.End();
        }

        public string GetUserMenuGrant()
        {
            long userId = PTNRequest.GetFormInt64("UserID");
            HRDataProvider.UserInfo userInfo = HRDataProvider.GetUserInfoByUserID(userId);
            // An unknown user gets a plain error message instead of the HTML tree.
            if (userInfo == null)
            {
                return "用户账号输入有误，请重新输入！";
            }

            EntityList<EnSystemMenu> menuList = BizSystemMenu.GetFirstMenuList();
            EntityList<EnGroupMenuGrant> inheritGrant = BizGroupMenuGrant.GetUserInheritGrantPurview(userId);
            EntityList<EnMenuGrant> customGrant = BizMenuGrant.GetUserCustomGrantPurview(userId);


            return getSystemItem(menuList, customGrant, inheritGrant);
        }

        /// <summary>
        /// 获取系统集合
        /// </summary>
        private string getSystemItem(EntityList<EnSystemMenu> menuList, EntityList<EnMenuGrant> customGrant, EntityList<EnGroupMenuGrant> inheritGrant)
        {
            StringBuilder sb = new StringBuilder();
            // Checked once and passed down; without this permission every checkbox is rendered
            // disabled.
            bool isHaveAdminPurview = CheckPurview(PurviewConst.PURVIEW_USER_GRANT_MANAGE_MANAGE);
            sb.Append("<div style=\"height: 100%; overflow: auto\">");

            foreach (EnSystemMenu item in menuList)
            {
                // Only codes of exactly three characters start a top-level block, e.g. "001";
                // their children are found through ParentCode in getMenuItem.
                if (item.MenuCode.Length == 3)
                {
                    // The outer div stays open until the child items have been appended.
                    sb.AppendFormat("<div id=\"menu_{0}\"><div class=\"systemOpenLevel\" onclick=\"ChangePucker('{0}')\">{1}</div>", Tools.Encode(item.MenuCode, "ugm", this.userID), item.MenuName);
                    sb.Append(getMenuItem(menuList, customGrant, inheritGrant, item.MenuCode, isHaveAdminPurview));
                    sb.Append("</div>");
                }
            }

            sb.Append("</div>");
            return sb.ToString();
        }

        /// <summary>
        /// 获取菜单
        /// </summary>
        private string getMenuItem(EntityList<EnSystemMenu> menuList, EntityList<EnMenuGrant> customGrant, EntityList<EnGroupMenuGrant> inheritGrant, string parentCode, bool isHaveAdminPurview)
        {
            StringBuilder sb = new StringBuilder();
            // Renders only direct children whose ParentCode equals parentCode, so the tree is one
            // level deep under each top-level menu.
            sb.AppendFormat("<div id=\"parent_{0}\">", Tools.Encode(parentCode, "ugm", this.userID));

            foreach (EnSystemMenu item in menuList)
            {
                string menuCode = Tools.Encode(item.MenuCode, "ugm", this.userID);
                if (item.ParentCode == parentCode)
                {
                    sb.AppendFormat("<div id=\"menu_{0}\" class=\"menuLevel\">", menuCode);

                    bool isCheck = false;//是否选中
                    int isCustom = 0;//是否自定义
                    int isInherit = 0;//是否继承
                    // A custom grant decides the box: Type 1 checks it, any other Type leaves it
                    // unchecked.
                    foreach (EnMenuGrant customItem in customGrant)
                    {
                        if (customItem.MenuCode == item.MenuCode)
                        {
                            isCheck = customItem.Type == 1 ? true : false;
                            isCustom = 1;
                            break;
                        }
                    }

                    foreach (EnGroupMenuGrant inheritItem in inheritGrant)
                    {
                        if (inheritItem.MenuCode == item.MenuCode)
                        {
                            // An inherited grant checks the box only when there is no custom
                            // grant. For example, custom Type 0 plus an inherited grant renders
                            // unchecked with Custom=1 and Inherit=1.
                            isCheck = (isCustom == 1) ? isCheck : true;
                            isInherit = 1;
                            break;
                        }
                    }

                    // Custom and Inherit are written as 0 or 1 so the client ChangeGrant handler
                    // can read how the current state arose.
                    sb.AppendFormat("<input id=\"menuCK_{0}\" name=\"menuList\" MenuCode=\"{0}\" Custom=\"{1}\" Inherit=\"{2}\" onclick=\"ChangeGrant(this)\" type=\"checkbox\" {3} {4} />", menuCode, isCustom, isInherit, isCheck ? "checked=\"checked\"" : "", (isHaveAdminPurview == true ? "" : "disabled=\"disabled\""));
                    // Label colour follows the same precedence: magenta for custom, blue for
                    // inherited only, black for neither.
                    sb.AppendFormat("<label for=\"menuCK_{0}\" style=\"color: {2}\">{1}</label>", menuCode, item.MenuName, isCustom == 1 ? "#F43EF8" : (isInherit == 1 ? "#0086E3" : "black"));

                    sb.Append("</div>");
                }
            }

            sb.Append("</div>");
            return sb.ToString();
        }

        /// <summary>
        /// 变更用户授权
        /// </summary>
        /// <returns>操作状态码+$+操作类型码+$+操作结果</returns>
        public string ChangeUserGrant()
        {
            //验证是否有管理人员可授权范围的权限
            if (!CheckPurview(PurviewConst.PURVIEW_USER_GRANT_MANAGE_MANAGE))
            {
                SetErrorMsg("您没有人员可授权管理的权限，请联系管理人员开通 *^_^*");
            }

            int result = 0;//返回结果的状态码 
            long userID = PTNRequest.GetFormInt64("UserID");
            string menuCode = PTNRequest.GetFormString("MenuCode");
            // The posted code is rewritten in place, so it must have been rendered for the same
            // operator ID.
            Tools.EncodeOrDecode(false, "ugm", ref menuCode, this.userID);
            int opType = 0;//对权限的操作 
            int opResult = 0;//操作结果 -1：未知错误， 0：失败， 1：成功 
            // The business call fills opType and opResult by ref; only result 1 leads to logging.
            result = BizMenuGrant.ChangeUserGrant(userID, menuCode, ref opType, ref opResult);
            string xmlStr;
            if (result == 1)
            {
                //记日志
                string title = string.Empty;
                string userName = HRDataProvider.GetUserName(userID);

                EnSystemMenu menu = BizSystemMenu.GetEntryByMenuCode(menuCode);
                string systemMenu = string.Format("{0}({1})", menu.MenuName, menuCode);

                // opType 0 means a custom deny was added, 1 a custom allow, and 9 a custom grant
                // removed; any other value logs an empty title.
                switch (opType)
                {
                    case 0:
                        title = string.Format("添加用户 {0} 对《{1}》菜单的自定义拒绝授权权限", userName, systemMenu);
                        break;
                    case 1:
                        title = string.Format("添加用户 {0} 对《{1}》菜单的自定义可授权权限", userName, systemMenu);
                        break;
                    case 9:
                        title = string.Format("删除用户 {0} 对《{1}》菜单的自定义授权权限", userName, systemMenu);
                        break;
                    default:
                        break;
                }
                Log.Instance.Add(Log.LogType.Database, PurviewConst.PURVIEW_USER_GRANT_MANAGE_MANAGE, title);
            }
            // For example, a successful custom allow would reply "1$1$1" if opResult is 1.
            xmlStr = result + "$" + opType + "$" + opResult;
            return xmlStr;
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
