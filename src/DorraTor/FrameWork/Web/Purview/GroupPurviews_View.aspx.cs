/*
 * Page_Load builds, in the tree field, a JavaScript string that creates WebFXTreeItem nodes for
 * the menus and functions of the group named by the GroupCode query string. It first tags entries
 * of the shared dict with bit flags in Standby: one set for items the group holds and another for
 * opened menus and their functions. It then writes one node for each tagged entry, calling
 * GetUpRiverTree first so that entry's ancestors are also emitted. GetMenuIco turns the flags into
 * an icon path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;

namespace DorraTor.FrameWork.Web.Purview
{
    public class GroupPurviews_View : Partner.Util.Web.PageBase
    {
        /// <summary>
        /// Keyed by menu or function code. Each item's Standby collects bit flags: 512 shown, 32 or
        /// 4 held by the group, 256 opened menu, 128 function of an opened menu, 1024 already
        /// written.
        /// </summary>
        private Dictionary<string, EnTreeItem> dict = new Dictionary<string, EnTreeItem>();
        protected string tree;
        protected string Data;
        protected string openedMenus;
        protected string groupCode;

        #region     Page_Load
        protected void Page_Load(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            this.groupCode = PTNRequest.GetQueryString("GroupCode");
            this.dict = Tools.GetMenusAndFunctions();

            string noUpList = BizGroupMenuPurview.GetMenuListByGroupCode(this.groupCode); //菜单
            string funcList = BizGroupFunctionPurview.GetFunctionListByGroupCode(this.groupCode); //功能

            // The two lists are joined and split as one. Codes not found in dict are ignored.
            string oldFuncAndMenu = noUpList + "," + funcList;
            string[] arrayOldFuncAndMenu = oldFuncAndMenu.Split(',');  //已选菜单和功能
            string str = "";
            int index = 0;
            int type = 0;
            foreach (string item in arrayOldFuncAndMenu)  //已选的菜单和 功能 数组
            {
                bool isFe = false;
                // Only the text before "&" is the key. Such entries get flag 4, and plain entries
                // get 32. For example, "A&B" flags key "A" with 512 and 4.
                index = item.IndexOf("&");
                if (index != -1)
                {
                    str = item.Substring(0, index);
                    isFe = true;
                }
                else
                {
                    str = item;
                }
                if (dict.ContainsKey(str))
                {
                    // A bit is added only when it is not already set, so += acts like OR. Adding a
                    // set bit twice would carry into the next bit.
                    if ((dict[str].Standby & 512) != 512)
                    {
                        dict[str].Standby += 512;
                    }
                    type = isFe ? 4 : 32;
                    if ((dict[str].Standby & type) != type)
                    {
                        dict[str].Standby += type;
                    }
                }
            }




            // Each opened menu found in dict is flagged 512 and 256. Each of its functions from
            // BizSystemFunction is flagged 512 and 128.
            List<EnSystemMenuLast> openList = BizSystemMenuLast.GetOpened();  //正常的菜单，被授权的菜单
            foreach (EnSystemMenuLast item in openList)
            {

                if (dict.ContainsKey(item.MenuCode))
                {

                    if ((dict[item.MenuCode].Standby & 512) != 512)
                    {
                        dict[item.MenuCode].Standby += 512;
                    }

                    if ((dict[item.MenuCode].Standby & 256) != 256)   //正常菜单
                    {
                        dict[item.MenuCode].Standby += 256;
                    }
                    List<EnSystemFunction> funcs = BizSystemFunction.GetEntryListByMenuCode(item.MenuCode);//获取菜单下被授权的功能
                    foreach (EnSystemFunction func in funcs)
                    {
                        // No ContainsKey check is made here, so a function code missing from dict
                        // throws KeyNotFoundException.
                        if ((dict[func.FunctionCode].Standby & 512) != 512)  //已选
                        {
                            dict[func.FunctionCode].Standby += 512;
                        }
                        if ((dict[func.FunctionCode].Standby & 128) != 128) //正常
                        {
                            dict[func.FunctionCode].Standby += 128;
                        }
                    }
                }

            }


            string name = "";
            string code = "";
            string ico = "";

            foreach (KeyValuePair<string, EnTreeItem> item in dict)
            {
                // Only entries flagged 512 in the two passes above are written. Flag 1024 is set
                // first, so GetUpRiverTree will not write the same entry again.
                if ((item.Value.Standby & 512) == 512) //已选
                {
                    code = item.Key;

                    if ((dict[code].Standby & 1024) != 1024)
                    {
                        dict[code].Standby += 1024;
                    }
                    GetUpRiverTree(code, sb);

                    name = dict[code].Name;
                    ico = GetMenuIco(item.Value.Standby);

                    // Codes nest in three-character steps. A three-character code is added to the
                    // root tree. A longer one is added to the variable named from its code minus
                    // the last three characters, so "001002" goes into tree001. The quoted last
                    // argument is code-Standby-TypeSelectionZone.
                    if (code.Length == 3)
                    {
                        sb.AppendFormat("var tree{1} = new WebFXTreeItem(\"{0}\",null,null,'{4}',null,'{1}-{3}-{5}');tree.add(tree{1});{2}", System.Web.HttpUtility.JavaScriptStringEncode(name), code,Environment.NewLine,item.Value.Standby,ico,item.Value.TypeSelectionZone );

                    }
                    else
                    {
                        sb.AppendFormat("var tree{1} = new WebFXTreeItem(\"{0}\",null,null,'{5}',null,'{1}-{4}-{6}');{3}.add(tree{1});{2}", System.Web.HttpUtility.JavaScriptStringEncode(name), code, Environment.NewLine, "tree"+(code.Substring(0, code.Length - 3)), item.Value.Standby, ico, item.Value.TypeSelectionZone);
                    }
                }
            }
            this.tree = sb.ToString();
        }

        /// <summary>
        /// Each code from Tools.ProcString that is not yet flagged 1024 is flagged and written as a
        /// node without an icon, with id code-0. A code missing from dict gets an empty name.
        /// </summary>
        private void GetUpRiverTree(string code, StringBuilder sb)
        {
            string[] codes = Tools.ProcString(code, 3, false);
            string name = "";
            foreach (string item in codes)
            {
                if (dict.ContainsKey(item))
                {
                    if ((dict[item].Standby & 1024) == 1024)
                        continue;
                    else
                        dict[item].Standby += 1024;
                    name = dict[item].Name;
                }
                else
                {
                    name = "";
                }


                if (item.Length == 3)
                {
                    sb.AppendFormat("var tree{1} = new WebFXTreeItem(\"{0}\",null,null,null,null,'{1}-0');tree.add(tree{1});{2}", name, item, Environment.NewLine);
                }
                else
                {
                    sb.AppendFormat("var tree{1} = new WebFXTreeItem(\"{0}\",null,null,null,null,'{1}-0');{3}.add(tree{1});{2}", name, item, Environment.NewLine, "tree"+(item.Substring(0, item.Length - 3)));
                }
            }
        }

        /// <summary>
        /// The red set (1, 2, 4, 256) is tested first, so it wins over the green set (8, 16, 32,
        /// 128). For example, 800 (512+256+32) gives red and 640 (512+128) gives green. Neither set
        /// gives "".
        /// </summary>
        public static string GetMenuIco(int type)
        {
            if ((type & 1) == 1 ||
                (type & 2) == 2 ||
                (type & 256) == 256 ||
                (type & 4) == 4)
            {
                return "/Lib/Skin/ComImages/tupperware_Red.png";
            }
            if ((type & 8) == 8 ||
                (type & 16) == 16 ||
                (type & 128) == 128 ||
                (type & 32) == 32)
            {
                return "/Lib/Skin/ComImages/tupperware_green.png";
            }
            return "";
        }

        #endregion
    }
}
