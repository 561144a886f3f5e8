/*
 * Manages the projects and roles of a project management system as a tree of user groups: the
 * system group, project groups beneath it, and role groups beneath each project, each full code
 * being the parent's code followed by a three-digit code. Reads, updates and deletes are handed
 * straight to GroupProvider. Creating a project or a role runs in one SQL transaction. It creates
 * the group and then grants the default menu and function permissions, which come from an XML file
 * cached in the ASP.NET cache. It commits only if every step returns 1. Member adds and removals
 * for a role also share one transaction per call. The XML loading uses HttpContext.Current, so the
 * create methods need a live web request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Caching;
using System.Xml;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using DorraTor.WebAdmin.Entity;

namespace DorraTor.WebAdmin
{
    public class PMSProvider
    {
        /// <summary>
        /// Code of the root group that every project hangs under; when the PMSystemCode app setting
        /// is absent it falls back to "PMS", so project codes come out like "PMS008".
        /// </summary>
        private static readonly string _PMSGroupCode = ConfigurationSettings.AppSettings["PMSystemCode"] ?? "PMS";
        /// <summary>
        /// Virtual path of the default-permission XML; it is mapped with Server.MapPath. When it is
        /// null or empty, getProjectDefaultAuth yields an empty list and nothing is cached.
        /// </summary>
        private static readonly string _ProjectDefaultAuthXMLPath = ConfigurationSettings.AppSettings["ProjectDefaultAuthXMLPath"];
        private static readonly string _ProjectDefaultAuthCache = "PMS.ProjectDefaultAuth";
        /// <summary>
        /// Role code in the XML that marks the permission template for roles added later by
        /// CreateProjectRole; CreateProject skips this entry instead of creating it as a group.
        /// </summary>
        private static readonly string _ProjectDefaultRoleAutoCode = "000";

        //项目管理
        #region GetRoleByProject --取得系统下项目列表
        /// <summary>
        /// 取得系统下项目列表
        /// </summary>
        /// <returns></returns>
        public static IList<EnUserGroup> GetRoleByProject(string projectCode) {
            return GroupProvider.GetGroupByParent(projectCode);
        }
        #endregion

        #region GetRoleByProjectAndUserPurview --取得用户权限内的项目列表
        /// <summary>
        /// 取得用户权限内的项目列表
        /// </summary>
        /// <returns></returns>
        public static IList<EnUserGroup> GetRoleByProjectAndUserPurview(string projectCode, long userID) {
            return GroupProvider.GetGroupByParentAndUserPurview(projectCode, userID);
        }
        #endregion

        #region GetUserExistsRoleByProject --取得用户存在角色的项目列表
        /// <summary>
        /// 取得用户存在角色的项目列表
        /// </summary>
        /// <returns></returns>
        public static IList<EnUserGroup> GetUserExistsRoleByProject(string projectCode, long userID) {
            return GroupProvider.GetGroupByParentAndUser(projectCode, userID);
        }
        #endregion

        //角色管理
        #region 角色管理

        #region GetRoleEntityByRoleCode --取得角色实体
        /// <summary>
        /// 取得角色实体
        /// </summary>
        /// <param name="roleCode"></param>
        /// <returns></returns>
        public static EnUserGroup GetRoleEntityByRoleCode(string roleCode) {
            return GroupProvider.GetGroupEntityByGroupCode(roleCode);
        }
        #endregion

        #region GetRoleMemberCount --取得角色的成员数量
        /// <summary>
        /// 取得角色的成员数量
        /// </summary>
        /// <returns></returns>
        public static int GetRoleMemberCount(string roleCode) {
            return GroupProvider.GetUserGroupMemberCount(roleCode);
        }
        #endregion

        #region GetRoleMember --取得角色的成员列表
        /// <summary>
        /// 取得角色的成员列表
        /// </summary>
        /// <returns></returns>
        public static IList<long> GetRoleMember(string roleCode) {
            return GroupProvider.GetUserGroupUserByGroupCode(roleCode);
        }
        #endregion
        #region CreateProject --创建项目
        /// <summary>
        /// 创建项目
        /// </summary>
        /// <param name="projectName"></param>
        /// <param name="projectMemo"></param>
        /// <returns>失败返回-1，成功返回项目代码</returns>
        public static string CreateProject(string validate, string projectName, string projectMemo) {
            // The returned code must contain three digits, or creation stops with "-1" before any
            // connection is opened.
            string maxProjectCode = GroupProvider.GetMaxGroupCodeByParent(_PMSGroupCode);
            Regex regex = new Regex(@"\d{3}");
            if (!regex.IsMatch(maxProjectCode)) {
                return "-1";
            }
            else {
                // For example, "007" becomes 8 and is formatted back to "008", so the project's
                // full code is "PMS008" with the default root code.
                string projectCode = (Convert.ToInt32(maxProjectCode) + 1).ToString("000");
                string projectRoleCode = _PMSGroupCode + projectCode;
                long userID = EaUser.Instance.UserID;

                using (SqlConnection conn = new SqlConnection(Common.FrameWorkSqlConnStr)) {
                    conn.Open();
                    // Every group and permission insert below is passed this transaction, so a
                    // failure at any step undoes the project group and all roles already created.
                    SqlTransaction trans = conn.BeginTransaction();

                    //创建项目角色组
                    EnUserGroup adminRole = new EnUserGroup();
                    adminRole.GroupCode = projectCode;
                    adminRole.GroupName = projectName;
                    adminRole.GroupMemo = projectMemo;
                    adminRole.ParentCode = _PMSGroupCode;
                    // Project and role groups created by this class all use group type 1 and
                    // record the current EaUser as creator.
                    adminRole.GroupType = 1;
                    adminRole.UserID = userID;
                    // A return value of 1 is the only one treated as success here and in every
                    // later step; anything else ends in rollback.
                    int result = GroupProvider.CreateUserGroup(trans, adminRole);

                    //添加角色组权限
                    if (result == 1) {
                        IList<EnPMSProjectDefaultAuth> auth = getProjectDefaultAuth();
                        string currentGroup = string.Empty;
                        foreach (EnPMSProjectDefaultAuth item in auth) {
                            // Each remaining XML role becomes a child group of the new project.
                            // Its full code is projectRoleCode plus the XML code, e.g. "PMS008" +
                            // "001" gives "PMS008001".
                            if (item.Code != _ProjectDefaultRoleAutoCode) {
                                EnUserGroup newRole = new EnUserGroup();
                                newRole.GroupCode = item.Code;
                                newRole.GroupName = item.Name;
                                newRole.GroupMemo = item.Memo;
                                newRole.ParentCode = projectRoleCode;
                                newRole.GroupType = 1;
                                newRole.UserID = userID;
                                result = GroupProvider.CreateUserGroup(trans, newRole);
                                if (result != 1) {
                                    // Leaving the loop with result other than 1 drops straight to
                                    // the rollback below; roles not yet reached are never created.
                                    break;
                                }
                                currentGroup = projectRoleCode + item.Code;
                                //创建权限
                                foreach (EnPMSProjectDefaultAuthItem auth_c in item.Auth) {
                                    // Only LastMenu and Function items are granted. Any other type
                                    // leaves result at its previous value of 1, so such items are
                                    // passed over without failing.
                                    switch (auth_c.Type) {
                                        case EnPMSProjectDefaultAuthItem.AuthType.LastMenu:
                                            result = GroupProvider.InsertGroupMenuPurview(trans, currentGroup, auth_c.Code);
                                            break;
                                        case EnPMSProjectDefaultAuthItem.AuthType.Function:
                                            result = GroupProvider.InsertGroupFunctionPurview(trans, currentGroup, auth_c.Code,
                                                string.Format("<Classes><Class Type=\"PMSGroup\"><Item>{0}</Item></Class></Classes>", projectRoleCode));
                                            break;
                                    }
                                    if (result != 1) {
                                        break;
                                    }
                                }
                                if (result != 1) {
                                    break;
                                }
                                //设置为角色管理员
                                if (item.Manage == 1) {
                                    result = GroupProvider.SetGroupGroupAdmin(trans, currentGroup, projectRoleCode,
                                        true, GroupProvider.AdminType.All);
                                    if (result != 1) {
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (result == 1) {
                        trans.Commit();
                        // The log entry is written only after a successful commit, so rolled-back
                        // attempts leave no trace in the log.
                        Log.Instance.Add(Log.LogType.Warning, string.Format("创建项目角色组《{0}({1})》", projectName, projectRoleCode));
                    }
                    else {
                        // Returning inside the using block still disposes the connection, so the
                        // rolled-back transaction is not left open.
                        trans.Rollback();
                        return "-1";
                    }
                }
                return projectRoleCode;
            }
        }
        #endregion
        #region getProjectDefaultAuth --获取新建项目默认权限
        /// <summary>
        /// 获取新建项目默认权限
        /// </summary>
        /// <returns></returns>
        static IList<EnPMSProjectDefaultAuth> getProjectDefaultAuth() {
            // The cached list is a single shared object. Every caller receives the same instance
            // until the cache entry expires, so it must not be modified.
            object isCache = HttpContext.Current.Cache[_ProjectDefaultAuthCache];
            IList<EnPMSProjectDefaultAuth> config = new List<EnPMSProjectDefaultAuth>();
            if (isCache == null) {
                XmlDocument xml = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched while loading.
                xml.XmlResolver = null;
                if (!string.IsNullOrEmpty(_ProjectDefaultAuthXMLPath)) {
                    string _xmlPath = HttpContext.Current.Server.MapPath(_ProjectDefaultAuthXMLPath);

                    try {
                        xml.Load(_xmlPath);
                        EnPMSProjectDefaultAuth _auth;
                        EnPMSProjectDefaultAuthItem _authItem;
                        int manage, current;
                        // Each root/role element must carry code, name, memo and manage
                        // attributes, and each auth child must carry code, type and current. A
                        // missing attribute gives a null reference and the load fails.
                        foreach (XmlNode node in xml.SelectNodes("root/role")) {
                            _auth = new EnPMSProjectDefaultAuth();
                            _auth.Code = node.Attributes["code"].Value;
                            _auth.Name = node.Attributes["name"].Value;
                            _auth.Memo = node.Attributes["memo"].Value;
                            // A non-numeric manage or current value leaves the out variable at 0
                            // rather than failing. A non-numeric type, by contrast, throws in
                            // Convert.ToInt32.
                            int.TryParse(node.Attributes["manage"].Value, out manage);
                            _auth.Manage = manage;
                            foreach (XmlNode nodeItem in node.SelectNodes("auth")) {
                                _authItem = new EnPMSProjectDefaultAuthItem();
                                _authItem.Code = nodeItem.Attributes["code"].Value;
                                _authItem.Type = (EnPMSProjectDefaultAuthItem.AuthType)Convert.ToInt32(nodeItem.Attributes["type"].Value);
                                int.TryParse(nodeItem.Attributes["current"].Value, out current);
                                _authItem.Current = current;
                                _auth.Auth.Add(_authItem);
                            }
                            config.Add(_auth);
                        }
                    }
                    catch {
                        // Any load or parse error propagates to the caller, and nothing is cached,
                        // so the next call tries the file again.
                        throw;
                    }
                    //内存信息并添加xml及时间依赖
                    HttpContext.Current.Cache.Insert(_ProjectDefaultAuthCache,
                        config, new CacheDependency(_xmlPath), DateTime.Now.AddDays(6),
                        System.Web.Caching.Cache.NoSlidingExpiration);
                }
            }
            else
                config = isCache as IList<EnPMSProjectDefaultAuth>;
            return config;
        }
        #endregion
        #region getRoleDefaultAuth --获取新建角色默认权限
        /// <summary>
        /// 获取新建角色默认权限
        /// </summary>
        /// <returns></returns>
        static IList<EnPMSProjectDefaultAuthItem> getRoleDefaultAuth() {
            // Gets its result by scanning the same cached configuration for the "000" template
            // role.
            IList<EnPMSProjectDefaultAuth> config = getProjectDefaultAuth();
            foreach (EnPMSProjectDefaultAuth item in config) {
                if (item.Code == _ProjectDefaultRoleAutoCode) {
                    return item.Auth;
                }
            }
            // A null return means the XML has no "000" role. CreateProjectRole treats that as
            // failure and rolls back the new role.
            return null;
        }
        #endregion
        #region UpdateProject --更新项目
        /// <summary>
        /// 更新项目
        /// </summary>
        /// <param name="projectCode"></param>
        /// <param name="projectName"></param>
        /// <param name="projectMemo"></param>
        /// <returns></returns>
        public static int UpdateProject(string validate, string projectCode, string projectName, string projectMemo) {
            // Only code, name and memo are filled in; the other fields of the entity keep their
            // defaults.
            EnUserGroup entity = new EnUserGroup();
            entity.GroupCode = projectCode;
            entity.GroupName = projectName;
            entity.GroupMemo = projectMemo;
            return GroupProvider.UpdateUserGroup(entity);
        }
        #endregion
        #region DeleteProject --删除项目
        /// <summary>
        /// 删除project
        /// </summary>
        /// <param name="projectCode"></param>
        /// <returns></returns>
        public static int DeleteProject(string validate, string projectCode) {
            return GroupProvider.DeleteUserGroup(projectCode);
        }
        #endregion
        #region CreateProjectRole --创建项目角色
        /// <summary>
        /// 创建项目角色
        /// </summary>
        /// <param name="roleName"></param>
        /// <param name="roleMemo"></param>
        /// <returns>失败返回-1，成功返回角色代码</returns>
        public static string CreateProjectRole(string validate, string projectCode, string roleName, string roleMemo) {
            // Looks up the highest code under the given project, which must be the project's full
            // code such as "PMS008".
            string maxRoleCode = GroupProvider.GetMaxGroupCodeByParent(projectCode);
            Regex regex = new Regex(@"\d{3}");
            if (!regex.IsMatch(maxRoleCode)) {
                return "-1";
            }
            else {
                int temp = Convert.ToInt32(maxRoleCode) + 1;
                // New role codes never fall below 011. For example, "003" gives 4, which is raised
                // to 11, or "011"; "011" gives 12, or "012". Codes 001 to 010 are therefore never
                // produced here.
                if (!(temp > 10))
                    temp = 11;
                string roleCode = temp.ToString("000");
                // The full role code is the project code followed by the role code, e.g. "PMS008"
                // + "011" gives "PMS008011".
                string projectRoleCode = projectCode + roleCode;

                using (SqlConnection conn = new SqlConnection(Common.FrameWorkSqlConnStr)) {
                    conn.Open();
                    SqlTransaction trans = conn.BeginTransaction();

                    EnUserGroup adminRole = new EnUserGroup();
                    adminRole.GroupCode = roleCode;
                    adminRole.GroupName = roleName;
                    adminRole.GroupMemo = roleMemo;
                    adminRole.ParentCode = projectCode;
                    adminRole.GroupType = 1;
                    adminRole.UserID = EaUser.Instance.UserID;
                    int result = GroupProvider.CreateUserGroup(trans, adminRole);

                    //添加角色权限
                    if (result == 1) {
                        IList<EnPMSProjectDefaultAuthItem> auth = getRoleDefaultAuth();
                        // Setting result to -1 with an empty list skips the grant loop and forces
                        // the rollback, so the group created above is undone.
                        if (auth == null) {
                            result = -1;
                            auth = new List<EnPMSProjectDefaultAuthItem>();
                        }
                        foreach (EnPMSProjectDefaultAuthItem auth_c in auth) {
                            switch (auth_c.Type) {
                                case EnPMSProjectDefaultAuthItem.AuthType.LastMenu:
                                    result = GroupProvider.InsertGroupMenuPurview(trans, projectRoleCode, auth_c.Code);
                                    break;
                                case EnPMSProjectDefaultAuthItem.AuthType.Function:
                                    result = GroupProvider.InsertGroupFunctionPurview(trans, projectRoleCode, auth_c.Code,
                                        string.Format("<Classes><Class Type=\"PMSGroup\"><Item>{0}</Item></Class></Classes>", projectCode));
                                    break;
                            }
                            // The first failing grant stops the loop; earlier grants in this call
                            // are undone by the rollback.
                            if (result != 1) {
                                break;
                            }
                        }
                    }

                    if (result == 1) {
                        trans.Commit();
                        Log.Instance.Add(Log.LogType.Warning, string.Format("创建角色组《{0}({1})》", roleName, projectRoleCode));
                    }
                    else {
                        trans.Rollback();
                        return "-1";
                    }
                }

                return projectRoleCode;
            }
        }
        #endregion
        #region UpdateProjectRole --更新项目角色
        /// <summary>
        /// 更新项目角色
        /// </summary>
        /// <param name="roleCode"></param>
        /// <param name="roleName"></param>
        /// <param name="roleMemo"></param>
        /// <returns></returns>
        public static int UpdateProjectRole(string validate, string roleCode, string roleName, string roleMemo) {
            EnUserGroup entity = new EnUserGroup();
            entity.GroupCode = roleCode;
            entity.GroupName = roleName;
            entity.GroupMemo = roleMemo;
            return GroupProvider.UpdateUserGroup(entity);
        }
        #endregion
        #region DeleteProjectRole --删除项目角色
        /// <summary>
        /// 删除角色组
        /// </summary>
        /// <param name="roleCode"></param>
        /// <returns></returns>
        public static int DeleteProjectRole(string validate, string roleCode) {
            return GroupProvider.DeleteUserGroup(roleCode);
        }
        #endregion
        #region AddProjectRoleMember --添加项目角色成员
        /// <summary>
        /// 添加项目角色成员
        /// </summary>
        /// <param name="roleCode"></param>
        /// <param name="userID"></param>
        /// <returns></returns>
        public static int AddProjectRoleMember(string validate, string roleCode, params long[] userID) {
            // Starting at 1 means an empty userID array still commits an empty transaction, writes
            // the log entry and returns 1.
            int result = 1;
            using (SqlConnection conn = new SqlConnection(Common.FrameWorkSqlConnStr)) {
                conn.Open();
                SqlTransaction trans = conn.BeginTransaction();
                foreach (long user in userID) {
                    // Only a return of 0 counts as failure here, unlike the create methods. Any
                    // other value lets the loop continue and the batch commit.
                    if (result == 0) {
                        break;
                    }
                    result = GroupProvider.AddUserGroupMember(trans, roleCode, user);
                }
                if (result == 0)
                    trans.Rollback();
                else {
                    trans.Commit();
                    Log.Instance.Add(Log.LogType.Warning, string.Format("添加角色组《{0}》成员", roleCode));
                    // Any non-zero return from the last member call is normalised to 1, so callers
                    // see only 0 or 1.
                    result = 1;
                }
            }

            return result;
        }
        #endregion
        #region DeleteProjectRoleMember --删除项目角色成员
        /// <summary>
        /// 删除项目角色成员
        /// </summary>
        /// <param name="roleCode"></param>
        /// <param name="userID"></param>
        /// <returns></returns>
        public static int DeleteProjectRoleMember(string validate, string roleCode, params long[] userID) {
            // Same batch pattern as AddProjectRoleMember: an empty array commits and returns 1,
            // and a 0 from any removal stops the loop and rolls back every removal made in this
            // call.
            int result = 1;
            using (SqlConnection conn = new SqlConnection(Common.FrameWorkSqlConnStr)) {
                conn.Open();
                SqlTransaction trans = conn.BeginTransaction();
                foreach (long user in userID) {
                    if (result == 0) {
                        break;
                    }
                    result = GroupProvider.DeleteUserGroupUser(trans, roleCode, user);
                }
                if (result == 0)
                    trans.Rollback();
                else {
                    trans.Commit();
                    Log.Instance.Add(Log.LogType.Warning, string.Format("删除角色组《{0}》成员", roleCode));
                    // Non-zero results from the last removal are reported as 1, matching the add
                    // method.
                    result = 1;
                }
            }

            return result;
        }
        #endregion

        #endregion
    }
}
