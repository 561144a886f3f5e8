/*
 * Renders a permission screen for one user group: it builds JavaScript that draws the system menu
 * tree and lists which menus the group already holds. Page_Load checks the grant permission,
 * converts the GroupCode query value with the "gpm" key and looks up the group's name. It then
 * writes the tree script into tree and fills oldArr_Menu from getUserGroupGrantMenu. Both outputs
 * encode menu codes with the same "gpm" key.
 */
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.SessionState;
namespace DorraTor.FrameWork.Web.Purview
{
    public class UserGroupGrant_Set : PageBase, IRequiresSessionState
    {
        protected string tree;
        protected string GroupCode;
        protected string GroupName;
        protected string oldArr_Menu;
        protected string json;
        public int IsHaveAdminPurview;

        /// <summary>
        /// 获取定制Profile类
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return (System.Web.Profile.DefaultProfile)this.Context.Profile;
            }
        }

        /// <summary>
        /// 获取ApplicationInstance对象
        /// </summary>
        protected System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!CheckPurview(PurviewConst.PURVIEW_GROUP_GRANT_MANAGE))
            {
                this.SetErrorMsg("您没有组可授权管理的权限，请联系管理人员开通 *^_^*");
            }
            // Stored as 1 or 0 from the same check used above.
            IsHaveAdminPurview = (CheckPurview(PurviewConst.PURVIEW_GROUP_GRANT_MANAGE) ? 1 : 0);
            GroupCode = base.PTNRequest.GetQueryString("GroupCode");
            // GroupCode is converted in place, so the lookup and the menu query below use the
            // converted value.
            Tools.EncodeOrDecode(false, "gpm", ref GroupCode);
            EnUserGroup entryByGroupCode = BizUserGroup.GetEntryByGroupCode(GroupCode);
            if (entryByGroupCode != null)
            {
                GroupName = entryByGroupCode.GroupName;
            }
            else
            {
                SetErrorMsg("不存在的组");
            }

            StringBuilder strB = new StringBuilder();
            var firstMenuList = BizSystemMenu.GetFirstMenuList();
            foreach (EnSystemMenu i in (List<EnSystemMenu>)firstMenuList)
            {
                // A three-character code is attached to the root tree. A longer code is attached
                // to the variable of its parent, which is the code without its last three
                // characters: for example "001002" is added to tree001. A parent therefore has to
                // come earlier in the list than its children.
                if (i.MenuCode.Length == 3)
                {
                    strB.AppendFormat("var tree{1} = new _t('{0}',null,null,'','','','{4}-{3}');tree.add(tree{1});{2}", HttpUtility.JavaScriptStringEncode(i.MenuName), i.MenuCode, Environment.NewLine, 0, Tools.Encode(i.MenuCode, "gpm"));
                }
                else
                {
                    strB.AppendFormat("var tree{1} = new _t('{0}',null,null,'','','','{5}-{4}');{3}.add(tree{1});{2}", HttpUtility.JavaScriptStringEncode(i.MenuName), i.MenuCode, Environment.NewLine, "tree" + i.MenuCode.Substring(0, i.MenuCode.Length - 3), 1, Tools.Encode(i.MenuCode, "gpm"));
                }
            }
            tree = strB.ToString();

            // This must run before the next line, which sets GroupCode back to the raw
            // query-string value.
            this.oldArr_Menu = this.getUserGroupGrantMenu(this.GroupCode);
            GroupCode = base.PTNRequest.GetQueryString("GroupCode");
        }

        /// <summary>
        /// 获取用户组授权菜单
        /// </summary>
        /// <param name="groupCode"></param>
        /// <returns></returns>
        public string getUserGroupGrantMenu(string groupCode)
        {
            string menuStr = "";
            // The codes are joined with commas and the trailing comma is removed. Two menus give
            // "a,b", and no menus give "".
            List<EnSystemMenu> list = BizSystemMenu.GetMenuListFromGroup(groupCode);
            foreach (EnSystemMenu m in list)
            {
                menuStr += Tools.Encode(m.MenuCode, "gpm") + ",";
            }
            if (menuStr != "")
            {
                menuStr = menuStr.Substring(0, menuStr.Length - 1);
            }
            return menuStr;
        }
    }
}
