/*
 * Serves the user-group admin page over HTTP with plain-text replies. ProcessRequest reads the
 * action query value and passes the request to one handler method. Unknown or missing actions
 * write nothing. Each method reads its inputs through PTNRequest from the form or query string,
 * decodes encoded codes through Tools, and checks the caller's rights and the group's GroupType
 * bits. It then calls the Biz* data classes, writes a Log entry, and drops cached purview or role
 * data through UserHandle, OrganManager or the ASP.NET cache, so later requests load the new
 * rights. Replies are short messages, "num$message" strings from del, or an object literal from
 * GetAllGroupUsers.
 */
using System;
using System.Collections.Generic;
using System.Web;
using DorraTor.ClassLib;
using DorraTor.EaLogin;
using DorraTor.FrameWork;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using DorraTor.FrameWork.Web;
using DorraTor.FrameWork.Web.Handler.UserGroup;
using DorraTor.WebAdmin;

namespace DorraTor.FrameWork.Web.Handler.UserGroup
{
    /// <summary>
    /// Each action method runs on the HttpContext it is given, but PTNRequest reads its values
    /// without that context and the log and cache calls use HttpContext.Current, so they are meant
    /// for the current request only.
    /// </summary>
    public class Handler : WebHandlerBase, IHttpHandler
    {

        #region IHttpHandler 成员
        /// <summary>
        /// 处理当前请求的对象
        /// </summary>
        /// <param name="context"></param>
        public void ProcessRequest(HttpContext context)
        {
            // Every reply, including the object literal from GetAllGroupUsers, is sent as
            // text/plain.
            context.Response.ContentType = "text/plain";

            // The action value is matched case-sensitively; add/modi, addAdmin/delAdmin and
            // setInherit/cancelInherit each share one method, told apart by the bool argument.
            string action = context.Request.QueryString["action"];

            switch (action)
            {
                case "add":
                    doGroup(context, true);
                    break;
                case "modi":
                    doGroup(context, false);
                    break;
                case "del":
                    del(context);
                    break;
                case "addAdmin":
                    doGroupAdmin(context, true);
                    break;
                case "delAdmin":
                    doGroupAdmin(context, false);
                    break;
                case "procGroupMember":
                    procGroupMember(context);
                    break;
                case "setInherit":
                    setInherit(context, true);
                    break;
                case "cancelInherit":
                    setInherit(context, false);
                    break;
                case "saveGroupPurview":
                    saveGroupPurview(context);
                    break;
                case "UpdateFunctionClassXml":
                    UpdateFunctionClassXml(context);
                    break;
                case "GetAllGroupUsers":
                    GetAllGroupUsers(context);
                    break;
                // An unknown or missing action leaves the response body empty.
                default:
                    break;
            }

        }

