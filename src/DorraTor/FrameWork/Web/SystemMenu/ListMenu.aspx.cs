/*
 * Builds, on each load, a JavaScript string that creates a client-side menu tree. Page_Load reads
 * two node-type names from the query string and sets two 0/1 flags. It then loads ordinary menus
 * and final menus below an optional MenuCode, keeping only those the user's purview codes allow,
 * and emits one "var treeX = new Type(...)" statement per item into the tree field.
 * ToEntryTypeName limits what the query string can place in the constructor slot.
 */
namespace DorraTor.FrameWork.Web.SystemMenu
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.UI;

    using DorraTor.FrameWork.Business;
    using DorraTor.FrameWork.Entity;
    using DorraTor.EaLogin;

    #endregion

    /// <summary>
    ///     菜单列表页
    /// </summary>
    public partial class ListMenu : PageBase
    {
        /// <summary>
        ///     授权列表
        /// </summary>
        private IList<string> purviewList = UserHandle.GetPurviewClassCode(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE, "SubSystems");

        #region Fields
        /// <summary>
        ///     菜单树
        /// </summary>
        protected string tree;

        /// <summary>
        ///     菜单
        /// </summary>
        protected string json;

        /// <summary>
        ///     是否具有总系统的权限
        /// </summary>
        public int IsHaveAdminPurview;

        /// <summary>
        ///     是否具有分系统的权限
        /// </summary>
        /// <remarks>是否是超级管理员。若是，则是具有除总系统外的权限。</remarks>
        public int IsHavePurviewOnBranchSystem;

        #endregion

        #region Methods

        /// <summary>
        ///     加载事件
        /// </summary>
        /// <param name="sender">事件拥有者</param>
        /// <param name="e">事件参数</param>
        /// <remarks>构建菜单树</remarks>
        protected void Page_Load(object sender, EventArgs e)
        {
            string url = Request.Url.ToString();

            if (!CheckPurview(PurviewConst.SYSTEM_MENU_MANAGE))
            {
                this.SetErrorMsg("您没有访问菜单配置的权限，请联系管理人员开通 *^_^*");
            }

            // An empty list keeps the Contains and foreach calls below from throwing, but with no
            // codes and no "*" the filters drop every item.
            if (this.purviewList == null)
            {
                this.purviewList = new List<string>();
            }

            #region 获取传入的菜单节点类型

            string lastMenuEntryName = ToEntryTypeName(Request.QueryString["lastMenuEntryName"]);
            string menuEntryName = ToEntryTypeName(Request.QueryString["menuEntryName"]);

            #endregion

            // "*" in the purview list means unrestricted access, and the same test disables both
            // filters below.
            this.IsHavePurviewOnBranchSystem = this.purviewList.Contains("*") ? 1 : 0;
            this.IsHaveAdminPurview = this.CheckPurview(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE) ? 1 : 0;

            #region 加载菜单树
            // An empty MenuCode loads without a parent. Any other length except 3 returns before
            // tree is assigned, so it stays null.
            string parentMenuCode = PTNRequest.GetQueryString("MenuCode");

            if (parentMenuCode != "" && parentMenuCode.Length != 3)
            {
                return;
            }

            StringBuilder code = new StringBuilder();
            List<EnSystemMenu> menus = BizSystemMenu.GetList(parentMenuCode, false);

            // An item is kept when its MenuCode starts with any purview code. For example, purview
            // "001" keeps "001002" but drops "002001".
            if (!this.purviewList.Contains("*"))
            {
                menus = menus.FindAll(menu =>
                {
                    foreach (string purview in this.purviewList)
                    {
                        if (menu.MenuCode.StartsWith(purview)) return true;
                    }

                    return false;
                });
            }

            // Items with ParentCode "0" attach to the existing script variable "tree". Others
            // attach to "tree" + ParentCode, so a parent's statement has to come before its
            // children's for the script to run.
            foreach (EnSystemMenu item in menus)
            {
                if (item.ParentCode == "0")
                {
                    // For MenuCode "001", IsLinkFinalMenu 1 and the default type, this yields: var
                    // tree001 = new WebFXTreeItem('…',null,null,'','','001-1');tree.add(tree001);
                    code.AppendFormat(
                        "var tree{1} = new {4}('{0}',null,null,'','','{1}-{3}');tree.add(tree{1});{2}",
                        HttpUtility.JavaScriptStringEncode(item.MenuName),
                        item.MenuCode,
                        Environment.NewLine,
                        item.IsLinkFinalMenu,
                        menuEntryName);
                }
                else
                {
                    code.AppendFormat(
                        "var tree{1} = new {5}('{0}',null,null,'','','{1}-{4}');{3}.add(tree{1});{2}", 
                        HttpUtility.JavaScriptStringEncode(item.MenuName), 
                        item.MenuCode, 
                        Environment.NewLine, 
                        "tree" + item.ParentCode,
                        item.IsLinkFinalMenu,
                        menuEntryName);
                }
            }

            #endregion


            #region 加载末级菜单树

            // Final menus are appended after all ordinary menus, so the parent variables they
            // reference are already declared.
            List<EnSystemMenuLast> lastMenus = BizSystemMenuLast.GetAll(parentMenuCode);

            if (!this.purviewList.Contains("*"))
            {
                lastMenus = lastMenus.FindAll(menu =>
                {
                    foreach (string purview in this.purviewList)
                    {
                        if (menu.MenuCode.StartsWith(purview)) return true;
                    }

                    return false;
                });
            }

            foreach (EnSystemMenuLast item in lastMenus)
            {
                // The action suffix is fixed at 2 for final menus, so "005" becomes "005-2". They
                // are drawn in colored text with their own icon.
                code.AppendFormat(
                    "var tree{1} = new {5}(\"<font color='' style='color:#F43EF8;'>{0}</font>\",null,null,'/Lib/Skin/ComImages/tupperware_Red.png','','{1}-{4}');{3}.add(tree{1});{2}",
                    HttpUtility.JavaScriptStringEncode(item.MenuName),
                    item.MenuCode,
                    Environment.NewLine,
                    "tree" + item.ParentCode,
                    2,//末级菜单类型
                    lastMenuEntryName);
            }

            this.tree = code.ToString();

            #endregion
        }

        /// <summary>
        /// Returns the name only if it is a dotted identifier path, such as "WebFXTreeItem" or
        /// "a.b_c". Null, empty or any other text falls back to WebFXTreeItem.
        /// </summary>
        private static string ToEntryTypeName(string name)
        {
            if (name != null && Regex.IsMatch(name, @"^[A-Za-z_$][A-Za-z0-9_$]*(\.[A-Za-z_$][A-Za-z0-9_$]*)*$"))
            {
                return name;
            }

            return "WebFXTreeItem";
        }
        #endregion
    }
}
