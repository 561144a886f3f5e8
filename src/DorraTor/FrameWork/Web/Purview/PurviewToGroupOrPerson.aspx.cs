/*
 * Builds, on page load, JavaScript text that defines the operator's menu and function tree, plus a
 * comma-separated list of recently opened menu codes; both are stored in protected fields for the
 * page markup. Page_Load checks two purview constants, then walks the grant tree from BizMenuGrant
 * and picks one of three script templates for each item by its Type and code length. GetMenuIco
 * supplies the icon argument, and a node's parent is found by dropping the last three characters
 * of its code.
 */
using DorraTor.EaLogin;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using System;
using System.Web.SessionState;
using System.Collections.Generic;
using System.Text;
using Partner.Util;

namespace DorraTor.FrameWork.Web.Purview
{
    public class PurviewToGroupOrPerson : PageBase, IRequiresSessionState
    {
        protected string tree;
        protected long userID;
        protected string json;
        protected string Data;
        protected string openedMenus;
        protected string operatingUserID;
        /// <summary>
        /// operating user id
        /// </summary>
        protected long operatingUserIDLong = DorraTor.EaLogin.EaUser.Instance.UserID;//获取当前操作者用户编号


        #region methods
        /// <summary>
        /// Builds the menu tree script and the list of opened menus.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            //检查登录用户是否有查看拥有某权限组员和人员的权限，没有给出提示.
            if (!CheckPurview(PurviewConst.PURVIEW_TO_GROUP) || !CheckPurview(PurviewConst.PURVIEW_TO_PERSON))
            {
                this.SetErrorMsg("您没有查看拥有某权限的组/人员的权限，请联系管理人员开通 *^_^*");
            }

            StringBuilder tempBuilder = new StringBuilder();//循环语句中使用 临时变量
            //init
            userID = operatingUserIDLong;
            operatingUserID = operatingUserIDLong.ToString();
            // Each emitted line calls add on the parent variable, so a child's line works only if
            // its parent was emitted earlier in this list.
            List<EnSystemGrantTreeItem> list = BizMenuGrant.GetTree(operatingUserIDLong);
            string temp = string.Empty;
            foreach (EnSystemGrantTreeItem item in list)
            {
                GetMenuIco(item.Type, ref temp);
                // Types 128 and 256 use t_ and pass temp unquoted, so it lands in the script as
                // the identifier _128 or _256.
                if (item.Type == 128 || item.Type == 256)//菜单
                {
                    // Example: MenuCode "001002", Type 128 gives var t001002 = new
                    // t_("Name",_1,_1,_128,_1,'001002-128-zone');t001.add(t001002);
                    tempBuilder.AppendFormat("var t{1} = new t_(\"{0}\",_1,_1,{5},_1,'{1}-{4}-{6}');{3}.add(t{1});{2}"
                        , item.MenuName //menu1
                        , item.MenuCode//menu2
                        , Environment.NewLine//shift
                        , "t" + item.MenuCode.Substring(0, item.MenuCode.Length - 3)//root
                        , item.Type//type
                        , temp
                        , item.TypeSelectionZone);
                }
                else if (item.MenuCode.Length == 3)//root
                {
                    // A three-character code is a top-level node, attached to the global tree
                    // object rather than to a parent variable.
                    tempBuilder.AppendFormat("var t{1} = new t_s(\"{0}\",_1,_1,'{1}-{3}-{5}','color:#808080; ');tree.add(t{1});{2}"
                        , item.MenuName//menu1
                        , item.MenuCode//menu2
                        , Environment.NewLine//shift
                        , item.Type//type
                        , temp
                        , item.TypeSelectionZone);
                }
                else//func
                {
                    tempBuilder.AppendFormat("var t{1} = new t_s(\"{0}\",_1,_1,'{1}-{4}-{6}','color:#808080; ');{3}.add(t{1});{2}"
                        , item.MenuName//menu1
                        , item.MenuCode//menu2
                        , Environment.NewLine//shift
                        , "t" + item.MenuCode.Substring(0, item.MenuCode.Length - 3)//root
                        , item.Type//type
                        , temp
                        , item.TypeSelectionZone);
                }
            }
            this.tree = tempBuilder.ToString(); //得到定义树的数组串 第一个界面

            // Clears the builder so it can be reused for the opened-menus list.
            tempBuilder.Remove(0, tempBuilder.Length);

            //记录的浏览历史
           
            {
                List<EnSystemMenuLast> opened = BizSystemMenuLast.GetOpened();
                foreach (EnSystemMenuLast menu in opened)
                {
                    tempBuilder.Append(menu.MenuCode + ",");
                }
                if (tempBuilder.Length > 0)
                {
                    // Drops the trailing comma; with no opened menus, openedMenus ends up as an
                    // empty string.
                    tempBuilder.Remove(tempBuilder.Length - 1, 1);
                }
                this.openedMenus = tempBuilder.ToString();
            }
        }

         /// <summary>
         /// Writes the icon through ref: _128 or _256 for those types, otherwise the literal '' (an
         /// empty script string).
         /// </summary>
         public static void GetMenuIco(int type, ref string ico)
        {
            switch (type)
            {
                case 128:
                    ico = "_128";
                    break;
                case 256:
                    ico = "_256";
                    break;
                default:
                    ico = "''";
                    break;
            }
        }
        #endregion

    }
}
