/*
 * Builds the per-user permission page by turning data into JavaScript text that the markup reads
 * from the protected fields. It checks the viewer's access and the userid query value, then turns
 * the operating user's grantable menu tree into WebFXCheckBoxTreeItem statements. The tree can be
 * narrowed by an optional SystemCode, and in-development menus are left out. It then writes the
 * target user's groups, purview entries and the opened last-level menus. Every menu code is passed
 * through Tools.Encode keyed by the operating user, so one code gets the same key in tree, Data
 * and openedMenus.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Web;
using DorraTor.FrameWork.Web.Purview;
using Partner.Util.Generic;

namespace DorraTor.FrameWork.Web.Purview
{
    public partial class UserPurview_Set : PageBase
    {
        protected string tree;
        protected long userID;
        protected string userID_Encoded;
        protected string json;
        protected string Data;
        protected string openedMenus;
        public int IsHaveAdminPurview;
        /// <summary>
        /// Read in the field initializer, so it holds the user logged in when the page object is
        /// built.
        /// </summary>
        protected long operatingUserIDLong = DorraTor.EaLogin.EaUser.Instance.UserID;
        protected string operatingUserID;
        protected int isSelf;
        /// <summary>
        /// Menu-code prefixes used by CanAdmin to mark nodes a user may not grant to themselves.
        /// </summary>
        protected Dictionary<string, string> cant = Tools.GetCantGrantToSelfFuncsOrMenus();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!CheckPurview(PurviewConst.PURVIEW_USER_USE_MANAGE)) { SetErrorMsg("您没有访问人员自定义权限管理的权限，请联系管理人员开通 *^_^*"); }
            IsHaveAdminPurview = CheckPurview(PurviewConst.PURVIEW_USER_USE_MANAGE_MANAGE) ? 1 : 0;

            List<string> devingLastMenuList = BizSystemMenuLast.GetDevingLastMenuList(CorpID == "0");
            List<string> devingMenuList = BizSystemMenu.GetDevingMenuList(CorpID == "0");

            StringBuilder stb = new StringBuilder();
            userID = PTNRequest.GetQueryInt64("userid", 0);
            if (userID == 0) { SetErrorMsg("参数错误"); }
            if (DorraTor.WebAdmin.HRDataProvider.GetUserInfoByUserID(userID) == null) { SetErrorMsg("用户账号输入有误，请重新输入！"); }

            operatingUserID = operatingUserIDLong.ToString();
            // When 1, child nodes carry the CanAdmin result as their last id segment; otherwise
            // they always carry 1.
            isSelf = (userID == operatingUserIDLong ? 1 : 0);

            userID_Encoded = Tools.Encode(userID.ToString(), "uid", operatingUserID);

            bool iSForMobile = false;
            string forMobile_FunCode = string.Empty, mn = Request.QueryString["SystemCode"] ?? string.Empty;
            // A six-character SystemCode is a function code: for "ABC123", mn becomes "ABC" and
            // only the "ABC" node and codes starting with "ABC123" pass the filter below.
            if (mn.Length == 6)
            {
                forMobile_FunCode = mn;
                iSForMobile = true;
                mn = forMobile_FunCode.Substring(0, 3);
            }
            // Any SystemCode that is not empty, three or six characters long returns here, leaving
            // every output field unset.
            if (mn != "" && mn.Length != 3) { return; }

            List<EnSystemGrantTreeItem> treeList = BizMenuGrant.GetTree(operatingUserIDLong);
            string iSelection = string.Empty;
            foreach (EnSystemGrantTreeItem entry in treeList)
            {
                // With an empty mn every code passes, since StartsWith("") is true.
                if (!entry.MenuCode.StartsWith(mn)) { continue; }
                if (iSForMobile && entry.MenuCode != mn && !entry.MenuCode.StartsWith(forMobile_FunCode)) { continue; }
                if (devingLastMenuList.Contains(entry.MenuCode)) { continue; }
                if (devingMenuList.Contains(entry.MenuCode)) { continue; }


                // Sets iSelection by ref from the entry type; it becomes the icon argument of the
                // node.
                Tools.GetMenuIco(entry.Type, ref iSelection);

                // Each code adds three characters per level, so the parent variable is the code
                // minus its last three characters; a parent must come before its children in
                // treeList.
                if (entry.MenuCode.Length == 3)//一级菜单除外 
                {
                    stb.AppendFormat("var t{1} = new WebFXCheckBoxTreeItem('{0}',null,null,'','{4}','','{3}-0-{5}-0');tree.add(t{1});{2}", HttpUtility.JavaScriptStringEncode(entry.MenuName), entry.MenuCode, Environment.NewLine,
                        Tools.Encode(entry.MenuCode, "upm", operatingUserID), iSelection, entry.TypeSelectionZone);
                }
                else
                {
                    stb.AppendFormat("var t{1} = new WebFXCheckBoxTreeItem('{0}',null,null,'','{6}','','{5}-{4}-{7}-{8}');t{3}.add(t{1});{2}", HttpUtility.JavaScriptStringEncode(entry.MenuName), entry.MenuCode, Environment.NewLine,
                        entry.MenuCode.Substring(0, entry.MenuCode.Length - 3), entry.Type, Tools.Encode(entry.MenuCode, "upm", operatingUserID), iSelection, entry.TypeSelectionZone, isSelf == 1 ? CanAdmin(entry) : 1);
                }
            }
            tree = stb.ToString(); stb.Remove(0, stb.Length);

            EntityList<EnUserGroup> ownerList = null;
            // ownerList is filled through the ref argument with the groups of the target user.
            EntityList<EnPurviewItem> ownerAuthorityList = BizUserPurview.GetUserPurviewList(userID, true, ref ownerList);

            stb.Remove(0, stb.Length); stb.Append("var json={};" + Environment.NewLine);
            foreach (EnUserGroup entry in ownerList)
            {
                stb.AppendFormat("json[\"_{0}\"]=\"{1}\";{2}", HttpUtility.JavaScriptStringEncode(entry.GroupCode), HttpUtility.JavaScriptStringEncode(entry.GroupName), Environment.NewLine);
            }
            json = stb.ToString();

            stb.Remove(0, stb.Length); stb.Append("var D={};" + Environment.NewLine);
            string codeName = "";
            foreach (EnPurviewItem entry in ownerAuthorityList)
            {
                codeName = Tools.Encode(entry.MenuCodeOrFunctionCode, "upm", operatingUserID);
                stb.AppendFormat("D[\"{0}\"]=D[\"{0}\"]||{{}};D[\"{0}\"].I= ( {3} || 0 ) + {1};{2}", codeName, entry.PurviewType, Environment.NewLine,
                    (entry.GroupCode == "" ? "D[\"" + codeName + "\"].I" : "0"));
                // G collects group codes after a leading '0': groups A then B give "0,A,B".
                stb.AppendFormat("D[\"{0}\"].G= ( D[\"{0}\"].G || '0' ) + ','+ '{1}';{2}", codeName, HttpUtility.JavaScriptStringEncode(entry.GroupCode), Environment.NewLine);
            }
            Data = stb.ToString(); stb.Remove(0, stb.Length);

            List<EnSystemMenuLast> opened = BizSystemMenuLast.GetOpened();
            foreach (EnSystemMenuLast entry in opened)
            {
                if (devingLastMenuList.Contains(entry.MenuCode)) { continue; }

                stb.AppendFormat("{0},", Tools.Encode(entry.MenuCode, "upm", operatingUserID));
            }
            // Drops the trailing comma; with no opened menus openedMenus stays null.
            if (stb.Length > 0)
            {
                stb.Remove(stb.Length - 1, 1);
                openedMenus = stb.ToString();
            }
        }

        /// <summary>
        /// 判断当前菜单是否禁止。
        /// </summary>
        public int CanAdmin(EnSystemGrantTreeItem entry)
        {
            // Returns 0 on the first prefix match among the keys of cant; the values are never
            // read.
            foreach (KeyValuePair<string, string> ss in this.cant)
            {
                if (entry.MenuCode.StartsWith(ss.Key))
                {
                    return 0;
                }
            }
            return 1;
        }

    }
}
