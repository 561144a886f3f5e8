/*
 * Builds the HTML tab list for a permissions page from the menu entries under one parent code. The
 * query string picks the grant or usage set, entries the current user cannot access are removed,
 * and each remaining entry becomes a list item appended to menutext, which the page markup can
 * emit.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.Profile;
using System.Text;
using DorraTor.FrameWork;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Business;
using Partner.Util;
using System.Web.SessionState;
using DorraTor.WebAdmin;
namespace DorraTor.FrameWork.Web.Purview
{
    public class PurviewIndex : PageBase, IRequiresSessionState
    {
        protected DefaultProfile Profile
        {
            get
            {
                return (DefaultProfile)Context.Profile;
            }
        }

        protected global::System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return Context.ApplicationInstance;
            }
        }
        protected StringBuilder menutext = new StringBuilder();
        protected string type = "Grant";//大类，粗分类
        protected string code = "EAFSYSPURGRA";
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the exact value "Usage" switches sets; any other or missing value keeps the
            // Grant defaults.
            if (Request.QueryString["type"] == "Usage")
            {
                type = "Usage";
                code = "EAFSYSPURUSG";
            }

            // Entries are filtered through the inherited CheckPurview on each MenuCode.
            List<EnSystemMenuLast> entries = BizSystemMenuLast.GetAll(code);
            //过滤掉无访问的权限
            entries = entries.FindAll(entry => CheckPurview(entry.MenuCode));

            int count = 0;
            string cssCls = "";
            foreach (EnSystemMenuLast entry in entries)
            {

                // Only the first surviving entry is marked selected; with three entries, tabs get
                // "ui-tabs-selected", "", "".
                if (count == 0) { 
                   cssCls ="ui-tabs-selected";
                }
                else
                {
                    cssCls = "";
                }
                    // The menu code doubles as the iframeID in rel, and each item ends with a
                    // newline.
                    menutext.AppendFormat("<li class=\"{4}\"><a href=\"{1}\" rel=\"alwaysRefresh=false,iframeID={5},containerID=fragment-1\" target=\"PurviewIframe\" title=\"{2}\"><span>{0}</span></a></li>{3}",
                        entry.MenuName, DorraTor.WebAdmin.SystemRootConfig.UrlTrans(entry.LinkUrl), entry.MenuTip, Environment.NewLine,cssCls, entry.MenuCode);
                count++;
            }
        }
    }
}
