/*
 * Provides static helpers for an ASP.NET admin back end covering users, menus, functions, group
 * permissions and string encryption. XML lookup tables under ~/Lib/XmlSource are parsed into lists
 * or dictionaries and held in the HttpContext cache for ten minutes, or until the file changes.
 * User, menu and function data comes from the business layer and is turned into display strings:
 * comma- or "、"-joined names, JavaScript array literals, or WebFX tree-building script. Permission
 * checks combine the current EaUser with group-admin records whose AdminType is a bit mask. The
 * encrypt and decrypt helpers derive an eight-character DES key from a prefix plus a user ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using System.Text;

using DorraTor.ClassLib;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Utility;
using DorraTor.FrameWork.Entity;
using DorraTor.WebAdmin;
using DorraTor.EaLogin;

using Partner.Util;

namespace DorraTor.FrameWork.Web
{
    public class Tools
    {

        #region 获取功能列表

        /// <summary>
        /// 获取功能列表
        /// </summary>
        /// <returns></returns>
        public static List<EnSystemFunction> GetDefaultFunction()
        {

            // The cached list is rebuilt on a miss by loading DefaultFunction.xml, and each cache
            // entry is keyed by a Const value.
            if (System.Web.HttpContext.Current.Cache[Const.CACHE_DEFAULT_FUNCTION] == null)
            {
                string fileName = System.Web.HttpContext.Current.Server.MapPath("~/Lib/XmlSource/DefaultFunction.xml");

                List<EnSystemFunction> enList = new List<EnSystemFunction>();
                XmlDocument doc = new XmlDocument();
                doc.Load(fileName);

                XmlNodeList xmlnodeList = doc.SelectNodes("/Functions/Function");
                string key = "";
                EnSystemFunction enSystemFunction;

                foreach (XmlNode node in xmlnodeList)
                {
                    // Each Function node must carry a "key" attribute; it becomes FunctionCode and
                    // the node text becomes FunctionName.
                    key = node.Attributes["key"].InnerText;
                    enSystemFunction = new EnSystemFunction();
                    enSystemFunction.FunctionCode = key;
                    enSystemFunction.FunctionName = node.InnerText;
                    enList.Add(enSystemFunction);
                }

                // The entry expires ten minutes after insertion whatever its use, and the
                // CacheDependency also evicts it when the XML file changes.
                System.Web.HttpContext.Current.Cache.Insert(Const.CACHE_DEFAULT_FUNCTION, enList,
                    new System.Web.Caching.CacheDependency(fileName),
                    System.DateTime.Now.AddMinutes(10), System.Web.Caching.Cache.NoSlidingExpiration);

                return enList;
            }

            return System.Web.HttpContext.Current.Cache[Const.CACHE_DEFAULT_FUNCTION] as List<EnSystemFunction>;
        }
        /// <summary>
        /// 获取不能授权给自己的功能或菜单
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetCantGrantToSelfFuncsOrMenus()
        {
            // Returns a map from Purview key to name, read from PurviewAdminByMyself.xml and
            // cached the same way as the default function list.
            if (System.Web.HttpContext.Current.Cache[Const.CACHE_CANTGRANTTOSELFUNCSORMENUS] == null)
            {
                string fileName = System.Web.HttpContext.Current.Server.MapPath("~/Lib/XmlSource/PurviewAdminByMyself.xml");

                Dictionary<string, string> dictionaryTemp = new Dictionary<string, string>();
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(fileName);

                    XmlNodeList xmlnodeList = doc.SelectNodes("/Purviews/Purview");
                    string name = "";

                    foreach (XmlNode node in xmlnodeList)
                    {
                        // Nodes without a "key" attribute are skipped, and a missing "name" is
                        // stored as an empty string.
                        if (node.Attributes["key"] != null)
                        {
                            if (node.Attributes["name"] == null)
                            {
                                name = "";
                            }
                            else
                            {
                                name = node.Attributes["name"].InnerText;
                            }
                            // Add throws on a repeated key, so a duplicate lands in the catch
                            // below.
                            dictionaryTemp.Add(node.Attributes["key"].InnerText, name);
                        }

                    }

                    // Insert sits inside the try, so when loading or parsing fails, the partly
                    // filled dictionary is returned uncached and the next call reads the file
                    // again.
                    System.Web.HttpContext.Current.Cache.Insert(Const.CACHE_CANTGRANTTOSELFUNCSORMENUS, dictionaryTemp,
                        new System.Web.Caching.CacheDependency(fileName),
                        System.DateTime.Now.AddMinutes(10), System.Web.Caching.Cache.NoSlidingExpiration);
                }
                catch
                {
                }

                return dictionaryTemp;
            }

            return System.Web.HttpContext.Current.Cache[Const.CACHE_CANTGRANTTOSELFUNCSORMENUS] as Dictionary<string, string>;

        }

        /// <summary>
        /// 根据用户ID返回用户姓名|用户ID列表
        /// </summary>
        /// <param name="userIDList"></param>
        /// <returns></returns>
        public static DataRow[] GetUserListByUserIdList(string userIDList)
        {
            // Returns null for null or empty input, or when the HR user table is null; otherwise
            // the matching rows sorted by UserName.
            if (String.IsNullOrEmpty(userIDList))
            {
                return null;
            }

            DataTable dt = HRDataProvider.GetAllHRUser();

            if (dt != null)
            {
                // userIDList is placed as-is inside a DataTable filter "UserID in (...)", so it
                // must be a comma-separated list valid in that expression syntax, for example
                // "3,7,12".
                DataRow[] drs = dt.Select("UserID in (" + userIDList + ")","UserName asc");
                return drs;
            }

            return null;
        }

        /// <summary>
        /// Builds "name,id" pairs joined by "|", using the UserID as the name when UserName is
        /// empty; a null array gives "".
        /// </summary>
        public static string ProcGetUserList(DataRow[] drs)
        {
            if (drs == null)
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();
            int i = 0;
            foreach (DataRow dr in drs)
            {
                if(String.IsNullOrEmpty(dr["UserName"].ToString()))
                {
                    // A row with UserID 7 and no name gives "7,7|".
                    sb.Append(dr["UserID"].ToString() + "," + dr["UserID"].ToString() + "|");
                }
                else
                {
                    sb.Append(dr["UserName"].ToString() + "," + dr["UserID"].ToString() + "|");
                }

                // The check runs after the append and before the increment, so the loop stops
                // after the row at i = 101, which caps the output at 102 pairs.
                if (i > 100)
                {
                    break;
                }
                i++;
            }

            if (sb.Length > 0)
            {
                // Only the final "|" is removed; for two users the result looks like
                // "Li,3|Wang,7".
                return sb.ToString().TrimEnd('|');
            }

            return "";
        }
        /// <summary>
        /// 根据用户ID返回用户姓名(帐户)
        /// </summary>
        /// <param name="userIDList"></param>
        /// <returns></returns>
        public static string ProcGetUserNameByUserID(string userIDList)
        {
            // A null row array is treated as empty, so missing input yields "".
            DataRow[] drs = GetUserListByUserIdList(userIDList);

            StringBuilder sb = new StringBuilder();
            foreach (DataRow dr in drs ?? new DataRow[0])
            {
                if (String.IsNullOrEmpty(dr["UserName"].ToString()))
                {
                    sb.Append(dr["Account"].ToString() + ",");
                }
                else
                {
                    // Formats each user as "UserName(Account)", or just Account when the name is
                    // empty, joined by commas, for example "Li(li01),wang02".
                    sb.Append(dr["UserName"].ToString() + "(" + dr["Account"].ToString() + "),");
                }
            }

            if (sb.Length > 0)
            {
                return sb.ToString().TrimEnd(',');
            }

            return "";
        }

        /// <summary>
        /// 根据用户ID返回用户姓名|UserID|文字拼音首母(TreeView)
        /// </summary>
        /// <param name="userIDList"></param>
        /// <returns></returns>
        public static string ProcGetUserName_Spell_Type_ByUserID(string userIDList)
        {
            // Produces a JavaScript array literal of objects with name, userid, an empty type and
            // the UserNamePY value as nameSpell.
            DataRow[] drs = GetUserListByUserIdList(userIDList);

            StringBuilder sb = new StringBuilder();
            sb.Append("[");
            foreach (DataRow dr in drs ?? new DataRow[0])
            {
                if(String.IsNullOrEmpty(dr["UserName"].ToString()))
                {
                    // userid is written unquoted while the other values sit inside single quotes,
                    // so a row with Account "li01", UserID 3 and pinyin "l" gives "{
                    // name:'li01',userid:3,type:'',nameSpell:'l' },".
                    sb.AppendFormat("{{ name:'{0}',userid:{1},type:'',nameSpell:'{2}' }},",(dr["Account"].ToString()),dr["UserID"].ToString(),dr["UserNamePY"].ToString());
                }
                else
                {
                    sb.AppendFormat("{{ name:'{0}',userid:{1},type:'',nameSpell:'{2}' }},",(dr["UserName"].ToString() + "(" + dr["Account"] + ")"),dr["UserID"].ToString(),dr["UserNamePY"].ToString());
                }
            }

            // A length above 1 means at least one object follows "[", so only then is the trailing
            // comma dropped; with no rows the result is "[]".
            if (sb.Length > 1)
            {
                sb.Remove(sb.Length - 1,1);
            }
            sb.Append("]");

            return sb.ToString();
        }


        #endregion

        public static string GetPersonType(string classCode)
        {
            return HRDataProvider.GetPersonType(classCode);
        }

        /// <summary>
        /// 获得人员组查询条件
        /// </summary>
        /// <param name="userIDList"></param>
        /// <returns></returns>
        public static string ProcGetUserList(string userIDList)
        {
            return ProcGetUserList(GetUserListByUserIdList(userIDList));
        }


        /// <summary>
        /// Parses XML of the form /Classes/Class into a map from each Class's Type attribute to a
        /// comma-joined list of its children's text.
        /// </summary>
        public static Dictionary<string,string> GetItemsFromXmlString(string xml)
        {
            Dictionary<string,string> dics = new Dictionary<string,string>();
            try
            {

                XmlDocument dom = new XmlDocument();
                // A null XmlResolver stops LoadXml from resolving external DTDs or entities.
                dom.XmlResolver = null;

                //提取XML
                dom.LoadXml(xml);

                StringBuilder sb = new StringBuilder();
                string type;

                XmlNodeList xmlnodeList = dom.SelectNodes("/Classes/Class");

                foreach (XmlNode x in xmlnodeList)
                {
                    // Each Class must have a Type attribute; a missing one throws, and the
                    // dictionary built so far is returned from the catch.
                    type = x.Attributes["Type"].InnerText;

                    XmlNodeList xmlnodeListPerson = x.ChildNodes;
                    foreach (XmlNode y in xmlnodeListPerson)
                    {
                        // A child with a RelatedChild attribute, whatever its value, is tagged
                        // with "|1", so children "5" (with RelatedChild) and "6" give "5|1,6".
                        if (y.Attributes["RelatedChild"] != null)
                        {
                            sb.Append(y.InnerText + "|1,");
                        }
                        else
                        {
                            sb.Append(y.InnerText + ",");
                        }
                    }
                    
                    if (sb.Length > 0)
                    {
                        sb.Remove(sb.Length - 1, 1);
                    }

                    // Classes sharing a Type are merged: a second "A" class with child "9" turns
                    // "5|1,6" into "5|1,6,9".
                    if (!dics.ContainsKey(type))
                    {
                        dics.Add(type, sb.ToString());
                    }
                    else
                    {
                        dics[type] = dics[type] + "," + sb.ToString();
                    }
                    // The builder is cleared after each Class so that children do not leak into
                    // the next Type.
                    sb.Remove(0, sb.Length);

                }

                return dics;
            }
            catch
            {
            }

            return dics;
        }



        /// <summary>
        /// 构造树JsCode
        /// </summary>
        /// <param name="menuCode"></param>
        /// <returns></returns>
        public static string GetTreeString(string menuCode)
        {
            StringBuilder sb = new StringBuilder();
            List<EnSystemMenu> menuList = BizSystemMenu.GetList(menuCode, false);

            foreach (EnSystemMenu entry in menuList)
            {
                // ParentCode "0" marks a root item, which is added to a script variable named
                // "tree" that the page must already define; every other item is added to "tree" +
                // ParentCode, so that parent's line has to appear earlier in the script.
                if (entry.ParentCode == "0")
                {
                    // The last constructor argument is "code-kind". For menu "001" named "Sys"
                    // with IsLinkFinalMenu 1 this gives "var tree001 = new
                    // WebFXCheckBoxTreeItem('Sys',null,null,'','','','001-1');tree.add(tree001);".
                    sb.AppendFormat(
                      "var tree{1} = new WebFXCheckBoxTreeItem('{0}',null,null,'','','','{1}-{3}');tree.add(tree{1});{2}",
                      entry.MenuName, entry.MenuCode, Environment.NewLine,entry.IsLinkFinalMenu);
                }
                else
                {
                    sb.AppendFormat(
                          "var tree{1} = new WebFXCheckBoxTreeItem('{0}',null,null,'','','','{1}-{4}');{3}.add(tree{1});{2}",
                          entry.MenuName, entry.MenuCode, Environment.NewLine, "tree" + entry.ParentCode,entry.IsLinkFinalMenu);
                }
            }
            
            #region 包含最后级菜单

            Partner.Util.Generic.EntityList<EnSystemMenuLast> listSystemMenuLast = BizSystemMenuLast.GetAll(menuCode);

            foreach (EnSystemMenuLast en in listSystemMenuLast)
            {
                // Last-level menus are written after all ordinary menus so their parents already
                // exist, and they carry the kind 2.
                sb.AppendFormat(
                           "var tree{1} = new WebFXCheckBoxTreeItem('{0}',null,null,'','','','{1}-{4}');{3}.add(tree{1});{2}",
                           en.MenuName, en.MenuCode, Environment.NewLine, "tree" + en.ParentCode, 2);
            }

            #endregion

            #region 包含功能菜单

            Partner.Util.Generic.EntityList<EnSystemFunction> funcList = BizSystemFunction.GetEntryListByMenuCode(menuCode);
            foreach (EnSystemFunction entry in funcList)
            {
                // Functions come last, are attached to tree + ParentCode and carry the kind 3.
                sb.AppendFormat(
                          "var tree{1} = new WebFXCheckBoxTreeItem('{0}',null,null,'','','','{1}-{4}');{3}.add(tree{1});{2}",
                          entry.FunctionName, entry.FunctionCode, Environment.NewLine, "tree" + entry.ParentCode, 3);
            }

            #endregion

            return sb.ToString();
        }

        /// <summary>
        /// 根据用户判断该用户所在的人员组是否有权操作
        /// </summary>
        public static bool IsCanDoGroupPurview(string groupCode)
        {
            // The three IsCan helpers check the current EaUser against one admin-type flag each:
            // configuration, membership or group creation.
            return CheckGroupAction(EaUser.Instance.UserID, groupCode, EnGroupGroupAdmin.EnumAdminType.有配置权限);
        }
        /// <summary>
        /// 根据用户判断该用户所在的人员组是否有权操作
        /// </summary>
        /// <returns></returns>
        public static bool IsCanDoGroupMember(string groupCode)
        {
            return CheckGroupAction(EaUser.Instance.UserID, groupCode, EnGroupGroupAdmin.EnumAdminType.有成员权限);
        }

        /// <summary>
        /// 根据用户判断该用户所在的人员组是否有权操作
        /// </summary>
        /// <returns></returns>
        public static bool IsCanCreateModiDelGroup(string groupCode)
        {
            return CheckGroupAction(EaUser.Instance.UserID, groupCode, EnGroupGroupAdmin.EnumAdminType.有建组权限);
        }

        /// <summary>
        /// 根据用户判断该用户所在的人员组是否有权操作
        /// </summary>
        public static bool CheckGroupAction(long userID,string groupCode,EnGroupGroupAdmin.EnumAdminType actionType)
        {
             int adminType = -1;
             // The out value is discarded; callers who need the matched admin type use the
             // four-argument overload.
             return CheckGroupAction(userID, groupCode, actionType,out adminType);
        }

        /// <summary>
        /// adminType comes back as -1 when nothing matches, 0 when the user holds the global
        /// GROUP_CONFIG purview, and otherwise the AdminType of the last matching admin record
        /// seen.
        /// </summary>
        public static bool CheckGroupAction(long userID, string groupCode, EnGroupGroupAdmin.EnumAdminType actionType,out int adminType)
        {
            adminType = -1;

            //如果拥有人员组的管理操作的权限，则有操作权限
            if (EaUser.CheckPurview(PurviewConst.GROUP_CONFIG))
            {
                adminType = 0;
                return true;
            }
            bool flag = false;
            bool isPass;
            // 找出该用户的所有管理权限的人员组
            List<EnGroupGroupAdmin> list = BizGroupGroupAdmin.GetAdministrableGroups(userID);
            // 找出本人所有拥有管理权限的人员组
            List<string> listGroup = BizUserGroup.GetAdminGroupsOfUser(userID);

            //判断自己创建的组
            if (listGroup.Contains(groupCode))
            {
                list = null;
                listGroup = null;
                return false;
            }

            foreach (EnGroupGroupAdmin entry in list)
            {
                isPass = false;

                if (entry.BeAdminGroupCode == groupCode)
                {
                    isPass = true;
                }
                else if (groupCode.StartsWith(entry.BeAdminGroupCode) && entry.IsContainsBranch == 1)
                {
                    isPass = true;
                }
                if (isPass)
                {
                    adminType = entry.AdminType;

                    // A match of the 所有 type sets the flag but does not stop the loop, so later
                    // matches can still overwrite adminType.
                    if (entry.AdminType == (int)EnGroupGroupAdmin.EnumAdminType.所有)
                    {
                        flag = true;
                    }
                    else if ((entry.AdminType & (int)actionType) == (int)actionType)
                    {
                        flag = true;
                        break;
                    }
                }
            }

            list = null;
            listGroup = null;

            return flag;
        }

        /// <summary>
        /// 检查人员组对于自己管理后台的功能(0 全部)
        /// </summary>
        /// <param name="groupType"></param>
        /// <param name="checkNum"></param>
        /// <returns></returns>
        public static bool CheckGroupType(int groupType,int checkNum)
        {
            if (groupType == (int)EnGroupGroupAdmin.EnumAdminType.所有)
            {
                return true;
            }
            
            if ((groupType & checkNum) == checkNum)
            {
                return true;
            }

            return false;
        }

        

        /// <summary>
        /// 加解密
        /// </summary>
        /// <param name="isEncode"></param>
        /// <param name="keyPrefix"></param>
        /// <param name="input"></param>
        public static void EncodeOrDecode(bool isEncode,string keyPrefix,ref string input)
        {
            EncodeOrDecode(isEncode, keyPrefix, ref input, EaUser.Instance.UserID.ToString());
        }

        public static void EncodeOrDecode(bool isEncode, string keyPrefix, ref string input,string userID)
        {
            try
            {
                if (isEncode)
                {
                    // Null or empty input is left unchanged in both directions.
                    if (!String.IsNullOrEmpty(input))
                    {
                        // The key is the first eight characters of prefix + userID padded with
                        // "0": prefix "ab" and user 12 give "ab120000". A prefix of eight or more
                        // characters leaves the user ID out of the key.
                        input = CryptoHelper.DES_Encrypt(input, (keyPrefix + userID + "00000000").Substring(0, 8));
                    }
                }
                else
                {
                    if (!String.IsNullOrEmpty(input))
                    {
                        input = CryptoHelper.DES_Decrypt(input, (keyPrefix + userID + "00000000").Substring(0, 8));
                    }
                }
            }
            catch
            {
                // Any exception from encryption or decryption, such as text that is not valid
                // ciphertext for the key, turns the value into "".
                input = "";
            }
        }
        /// <summary>
        /// The Encode and Decode overloads wrap the by-ref method so callers get the result as a
        /// return value; the overloads without userID use the current EaUser.
        /// </summary>
        public static string Encode(string input, string keyPrefix)
        {
            return Encode(input, keyPrefix, EaUser.Instance.UserID.ToString());
        }
        public static string Encode(string input, string keyPrefix,string userID)
        {
            string output = input;
            EncodeOrDecode(true, keyPrefix, ref output,userID);
            return output;
        }

        public static string Decode(string input, string keyPrefix, string userID)
        {
            string output = input;
            EncodeOrDecode(false, keyPrefix, ref output, userID);
            return output;
        }
        public static string Decode(string input, string keyPrefix)
        {
            return Decode(input, keyPrefix, EaUser.Instance.UserID.ToString());
        }

        /// <summary>
        /// Splits input on commas, encrypts or decrypts each piece with the current user's key, and
        /// joins the results with commas again.
        /// </summary>
        public static string GetEncodeOrDecodeString(string input, string keyPrefix, bool isEncode)
        {
            string[] inputArray = input.Split(',');
            string inputItem;
            StringBuilder sb = new StringBuilder();

            string userID = EaUser.Instance.UserID.ToString();
            for (int i = 0, j = inputArray.Length; i < j; i++)
            {
                inputItem = inputArray[i];
                // A piece that fails is emptied rather than aborting the whole list, so "x,bad,y"
                // can decode to "a,,c".
                EncodeOrDecode(isEncode, keyPrefix, ref inputItem, userID);
                sb.Append(inputItem + ",");
            }

            // Split always yields at least one element, so the builder always ends with a comma to
            // remove here.
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
                return sb.ToString();
            }

            return "";
        }

        public static string GetEncodeString(string input, string keyPrefix)
        {
            return GetEncodeOrDecodeString(input, keyPrefix, true);
        }

        public static string GetDecodeString(string input, string keyPrefix)
        {
            return GetEncodeOrDecodeString(input, keyPrefix, false);
        }

        /// <summary>
        /// Only the first three characters of classCode are compared with the purview's allowed
        /// class codes, and a "*" entry grants every class.
        /// </summary>
        public static bool CheckPurviewType(string purviewCode, string classCode, string typeCode)
        {
            if (String.IsNullOrEmpty(classCode))
            {
                return false;
            }

            // A classCode shorter than three characters makes Substring throw.
            classCode = classCode.Substring(0, 3);

            IList<string> list = UserHandle.GetPurviewClassCode(purviewCode, typeCode);
            if (list == null)
            {
                return false;
            }

            if (list.Contains("*"))
            {
                return true;
            }

            return list.Contains(classCode);
        }

        /// <summary>
        /// Link types other than 单位菜单 and 系统管理菜单 get an empty icon path.
        /// </summary>
        public static void GetMenuIco(int type, ref string ico)
        {
            switch (type)
            {
                case (int)EnSystemMenu.EnumLinkType.单位菜单:
                    ico = "/Lib/Skin/ComImages/tupperware_green.png";
                    break;
                case (int)EnSystemMenu.EnumLinkType.系统管理菜单:
                    ico = "/Lib/Skin/ComImages/tupperware_Red.png";
                    break;
                default:
                    ico = "";
                    break;
            }

        }

        /// <summary>
        /// Builds one lookup from code to display item over all menus, last-level menus and
        /// functions; only function items carry TypeSelectionZone.
        /// </summary>
        public static Dictionary<string, EnTreeItem> GetMenusAndFunctions()
        {
            Dictionary<string, EnTreeItem> dics = new Dictionary<string, EnTreeItem>();

            List<EnSystemMenu> list = BizSystemMenu.GetList("",false);
            EnTreeItem item = null;

            foreach (EnSystemMenu en in list)
            {
                item = new EnTreeItem();
                item.Name = en.MenuName;
                item.Code = en.MenuCode;
                // Add throws ArgumentException on a repeated key, so codes must be unique across
                // all three sources.
                dics.Add(en.MenuCode, item);
            }
            #region 包含最后级菜单

            Partner.Util.Generic.EntityList<EnSystemMenuLast> entityList = BizSystemMenuLast.GetAll("");

            foreach (EnSystemMenuLast en in entityList)
            {
                item = new EnTreeItem();
                item.Name = en.MenuName;
                item.Code = en.MenuCode;

                dics.Add(en.MenuCode, item);
            }
            #endregion

            #region 包含功能菜单

            Partner.Util.Generic.EntityList<EnSystemFunction> funcList = BizSystemFunction.GetEntryListByMenuCode("");
            foreach (EnSystemFunction en in funcList)
            {
                item = new EnTreeItem();
                item.Name = en.FunctionName;
                item.Code = en.FunctionCode;
                item.TypeSelectionZone = en.TypeSelectionZone;

                dics.Add(en.FunctionCode, item);
            }

            #endregion


            return dics;
        }

        /// <summary>
        /// Splits a hierarchical code into its cumulative prefixes of the given length: "001002003"
        /// with length 3 gives "001", "001002" and "001002003", and without the whole code when
        /// isIncludeSelf is false.
        /// </summary>
        public static string[] ProcString(string input, int length,bool isIncludeSelf)
        {
            // Empty input gives a single "", and a length that does not divide the input evenly
            // returns the input alone.
            if (String.IsNullOrEmpty(input))
            {
                return new string[] { "" };
            }

            int res = input.Length % length;
            if (res != 0)
            {
                return new string[] { input };
            }

            int count = input.Length / length;
            if (!isIncludeSelf)
            {
                count--;
            }

            string[] temp = new string[count];
            for (int i = 0; i < count; i++)
            {
                temp[i] = input.Substring(0, length * (i + 1));
                
            }

            return temp;
        }

        /// <summary>
        /// Collects the distinct three-character prefix chains of all codes, in first-seen order,
        /// so ["001002", "001003"] yields "001", "001002" and "001003".
        /// </summary>
        public static List<string> ProcString(List<string> inputList)
        {

            List<string> lists = new List<string>();
            string[] array;
            foreach (string item in inputList)
            {
                array = ProcString(item, 3, true);
                foreach (string array_item in array)
                {
                    if (!lists.Contains(array_item))
                    {
                        lists.Add(array_item);
                    }
                }
            }

            return lists;
        }




        /// <summary>
        /// 获取未排序的可用菜单并排序
        /// </summary>
        /// <param name="selfCodeList"></param>
        /// <param name="corpID"></param>
        /// <returns></returns>
        public static List<EnSystemMenu> GetOrderedSystemList(string selfCodeList, int corpID)
        {
            List<EnSystemMenu> sortedCodeList = BizSystemMenu.GetList("",true);

            string[] array = selfCodeList.Split(',');
            EnSystemMenu en;

            List<EnSystemMenu> corpList = new List<EnSystemMenu>();


            #region 已排序
            // A null list from GetUserPurviewSystemList means no company filter, and every menu is
            // allowed.
            List<string> lists = BizSystemMenu.GetUserPurviewSystemList(corpID);
            foreach (string code in array)
            {
                // Only three-character codes, which are top-level menus, are taken from
                // selfCodeList; other entries are ignored.
                if (code.Length == 3)
                {
                    en = BizSystemMenu.GetEntryByMenuCode(code);
                    if (en != null)
                    {
                        if (lists == null || lists.Contains(code))
                        {
                            corpList.Add(en);
                        }
                        // The entry is removed from sortedCodeList even when the company filter
                        // drops it, and that list is the one the second pass walks.
                        sortedCodeList.Remove(en);
                    }
                }

            }
            #endregion

            #region 未排序

            foreach (EnSystemMenu item in sortedCodeList)
            {
                if (lists == null || lists.Contains(item.MenuCode))
                {
                    corpList.Add(item);
                }
            }
            #endregion

            List<EnSystemMenu> corpListNew = new List<EnSystemMenu>();

            EaUser ea = EaUser.Instance;

            // A final filter keeps only menus in which the current user, or the agent user, has a
            // sub-menu.
            foreach (EnSystemMenu item in corpList)
            {
                if (DorraTor.WebAdmin.Purview.Instance.IsHadSubMenu(ea.UserID, ea.AgentUserID, item.MenuCode))
                {
                    corpListNew.Add(item);
                }
            }

            return corpListNew;
        }

        /// <summary>
        /// Wrapping the list in commas makes IndexOf match whole codes only: in ",001,002," the
        /// code "01" is not found. The output follows the menu list's order, not the input's.
        /// </summary>
        public static string GetMenuNameByMenuCodeList(string menuList)
        {
            if (String.IsNullOrEmpty(menuList))
            {
                return "";
            }
            menuList = "," + menuList + ",";

            StringBuilder sb = new StringBuilder();

            Partner.Util.Generic.EntityList<EnSystemMenu> list = BizSystemMenu.GetList("",false);
            foreach (EnSystemMenu en in list)
            {
                if (menuList.IndexOf("," + en.MenuCode + ",") > -1)
                {
                    // Names are joined by "、", for example "Sys(001)、Users(002)".
                    sb.Append(en.MenuName + "(" + en.MenuCode + ")、");
                }
            }

            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            return sb.ToString();
        }
        /// <summary>
        /// Unlike the string overload, this keeps the caller's order and looks up each code on its
        /// own, skipping codes with no menu.
        /// </summary>
        public static string GetMenuNameByMenuCodeList(string[] menuList)
        {
            StringBuilder sb = new StringBuilder();

            EnSystemMenu en;
            foreach (string code in menuList)
            {
                en = BizSystemMenu.GetEntryByMenuCode(code);
                if (en!=null)
                {
                    sb.Append(en.MenuName + "(" + en.MenuCode + ")、");
                }
            }

            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Same whole-code matching as GetMenuNameByMenuCodeList, applied to last-level menus.
        /// </summary>
        public static string GetLastMenuNameByMenuCodeList(string menuList)
        {
            if (String.IsNullOrEmpty(menuList))
            {
                return "";
            }
            menuList = "," + menuList + ",";

            StringBuilder sb = new StringBuilder();

            Partner.Util.Generic.EntityList<EnSystemMenuLast> list = BizSystemMenuLast.GetAll("");
            foreach (EnSystemMenuLast en in list)
            {
                if (menuList.IndexOf("," + en.MenuCode + ",") > -1)
                {
                    sb.Append(en.MenuName + "(" + en.MenuCode + ")、");
                }
            }

            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Decodes a group admin bit mask into names, with 0 read as 所有.
        /// </summary>
        public static string GetGroupAdminTypeComment(int adminType)
        {
            if (adminType == 0)
            {
                return "所有";
            }

            string rtn = "";

            int power;
            string[] array = new string[] { "建组", "权限", "成员" };
            for (int i = 0; i < 3; i++)
            {
                // Bits 1, 2 and 4 map to 建组, 权限 and 成员, so 5 gives "建组、成员"; higher bits are
                // ignored.
                power = (int)Math.Pow(2, i);

                if ((adminType & power) == power)
                {
                    rtn += array[i] + "、";
                }
            }

            rtn = rtn.TrimEnd('、');
            return rtn;

        }

        /// <summary>
        /// Resolves a comma-separated list of function codes to "Name(code)" entries joined by "、".
        /// </summary>
        public static string GetFunctionNameByFunctionCodeList(string functionList)
        {
            if (String.IsNullOrEmpty(functionList))
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();
            Dictionary<string, string> dics = new Dictionary<string, string>();


            List<EnSystemFunction> list = GetDefaultFunction();
            foreach (EnSystemFunction f in list)
            {
                // Add throws ArgumentException when DefaultFunction.xml repeats a key.
                dics.Add(f.FunctionCode, f.FunctionName);
            }




            string[] array = functionList.Split(',');
            EnSystemFunction item;
            foreach (string f in array)
            {
                // A code whose third- and second-to-last characters are "00" is taken to be a
                // default function: "101001" is looked up as "001" in the XML table, while other
                // codes go through BizSystemFunction. Codes shorter than three characters make
                // Substring throw.
                if (f.Substring(f.Length - 3, 2) == "00")
                {
                    string funcCode = f.Substring(f.Length - 3);
                    if (dics.ContainsKey(funcCode))
                    {
                        sb.Append(dics[funcCode] + "(" + funcCode + ")、");
                    }
                }
                else
                {
                    item = BizSystemFunction.GetEntryByFunctionCode(f);
                    if (item != null)
                    {
                        sb.Append(item.FunctionName + "(" + item.FunctionCode + ")、");
                    }
                }

            }

            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns the code and name of the first last-level menu whose translated link URL,
        /// without trailing slashes, equals url ignoring case; both are "" when no menu matches.
        /// </summary>
        public static string MatchLastMenu(string url, out string menuName)
        {
            string retCode = "";

            menuName = "";
            
            List<EnSystemMenuLast> list = BizSystemMenuLast.GetAll("");
            string tempLinkUrl = "";
            foreach (EnSystemMenuLast item in list)
            {
                tempLinkUrl = DorraTor.WebAdmin.SystemRootConfig.UrlTrans(item.LinkUrl);
                tempLinkUrl = tempLinkUrl.TrimEnd('/');
                // Only the stored link is trimmed, so a url that ends in "/" does not match.
                if (tempLinkUrl.Equals(url, StringComparison.CurrentCultureIgnoreCase))
                {
                    retCode = item.MenuCode;
                    menuName = item.MenuName;
                    break;
                }
            }

            return retCode;
        }

    }
}
