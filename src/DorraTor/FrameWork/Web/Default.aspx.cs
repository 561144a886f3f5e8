/*
 * Code-behind for the framework's main page. On load it checks that the request arrived on the
 * company's configured domain. It then works out which system to show, from the SystemCode query
 * value, an allowed initUrl, or the user's stored system, falling back to "EAF" if the user lacks
 * rights to it. Finally it writes HTML strings into server controls: the system switch bar with
 * its overflow and exit dropdowns, the menu of the current system, the user label and the style
 * picker. Page_Load stores the chosen system code in iNowSysCode before calling GetSystemMenu,
 * which reads it to mark the current system.
 */
using System;
using System.Text;
using DorraTor.FrameWork.Utility;
using DorraTor.WebAdmin;
using DorraTor.FrameWork.Business;
using QUALARA;
using DorraTor.ClassLib;
using DorraTor.EaLogin;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using DorraTor.FrameWork.Entity;

namespace DorraTor.FrameWork.Web
{
    /// <summary>
    /// Implements IRequiresSessionState so that session data is available to the page while the
    /// per-user state behind EaUser.Instance is read.
    /// </summary>
    public class Default : PageBase, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// EA用户
        /// </summary>
        EaUser ea = EaUser.Instance;
        /// <summary>
        /// 快速菜单
        /// </summary>
        protected StringBuilder UserQuickStartMenu = new StringBuilder();

