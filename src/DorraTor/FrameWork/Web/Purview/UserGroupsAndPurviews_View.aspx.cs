/*
 * Builds the script fragments a permissions page uses to draw one user's menu and function tree.
 * Page_Load loads every tree item into the shared dict, then sets bit flags on each item's Standby
 * value from the user's purview entries and from the last-opened menus. It then emits
 * WebFXTreeItem declarations for each opened item, first adding its ancestors through
 * GetUpRiverTree. The group-name map goes into json, the tree script into tree, and the
 * code-to-group map into Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DorraTor.FrameWork.Business;
using System.Text;
using DorraTor.FrameWork.Entity;
using DorraTor.WebAdmin;
using DorraTor.FrameWork;
using DorraTor.EaLogin;
using Partner.Util.Generic;

namespace DorraTor.FrameWork.Web.Purview
{
    public partial class UserGroupsAndPurviews_View : PageBase
    {
        /// <summary>
        /// Script text that declares WebFXTreeItem nodes; each node is attached to the variable
        /// tree or to its parent's treeXXX variable.
        /// </summary>
        protected string tree;
        protected long userID;
        protected string json;
        /// <summary>
        /// Script that maps each menu or function code to a comma list of group codes that begins
        /// with '0'.
        /// </summary>
        protected string Data;
        protected string openedMenus;
        protected string operatingUserID;
        /// <summary>
        /// Set from EaUser.Instance.UserID when the page object is created, before Page_Load runs.
        /// </summary>
        protected long operatingUserIDLong = EaUser.Instance.UserID;
        /// <summary>
        /// Tree items keyed by menu or function code; Page_Load and GetUpRiverTree both read and
        /// change the Standby flags stored here.
        /// </summary>
        private Dictionary<string, EnTreeItem> dict = new Dictionary<string, EnTreeItem>();
        protected void Page_Load(object sender, EventArgs e)
        {
            StringBuilder SB = new StringBuilder();
            // A missing or unparsable userid gives 0, which is reported as a parameter error.
            userID = PTNRequest.GetQueryInt64("userid", 0);
            if (userID == 0) SetErrorMsg("参数错误");
            if (HRDataProvider.GetUserInfoByUserID(userID) == null) SetErrorMsg("用户账号输入有误，请重新输入！");
            operatingUserID = operatingUserIDLong.ToString();
            //取出所有的树
            dict = Tools.GetMenusAndFunctions();
            //获取用户组信息
            Partner.Util.Generic.EntityList<DorraTor.FrameWork.Entity.EnUserGroup> userGroups = null;
            //取用户设置的权限
            Partner.Util.Generic.EntityList<DorraTor.FrameWork.Entity.EnPurviewItem> list = DorraTor.FrameWork.Business.BizUserPurview.GetUserPurviewList(userID, true, ref userGroups);
            SB.Remove(0, SB.Length);
            SB.Append("var json={};" + Environment.NewLine);
            // Keys get a leading underscore, so group code G1 becomes json["_G1"].
            foreach(EnUserGroup group in userGroups)
            {
                SB.AppendFormat("json[\"_{0}\"]=\"{1}\";{2}",group.GroupCode,HttpUtility.JavaScriptStringEncode(group.GroupName),Environment.NewLine);
            }
            json = SB.ToString();
            SB.Remove(0, SB.Length);
            //树的选中状态处理
            foreach (var item in list)
            {
                // Purview entries whose code is not in the tree are ignored.
                if (dict.ContainsKey(item.MenuCodeOrFunctionCode))
                {
                    // Purview type bit 4 or bit 32 means "not shown", so the Selected flag is
                    // cleared only if it is already set.
                    if ((item.PurviewType & 4) == 4 || (item.PurviewType & 32) == 32)//设置了不显示
                    {
                        if ((dict[item.MenuCodeOrFunctionCode].Standby & (int)TreeItemState.Selected) == (int)TreeItemState.Selected)
                        {
                            dict[item.MenuCodeOrFunctionCode].Standby -= (int)TreeItemState.Selected;
                        }
                    }
                    else
                    {
                        // PurviewType is added only when its bits are not all present in Standby
                        // already.
                        if ((dict[item.MenuCodeOrFunctionCode].Standby & (int)item.PurviewType) != (int)item.PurviewType)
                        {
                            dict[item.MenuCodeOrFunctionCode].Standby += (int)item.PurviewType;
                        }
                        // Each check-before-add keeps a flag from being added twice, which would
                        // carry into the next bit.
                        if ((dict[item.MenuCodeOrFunctionCode].Standby & (int)TreeItemState.Selected) != (int)TreeItemState.Selected)
                        {
                            dict[item.MenuCodeOrFunctionCode].Standby += (int)TreeItemState.Selected;
                        }
                    }

                }
            }
            //树的打开处理
            List<EnSystemMenuLast> lastMenus = BizSystemMenuLast.GetOpened();
            string firstMenuCode = "";
            string firstMenuName = "";
            string openicon = "";
            List<EnSystemFunction> functions;
            foreach (EnSystemMenuLast last in lastMenus)
            {
                if (dict.ContainsKey(last.MenuCode))
                {
                    // Each last-opened menu is marked Opened and Checked, and its functions are
                    // marked Opened and Focus.
                    if ((dict[last.MenuCode].Standby & (int)TreeItemState.Opened) != (int)TreeItemState.Opened)
                    {
                        dict[last.MenuCode].Standby += (int)TreeItemState.Opened;
                    }
                    if ((dict[last.MenuCode].Standby & (int)TreeItemState.Checked) != (int)TreeItemState.Checked)
                    {
                        dict[last.MenuCode].Standby += (int)TreeItemState.Checked;
                    }
                    functions = BizSystemFunction.GetEntryListByMenuCode(last.MenuCode);//获取打开菜单的功能
                    foreach (EnSystemFunction function in functions)
                    {
                        if ((dict[function.FunctionCode].Standby & (int)TreeItemState.Opened) != (int)TreeItemState.Opened)
                        {
                            dict[function.FunctionCode].Standby += (int)TreeItemState.Opened;
                        }
                        if ((dict[function.FunctionCode].Standby & (int)TreeItemState.Focus) != (int)TreeItemState.Focus)
                        {
                            dict[function.FunctionCode].Standby += (int)TreeItemState.Focus;
                        }
                    }
                }
            }
            // Every item flagged Opened, whether a menu or one of its functions, produces a node.
            foreach (KeyValuePair<string, EnTreeItem> item in dict)
            {
                if ((item.Value.Standby & (int)TreeItemState.Opened) == (int)TreeItemState.Opened)
                {
                    firstMenuCode = item.Key;
                    // The item is marked ExistUp before the ancestor walk, so a later walk from
                    // another opened item will not emit it again as an ancestor.
                    if ((dict[firstMenuCode].Standby & (int)TreeItemState.ExistUp) != (int)TreeItemState.ExistUp)//已经被处理过
                    {
                        dict[firstMenuCode].Standby += (int)TreeItemState.ExistUp;//添加已处理的标识
                    }
                    // Ancestor declarations are written before this item's own declaration, so the
                    // parent variable exists when .add is called.
                    GetUpRiverTree(firstMenuCode, SB);
                    firstMenuName = HttpUtility.JavaScriptStringEncode(dict[firstMenuCode].Name);
                    openicon = GetMenuIco(item.Value.Standby);
                    // Codes nest in three-character steps. A three-character code such as 001 goes
                    // on the root tree. A code such as 001002 is added to tree001.
                    if (firstMenuCode.Length == 3)
                    {
                        SB.AppendFormat("var tree{1} = new WebFXTreeItem(\"{0}\",null,null,'{4}',null,'{1}-{3}-{5}');tree.add(tree{1});{2}", firstMenuName, firstMenuCode, Environment.NewLine, item.Value.Standby, openicon, item.Value.TypeSelectionZone);
                    }
                    else
                    {
                        // The last argument is the node id, made of code, Standby flags and
                        // TypeSelectionZone; a menu or function with no Add/Edit/File/Dele or
                        // Audit/Enable/Export/View bit gets an empty icon.
                        SB.AppendFormat("var tree{1} = new WebFXTreeItem(\"{0}\",null,null,'{5}',null,'{1}-{4}-{6}');{3}.add(tree{1});{2}", firstMenuName, firstMenuCode, Environment.NewLine, "tree" + firstMenuCode.Substring(0, firstMenuCode.Length - 3), item.Value.Standby, openicon, item.Value.TypeSelectionZone);
                    } 
                }
            }
            tree = SB.ToString();
            SB.Remove(0, SB.Length);
            // SB is cleared after the tree script is taken, so the same builder can be reused for
            // Data.
            SB.Append("var D={};" + Environment.NewLine);
            string temp = "";
            foreach(EnPurviewItem item in list)
            {
                temp = item.MenuCodeOrFunctionCode;
                // Values build up at run time. Groups G1 then G2 for code 001 give D["001"] =
                // "0,G1,G2".
                SB.AppendFormat("D[\"{0}\"]= ( D[\"{0}\"] || '0' ) + ','+ '{1}';{2}",temp,item.GroupCode,Environment.NewLine);
            }
            Data = SB.ToString();
         }

        /// <summary>
        /// 获取上级菜单树
        /// </summary>
        private void GetUpRiverTree(string code, StringBuilder sb)
        {
            // Ancestor codes of the given code are taken in three-character steps; the nodes are
            // emitted in the order they are returned.
            string[] returnString = Tools.ProcString(code, 3, false);//获取上级树
            string menuName = "";
            foreach (string c in returnString)
            {
                // An ancestor that is already ExistUp was emitted earlier and is skipped;
                // otherwise it is flagged now.
                if (dict.ContainsKey(c))
                {
                    if ((dict[c].Standby & (int)TreeItemState.ExistUp) == (int)TreeItemState.ExistUp)//已经被处理过
                    {
                        continue;
                    }
                    dict[c].Standby += (int)TreeItemState.ExistUp;//添加已处理的标识
                    menuName = HttpUtility.JavaScriptStringEncode(dict[c].Name);
                }
                else
                {
                    // An ancestor code that is not in dict still gets a node, but with an empty
                    // name.
                    menuName = "";
                }
                // Ancestor nodes have no icon and the fixed id suffix -0, so they carry no Standby
                // flags to the page.
                if (c.Length == 3)
                {
                    sb.AppendFormat("var tree{1} = new WebFXTreeItem(\"{0}\",null,null,null,null,'{1}-0');tree.add(tree{1});{2}", menuName, c, Environment.NewLine);
                }
                else
                {
                    sb.AppendFormat("var tree{1} = new WebFXTreeItem(\"{0}\",null,null,null,null,'{1}-0');{3}.add(tree{1});{2}", menuName, c, Environment.NewLine, "tree" + c.Substring(0, c.Length - 3));
                }
            }
        }

        /// <summary>
        /// Maps a Standby flag set to an icon path for an opened node.
        /// </summary>
        public static string GetMenuIco(int type)
        {
            // Any change-type bit (Add, Edit, File, Dele) gives the red icon, and this check comes
            // first, so a node with both kinds of bit is red.
            if ((type & (int)TreeItemState.Add) == (int)TreeItemState.Add || (type & (int)TreeItemState.Edit) == (int)TreeItemState.Edit || (type & (int)TreeItemState.File) == (int)TreeItemState.File || (type & (int)TreeItemState.Dele) == (int)TreeItemState.Dele)
            {
                return "/Lib/Skin/ComImages/tupperware_Red.png";
            }
            // Only read-type bits (Audit, Enable, Export, View) give the green icon.
            if ((type & (int)TreeItemState.Audit) == (int)TreeItemState.Audit || (type & (int)TreeItemState.Enable) == (int)TreeItemState.Enable || (type & (int)TreeItemState.Export) == (int)TreeItemState.Export || (type & (int)TreeItemState.View) == (int)TreeItemState.View)
            {
                return "/Lib/Skin/ComImages/tupperware_green.png";
            }

            // No permission bit gives an empty icon argument.
            return "";
        }
    }
}