        #region ...
        /// <summary>
        /// Lists a group's members as an object with two parts: dict, one entry per membership row
        /// with userid, autocode and a 1-based index, and list, whatever
        /// Tools.ProcGetUserName_Spell_Type_ByUserID returns for the comma-joined user IDs.
        /// </summary>
        public void GetAllGroupUsers(HttpContext context)
        {
            string strUsersCode = string.Empty;
            string groupCode = PTNRequest.GetFormString("groupCode");
            // groupCode arrives encoded and is decoded in place with the same key setInherit uses.
            Tools.EncodeOrDecode(false, "+gmem", ref groupCode);

            List<EnUserGroupUser> eus = BizUserGroupUser.GetEntryList(groupCode);
            // A null list is reported as an error; an empty list still produces dict:[] and a list
            // built from an empty ID string.
            if (eus != null)
            {
                System.Text.StringBuilder sbCode = new System.Text.StringBuilder();
                System.Text.StringBuilder sbDicts = new System.Text.StringBuilder();
                sbDicts.Append("[");
                int index = 1;
                foreach (EnUserGroupUser eu in eus)
                {

                    // For users 12 and 15 with AutoCode 3 and 4 the builders hold "12,15," and "[{
                    // userid:12,autocode:3,index:1 },{ userid:15,autocode:4,index:2 },".
                    sbCode.AppendFormat("{0},", eu.UserID);
                    sbDicts.AppendFormat("{{ userid:{0},autocode:{1},index:{2} }},", eu.UserID, eu.AutoCode,index++);

                }
                // A length above 1 means at least one entry follows the opening bracket, so the
                // trailing comma is cut; with no members the lone "[" is kept and closed to "[]".
                if (sbDicts.Length > 1)
                {
                    sbDicts.Remove(sbDicts.Length - 1,1);
                }
                sbDicts.Append("]");
                if (sbCode.Length > 0)
                {
                    // TrimEnd removes the trailing comma, turning "12,15," into "12,15".
                    strUsersCode = sbCode.ToString().TrimEnd(',');
                }
                // The keys are unquoted, so the reply is a JavaScript object literal rather than
                // strict JSON.
                context.Response.Write("{ dict:" + sbDicts.ToString() + ",");
                context.Response.Write("list:" + Tools.ProcGetUserName_Spell_Type_ByUserID(strUsersCode.ToString()) + "}");



            }
            else
            {
                context.Response.Write("{error:'参数错误'}");
            }
        }
        #endregion
        #region ...
        /// <summary>
        /// Stores the classXml form text as a group's class-level setting for one function, after
        /// both codes are decoded and the group is found.
        /// </summary>
        public void UpdateFunctionClassXml(HttpContext context)
        {
            HttpResponse response = context.Response;

            string groupCode = PTNRequest.GetFormString("groupCode");
            // The same key is used for groupCode in saveGroupPurview.
            Tools.EncodeOrDecode(false, "gum", ref groupCode);
            if (string.IsNullOrEmpty(groupCode))
            {
                response.Write("groupCode参数错误");
                return;
            }
            EnUserGroup euGp = BizUserGroup.GetEntryByGroupCode(groupCode);
            if (euGp == null)
            {
                response.Write("不存在的组");
                return;
            }
            if (!Tools.IsCanDoGroupPurview(groupCode))
            {
                SetErrorMsg("您没有组可使用权限管理的权限，请联系管理人员开通 *^_^*");
            }
            string functionCode = PTNRequest.GetFormString("functionCode");
            // functionCode uses the gume key, the one saveGroupPurview uses for its menu and
            // function lists.
            Tools.EncodeOrDecode(false, "gume", ref functionCode);
            if (string.IsNullOrEmpty(functionCode))
            {
                response.Write("functionCode参数错误");
                return;
            }


            // The value is read straight from Request.Form; the log entry HTML-encodes it so any
            // markup shows as text inside the pre block.
            string newClassXml = context.Request.Form["classXml"];

            bool isXmlChanged = PTNRequest.GetFormString("IsXmlChanged") == "true" ? true : false;


            //加入权限总表
            EnSystemFunction euSF = BizSystemFunction.GetEntryByFunctionCode(functionCode);


            // If either lookup returns null, the save, the log entry and the cache removal are
            // skipped, and the reply below is written either way.
            EnUserGroup euUg = BizUserGroup.GetEntryByGroupCode(groupCode);
            if (euSF != null && euUg != null)
            {
                BizGroupFunctionPurview.UpdateFunctionClassXml(groupCode, functionCode, newClassXml);

                //加入日志
                Log.Instance.Add(Log.LogType.Info, PurviewConst.PURVIEW_GROUP_USE_MANAGE_MANAGE, string.Format("更新角色组{0}({1})对功能《{2}({3})》的分类权限为:<br /><pre>{4}</pre>", euUg.GroupName, euUg.GroupCode, euSF.FunctionName, euSF.FunctionCode, HttpUtility.HtmlEncode(newClassXml)));
                // Drops cached purview for this group and function so its members reload the new
                // setting.
                UserHandle.RemovePurview(groupCode, functionCode);

            }
            // The reply carries the server's local time as hours and minutes, for example "14 :
            // 05".
            response.Write("设置已成功保存于 " + DateTime.Now.ToString("HH : mm"));
        }

