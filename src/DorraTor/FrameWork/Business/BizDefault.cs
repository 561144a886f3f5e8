using System;
using System.Data;
using System.Text;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 工作台：生成系统菜单的 HTML
    /// </summary>
    public static class BizDefault
    {
        /// <summary>
        /// 一个末级菜单的链接
        /// </summary>
        private static string CreateLink(DataRow dr)
        {
            string url = DorraTor.WebAdmin.SystemRootConfig.UrlTrans(dr["LinkUrl"].ToString());
            return string.Format("<li id=\"menu{0}\"><a href=\"{1}\" target=\"mf0\" title=\"{2}\" onclick=\"setLastClickMenu('{0}')\">{3}</a></li>",
                dr["MenuCode"], url, dr["MenuTip"], dr["MenuName"]);
        }

        /// <summary>
        /// 一级菜单及其下类型为 menuType 的末级菜单（dt 为用户在该系统下可访问的菜单与末级菜单；隐藏菜单 type 9 不显示）
        /// </summary>
        public static string CreateItem(DataRow dr, DataTable dt, string lastClickMenu1, string menuType)
        {
            string menuCode = dr["MenuCode"].ToString();
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<div class=\"{0}\" id=\"menu1{1}\" title=\"{2}\"><div class=\"menu1title\" onclick=\"showMenu1('{1}')\">{3}</div><ul>",
                menuCode == lastClickMenu1 ? "menu1 menu1on" : "menu1", menuCode, dr["MenuTip"], dr["MenuName"]);
            foreach (DataRow leaf in dt.Select(string.Format("MenuCode LIKE '{0}%' AND IsLastMenu=1", menuCode), "OrderNum"))
            {
                if (leaf["type"].ToString() == menuType) sb.Append(CreateLink(leaf));
            }
            sb.Append("</ul></div>");
            return sb.ToString();
        }

        /// <summary>
        /// 按子菜单加载的系统：一个子菜单项（点击后取其下的菜单）
        /// </summary>
        public static string CreateSystemSubMenuItem(DataRow dr, string menuType)
        {
            return string.Format("<div class=\"menu1\" id=\"menu1{0}\" title=\"{1}\"><div class=\"menu1title\" onclick=\"GetSubMenuConent('{0}','{2}')\">{3}</div><ul id=\"sub{0}\"></ul></div>",
                dr["MenuCode"], dr["MenuTip"], menuType, dr["MenuName"]);
        }

        /// <summary>
        /// 子菜单下用户可访问的、类型为 menuType 的末级菜单
        /// </summary>
        public static string CreateSubMenuSubItem(long userID, long agentUserID, string menuCode, string menuType)
        {
            StringBuilder sb = new StringBuilder();
            DataTable dt = DorraTor.WebAdmin.Purview.Instance.GetUserPurviewMenuAndLastByMenuCode(userID, agentUserID, menuCode.Substring(0, Math.Min(3, menuCode.Length)));
            foreach (DataRow leaf in dt.Select(string.Format("MenuCode LIKE '{0}%' AND IsLastMenu=1", menuCode.Replace("'", "''")), "OrderNum"))
            {
                if (leaf["type"].ToString() == menuType) sb.Append(CreateLink(leaf));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 记录用户最后进入的系统
        /// </summary>
        public static void setUserSystemHit(long userID, string systemCode)
        {
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr, string.Format(
                "IF EXISTS(SELECT 1 FROM EA_UserSystemConfig WHERE UserID={0}) UPDATE EA_UserSystemConfig SET LastSystemCode='{1}' WHERE UserID={0} ELSE INSERT INTO EA_UserSystemConfig(UserID,LastSystemCode) VALUES({0},'{1}')",
                userID, systemCode.Replace("'", "''")));
        }
    }
}
