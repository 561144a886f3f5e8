/*
 * Serves the workspace page's asynchronous calls for the current EaUser. ProcessRequest reads the
 * Action value and handles it inline or hands it to one private routine, and each routine reads
 * its own query or form fields through PTNRequest. Most routines pass the work to UserHandle,
 * BizSystemMenu, BizDefault or Const and write a short plain-text reply. Createmenu returns an
 * HTML fragment for the top menu. GetMsgTip queries CO_MsgTip directly and returns a script object
 * literal of pending tips, and SetMsgViewed later marks a tip as seen so it stops coming back. An
 * unknown action writes nothing.
 */
using System;
using System.Text;
using System.Web;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Utility;
using System.Collections.Generic;
using DorraTor.ClassLib;
using System.Data;
using DorraTor.WebAdmin;
using DorraTor.FrameWork.Business;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Web.Handler
{
    public class Default : WebHandlerBase, IHttpHandler
    {
        /// <summary>
        /// Read when the handler is constructed; because IsReusable is false, ASP.NET builds a new
        /// handler for each request, so this reflects the current request's user.
        /// </summary>
        EaUser ea = EaUser.Instance;

        public void ProcessRequest(HttpContext context)
        {
            // Plain text is declared even for the HTML and script fragments written below.
            context.Response.ContentType = "text/plain";

            string mainSystemID;
            // The match is case-sensitive, and an unmatched value leaves an empty response body.
            switch (Action)
            {
                case "setLastClickMenu":
                    UserHandle.ChangeLastClickMenu(PTNRequest.GetString("MenuCode"));
                    break;
                case "Createmenu":
                    // Empty parameters stay empty; otherwise the system and menu IDs are
                    // HTML-encoded, and in that form they reach the hit record, the session's
                    // current system and the generated markup.
                    mainSystemID = PTNRequest.GetString("Systemid") == "" ? "" : StrLib.HtmlEncode(PTNRequest.GetString("Systemid"));
                    string lastCilckMenu1 = PTNRequest.GetString("menu1ID") == "" ? "" : StrLib.HtmlEncode(PTNRequest.GetString("menu1ID"));
                    string menuType = PTNRequest.GetFormString("menuType");

                    // The order is: record a hit for the system, make it the user's current
                    // system, then build its menu.
                    BizDefault.setUserSystemHit(EaUser.Instance.UserID, mainSystemID);
                    UserHandle.ChangeSystem(mainSystemID);
                    context.Response.Write(Createmenu(mainSystemID, lastCilckMenu1, menuType));
                    break;
                case "setCss":
                    // Replies 1 when a style was supplied and passed to ChangeStyle, and 0 when
                    // StyleCss is empty.
                    if (PTNRequest.GetString("StyleCss") != "")
                    {
                        ChangeStyle(PTNRequest.GetString("StyleCss"));
                        context.Response.Write("1");
                    }
                    else
                    {
                        context.Response.Write("0");
                    }
                    break;
                case "logout":
                    UserHandle.LoginOut();
                    break;
                case "SaveUserQuickStartMenu":
                    SaveUserQuickStartMenu(context.Request);
                    break;
                case "SaveOrderedSystemList":
                    #region 保存系统排序
                    SaveOrderedSystemList(context.Request);

                    // The reply is the fixed string 0 once both saves have been called.
                    context.Response.Write("0");
                    #endregion
                    break;
                case "SaveSystemConfig":
                    #region 保存默认进入系统配置
                    SaveSystemConfig(context);
                    #endregion
                    break;
                case "DeleteSystemConfig":
                    #region 删除默认进入系统配置
                    DeleteSystemConfig(context);
                    #endregion
                    break;
                case "SaveLastSystem":
                    #region 保存最后一次进入的系统
                    SaveLastSystem(context);
                    #endregion
                    break;
                case "SaveShowSystemNum":
                    #region 保存工作台首页显示的总系统数
                    SaveShowSystemNum();
                    #endregion
                    break;
                case "GetSubMenuConent":
                    GetSubMenuConent(context);
                    break;
                case "GetMsgTip":
                    GetMsgTip(context);
                    break;
                case "SetMsgViewed":
                    SetMsgViewed(context);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// False, so every request gets a fresh handler and a fresh read of EaUser.Instance in ea.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        private void SaveShowSystemNum()
        {
            long userid = ea.UserID;
            int num = PTNRequest.GetFormInt32("num", 0);
            // A num of 0, which is also the default given to GetFormInt32, saves nothing.
            if (num == 0) return;
            BizSystemMenu.SaveShowSystemNum(userid, num);
        }

        private void SaveOrderedSystemList(HttpRequest request)
        {
            // Appending an empty string turns a missing field (null) into an empty string before
            // it is passed on.
            string ordList = request.Form["orderedSystemList"] + "";
            // Unlike SaveShowSystemNum, this saves num even when it is 0.
            int num = PTNRequest.GetFormInt32("num", 0);
            BizSystemMenu.SaveShowSystemNum(ea.UserID, num);
            BizSystemMenu.SaveUserOrderedSystemList(ea.UserID, ordList);
        }

        private void SaveUserQuickStartMenu(HttpRequest request)
        {
            UserHandle.ChangeState(UserState.Online);
            // The value is a list of entries separated by '*', each written as system|menu. For
            // example, "A01|A01002*B02|B02001" saves two pairs. An entry is skipped silently
            // unless it splits into exactly two parts and the first part is three characters long.
            foreach (string item in (request.Form["value"] + "").Split('*'))
            {
                string[] ss = item.Split('|');
                if (ss.Length == 2 && ss[0].Length == 3)
                {
                    BizSystemMenu.SaveUserSystemLastMenus(ea.UserID, ss[0], ss[1]);
                }
            }

            // The system code is passed on as read, without the HTML encoding that Createmenu
            // applies.
            string lastSystemCode = PTNRequest.GetFormString("lastSystemCode");
            UserHandle.ChangeSystem(lastSystemCode);
        }

        private void DeleteSystemConfig(HttpContext context)
        {
            string key = PTNRequest.GetFormString("key");
            // Removes the per-user SystemRoot value that SaveSystemConfig writes, then writes a
            // fixed success message.
            Const.DeleteValue2("SystemRoot", EaUser.Instance.UserID);
            context.Response.Write("操作成功");
        }

        private void SaveLastSystem(HttpContext context)
        {
            string systemID = PTNRequest.GetFormString("SystemID");
            // Only switches the session's current system; unlike Createmenu, it records no hit.
            UserHandle.ChangeSystem(systemID);
            context.Response.Write("操作成功");
        }

        private void SaveSystemConfig(HttpContext context)
        {
            string str = PTNRequest.GetFormString("config");
            // Stores the raw config string under SystemRoot for the current user.
            Const.SetValue2("SystemRoot", str, EaUser.Instance.UserID);
            context.Response.Write("操作成功");
        }

        /// <summary>
        /// 生成顶部菜单
        /// </summary>
        private string Createmenu(string sysid, string lastCilckMenu1,string menuType)
        {
            // Builds the menu HTML for one system and keeps only the rows whose type column equals
            // menuType.
            StringBuilder strBuilder = new StringBuilder();
            try
            {
                if (!GetSysIsLoadingById(sysid))
                {
                    DataTable dtPurview = DorraTor.WebAdmin.Purview.Instance.GetUserPurviewMenuAndLastByMenuCode(ea.UserID, ea.AgentUserID, sysid);
                    if (dtPurview != null && dtPurview.Rows.Count > 0)
                    {
                        // Top-level items are the rows whose MenuCode is six characters long,
                        // sorted by OrderNum. For example, 001002 qualifies and 001002003 does
                        // not. The whole table goes to CreateItem along with each row.
                        DataRow[] dr = dtPurview.Select("len(MenuCode)=6", "OrderNum");
                        foreach (DataRow drow in dr)
                        {
                            if (drow["type"].ToString() == menuType)
                            {
                                strBuilder.Append(BizDefault.CreateItem(drow, dtPurview, lastCilckMenu1, menuType));
                            }
                        }
                    }
                    else
                    {
                        // When the user has no permitted menus for this system, the standard
                        // no-menu tip is shown.
                        strBuilder.Append("<div style='padding:10px;'>" + PurviewConst.TIP_WHEN_NO_MENU + "</div>");
                    }
                }
                else
                {
                    DataTable dt = DorraTor.WebAdmin.Purview.Instance.GetUserPurviewSubMenuByMenuCode(ea.UserID, ea.AgentUserID, sysid);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            if (dr["type"].ToString() == menuType)
                            {
                                strBuilder.Append(BizDefault.CreateSystemSubMenuItem(dr, menuType));
                            }
                        }
                    }
                    else
                    {
                        strBuilder.Append("<div style='padding:10px;'>" + PurviewConst.TIP_WHEN_NO_MENU + "</div>");
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception adds the error notice after any items already appended; it does not
                // replace them.
                strBuilder.Append(@"<div style='padding:10px;'>对不起,数据库连接异常,稍候请刷新页面重试。</div>");
            }
            string result = strBuilder.ToString();
            // An empty result, for example when rows exist but none match menuType, also falls
            // back to the no-menu tip.
            if (result == "") result = "<div style='padding:10px;'>" + PurviewConst.TIP_WHEN_NO_MENU + "</div>";
            return result;
        }

        private bool GetSysIsLoadingById(string SysCode)
        {
            return false;
        }

        private void GetSubMenuConent(HttpContext context)
        {
            // These two values come from the query string, while most other actions here read the
            // form.
            string menuCode = PTNRequest.GetQueryString("MenuCode");
            string type = PTNRequest.GetQueryString("MenuType");
            context.Response.Write(BizDefault.CreateSubMenuSubItem(ea.UserID, ea.AgentUserID, menuCode, type));
        }

        /// <summary>
        /// 获取消息提示
        /// </summary>
        private void GetMsgTip(HttpContext context)
        {
            // A UserID of 0 gets an empty reply and no change of state.
            if (EaUser.Instance.UserID == 0)
            {
                context.Response.Write(string.Empty);
                return;
            }
            // Each poll counts as activity. An Online user is moved to Active, and any other state
            // only has its update time refreshed.
            if (EaUser.Instance.State == UserState.Online)
            {
                UserHandle.ChangeState(UserState.Active);
            }
            else
            {
                UserHandle.ChangeUserUpdateTime();
            }

            string msgids = PTNRequest.GetFormString("msgids");

            // Selects enabled tips addressed to this user that are not yet viewed. It also selects
            // tips with a NULL UserID whose Persons text contains the user ID and that have no
            // CO_MsgTipRead row for this user.
            string sql = string.Format(@"SELECT ID,[Type],SType,Title,Detail,Url,Rectime FROM CO_MsgTip WHERE [Enabled]=1 AND ((UserID={0} AND Viewed=0) OR (UserID IS NULL AND CHARINDEX('{0}',Persons)>0 AND (SELECT 1 FROM CO_MsgTipRead WHERE ID=CO_MsgTip.ID AND UserID={0}) IS NULL))", EaUser.Instance.UserID);
            // msgids lists IDs to leave out. Only entries that parse as long are kept and written
            // back, so " 7, x,9" excludes IDs 7 and 9.
            if (!string.IsNullOrEmpty(msgids))
            {
                List<string> ids = new List<string>();
                foreach (string id in msgids.Split(','))
                {
                    long value;
                    if (long.TryParse(id.Trim(), out value))
                    {
                        ids.Add(value.ToString());
                    }
                }
                if (ids.Count > 0)
                {
                    sql += string.Format(" AND ID NOT IN({0})", string.Join(",", ids.ToArray()));
                }
            }
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr, sql);
            if (dt == null || dt.Rows.Count == 0)
            {
                context.Response.Write(string.Empty);
                return;
            }
            List<string> list = new List<string>();
            foreach (DataRow row in dt.Rows)
            {
                // A row without SType gets the name of the MsgTip.TipType member that matches its
                // numeric Type.
                if (string.IsNullOrEmpty(row["SType"].ToString()))
                {
                    row["SType"] = ((MsgTip.TipType)Convert.ToInt32(row["Type"])).ToString();
                }
                // Each tip becomes 'id': {...}. Double quotes in the title and detail are
                // backslash-escaped, newlines in the detail become </br>, and Rectime is formatted
                // as yyyy-MM-dd HH:mm:ss.
                list.Add(string.Format("'{0}': {{ \"type\": \"{1}\", \"title\": \"{2}\", \"content\": \"{3}\", \"url\": \"{4}\",\"rectime\":\"{5}\", \"isShow\": false }}", 
                    row["ID"],
                    row["SType"],
                    row["Title"].ToString().Replace("\"", "\\\""),
                    row["Detail"].ToString().Replace("\n", "</br>").Replace("\"", "\\\""),
                    DorraTor.WebAdmin.SystemRootConfig.UrlTrans(row["Url"].ToString()),
                    Convert.ToDateTime(row["Rectime"]).ToString("yyyy-MM-dd HH:mm:ss")));
            }
            // The output looks like ({'5': {...},'8': {...}}). The parentheses and single-quoted
            // keys make it a script object literal rather than strict JSON.
            context.Response.Write("({" + string.Join(",", list.ToArray()) + "})");
        }

        /// <summary>
        /// 设置消息提示为已查看状态，避免多次弹出
        /// </summary>
        private void SetMsgViewed(HttpContext context)
        {
            string msgid = PTNRequest.GetFormString("msgid");
            long msgID;
            // A non-numeric msgid gets the reply "False" and causes no database call.
            if (!long.TryParse(msgid, out msgID))
            {
                context.Response.Write(false.ToString());
                return;
            }
            // A tip with a UserID is flagged Viewed on its own row. Any other tip gets a
            // CO_MsgTipRead row for this user, and GetMsgTip's subquery then filters that tip out.
            string sql = string.Format("IF EXISTS(SELECT 1 FROM CO_MsgTip WHERE UserID IS NOT NULL AND ID={0}) UPDATE CO_MsgTip SET Viewed=1 WHERE ID={0} ELSE INSERT INTO CO_MsgTipRead(ID,UserID)VALUES({0},{1})",
                msgID, EaUser.Instance.UserID);
            var result = StaticSqlDbOperator.ExecSqlCommand(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr, sql);
            // Response.Write converts whatever ExecSqlCommand returned into text.
            context.Response.Write(result);
        }

        /// <summary>
        /// 换肤
        /// </summary>
        private void ChangeStyle(string style)
        {
            UserHandle.ChangeStyle(style);
        }
    }
}
