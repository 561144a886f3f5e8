/*
 * Checks menu-management permission, looks up the menu named by the menuCode query string, and
 * binds three repeaters: that menu's functions, the default functions and all name-type entries.
 * It also builds a comma-separated list of short function codes, and keeps the raw menu code in
 * menuCode_Use before menuCode is rewritten by Tools.EncodeOrDecode.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using Partner.Util;
using System.Text;

namespace DorraTor.FrameWork.Web.SystemMenu
{
    public class Functions : PageBase, System.Web.SessionState.IRequiresSessionState
    {
        protected Repeater list;

        protected Repeater listXML;

        protected Repeater zoneList;

        protected string menuCode;

        protected string functionCodeList;

        protected string menuCode_Use;

        protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)Context.Profile; } }
        protected System.Web.HttpApplication ApplicationInstance { get { return Context.ApplicationInstance; } }
        protected void Page_Load(object sender, EventArgs e)
        {
            //权限检查
            if (!CheckPurview(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE))
            {
                SetErrorMsg("您没有配置管理功能的权限，请联系管理人员开通 *^_^*");
            }
            //取得菜单对象
            menuCode = PTNRequest.GetQueryString("menuCode");
            var menuEntity = BizSystemMenuLast.GetEntryByMenuCode(menuCode);
            if (menuEntity == null)
            {
                SetErrorMsg();
            }
            // Copied before Tools.EncodeOrDecode rewrites menuCode by ref, so the page keeps both
            // the raw and the transformed value.
            menuCode_Use = menuCode;
            //功能列表
            List<EnSystemFunction> functionList = BizSystemFunction.GetEntryListByMenuCode(menuCode);
            //功能列表列表数据源
            list.DataSource = functionList;
            list.DataBind();
            //功能代码列表
            StringBuilder funcBuilder = new StringBuilder();
            // The leading "0" keeps the list non-empty when the menu has no functions.
            funcBuilder.Append("0");
            foreach (var fn in functionList)
            {
                // Codes "SYS001" and "SYS0002" give "0,001,002"; a null or empty code adds an
                // empty entry, as in "0,".
                funcBuilder.Append("," + getCode(fn.FunctionCode));
            }
            functionCodeList = funcBuilder.ToString();
            //默认功能
            listXML.DataSource = Tools.GetDefaultFunction();
            listXML.DataBind();
            //加密菜单代码
            Tools.EncodeOrDecode(true, "+f", ref menuCode);
            //权限项列表
            zoneList.DataSource = BizClassConfig.GetAllNameTypeList();
            zoneList.DataBind();
        }

        /// <summary>
        /// Returns the last three characters, so "AB" stays "AB" and "M01007" becomes "007".
        /// </summary>
        protected string getCode(string input)
        {
            if (string.IsNullOrEmpty(input)) return "";
            if (input.Length < 3) return input;
            return input.Substring(input.Length - 3);
        }
    }
}