        /// <summary>
        /// Hides the base Profile member and returns the request context's profile cast to
        /// DefaultProfile.
        /// </summary>
        new protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return (System.Web.Profile.DefaultProfile)this.Context.Profile;
            }
        }
        /// <summary>
        /// Hides the base member and returns the application instance taken from the current
        /// HttpContext.
        /// </summary>
        protected new System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            /*判断域名*/
            string domain = CorpCache.Get0(ea.CorpID).domainname;
            if (!string.IsNullOrEmpty(domain)
                && domain.ToLower().IndexOf(Request.Url.Authority.ToLower()) == -1)//域名不匹配
            {
                //访问当前域名
                string pass1 = QUALARA.Components.Database.StaticSqlDbOperator.ExecuteScalarForNotNull(string.Format("SELECT Password FROM EA_User WHERE userid={0}", ea.UserID));
                // The second argument true ends the response, so nothing below runs after this
                // redirect.
                Response.Redirect(string.Format("{0}/Auto_Login.aspx?user={1}&pass={2}&t=1", DorraTor.FrameWork.Utility.CorpCache.Get0(ea.CorpID).domainname, ea.UserID, pass1), true);
            }
            else
            {
                //站点标题头
                banner_text.InnerHtml = "&nbsp;" + DorraTor.FrameWork.Utility.CorpCache.Get(ea.CorpID).Name;
            }


            string systemCode = Request.QueryString["SystemCode"];
            // Only a missing SystemCode falls back to the user's stored system. An empty value
            // leaves NowSystemID empty, and the three-character check below then falls back to
            // "EAF".
            NowSystemID = systemCode == null ? ea.NowSystemID : systemCode;//默认显示的系统.在没有配置个人首页时显示.
            // initUrl is only honoured when no SystemCode was given.
            if (string.IsNullOrEmpty(systemCode))
            {
                //initUrl
                string initUrl =
                    PTNRequest.GetQueryString("initUrl") == "" ? "" : Server.UrlDecode(PTNRequest.GetQueryString("initUrl")).Replace("&amp;", "&");
                Uri initUri;
                // initUrl is resolved against the current request URL, so a relative path such as
                // "/a/b.aspx" takes this site's host and passes. Absolute URLs must use http or
                // https and point to a host accepted by IsSystemHost.
                if (initUrl != "" && !(Uri.TryCreate(Request.Url, initUrl, out initUri)
                    && (initUri.Scheme == Uri.UriSchemeHttp || initUri.Scheme == Uri.UriSchemeHttps)
                    && IsSystemHost(initUri.Host)))
                {
                    initUrl = "";//只允许本站点与系统根地址的主机
                }
                if (initUrl != "")
                {
                    NameValueCollection c = Request.QueryString;
                    // Copies every other query value onto initUrl. For example, initUrl "a.aspx"
                    // with an extra query value id=5 becomes "a.aspx?id=5", and a second value is
                    // joined with "&".
                    foreach (string k in c.Keys)
                    {
                        if (k != "initUrl")
                        {
                            initUrl += initUrl.IndexOf("?") > 0 ? "&" : "?";
                            initUrl += (k + "=" + c[k]);
                        }
                    }
                    mf0.Attributes["src"] = initUrl;//传进去的url
                    string urlbak = initUrl;
                    // Strips the query string so that only the path is matched against menu URLs.
                    if (initUrl.IndexOf("?") > -1)
                    {
                        urlbak = initUrl.Substring(0, initUrl.IndexOf("?"));
                    }

                    // MatchLastMenu also sets menuNameFromInitUrl through its out parameter.
                    // Trailing slashes are trimmed before matching.
                    string lastmenu = Tools.MatchLastMenu(urlbak.TrimEnd(new char[] { '/' }), out menuNameFromInitUrl);
                    // Menu codes nest by prefix: the first three characters are the system code
                    // and the first six are the top-level menu code that Createmenu lists.
                    if (lastmenu.Length > 3)
                    {
                        NowSystemID = lastmenu.Substring(0, 3);
                        sixNumSystemCodeFromInitUrl = lastmenu.Substring(0, 6);
                    }
                }
            }

            //NowSystemID接受系统编号.
            List<EnSystemMenu> menuList = BizSystemMenu.GetFirstMenuList();//当前登录用户所属系统权限
            #region 增加了判断如果用户没有存储的系统，将上次点击的第一个系统取出来展现

            bool tag = false;
            // Only a three-character code can name a system, so any other value fails this test.
            if (NowSystemID.Length == 3)
            {
                foreach (EnSystemMenu item in menuList)
                {
                    if (item.MenuCode == NowSystemID)
                    {
                        tag = true;
                        break;
                    }
                }
            }
            //判断该用户是否有系统权限，没有则切换到默认系统
            if (!tag)
            {
                // The fallback system is saved through UserHandle.ChangeSystem so it also becomes
                // the user's stored system.
                NowSystemID = "EAF";
                UserHandle.ChangeSystem(NowSystemID);
            }
            #endregion
            menuList.Clear();//释放存储用户的系统列表
            // iNowSysCode must be set before GetSystemMenu runs, because that method reads it to
            // choose the highlighted system.
            helpcode.Value = NowSystemID.ToString();
            iNowSysCode.Value = NowSystemID.ToString();
            systemMenu.InnerHtml = GetSystemMenu();
            // An empty last-click value is passed, so no menu item is marked as last clicked.
            MenuList.InnerHtml = Createmenu(NowSystemID.ToString(), "");//初始化上次点击的菜单输入框
            //当为环境配置的超级管理模式时，显示连接配置入口
            string connstr = "";
            // The connection setup link appears only for company 0 when the run mode is developer
            // mode.
            if (ea.CorpID == 0 && Const.Run == Const.RunType.DevelopersMode)
            {
                connstr = "&nbsp;<a title=\"连接配置\" href=\"\" onclick=\"SetSystemRootConfig();return false;\">[连接配置]</a>";
            }

            UserInfoView.InnerHtml = LoginInfo() + connstr;
            CssSelect.InnerHtml = GetCssBar();
        }

        #region 系统切换菜单
        /// <summary>
        /// Builds the top system bar. The first showNum systems, in the user's order, become inline
        /// buttons, and any further systems go into a hidden "更多" dropdown. An exit button with
        /// switch-user and logout items is always appended. It also fills UserQuickStartMenu with
        /// one script object entry per system.
        /// </summary>
        private string GetSystemMenu()
        {
            StringBuilder sbAll = new StringBuilder();
            StringBuilder sbOther = new StringBuilder();

            // This first list is used only to fill the quick start entries. SysAll is then
            // replaced by the ordered list.
            List<EnSystemMenu> SysAll = BizSystemMenu.GetUserList(ea.UserID);
            //写入快速启动菜单
            foreach (EnSystemMenu sysItem in SysAll)
            {
                string menuCode = sysItem.MenuCode;
                string lastRecord = sysItem.LastMenuCode;
                if (string.IsNullOrEmpty(lastRecord))
                {
                    lastRecord = "/";
                }
                // A trailing "/" is added so the split always yields at least two parts.
                // "EAF001/EAF002" becomes "EAF001/EAF002/", giving commonMenu 'EAF001' and
                // adminMenu 'EAF002'. An empty value becomes "//", giving two empty strings.
                // "EAF001" becomes "EAF001/", giving 'EAF001' and an empty adminMenu.
                lastRecord += "/";
                string[] lastRecordArray = lastRecord.Split('/');
                // Each entry has the form "_EAF:{ commonMenu:'…',adminMenu:'…'  }," followed by a
                // newline.
                UserQuickStartMenu.AppendFormat("_{0}:{{ commonMenu:'{1}',adminMenu:'{2}'  }},{3}", menuCode, lastRecordArray[0], lastRecordArray[1], Environment.NewLine);//快速启动菜单
            }

            SysAll = Tools.GetOrderedSystemList(BizSystemMenu.GetUserOrderedSystemList(ea.UserID), ea.CorpID);
            string lastClickMenu = ea.LastClickMenu;

            //获得当前系统，并且标记首要系统为当前系统
            string mesCode = "";
            // The value that Page_Load put in iNowSysCode takes priority over the stored system.
            if (iNowSysCode.Value != "")
                mesCode = iNowSysCode.Value;
            else
                mesCode = ea.NowSystemID.ToString();

            //返回的数量
            int SysAllCount = SysAll.Count;

            int showNum = BizSystemMenu.GetUserDefaultShowSystemNum(ea.UserID);

            // showSysNum is the smaller of showNum and the system count. The "更多" block is emitted
            // only when systems remain beyond it.
            int showSysNum = SysAll.Count > showNum ? showNum : SysAll.Count;

            //不足定制显示的数量时，不够的部分包含铺底
            if (SysAllCount < showNum)
            {
                // Pads the bar with 72px spacer divs. For example, showNum 8 with 5 systems adds 3
                // spacers.
                for (int i = 0; i < showNum - SysAllCount; i++)
                {
                    sbAll.Append("<div style=\"float:left;width:72px;\">&nbsp;</div>");
                }
            }
            if (SysAllCount > 0)
            {
                int showCount = 0; int otherCount = 0;
                string myclass = "";
                foreach (EnSystemMenu item in SysAll)
                {
                    //替换首要显示系统中的样式
                    if (mesCode == item.MenuCode)
                    {
                        // Only the system that matches mesCode gets the highlighted class, and its
                        // name, cut to eight characters, goes into menuTitle.
                        myclass = "sysbg2";
                        //缩减名字长度	
                        menuTitle.InnerHtml = getSubSystemNameShow3(item.MenuName);
                    }
                    else
                        myclass = "sysbg1";
                    string menuCode = item.MenuCode;
                    string LinkUrl = DorraTor.WebAdmin.SystemRootConfig.UrlTrans(item.LinkUrl);
                    // otherCount is incremented for every item and showCount stays 0, so the first
                    // showNum items take this branch and the rest go to the dropdown.
                    if (otherCount + showCount < showNum)
                    {
                        // bOther="0" marks inline buttons and bOther="1" marks dropdown items. The
                        // dir attribute carries the translated link URL for the client script.
                        sbAll.Append("<div onmouseover=\"Mov(1,'system" + menuCode + "')\" onmouseout=\"Mot('system" + menuCode + "')\" class='" + myclass + "' dir='" + StrLib.HtmlDecode(LinkUrl) + "' title='" + item.MenuTip + "' onclick=\"Createmenu('" + menuCode + "')\" id='system" + menuCode + "' bOther=\"0\">" + getSubSystemNameShow(StrLib.HtmlDecode(item.MenuName)) + "</div>");
                        ++otherCount;
                    }
                    else
                    {
                        sbOther.Append("<div class=\"item\" onclick=\"Createmenu2('" + item.MenuCode + "');document.getElementById('hiddenSys').style.display = 'none';\" title='" + item.MenuName + "' id='system" + item.MenuCode + "' dir='" + StrLib.HtmlDecode(LinkUrl) + "' bOther=\"1\">" + getSubSystemNameShow2(item.MenuName) + "</div>");
                        sbOther.Append("<div class=\"separation\"></div>");
                        ++otherCount;
                    }

                }//end foreach
                // LastClickMenu is written only when the user has at least one system.
                LastClickMenu.Value = lastClickMenu;
            }
            //多出的区域显示
            if (showSysNum < SysAllCount)
            {
                sbAll.Append("<div title='更多系统' onmouseover=\"this.className='sysbg2';showHiddenSys(this, 1);\" onmouseout=\"this.className='sysbg1';showHiddenSys(this, 2);\" class='sysbg1' id='sysbgOtherBtn'>更多</div>");
                sbAll.Append("<div id='hiddenSys' onmouseover=\"this.style.display = 'block';\" onmouseout=\"this.style.display = 'none';\" style='display:none;'><div class=\"main\">");
                sbAll.Append(sbOther.ToString());//插入多出的部分列表
                sbAll.Append("<div onclick=\"SetMenu();\" class=\"important\">我的菜单配置</div>");//我的菜单配置列表
                sbAll.Append("</div></div>");
            }
            //退出系统
            sbAll.Append("<div title='退出系统' id='sysbgExitBtn' onmouseover=\"this.className='sysbg2';showHiddenExit(this, 1);\" onmouseout=\"this.className='sysbg1';showHiddenExit(this, 2);\" onclick=\"OpenLogoutWin('" + ea.UserName + "');\" class='sysbg1'>退出</div>");
            sbAll.Append("<div id='hiddenExit' onmouseover=\"this.style.display = 'block';\" onmouseout=\"this.style.display = 'none';\" style='display:none;'><div class=\"main\">");
            sbAll.Append("<div onmouseover=\"OverExitItem(this,'over');\" onmouseout=\"OverExitItem(this,'out');\" class=\"item1\" title=\"切换其他用户登录\" onclick=\"location.href='Login.aspx?action=change'\">切换用户</div>");//切换用户列表
            //使用户注销.
            sbAll.Append("<div onmouseover=\"OverExitItem(this,'over');\" onmouseout=\"OverExitItem(this,'out');\" title=\"" + string.Format("退出在所有机子上的登录状态", ea.UserName) + "\" onclick=\"document.getElementById('hiddenExit').style.display = 'none';OpenLogoutWin('" + ea.UserName + "');\" class='item2'>注销登录</div>");
            sbAll.Append("</div></div>");
            sbAll.Append("<br clear='both'/>");
            return sbAll.ToString();
        }

        #endregion

        /// <summary>
        /// 生成系统的菜单
        /// </summary>
        /// <param name="sysid"></param>
        /// <returns></returns>
        private string Createmenu(string sysid, string lastCilckMenu1)
        {
            StringBuilder strContent = new StringBuilder();
            string mtype = "0";
            // If GetSysIsLoadingById reports layered display, the sub-menu query and its item
            // builder are used instead of the top-level menu list.
            if (!GetSysIsLoadingById(NowSystemID.ToString()))
            {
                DataTable dt;
                dt = DorraTor.WebAdmin.Purview.Instance.GetUserPurviewMenuAndLastByMenuCode(ea.UserID, ea.AgentUserID, sysid);
                DataView dv = dt.DefaultView;
                dv.Sort = "OrderNum";
                dt = dv.Table;
                if (dt != null)
                {
                    // Keeps only six-character codes, which are the top-level menus of the system,
                    // ordered by OrderNum. BizDefault.CreateItem receives the whole table, along
                    // with each row.
                    DataRow[] drf = dt.Select("len(MenuCode)=6", "OrderNum");
                    foreach (DataRow dr in drf)
                    {
                        // Only rows whose type is "0" are rendered.
                        if (dr["type"].ToString() == mtype)
                        {
                            strContent.Append(BizDefault.CreateItem(dr, dt, lastCilckMenu1, mtype));
                        }
                    }
                }
                else if (dt.Rows.Count <= 0)
                {
                    strContent.Append("<div style='padding:10px;'>对不起,在该系统下您没有可访问的菜单。</div>");
                }
            }
            else
            {
                DataTable dt;
                dt = DorraTor.WebAdmin.Purview.Instance.GetUserPurviewSubMenuByMenuCode(ea.UserID, ea.AgentUserID, sysid);
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (dr["type"].ToString() == mtype)
                        {
                            strContent.Append(BizDefault.CreateSystemSubMenuItem(dr, mtype));
                        }
                    }
                }
                else
                {
                    strContent.Append("<div style='padding:10px;'>对不起,在该系统下您没有可访问的菜单。</div>");
                }
            }

            string showValue = strContent.ToString();
            // If no item was produced, whether from an empty result or because every row was
            // filtered out, the PurviewConst message is shown instead.
            if (showValue == "")
            {
                showValue = "<div style='padding:10px;'>" + PurviewConst.TIP_WHEN_NO_MENU + "</div>";
            }

            return showValue;
        }

        /// <summary>
        /// 根据系统编号获得系统名称
        /// </summary>
        /// <param name="SysCode"></param>
        /// <returns></returns>
        private string GetSysNameById(string SysCode)
        {
            // Returns "" when no menu entry exists for the code.
            EnSystemMenu entry = BizSystemMenu.GetEntryByMenuCode(SysCode);
            if (entry != null)
            {
                return entry.MenuName;
            }
            return "";
        }
        /// <summary>
        /// 根据系统编号获得是否分层显示菜单
        /// </summary>
        /// <param name="SysCode"></param>
        /// <returns>true,显示分层菜单</returns>
        private bool GetSysIsLoadingById(string SysCode)
        {
            // Returns false for every system code, so Createmenu uses the top-level menu query.
            return false;
        }

        /// <summary>
        /// 登录用户信息
        /// </summary>
        /// <returns></returns>
        private string LoginInfo()
        {
            string str = "<span onclick=\"EditLang(this,'Default_当前用户')\">当前用户:</span>";
            str += "<b>" + getCurrentUserInof() + "</b>";
            return str;
        }
        /// <summary>
        /// 首页系统管理列中展现出和菜单列中展现出当前登录用户的方法。
        /// </summary>
        /// <returns></returns>
        private string getCurrentUserInof()
        {
            // Falls back to the account name when the display name is null or empty.
            if (!string.IsNullOrEmpty(ea.UserName))
            {
                return ea.UserName;
            }
            //如果没有用户名则返回账号信息
            return ea.Account;
        }


        /// <summary>
        /// The three swatches call setCss with style4, style1 or style2. Hovering shows a preview
        /// through showThumbnail.
        /// </summary>
        private string GetCssBar()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<span style=\"float:left;\" onclick=\"EditLang(this,'Default_风格选择')\">风格选择:</span>");
            sb.Append("<span onmouseover=\"showThumbnail(this,'style4');\" onmouseout=\"hideThumbnail('style4');\" class='Astyle' title='开心' style='color:#A7641E;border:1px solid #925b21;background-color:#fff;margin-right:3px;float:left;' onclick=\"setCss('style4')\"><div style='width:8px;height:8px;background:#a7641e;'></div></span>");
            sb.Append("<span onmouseover=\"showThumbnail(this,'style1');\" onmouseout=\"hideThumbnail('style1');\" class='Astyle' title='幻灵' style='color:#A7641E;border:1px solid #e99206;background-color:#fff;margin-right:3px;float:left;' onclick=\"setCss('style1')\"><div style='width:8px;height:8px;background:#FFA20C;'></div></span>");
            sb.Append("<span onmouseover=\"showThumbnail(this,'style2');\" onmouseout=\"hideThumbnail('style2');\" class='Astyle' title='蓝色蓝色' style='color:#376F8D;border:1px solid #365f75;background-color:#fff;margin-right:3px;float:left;' onclick=\"setCss('style2')\"><div style='width:8px;height:8px;background:#376F8D;'></div></span>");
            return sb.ToString();
        }

        /// <summary>
        /// 获得系统名称
        /// </summary>
        /// <param name="subsname"></param>
        /// <returns></returns>
        private string getSubSystemNameShow(string subsname)
        {
            // Shortens names for the inline bar buttons. For example, a six-character name keeps
            // its first five characters and gets "..". The variants below cut at seven characters
            // for dropdown items and at eight for the current system title.
            if (subsname.Length > 5)
            {
                return subsname.Substring(0, 5) + "..";
            }
            return subsname;
        }
        private string getSubSystemNameShow2(string subsname)
        {
            if (subsname.Length > 7)
            {
                return subsname.Substring(0, 7) + "..";
            }
            return subsname;
        }
        //获取当前系统名称
        private string getSubSystemNameShow3(string subsname)
        {
            if (subsname.Length > 8)
            {
                return subsname.Substring(0, 8) + "..";
            }
            return subsname;
        }
        //是否本站点或某个系统根地址所在的主机
        private bool IsSystemHost(string host)
        {
            // The host is accepted when it equals the host of this request, compared without
            // regard to case.
            if (string.Equals(host, Request.Url.Host, StringComparison.OrdinalIgnoreCase)) return true;
            foreach (string root in Const.SystemRoot_UrlToKey.Keys)
            {
                Uri rootUri;
                // Each configured system root key is parsed as an absolute URI, and keys that do
                // not parse are skipped.
                if (Uri.TryCreate(root, UriKind.Absolute, out rootUri) && string.Equals(rootUri.Host, host, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }
        /// <summary>
        /// The fields below are server controls bound from the page markup. Page_Load and the
        /// builders write their InnerHtml or Value.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl banner_text;
        protected System.Web.UI.HtmlControls.HtmlGenericControl systemMenu;
        protected System.Web.UI.HtmlControls.HtmlGenericControl menuTitle;
        protected System.Web.UI.HtmlControls.HtmlGenericControl SwithBtn;
        protected System.Web.UI.HtmlControls.HtmlGenericControl MenuList;
        protected System.Web.UI.HtmlControls.HtmlGenericControl mf0;
        protected System.Web.UI.HtmlControls.HtmlGenericControl UserInfoView;
        protected System.Web.UI.HtmlControls.HtmlGenericControl CssSelect;
        protected System.Web.UI.HtmlControls.HtmlInputHidden helpcode;
        protected System.Web.UI.HtmlControls.HtmlInputHidden menuname;
        /// <summary>
        /// Set in Page_Load and used by Createmenu through its condition check. After validation it
        /// holds either a three-character system code the user has rights to, or "EAF".
        /// </summary>
        protected string NowSystemID;
        /// <summary>
        /// Filled by Tools.MatchLastMenu when initUrl is used. Otherwise it stays null.
        /// </summary>
        protected string menuNameFromInitUrl;
        protected System.Web.UI.HtmlControls.HtmlInputHidden iNowSysCode;
        protected System.Web.UI.HtmlControls.HtmlInputHidden LastClickMenu;
        /// <summary>
        /// First six characters of the menu matched from initUrl. It is set only when the matched
        /// code is longer than three characters.
        /// </summary>
        protected string sixNumSystemCodeFromInitUrl;
    }
}
