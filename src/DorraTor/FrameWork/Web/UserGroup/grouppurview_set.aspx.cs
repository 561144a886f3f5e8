/*
 * Builds the data for a page where one user group's menu and function permissions are set. On load
 * it checks the caller's permissions and reads the optional SystemCode and GroupCode query values.
 * It then turns the current user's grantable menu tree into JavaScript statements, leaving out
 * menus in development. It also loads the group's existing menu and function grants, a zone for
 * each function, and the menus currently open. Each result is stored in a protected or public
 * field for the page markup to output.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using System.Web.Profile;
using Partner.Util;
using DorraTor.EaLogin;
using System.Collections.Generic;

namespace DorraTor.FrameWork.Web.UserGroup
{
    /// <summary>
    /// Implements IRequiresSessionState, so the page is given read and write access to session
    /// state.
    /// </summary>
    public class GroupPurview_Set : PageBase, global::System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// 菜单树
        /// </summary>
        protected string tree;
        /// <summary>
        /// 组编号
        /// </summary>
        protected string GroupCode;
        /// <summary>
        /// 组名称
        /// </summary>
        protected string GroupName;
        /// <summary>
        /// 已经授予的菜单权限
        /// </summary>
        protected string oldArr_Menu;
        /// <summary>
        /// 已经授予的功能权限
        /// </summary>
        protected string oldArr_Func;
        /// <summary>
        /// 可以访问的菜单列表
        /// </summary>
        protected string json;

        /// <summary>
        /// 已经打开的菜单(展开)集合开
        /// </summary>
        protected string openedMenus;

        /// <summary>
        /// 功能对应的区域
        /// </summary>
        protected string zone;

        protected DefaultProfile Profile
        {
            // Casts the context profile to DefaultProfile, so the cast throws if the configured
            // profile is a different type.
            get { return (DefaultProfile)Context.Profile; }
        }
        protected HttpApplication ApplicationInstance
        {
            get { return this.Context.ApplicationInstance; }
        }

        //访问是否有组可使用权限管理权限标志，0为没有，1为有
        public int IsHaveAdminPurview;

        protected void Page_Load(object sender, EventArgs e)
        {
            //检查权限
            if (!this.CheckPurview(PurviewConst.PURVIEW_GROUP_USE_MANAGE))
            {
                // Execution continues after the message is set, so the fields below are still
                // filled in.
                this.SetErrorMsg("您没有访问组可使用权限管理的权限，请联系管理人员开通 *^_^*");
            }
            //检查访问是否有组可使用权限管理权限
            IsHaveAdminPurview = this.CheckPurview(PurviewConst.PURVIEW_GROUP_USE_MANAGE_MANAGE) ? 1 : 0;


            //获取正在开发中的精细菜单列表
            List<string> _DevingLastMenuList = BizSystemMenuLast.GetDevingLastMenuList(this.CorpID == "0");
            //获取正在开发中的菜单列表
            List<string> _DevingMenuList = BizSystemMenu.GetDevingMenuList(this.CorpID == "0");

            string _userID = EaUser.Instance.UserID.ToString();

            //以下要隐藏的菜单：已在开发中或限制在系统的
            bool _isSystemsubAdmin = false;//是否是系统子管理员

            string _fullMenuCode = string.Empty;
            string menuCode_System = "" + Request.QueryString["SystemCode"];

            // A six-character code such as "001002" marks a system sub-administrator:
            // menuCode_System becomes "001", while _fullMenuCode keeps "001002".
            if (menuCode_System.Length == 6)
            {
                _fullMenuCode = menuCode_System;

                _isSystemsubAdmin = true;

                menuCode_System = _fullMenuCode.Substring(0, 3);
            }
            else
            {
                _fullMenuCode = menuCode_System;
            }

            // An empty code passes this check, and since every string starts with "", no menu is
            // filtered out in that case. Any other length, such as 4 or 9, leaves every field
            // after IsHaveAdminPurview unset.
            if (menuCode_System != "" && menuCode_System.Length != 3)
            {
                return;
            }

            GroupCode = "" + Request.QueryString["GroupCode"];
            // The query value goes through Tools.EncodeOrDecode with the "gum" key before the
            // group lookup; a group that is not found leaves GroupName null.
            Tools.EncodeOrDecode(false, "gum", ref GroupCode);
            EnUserGroup groupInfo = BizUserGroup.GetEntryByGroupCode(GroupCode);
            if (groupInfo != null)
            {
                GroupName = groupInfo.GroupName;
            }

            StringBuilder sb = new StringBuilder();

            List<EnSystemGrantTreeItem> items = BizMenuGrant.GetTree(EaUser.Instance.UserID);

            #region
            // GetMenuIco fills this by reference on each pass, so it holds the icon for the
            // current item.
            string imgRow = string.Empty;

            foreach (EnSystemGrantTreeItem item in items)
            {
                if (!item.MenuCode.StartsWith(menuCode_System))
                {
                    continue;
                }

                //子系统管理员，不输出本身及其它级菜单。
                if (_isSystemsubAdmin && item.MenuCode != menuCode_System && !item.MenuCode.StartsWith(_fullMenuCode))
                {
                    continue;
                }

                if (_DevingLastMenuList.Contains(item.MenuCode.ToString()))//菜单处于开发中，隐藏
                {
                    continue;
                }
                if (_DevingMenuList.Contains(item.MenuCode.ToString()))
                {
                    continue;
                }

                Tools.GetMenuIco(item.Type, ref imgRow);
                // A three-character code is a top-level menu and is added to the root variable
                // named tree.
                if (item.MenuCode.Length == 3)//第一级菜单
                {
                    sb.AppendFormat("var tree{1} = new _t('{0}',null,null,'','{5}','','{4}-{3}');tree.add(tree{1});{2}", System.Web.HttpUtility.JavaScriptStringEncode(item.MenuName), item.MenuCode, Environment.NewLine, item.Type, Tools.Encode(item.MenuCode, "gume", _userID), imgRow);//编写树
                }
                else//不是第一级菜单
                {
                    // A child is attached to the variable named after its code minus the last
                    // three characters, so "001002005" is added to tree001002. The parent's
                    // statement therefore has to appear earlier in the output.
                    sb.AppendFormat(
                        "var tree{1} = new _t('{0}',null,null,'','{6}','','{5}-{4}');{3}.add(tree{1});{2}",
                        System.Web.HttpUtility.JavaScriptStringEncode(item.MenuName), item.MenuCode, Environment.NewLine, "tree" + item.MenuCode.Substring(0, item.MenuCode.Length - 3), item.Type, Tools.Encode(item.MenuCode, "gume", _userID), imgRow);
                }
                
             }
            
                tree = sb.ToString();
            #endregion
            #region 绑定菜单权限和功能权限

            {
                // Both grant lists are limited to _fullMenuCode and encoded with the "gume" key,
                // so they can be matched against the encoded codes written into the tree.
                oldArr_Menu=Tools.GetEncodeString(
                    BizGroupMenuPurview.GetMenuListByGroupCodeAndPMenuCode( GroupCode, _fullMenuCode),"gume");
            }

            {
                StringBuilder funcList = new StringBuilder();
                {
                    oldArr_Func = Tools.GetEncodeString(
                        BizGroupFunctionPurview.GetFunctionListByGroupCodeAndMenuCode(GroupCode, _fullMenuCode), "gume");
                }

                //绑定区域
                funcList.Remove(0, funcList.Length);
                funcList.Append("var zone={};\n");
                BizSystemFunction.GetEntryListByMenuCode("");
                {
                    foreach (EnSystemFunction function in BizSystemFunction.GetEntryListByMenuCode(""))
                    {
                        // Writes the JavaScript statement zone._<encoded function code>='<zone>';
                        // which maps each function to its TypeSelectionZone. The underscore prefix
                        // keeps each key a valid identifier.
                        funcList.AppendFormat(
                            "zone._{0}='{1}';{2}",
                            Tools.Encode(function.FunctionCode, "gume", _userID),
                            function.TypeSelectionZone, Environment.NewLine);
                    }
                    zone = funcList.ToString();
                }
            }
         #endregion

            #region 得到当前已经打开的菜单

            //先清空
            sb.Remove(0, sb.Length);

            // The opened menus are filtered only against the development list of fine-grained
            // menus.
            foreach (EnSystemMenuLast item in BizSystemMenuLast.GetOpened())
            {
                if (
                    _DevingLastMenuList.Contains(item.MenuCode)
                    )
                {
                    continue;
                }

                sb.AppendFormat("{0},", Tools.Encode(item.MenuCode, "gume")); 
            }
            //删除最后的逗号
            if (sb.Length > 0)
            {
                // Drops the trailing comma. When no menus are added, openedMenus is left null.
                sb.Remove(sb.Length - 1, 1);
                openedMenus = sb.ToString();
            }
            // Resets GroupCode to the query value exactly as received, so the markup gets that
            // value rather than the one used for the lookups above.
            GroupCode = "" + Request.QueryString["GroupCode"];
            #endregion

        }
    }
}