        #endregion
        #region
        //保存组可使用权限
        //参数:
        //groupCode 组编号
        //delMenuList 被删除的菜单 逗号分隔
        //newMenuList 新增的菜单 逗号分隔
        //delFuncList 被删除的功能 逗号分隔
        //newFuncList 新增的功能 逗号分隔
        public void saveGroupPurview(HttpContext context)
        {
            HttpResponse response = context.Response;

            // A non-empty from value only changes the purview constant the log entry is filed
            // under.
            string from = PTNRequest.GetFormString("from");
            string groupCode = PTNRequest.GetFormString("groupCode");


            string groupName = "";
            // A code starting with '#' names a user's agent group. The rest is parsed as a user
            // ID, which stays 0 if parsing fails, and the code is kept as sent without decoding or
            // a group lookup. For example "#1024" gives user 1024.
            if (groupCode[0] == '#')
            {
                long userID = 0;
                long.TryParse(groupCode.Replace("#", ""), out userID);
                groupName = HRDataProvider.GetUserName(userID) + "的代理组";
            }
            else
            {
                // Any other code is decoded and must name an existing group, whose name is used in
                // the log.
                Tools.EncodeOrDecode(false, "gum", ref groupCode);
                if (string.IsNullOrEmpty(groupCode))
                {
                    response.Write("groupCode参数错误");
                    return;
                }
                if (!Tools.IsCanDoGroupPurview(groupCode))
                {
                    SetErrorMsg("您没有组可使用权限管理的权限，请联系管理人员开通 *^_^*");
                }
                EnUserGroup euGp = BizUserGroup.GetEntryByGroupCode(groupCode);
                if (euGp == null)
                {
                    response.Write("不存在的组");
                    return;
                }
                groupName = euGp.GroupName;
            }

            //需要删除目录功能缓存的权限对象列表
            IList<string> lstNeedRemovePC = new List<string>();
            // strGroupCodeList gathers every deleted and added menu and function code,
            // comma-joined, for the cache clearing; strLogComment gathers their names for the log
            // text.
            string strGroupCodeList = string.Empty;

            string strLogComment = "";
            //菜单系统
            //--处理被删除的菜单-------------------

            string delMenuList = PTNRequest.GetFormString("delMenuList");
            // Each of the four lists is passed through FilterSql, then decoded with the gume key
            // only when it is non-empty after filtering.
            delMenuList = StringHelper.FilterSql(delMenuList);
            if (!string.IsNullOrEmpty(delMenuList))
            {
                delMenuList = Tools.GetDecodeString(delMenuList, "gume");
                BizGroupMenuPurview.DeleteList(groupCode, delMenuList);


                // A comma is added only when codes are already gathered, so "a" followed by "b,c"
                // becomes "a,b,c".
                strGroupCodeList += strGroupCodeList.Length == 0 ? delMenuList : "," + delMenuList;

                strLogComment += ",被删除的菜单有:" + Tools.GetLastMenuNameByMenuCodeList(delMenuList);
            }
            //--增加新菜单------------------------
            string newMenuList = PTNRequest.GetFormString("newMenuList");
            newMenuList = StringHelper.FilterSql(newMenuList);

            if (!string.IsNullOrEmpty(newMenuList))
            {
                newMenuList = Tools.GetDecodeString(newMenuList, "gume");
                BizGroupMenuPurview.AddList(groupCode, newMenuList);

                strGroupCodeList += strGroupCodeList.Length == 0 ? newMenuList : "," + newMenuList;
                strLogComment += ",新增加的菜单有:" + Tools.GetLastMenuNameByMenuCodeList(newMenuList);
            }

            //功能列表
            //--处理被删除的功能-------------------
            string delFuncList = PTNRequest.GetFormString("delFuncList");
            delFuncList = StringHelper.FilterSql(delFuncList);
            if (!string.IsNullOrEmpty(delFuncList))
            {
                delFuncList = Tools.GetDecodeString(delFuncList, "gume");
                BizGroupFunctionPurview.DeleteList(groupCode, delFuncList);


                strGroupCodeList += strGroupCodeList.Length == 0 ? delFuncList : "," + delFuncList;

                strLogComment += ",被删除的功能有:" + Tools.GetFunctionNameByFunctionCodeList(delFuncList);
            }
            //--增加新功能------------------------
            string newFuncList = PTNRequest.GetFormString("newFuncList");
            newFuncList = StringHelper.FilterSql(newFuncList);
            if (!string.IsNullOrEmpty(newFuncList))
            {
                newFuncList = Tools.GetDecodeString(newFuncList, "gume");
                // The empty string is passed as the third argument of AddList for every added
                // function.
                BizGroupFunctionPurview.AddList(groupCode, newFuncList, "");

                strGroupCodeList += strGroupCodeList.Length == 0 ? newFuncList : "," + newFuncList;
                strLogComment += ",新增加的功能有:" + Tools.GetFunctionNameByFunctionCodeList(newFuncList);
            }

            // When none of the four lists held codes, nothing is logged or cleared, but the
            // success reply is still written.
            if (strGroupCodeList.Length > 0)
            {
                // Duplicates are dropped, so a code that appears in two lists is passed to
                // RemovePurview once.
                string[] tmps = strGroupCodeList.Split(',');
                foreach (string tmp in tmps)
                {
                    if (!lstNeedRemovePC.Contains(tmp)) lstNeedRemovePC.Add(tmp);
                }
                UserHandle.RemovePurview(groupCode, lstNeedRemovePC);//清除涉及到的有此权限的用户缓存
                Log.Instance.Add(Log.LogType.Info, from != "" ? PurviewConst.PURVIEW_TO_GROUP_MANAGE : PurviewConst.PURVIEW_GROUP_USE_MANAGE_MANAGE, string.Format("变更角色组《{0}({1})》的可使用权限{2}", groupName, groupCode, strLogComment));
            }


            response.Write("设置已成功保存于 " + DateTime.Now.ToString("HH : mm"));
        }
        #endregion
        #region
        //设置组成员继承属性
        public void setInherit(HttpContext context, bool flag)
        {
            HttpResponse response = context.Response;
            string groupCode = PTNRequest.GetQueryString("groupCode");
            // The code is decoded with the +gmem key, like GetAllGroupUsers.
            Tools.EncodeOrDecode(false, "+gmem", ref groupCode);
            if (string.IsNullOrEmpty(groupCode))
            {
                response.Write("groupCode参数错误");
                return;
            }
            if (!Tools.IsCanDoGroupMember(groupCode))
            {
                SetErrorMsg("您没有设置权限继承的权限，请联系管理人员开通 *^_^*");
            }
            EnUserGroup euGp = BizUserGroup.GetEntryByGroupCode(groupCode);
            if (euGp == null)
            {
                response.Write("不存在的组");
                return;
            }
            // This is the same GroupType bit-64 check that procGroupMember makes.
            if (!Tools.CheckGroupType(euGp.GroupType, 64))
            {
                SetErrorMsg("组的设置不允许在此进行成员以及成员的权限管理");
            }

            // UserList is a comma-separated list of user IDs taken from the query string.
            string userList = PTNRequest.GetQueryString("UserList");
            userList = StringHelper.FilterSql(userList);
            if (!string.IsNullOrEmpty(userList))
            {
                IList<long> lstUserID = new List<long>();
                foreach (string strUserID in userList.Split(','))
                {
                    // Convert.ToInt64 throws FormatException on a non-numeric or empty entry, such
                    // as one left by a trailing comma.
                    long userID = Convert.ToInt64(strUserID);
                    if (!lstUserID.Contains(userID)) lstUserID.Add(userID);
                }
                // The listed users' cached purview is cleared before the inherit flag is changed.
                // The unfiltered comma list is what goes to UserGroupUserSetInherit.
                UserHandle.ClearPurview(lstUserID, 0);
                BizUserGroupUser.UserGroupUserSetInherit(groupCode, userList, flag);

                {
                    //加入日志
                    string op = flag ? "设置角色组《{0}({1})》的成员{2}继承权限" : "取消角色组《{0}({1})》的成员 {2} 的继承权限";
                    // The group is fetched again only to put its name in the log.
                    Log.Instance.Add(Log.LogType.Info, string.Format(op, BizUserGroup.GetEntryByGroupCode(groupCode).GroupName, groupCode, Tools.ProcGetUserNameByUserID(userList)));
                }


            }
            // The same reply is written when UserList is empty and nothing changed.
            response.Write("操作成功");
        }
        #endregion

        #region
        //设置或删除 可管理组的组
        public void doGroupAdmin(HttpContext context, bool flag)
        {
            HttpResponse response = context.Response;

            string groupCode = PTNRequest.GetQueryString("groupCode");
            // Both group codes are decoded with the +ga key.
            Tools.EncodeOrDecode(false, "+ga", ref groupCode);
            if (string.IsNullOrEmpty(groupCode))
            {
                response.Write("groupCode参数错误");
                return;
            }
            if (!Tools.IsCanDoGroupPurview(groupCode))
            {
                SetErrorMsg("您没有设置可管理角色组的权限，请联系管理人员开通 *^_^*");
            }

            string beAdminGroupCode = PTNRequest.GetQueryString("beAdminGroupCode");
            Tools.EncodeOrDecode(false, "+ga", ref beAdminGroupCode);
            if (string.IsNullOrEmpty(beAdminGroupCode))
            {
                response.Write("beAdminGroupCode参数错误");
                return;
            }

            string adminType = PTNRequest.GetQueryString("adminType");
            // adminTypeValue stays 0 unless the decoded text is an integer.
            adminType = Tools.Decode(adminType, "admintp");
            int adminTypeValue = 0;
            if (StringHelper.IsInteger(adminType))
            {
                adminTypeValue = int.Parse(adminType);
            }
            else
            {
                this.SetErrorMsg("错误的参数admintype");
            }


            EnUserGroup euAdmin = BizUserGroup.GetEntryByGroupCode(groupCode);
            EnUserGroup euBeAdmin = BizUserGroup.GetEntryByGroupCode(beAdminGroupCode);
            // Both groups must exist; otherwise the not-found reply is written and nothing
            // changes.
            if (euAdmin != null && euBeAdmin != null)
            {
                //组是否可管理下属组
                if (!Tools.CheckGroupType(euAdmin.GroupType, 16))
                {
                    SetErrorMsg("组的设置不允许在此可管理哪些组");
                }
                //不允许是同一个组
                if (groupCode == beAdminGroupCode) SetErrorMsg("管理组和被管理组不能是同一个！");

                //加入此表
                EnGroupGroupAdmin egga = new EnGroupGroupAdmin();
                egga.GroupCode = groupCode;
                egga.BeAdminGroupCode = beAdminGroupCode;
                // Only the exact value "1" sets IsContainsBranch; any other value leaves the
                // entity's default, and the log then reads as excluding branch groups.
                if (PTNRequest.GetQueryString("IsContainsBranch") == "1")
                {
                    egga.IsContainsBranch = 1;
                }

                egga.AdminType = adminTypeValue;
                string op = string.Empty;


                // Add and Delete each receive an entity built the same way, from both codes, the
                // branch flag and the admin type; op only feeds the log text.
                if (flag)
                {
                    BizGroupGroupAdmin.Add(egga);
                    op = "添加";
                }
                else
                {
                    BizGroupGroupAdmin.Delete(egga);
                    op = "取消";
                }

                //加入日志
                Log.Instance.Add(Log.LogType.Info, EaUser.CheckPurview(PurviewConst.GROUP_CONFIG) ? PurviewConst.GROUP_CONFIG : PurviewConst.GROUP_CONFIG_PART, string.Format("{0}角色组《{1}({2})》内成员可对角色组《{3}({4})》{6}管理({5})"
                    , op, euAdmin.GroupName, euAdmin.GroupCode, euBeAdmin.GroupName, euBeAdmin.GroupCode, egga.IsContainsBranch == 1 ? "包括下支组" : "不包括下支组", Tools.GetGroupAdminTypeComment(adminTypeValue)));
            }
            else
            {
                response.Write("不存在的组别");
                return;
            }
            response.Write("操作成功");
        }
        #endregion
        #region
        //添加或删除 组成员
        public void procGroupMember(HttpContext context)
        {
            HttpResponse response = context.Response;

            // Each parameter is read from the form first and from the query string second.
            // groupCode is used as sent here, with no decode step.
            string groupCode = PTNRequest.GetFormString("groupCode");
            if (string.IsNullOrEmpty(groupCode))
            {
                groupCode = PTNRequest.GetQueryString("groupCode");//加这个是因为 angular.js的第一次提交只能使用?a=1&b=2来拆分参数
            }
            if (string.IsNullOrEmpty(groupCode))
            {
                response.Write("groupCode参数错误");
                return;
            }
            if (!Tools.IsCanDoGroupMember(groupCode))
            {
                SetErrorMsg("您没有操作组成员的权限，请联系管理人员开通 *^_^*");
            }

            EnUserGroup euGp = BizUserGroup.GetEntryByGroupCode(groupCode);
            if (euGp == null)
            {
                response.Write("不存在的组");
                return;
            }
            if (!Tools.CheckGroupType(euGp.GroupType, 64))
            {
                SetErrorMsg("组的设置不允许在此进行成员以及成员的权限管理");
            }
            string log = "";
            //移除成员
            string deletedUserList = PTNRequest.GetFormString("deletedUserList");
            if (string.IsNullOrEmpty(deletedUserList))
            {
                deletedUserList = PTNRequest.GetQueryString("deletedUserList"); //加这个是因为 angular.js的第一次提交只能使用?a=1&b=2来拆分参数
            }

            // Deleted IDs seed userList and added IDs are appended, so both sets get their cache
            // cleared; deleted "5" and added "7,8" give "5,7,8".
            deletedUserList = StringHelper.FilterSql(deletedUserList);
            string userList = string.Empty;


            if (!string.IsNullOrEmpty(deletedUserList))
            {
                userList = deletedUserList;
                // Members are removed before new ones are added, so an ID listed in both ends up
                // added.
                BizUserGroupUser.UserGroupUserDelete(groupCode, deletedUserList, false);
                log += "，删除了成员 " + Tools.ProcGetUserNameByUserID(deletedUserList) + "";

            }
            //添加成员
            string newUserList = PTNRequest.GetFormString("newAddUserList");
            if (string.IsNullOrEmpty(newUserList))
            {
                newUserList = PTNRequest.GetQueryString("newAddUserList"); //加这个是因为 angular.js的第一次提交只能使用?a=1&b=2来拆分参数
            }


            newUserList = StringHelper.FilterSql(newUserList);
            if (!string.IsNullOrEmpty(newUserList))
            {
                userList += userList.Length > 0 ? "," + newUserList : newUserList;
                BizUserGroupUser.AddList(groupCode, newUserList);
                log += "，增加了成员 " + Tools.ProcGetUserNameByUserID(newUserList) + "";
            }

            IList<long> lstUserID = new List<long>();
            if (userList.Length > 0)
            {
                foreach (string strUserID in userList.Split(','))
                {
                    // Convert.ToInt64 throws FormatException on a non-numeric or empty entry, and
                    // duplicates are skipped.
                    long userID = Convert.ToInt64(strUserID);
                    if (!lstUserID.Contains(userID)) lstUserID.Add(userID);
                }

                // The log goes under GROUP_CONFIG when the current user holds that right and under
                // GROUP_CONFIG_PART otherwise; doGroupAdmin and doGroup make the same choice.
                Log.Instance.Add(Log.LogType.Info, EaUser.CheckPurview(PurviewConst.GROUP_CONFIG) ? PurviewConst.GROUP_CONFIG : PurviewConst.GROUP_CONFIG_PART, string.Format("设置角色组《{0}({1})》的成员 {2}", BizUserGroup.GetEntryByGroupCode(groupCode).GroupName, groupCode, log));

                // The cache is cleared after the writes, so reloaded purview reflects the new
                // membership.
                UserHandle.ClearPurview(lstUserID, 0);
            }
            // The system menu cache for the current corporation is dropped on every successful
            // call, even when no member changed. Its key is the constant, an underscore and the
            // CorpID.
            if (HttpContext.Current.Cache[Const.CACHE_PURVIEW_SYSTEM_MENU + "_" + EaUser.Instance.CorpID] != null)
            {
                HttpContext.Current.Cache.Remove(Const.CACHE_PURVIEW_SYSTEM_MENU + "_" + EaUser.Instance.CorpID);
            }

            response.Write("操作成功");
        }
        #endregion
        #region
        //删除组
        public void del(HttpContext context)
        {
            HttpResponse response = context.Response;

            // GroupCode, with a capital G, is read from the form and used without decoding.
            string groupCode = PTNRequest.GetFormString("GroupCode");
            EnUserGroup euGp = BizUserGroup.GetEntryByGroupCode(groupCode);

            int level = -1;
            // Besides the rights result, CheckGroupAction returns level. The reply below ties a
            // level above 0 to the caller not being the group's top admin, which blocks the delete
            // when the group already has purview.
            if (!Tools.CheckGroupAction(EaUser.Instance.UserID, groupCode, EnGroupGroupAdmin.EnumAdminType.删除组, out level))
            {
                this.SetErrorMsg("0$您没有删除角色组的权限，请联系管理人员开通 *^_^*");
            }

            //考虑当操作人不是当前组的管理者,且存在有组成员时且存在权限


            if (level > 0 && BizUserGroup.CheckUserGroupIfHasPurview(groupCode))
            {
                response.Write("0$该组已经存在权限，您不是该组的最高管理员，删除失败");
                return;
            }

            // When the group is not found the type check is skipped, and Del decides the outcome.
            if (euGp != null && !Tools.CheckGroupType(euGp.GroupType, 8))
            {
                SetErrorMsg("0$组的设置不允许在此删除该组");
            }


            // Del's result picks the message: 0 for failure, 1 for success and 9 for a missing or
            // already deleted record. Any other number gets an empty message, for example "7$".
            int num = BizUserGroup.Del(groupCode);
            string op = string.Empty;
            switch (num)
            {
                case 0:
                    op = "删除失败";
                    break;
                case 1:
                    // Only a successful delete is logged and clears the group's cached user
                    // purview and the role cache.
                    op = "删除成功";
                    //加入日志
                    Log.Instance.Add(Log.LogType.Info, "", string.Format("删除角色组《{0}({1})》", euGp.GroupName, groupCode));
                    //移除缓存用户权限
                    UserHandle.ClearPurview(groupCode);
                    OrganManager.ClearCache_Role(-1);
                    break;
                case 9:
                    op = "记录不存在或已经删除";
                    break;
            }
            response.Write(num + "$" + op);
        }
        #endregion

        #region
        //组添加
        public void doGroup(HttpContext context, bool flag)
        {
            HttpResponse response = context.Response;
            // The group's own code must be exactly 3 characters. The rights check joins it to the
            // parent code, so parent "001002" and "005" give "001002005".
            string groupCode = PTNRequest.GetQueryString("GroupCode");
            if (string.IsNullOrEmpty(groupCode)
                || groupCode.Length != 3)
            {
                response.Write("菜单编号必须是3位");
                return;
            }
            string parentGroupCode = PTNRequest.GetQueryString("ParentCode");

            if (flag)//新建的组编号 不加密 只有父编号
            {
                // On modi the parent code is used as sent, without decoding.
                Tools.EncodeOrDecode(false, "+g", ref parentGroupCode);
            }


            // The parent code length must be 0, 3, 6 and so on; a 4-character parent is rejected.
            if (parentGroupCode.Length % 3 != 0 && parentGroupCode != "")
            {
                response.Write("父系菜单编号必须是3位的倍数 或者 为空");
                return;
            }

            if (!Tools.IsCanCreateModiDelGroup(parentGroupCode + groupCode))
            {
                SetErrorMsg("您没有管理角色组的权限，请联系管理人员开通 *^_^*");
            }

            string groupName = PTNRequest.GetQueryString("GroupName");

            if (string.IsNullOrEmpty(groupName))
            {
                response.Write("角色组名称不能为空");
                return;
            }
            //不强制检查继承选项
            int isInherit = PTNRequest.GetQueryInt32("IsInherit");

            // A new or edited entity starts as last level, with GroupType 0 and IsInherit 0, and
            // belongs to the current user.
            EnUserGroup eu = new EnUserGroup();
            eu.GroupCode = groupCode;
            eu.GroupName = groupName;
            eu.IsInherit = 0;
            eu.IsLastLevel = 1;

            // Only the memo goes through FilterSql; the name and codes are stored as read.
            eu.GroupMemo = StringHelper.FilterSql(PTNRequest.GetQueryString("GroupMemo"));
            eu.ParentCode = parentGroupCode;
            eu.UserID = EaUser.Instance.UserID;
            eu.GroupType = 0;

            //校验是否有权限在此父组下添加子组
            if (parentGroupCode != "")
            {
                // A non-empty parent code must name an existing group whose GroupType has bit 2
                // set.
                EnUserGroup euPG = BizUserGroup.GetEntryByGroupCode(parentGroupCode);
                if (euPG == null)
                {
                    response.Write("父组不存在！！");
                    return;
                }
                if (!Tools.CheckGroupType(euPG.GroupType, 2))
                {
                    SetErrorMsg("组的设置不允许在此添加子组");
                }
            }

            if (flag)
            {
                // Add returns -1 for a code already in use and -2 when the parent is last level;
                // any other value is treated as success.
                int num = BizUserGroup.Add(eu);
                if (num == -1)
                {
                    response.Write("菜单编号已经被使用");
                    return;
                }
                else if (num == -2)
                {
                    response.Write("父组已经是最后一级的组，不允许再添加下级组"); ;
                    return;
                }

                //加入日志
                Log.Instance.Add(Log.LogType.Info, EaUser.CheckPurview(PurviewConst.GROUP_CONFIG) ? PurviewConst.GROUP_CONFIG : PurviewConst.GROUP_CONFIG_PART, string.Format("添加角色组《{0}({1})》", groupName, groupCode));

                response.Write("ok");
            }
            else
            {
                string id = PTNRequest.GetQueryString("id");
                // On modi the record is found by the decoded id, which must be an integer and
                // becomes AutoCode for Update.
                Tools.EncodeOrDecode(false, "*g", ref id);
                if (!StringHelper.IsInteger(id))
                {
                    response.Write("ID参数错误");
                    return;
                }

                eu.AutoCode = int.Parse(id);
                BizUserGroup.Update(eu);
                //加入日志
                Log.Instance.Add(Log.LogType.Info, EaUser.CheckPurview(PurviewConst.GROUP_CONFIG) ? PurviewConst.GROUP_CONFIG : PurviewConst.GROUP_CONFIG_PART, string.Format("修改角色组《{0}({1})》", groupName, groupCode));

                response.Write("ok");
            }
            // Runs after both the add and modify success paths; every early return skips it.
            OrganManager.ClearCache_Role(-1);
        }
        #endregion
        /// <summary>
        /// 是否重用当前实例
        /// </summary>
        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler for each request.
                return false;
            }
        }

        #endregion
    }
}
