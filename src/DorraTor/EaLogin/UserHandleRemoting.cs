/*
 * Keeps logged-in users' session objects (EaUser) in a shared in-process Cache, checks logins and
 * permissions against SQL Server stored procedures, and is a MarshalByRefObject so it can be
 * called through .NET Remoting. The three-argument Get is the hub: almost every method resolves
 * the user through it, so a cache miss with a non-empty validate token reloads the user from
 * EA_spUserInfoGet and puts them back in the cache. LoginCheck starts a session and caches it. The
 * Change*, Extend and permission methods then change that cached object, usually calling Cache.Add
 * afterwards. Permission answers are memoised per user in Purview, PurviewClassXml and
 * UrlToPurviewCode until a RemovePurview or ClearPurview call drops them. Language lookups are
 * passed straight to LangCache.
 */
using System;
using System.Data.SqlClient;
using DorraTor.FrameWork.Utility;
using DorraTor.ClassLib;
using System.Data;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
namespace DorraTor.EaLogin
{
    /// <summary>
    /// 用户句柄类
    /// </summary>

    public class UserHandleRemoting : MarshalByRefObject
    {
        #region 登录验证类
        /// <summary>
        /// 登录验证
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="validate">身份验证</param>
        /// <returns>成功(1)，验证不通过(0)</returns>
        public int LoginCheck(long userID, string validate, long agentUserID)
        {
            // A cache miss reaches the database only when validate is non-empty, so an uncached
            // user with an empty token gets null here and the check fails.
            EaUser info = Get(userID, validate, agentUserID);

            // A freshly loaded object always has Validate equal to the token passed in, so the
            // token comparison only filters cached entries. Users with UserType "05" are always
            // refused. Both agent-window bounds are inclusive, so the current time must lie within
            // [AgentBeginTime, AgentEndTime].
            if (info != null && info.UserType != "05" && info.Validate == validate && info.AgentBeginTime <= DateTime.Now && info.AgentEndTime >= DateTime.Now)
            {
                return 1;
            }
            else
            {
                // A failed check evicts the user/agent entry, so the next call loads a fresh copy
                // instead of reusing the rejected one.
                Cache.Remove(userID, agentUserID);
                return 0;
            }
        }
        /// <summary>
        /// Convenience overload that fixes the login way to 1.
        /// </summary>
        public int LoginCheck(long userID, string pwd, string ip, ref string validate)
        {
            return LoginCheck(userID, pwd, ip, 1, ref validate);
        }
        /// <summary>
        /// 登录验证
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="pwd">登录密码</param>
        /// <param name="ip">客户登录IP</param>
        /// <returns>成功(1)，密码错误(2)，用户不存在(3)，用户未开通(4)、客户端IP不固定(5)、客户端一用户多金蝶账套(6)、客户端版本不匹配(7)</returns>
        public int LoginCheck2(long userID, string pwd, string ip, ref string validate)
        {
            // When no EA_User row matches, ExecuteScalar yields null and the user is reported as
            // missing (3) before the stored procedure runs.
            object storedPwd = SqlHelper.ExecuteScalar(Common.FrameWorkSqlConnStr, CommandType.Text, string.Format("SELECT Password FROM EA_User WHERE UserID={0}", userID));
            if (storedPwd == null)
            {
                return 3;
            }
            // Any user whose row exists goes through the full check with way 1.
            return LoginCheck(userID, pwd, ip, 1, ref validate);
        }
        /// <summary>
        /// 登录验证
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="pwd">登录密码</param>
        /// <param name="ip">客户登录IP</param>
        /// <returns>成功(1)，密码错误(2)，用户不存在(3)，用户未开通(4)、客户端IP不固定(5)、客户端一用户多金蝶账套(6)、客户端版本不匹配(7)</returns>
        public int LoginCheck(long userID, string pwd, string ip, int way, ref string validate)
        {
            // A caller with no token reuses the token of an already cached non-agent session
            // (agent id 0), so that session's token stays valid. Otherwise a new GUID string
            // becomes the token.
            if (string.IsNullOrEmpty(validate))
            {
                //获取最近连接的身份认证对象
                EaUser info = Cache.Get(userID, 0);

                if (info != null)
                {
                    validate = info.Validate;
                }
                else
                {
                    validate = Guid.NewGuid().ToString();
                }
            }
            int returns = 0;
            // @LoginFlag (index 4) and @LoginType (index 5) are output parameters. The result code
            // is taken from @LoginFlag only.
            SqlParameter[] parameters = {
                new SqlParameter("@userID", userID),
                new SqlParameter("@pwd", pwd),
                new SqlParameter("@validate",validate),
                new SqlParameter("@ip",ip),
                new SqlParameter("@LoginFlag",SqlDbType.Int),
                new SqlParameter("@LoginType",SqlDbType.Int)
            };
            parameters[4].Direction = ParameterDirection.Output;
            parameters[5].Direction = ParameterDirection.Output;
            // Any exception from the procedure call or from converting its output turns into code
            // 9, which is not among the documented codes.
            try
            {
                SqlHelper.ExecuteNonQuery(Common.FrameWorkSqlConnStr, CommandType.StoredProcedure, "EA_spUserLoginCheck", parameters);
                returns = Convert.ToInt32(parameters[4].Value);
            }
            catch
            {
                returns = 9;
            }
            // Further checks run only when the procedure accepts the login.
            if (returns == 1)
            {
                // validate is non-empty by now, so Get returns either the cached object or a newly
                // built one, never null.
                EaUser info = Get(userID, validate, 0);
                // Get defaults a NULL JobState to 1, so a user with no job state is refused with
                // code 2, the same as a disabled user.
                if (info.JobState <= 1)
                {
                    // Each rejection evicts the entry that Get just cached, so no refused session
                    // stays in memory.
                    Cache.Remove(userID, 0);
                    return 2;//用户禁用
                }
                else if (!info.IsOA)
                {
                    Cache.Remove(userID, 0);
                    return 5;
                }
                else if (info.CorpType > 3)
                {
                    Cache.Remove(userID, 0);
                    return 7;
                }
                else
                {
                    // Only accepted sessions record the way and IP, are marked online and are
                    // re-added to the cache.
                    info.Way = way;
                    info.IP = ip;
                    _changeState(info, UserState.在线);
                    Cache.Add(info);
                }
            }
            // Apart from the 2/5/7 overrides of a success, the procedure's code (or 9) is returned
            // unchanged.
            return returns;
        }
        /// <summary>
        /// 通过web域名获取当前域名绑定的UserID
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        public long GetCurrentUserByHttp(string host)
        {
            // Looks for a user id that has 6 digits or starts with "100", whose text form appears
            // as Ip in an EA_Config row whose Value contains the host. The most recently logged-in
            // match comes first, and ExecuteScalar takes it. A null host becomes an empty string,
            // so the pattern is '%%', which matches any non-null Value.
            object objectUserID = SqlHelper.ExecuteScalar(Common.FrameWorkSqlConnStr, CommandType.Text, "SELECT UserID FROM EA_User WHERE ((LEN(CAST(UserID AS varchar(16)))=6) OR SUBSTRING(CAST(UserID AS varchar(16)),1,3)='100') AND CAST(UserID AS varchar(16)) IN(SELECT Ip FROM EA_Config WHERE Value LIKE '%' + @host + '%') ORDER BY LastLoginTime DESC", new SqlParameter("@host", (object)host ?? string.Empty));
            // Returns 0 when nothing matches.
            if (objectUserID != null) return Convert.ToInt64(objectUserID);
            return 0;
        }
        /// <summary>
        /// 登出系统
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="agentUserID">代理的用户账号(0为非代理)</param>
        public void LoginOut(long userID, long agentUserID)
        {
            // Logout with way 1.
            LoginOut(userID, agentUserID, 1);
        }
        /// <summary>
        /// 登出系统
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="agentUserID">代理的用户账号(0为非代理)</param>
        public void LoginOut(long userID, long agentUserID, int way)
        {
            // Blanks the user's PasswordDe column in the database before the session is dropped.
            string sql = @"UPDATE EA_User
                              SET PasswordDe = ''
                            WHERE UserID = @userID;";
            SqlParameter parameterUserID = new SqlParameter("@userID", userID);
            // A database failure is ignored, so the cache entry is still removed afterwards.
            try
            {
                SqlHelper.ExecuteNonQuery(Common.FrameWorkSqlConnStr, CommandType.Text, sql, parameterUserID);
            }
            catch { }
            // Only the entry for this user/agent pair is removed. Other agent pairs of the same
            // user stay cached.
            Cache.Remove(userID, agentUserID);
        }
        /// <summary>
        /// 从缓存中清除指定的用户
        /// </summary>
        /// <param name="userID">登录账号</param>
        public void RemoveCacheUser(long userID, long agentUserID)
        {
            // Evicts one user/agent pair without touching the database.
            Cache.Remove(userID, agentUserID);
        }
        /// <summary>
        /// 从缓存中清除所有用户
        /// </summary>
        public void ClearCache()
        {
            // Drops every cached session. Later calls to Get reload a user only when they supply a
            // token.
            Cache.Clear();
        }
        #endregion

        #region 获取用类对象类
        /// <summary>
        /// 获取当前用户对象
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="validate">身份验证</param>
        /// <returns></returns>
        public EaUser Get(long userID, string validate, long agentUserID)
        {
            // The cache is keyed by the user id together with the agent user id. 0 means a direct,
            // non-agent session.
            EaUser info = Cache.Get(userID, agentUserID);
            // A cache miss with an empty token returns null without touching the database.
            if (info == null && !string.IsNullOrEmpty(validate))
            {
                // The object is created before the query. If the procedure returns no row or
                // throws, this blank, uncached object is returned rather than null.
                info = new EaUser();
                SqlParameter[] parameters ={                                         
                                          new SqlParameter("@userID",userID),
                                          new SqlParameter("@validate",validate),
                                          new SqlParameter("@agentUserID",agentUserID)
                                      };
                try
                {
                    using (SqlDataReader dr = SqlHelper.ExecuteReader(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr, CommandType.StoredProcedure, "EA_spUserInfoGet", parameters))
                    {
                        if (dr.Read())
                        {
                            info.UserID = Convert.ToInt64(dr["UserID"]);
                            // Missing names fall back step by step. With UserName and RealName
                            // both NULL and UserID 100234, Account and UserName both become
                            // "100234".
                            info.Account = dr["UserName"] == DBNull.Value ? dr["UserID"].ToString() : dr["UserName"].ToString();
                            info.UserName = dr["RealName"] == DBNull.Value ? info.Account : dr["RealName"].ToString();
                            info.CorpID = dr["CorpID"] == DBNull.Value ? 0 : Convert.ToInt32(dr["CorpID"]);
                            info.CorpRoleGroup = dr["CorpRoleGroup"].ToString();
                            // The stored token is the caller's token, not a value read from the
                            // database.
                            info.Validate = validate;
                            if (dr["DefaultSystemCode"] != DBNull.Value)
                            {
                                info.NowSystemID = dr["DefaultSystemCode"].ToString();
                            }
                            if (dr["StyleFolder"] != DBNull.Value)
                            {
                                info.StyleName = dr["StyleFolder"].ToString();
                            }
                            if (dr["LastClickMenu"] != DBNull.Value)
                            {
                                info.LastClickMenu = dr["LastClickMenu"].ToString();
                            }
                            // UserCode is parsed from its text. NULL becomes 0.
                            info.UserCode = dr["UserCode"] == DBNull.Value ? 0 : int.Parse(dr["UserCode"].ToString());
                            info.DepartmentCode = dr["DeptCode"] == DBNull.Value ? "" : dr["DeptCode"].ToString();
                            // A NULL ClassCode becomes "03", so such users pass the "05" exclusion
                            // in LoginCheck.
                            info.UserType = dr["ClassCode"] == DBNull.Value ? "03" : dr["ClassCode"].ToString();
                            // The defaults chosen here decide LoginCheck's outcomes: NULL JobState
                            // becomes 1 (refused), NULL IsOA becomes true, and NULL CorpType
                            // becomes 0.
                            info.JobState = dr["JobState"] == DBNull.Value ? 1 : Convert.ToInt32(dr["JobState"]);
                            info.IsOA = dr["IsOA"] == DBNull.Value || Convert.ToInt32(dr["IsOA"]) == 1;
                            info.CorpType = dr["CorpType"] == DBNull.Value ? 0 : Convert.ToInt32(dr["CorpType"]);
                            // AgentUserID is parsed from its text form. A NULL would give an empty
                            // string and throw, and the catch then returns the partly filled
                            // object without caching it.
                            info.AgentUserID = Convert.ToInt64(dr["AgentUserID"].ToString());
                            info.AgentUserName = dr["AgentUserName"].ToString();
                            // The agent window times are only assigned when present. Otherwise
                            // they keep whatever EaUser sets by default.
                            if (dr["AgentBeginTime"] != DBNull.Value)
                            {
                                info.AgentBeginTime = Convert.ToDateTime(dr["AgentBeginTime"]);
                            }
                            if (dr["AgentEndTime"] != DBNull.Value)
                            {
                                info.AgentEndTime = Convert.ToDateTime(dr["AgentEndTime"]);
                            }
                            // LoginUserID is the agent account when one is set (non-zero),
                            // otherwise the user's own id.
                            info.LoginUserID = info.AgentUserID == 0 ? info.UserID : info.AgentUserID;
                            // Only an object filled from a complete row is added to the cache.
                            Cache.Add(info);
                        }
                    }
                }
                catch { }
            }
            return info;
        }
        /// <summary>
        /// 获取所有登录用户
        /// </summary>
        /// <returns>登录用户列表</returns>
        public Dictionary<string, EaUser> Get()
        {
            // Returns the cache's own collection of all logged-in users.
            return DorraTor.EaLogin.Cache.Get();
        }
        /// <summary>
        /// 获取指定登录对象
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <returns>登录用户对象</returns>
        public EaUser Get(long userID)
        {
            // Looks up by user id alone, without an agent id.
            return Cache.Get(userID);
        }
        #endregion

        #region 存储用类其它属性类
        /// <summary>
        /// 设置当前使用的产品
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="validate">身份验证</param>
        /// <param name="agentUserID">代理的用户账号(0为非代理)</param>
        /// <param name="nowSystemID">设置的产品编码</param>
        public void ChangeSystem(long userID, string validate, long agentUserID, string nowSystemID)
        {
            // Get may load the user from the database when they are not cached.
            EaUser info = Get(userID, validate, agentUserID);
            // Nothing is written when the user is unknown or the system is unchanged.
            if (info != null && info.NowSystemID != nowSystemID)
            {
                // The previous system is kept in OldSystemID before it is overwritten.
                info.OldSystemID = info.NowSystemID;
                info.NowSystemID = nowSystemID;
                // The cache is updated before the database, so the in-memory value changes even if
                // the UPDATE below fails.
                Cache.Add(info);
                string sql = @"UPDATE EA_User
                                  SET DefaultSystemCode=@defaultSystem
                                WHERE UserID=@userID";
                SqlParameter[] parameters = { 
                                                new SqlParameter("@defaultSystem",info.NowSystemID),
                                                new SqlParameter("@userID",info.UserID)
                                            };
                // Database errors are ignored. The cached value then differs from the stored
                // DefaultSystemCode until the user is reloaded.
                try
                {
                    SqlHelper.ExecuteNonQuery(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr, CommandType.Text, sql, parameters);
                }
                catch { }
            }
        }
        /// <summary>
        /// 设置当前使用的皮肤
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="validate">身份验证</param>
        /// <param name="agentUserID">代理的用户账号(0为非代理)</param>
        /// <param name="styleName">皮肤名称</param>
        public void ChangeStyle(long userID, string validate, long agentUserID, string styleName)
        {
            // Same pattern as ChangeSystem: load or fetch the user, skip when the value is
            // unchanged, update the cache, then write StyleFolder.
            EaUser info = Get(userID, validate, agentUserID);
            if (info != null && info.StyleName != styleName)
            {
                info.StyleName = styleName;
                // The cache is refreshed before the database write, and a failed UPDATE is
                // ignored.
                Cache.Add(info);
                string sql = @"UPDATE EA_User
                                  SET StyleFolder=@styleFolder
                                WHERE UserID=@userID";
                SqlParameter[] parameters = { 
                                                new SqlParameter("@styleFolder",info.StyleName),
                                                new SqlParameter("@userID",info.UserID)
                                            };
                try
                {
                    SqlHelper.ExecuteNonQuery(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr, CommandType.Text, sql, parameters);
                }
                catch { }
            }
        }
        /// <summary>
        /// 更改最后一次点击的菜单链接
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="validate">身份验证</param>
        /// <param name="agentUserID">代理的用户账号(0为非代理)</param>
        /// <param name="newMenu">菜单链接地址</param>
        public void ChangeLastClickMenu(long userID, string validate, long agentUserID, string newMenu)
        {
            // Same pattern as ChangeStyle, applied to the last clicked menu.
            EaUser info = Get(userID, validate, agentUserID);
            if (info != null && info.LastClickMenu != newMenu)
            {
                info.LastClickMenu = newMenu;
                // The cached value changes even when the UPDATE below fails.
                Cache.Add(info);
                string sql = @"UPDATE EA_User
                                  SET LastClickMenu1=@lastClickMenu
                                WHERE UserID=@userID";
                SqlParameter[] parameters = { 
                                                new SqlParameter("@lastClickMenu",info.LastClickMenu),
                                                new SqlParameter("@userID",info.UserID)
                                            };
                try
                {
                    SqlHelper.ExecuteNonQuery(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr, CommandType.Text, sql, parameters);
                }
                catch { }

            }
        }

        /// <summary>
        /// 修改当前用户状态
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="validate">身份验证</param>
        /// <param name="agentUserID">代理的用户账号(0为非代理)</param>
        /// <param name="state">0:离开，1:忙碌，2:关机，3:空闲，4:听筒，5:在线，6:无状态</param>
        public void ChangeState(long userID, string validate, long agentUserID, UserState state)
        {
            // Changes only the in-memory object. Unlike the Change* methods above, it neither
            // calls Cache.Add nor writes to the database.
            EaUser info = Get(userID, validate, agentUserID);
            if (info != null)
            {
                info.State = state;
                info.LastUpdateDate = DateTime.Now;
            }
        }

        /// <summary>
        /// Shared by LoginCheck. There is no null check, so the caller must pass an existing
        /// object.
        /// </summary>
        public void _changeState(EaUser info, UserState state)
        {
            info.State = state;
            info.LastUpdateDate = DateTime.Now;
        }
        /// <summary>
        /// 更改用户最后的更新时间
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="validate">身份验证</param>
        /// <param name="agentUserID">代理的用户账号(0为非代理)</param>
        public void ChangeUserUpdateTime(long userID, string validate, long agentUserID)
        {
            // Only the in-memory timestamp changes. Nothing is re-added to the cache and nothing
            // is written to the database.
            EaUser info = Get(userID, validate, agentUserID);
            if (info != null)
            {
                info.LastUpdateDate = DateTime.Now;
            }
        }
        /// <summary>
        /// 获取用户对象的扩展属性
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="validate">身份验证</param>
        /// <param name="agentUserID">代理的用户账号(0为非代理)</param>
        /// <returns>获取指定的用户对象扩展属性</returns>
        public object GetExtend(long userID, string validate, long agentUserID, string key)
        {
            // Returns null both for an unknown user and for a missing key, so callers cannot tell
            // these from a stored null value.
            EaUser info = Get(userID, validate, agentUserID);
            if (info != null)
            {
                if (info.Extend.ContainsKey(key))
                {
                    return info.Extend[key];
                }
            }
            return null;
        }
        /// <summary>
        /// 设置用户对象的扩展属性
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="validate">身份验证</param>
        /// <param name="agentUserID">代理的用户账号(0为非代理)</param>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        public void SetExtend(long userID, string validate, long agentUserID, string key, object value)
        {
            // Writes the value under the key, then re-adds the object to the cache.
            EaUser info = Get(userID, validate, agentUserID);
            if (info != null)
            {
                info.Extend[key] = value;
                Cache.Add(info);
            }
        }
        /// <summary>
        /// 删除用户对象的扩展属性(指定CODE)
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="validate">身份验证</param>
        /// <param name="agentUserID">代理的用户账号(0为非代理)</param>
        /// <param name="key">键</param>
        public void RemoveExtend(long userID, string validate, long agentUserID, string key)
        {
            // Removing an absent key, or removing for an unknown user, does nothing. Unlike
            // SetExtend, the object is not re-added to the cache.
            EaUser info = Get(userID, validate, agentUserID);
            if (info != null && info.Extend.ContainsKey(key))
            {
                info.Extend.Remove(key);
            }
        }
        /// <summary>
        /// 删除用户对象的扩展属性
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="validate">身份验证</param>
        /// <param name="agentUserID">代理的用户账号(0为非代理)</param>
        public void ClearExtend(long userID, string validate, long agentUserID)
        {
            // Clears every extension value of the user. Like RemoveExtend, it does not call
            // Cache.Add.
            EaUser info = Get(userID, validate, agentUserID);
            if (info != null)
            {
                info.Extend.Clear();
            }
        }
        #endregion

        #region 权限检测方法
        /// <summary>
        /// 检测一个权限项
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="validate">身份验证</param>
        /// <param name="agentUserID">代理的用户账号(0为非代理)</param>
        /// <param name="purviewCode">权限编码</param>
        /// <returns>是否通过</returns>
        public bool CheckPurview(long userID, string validate, long agentUserID, string purviewCode)
        {
            // Resolves the user (possibly from the database) and hands over to the object-based
            // check, which returns false for null.
            EaUser info = Get(userID, validate, agentUserID);
            return CheckPurview(info, purviewCode);
        }

        /// <summary>
        /// Core permission check. It answers from info.Purview when possible; otherwise it asks
        /// EA_spCheckPurview and memoises the answer.
        /// </summary>
        public bool CheckPurview(EaUser info, string purviewCode)
        {
            // A code without a dot is treated as a permission code: hyphens are removed and
            // letters uppercased, so "ab-12" becomes "AB12". Dotted strings such as page URLs are
            // kept as given.
            if (purviewCode.IndexOf(".") == -1)
                purviewCode = purviewCode.Replace("-", "").ToUpper();

            if (info != null)
            {
                // A cached answer is returned as is, including a cached denial.
                if (info.Purview.ContainsKey(purviewCode))
                {
                    return info.Purview[purviewCode];
                }

                // i holds the flag from column 0. After the loop it equals the value of the last
                // row read.
                int i = 0;
                SqlParameter[] parameters = { 
                                                new SqlParameter("@userID",info.UserID),
                                                new SqlParameter("@agentUserID",info.AgentUserID),
                                                new SqlParameter("@purviewCode",purviewCode)
                                            };
                try
                {

                    bool bl = false;
                    // Each result row carries a flag in column 0, optional class XML in column 1
                    // and an optional mapped code or URL in column 2.
                    using (SqlDataReader dr = SqlHelper.ExecuteReader(Common.FrameWorkSqlConnStr, CommandType.StoredProcedure, "EA_spCheckPurview", parameters))
                    {
                        Dictionary<string, IList<string>> purClassType = new Dictionary<string, IList<string>>();
                        while (dr.Read())
                        {
                            // The flag is re-read on every row, so rows (1, …) then (0, …) leave i
                            // at 0 and the check fails.
                            if (i.ToString() != dr[0].ToString())
                            {
                                i = Convert.ToInt32(dr[0].ToString());
                            }

                            string className = dr[1].ToString();
                            // Class XML is read only from rows whose flag is 1. Each Classes/Class
                            // element contributes the inner XML of its children to the list for
                            // its Type attribute, without duplicates. Two Class elements with Type
                            // "A" holding "01" and then "01","02" give A: ["01","02"].
                            if (i == 1 && className.Length > 0)
                            {
                                XmlDocument xd = new XmlDocument();
                                // With no resolver, external resources referenced by the XML are
                                // not fetched while it is loaded.
                                xd.XmlResolver = null;
                                xd.LoadXml(className);
                                XmlNodeList nodes = xd.SelectNodes("Classes/Class");
                                foreach (XmlNode node in nodes)
                                {
                                    string typeName = node.Attributes["Type"].Value;
                                    IList<string> types = new List<string>();
                                    if (purClassType.ContainsKey(typeName))
                                    {
                                        types = purClassType[typeName];
                                    }
                                    foreach (XmlNode childNode in node.ChildNodes)
                                    {
                                        string childNodeValue = childNode.InnerXml;
                                        if (!types.Contains(childNodeValue))
                                        {
                                            types.Add(childNodeValue);
                                        }
                                    }
                                    purClassType[typeName] = types;
                                }
                            }
                            // Column 2 links URLs and codes in both directions. When a URL was
                            // checked, the URL is mapped to the code and purviewCode switches to
                            // that code, so the answer is cached under the code. When a code was
                            // checked, the returned URL is mapped back to it.
                            if (dr.FieldCount > 2 && dr[2].ToString().Length > 0)
                            {
                                if (purviewCode.IndexOf(".") != -1)
                                {
                                    info.UrlToPurviewCode[purviewCode] = dr[2].ToString();
                                    purviewCode = dr[2].ToString();
                                }
                                else
                                    info.UrlToPurviewCode[dr[2].ToString()] = purviewCode;
                            }
                        }
                        // No rows leave i at 0, so a permission with no data is denied, and that
                        // denial is cached too.
                        bl = i == 1 ? true : false;
                        info.Purview[purviewCode] = bl;
                        if (bl && purClassType.Count > 0)
                        {
                            // Class lists are kept only for granted permissions, and only when
                            // some XML supplied them.
                            info.PurviewClassXml[purviewCode] = purClassType;
                        }
                        // Re-adds the object so the memoised answer and the mappings are stored in
                        // the cache.
                        Cache.Add(info);
                    }
                    return bl;
                }
                catch
                {

                }
            }
            // Reached for a null user or after any database or XML error. In the error case no
            // Purview entry is written, so the next call queries again.
            return false;
        }

        /// <summary>
        /// 检查指定URL的权限
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="validate">身份验证</param>
        /// <param name="agentUserID">代理的用户账号(0为非代理)</param>
        /// <param name="url">访问的URL</param>
        /// <returns>是否通过</returns>
        public bool CheckUrlPurview(long userID, string validate, long agentUserID, string url)
        {
            Match m = new Regex("http://[^/]+").Match(url);
            if (m.Success)
            {
                if (DorraTor.FrameWork.Utility.Const.SystemRoot_UrlToKey.ContainsKey(m.Value))
                    url = url.Replace(m.Value, "<" + DorraTor.FrameWork.Utility.Const.SystemRoot_UrlToKey[m.Value] + ">");
            }
            EaUser info = Get(userID, validate, agentUserID);
            // A URL mapped earlier is checked by its permission code, which hits the memoised
            // answer. Otherwise the rewritten URL itself goes to CheckPurview, which keeps it
            // unnormalised when it contains a dot.
            if (info != null && info.UrlToPurviewCode.ContainsKey(url))
                return CheckPurview(info, info.UrlToPurviewCode[url]);
            else
                return CheckPurview(info, url);
        }

        /// <summary>
        /// 获取用户指定权限类型对应的自定义类型编码
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="validate">身份验证</param>
        /// <param name="agentUserID">代理的用户账号(0为非代理)</param>
        /// <param name="purviewCode">权限编码</param>
        /// <param name="classType">自定义类型</param>
        /// <returns>指定权限使用的自定义类型编码</returns>
        public IList<string> GetPurviewClassCode(long userID, string validate, long agentUserID, string purviewCode, string classType)
        {
            // Unlike CheckPurview, this always strips hyphens and uppercases, even for dotted
            // strings.
            EaUser info = Get(userID, validate, agentUserID);
            purviewCode = purviewCode.Replace("-", "").ToUpper();
            if (info != null)
            {
                XmlDocument xd = new XmlDocument();
                // Queries the database only when neither the class lists nor the Purview cache
                // hold the code. A cached denial therefore causes no new query.
                if (!info.PurviewClassXml.ContainsKey(purviewCode) && !info.Purview.ContainsKey(purviewCode))
                {
                    CheckPurview(userID, validate, agentUserID, purviewCode);
                }
                // Returns null when the permission is denied, carried no class XML, or has no list
                // for the requested class type.
                if (info.PurviewClassXml.ContainsKey(purviewCode))
                {
                    if (info.PurviewClassXml[purviewCode].ContainsKey(classType))
                    {
                        return info.PurviewClassXml[purviewCode][classType];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 从用户句柄中清除指定权限缓存
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="agentUserID">代理的用户账号(0为非代理)</param>
        /// <param name="purviewCodes">权限编码</param>
        public void RemovePurview(long userID, long agentUserID, string purviewCode)
        {
            // Works only on the cached object and never loads the user from the database.
            EaUser info = Cache.Get(userID, agentUserID);
            bool isRemove = false;
            // The code is normalised the way CheckPurview normalises undotted codes, so "ab-12"
            // removes the "AB12" entry.
            purviewCode = purviewCode.Replace("-", "").ToUpper();
            if (info != null)
            {
                if (info.Purview.ContainsKey(purviewCode))
                {
                    isRemove = true;
                    info.Purview.Remove(purviewCode);
                }
                if (info.PurviewClassXml.ContainsKey(purviewCode))
                {
                    isRemove = true;
                    info.PurviewClassXml.Remove(purviewCode);
                }
                // Re-adds only when something was removed. UrlToPurviewCode is left alone, so
                // mapped URLs are checked again through their code.
                if (isRemove)
                {
                    Cache.Add(info);
                }
            }
        }
        /// <summary>
        /// 从用户句柄中清除指定权限缓存
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="agentUserID">代理的用户账号(0为非代理)</param>
        /// <param name="purviewCodes">权限编码</param>
        public void RemovePurview(long userID, long agentUserID, IList<string> purviewCodes)
        {
            // An uncached user makes every iteration a no-op.
            EaUser info = Cache.Get(userID, agentUserID);
            bool isRemove = false;
            foreach (string purviewCode1 in purviewCodes)
            {
                // Each code is normalised as in the single-code overload.
                string purviewCode = purviewCode1.Replace("-", "").ToUpper();
                if (info != null)
                {
                    if (info.Purview.ContainsKey(purviewCode))
                    {
                        isRemove = true;
                        info.Purview.Remove(purviewCode);
                    }
                    if (info.PurviewClassXml.ContainsKey(purviewCode))
                    {
                        isRemove = true;
                        info.PurviewClassXml.Remove(purviewCode);
                    }
                    if (isRemove)
                    {
                        Cache.Add(info);
                    }
                }
            }
        }
        /// <summary>
        /// 从用户句柄中清除指定所有头部的权限缓存
        /// </summary>
        /// <param name="groupCode">权限头部</param>
        /// <param name="purviewCodes">权限编码</param>
        public void RemovePurview(string groupCode, string purviewCode)
        {
            // Affects every member of the group returned by EA_spUserGroupUserGetByGroupCode, but
            // only those currently cached under their user/agent pair.
            SqlParameter parameter = new SqlParameter("@groupCode", groupCode);
            purviewCode = purviewCode.Replace("-", "").ToUpper();
            try
            {
                using (SqlDataReader dr = SqlHelper.ExecuteReader(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr, CommandType.StoredProcedure, "EA_spUserGroupUserGetByGroupCode", parameter))
                {
                    while (dr.Read())
                    {
                        EaUser info = Cache.Get(Convert.ToInt64(dr["UserID"]), Convert.ToInt64(dr["AgentUserID"]));
                        // Only the Purview answer is dropped. Any cached class lists for the code
                        // stay in PurviewClassXml.
                        if (info != null && info.Purview.ContainsKey(purviewCode))
                        {
                            info.Purview.Remove(purviewCode);
                        }

                        // Every cached group member is re-added, whether or not an entry was
                        // removed.
                        if (info != null)
                        {
                            Cache.Add(info);
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// 从用户句柄中清除指定所有头部的权限缓存
        /// </summary>
        /// <param name="groupCode">权限头部</param>
        /// <param name="purviewCodes">权限编码</param>
        public void RemovePurview(string groupCode, IList<string> purviewCodes)
        {
            // Same group lookup as the single-code overload. Any database error stops processing
            // quietly.
            SqlParameter parameter = new SqlParameter("@groupCode", groupCode);
            try
            {
                using (SqlDataReader dr = SqlHelper.ExecuteReader(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr, CommandType.StoredProcedure, "EA_spUserGroupUserGetByGroupCode", parameter))
                {
                    while (dr.Read())
                    {
                        EaUser info = Cache.Get(Convert.ToInt64(dr["UserID"]), Convert.ToInt64(dr["AgentUserID"]));
                        if (info != null)
                        {
                            foreach (string purviewCode1 in purviewCodes)
                            {
                                // Codes are normalised per member before removal. PurviewClassXml
                                // is not touched.
                                string purviewCode = purviewCode1.Replace("-", "").ToUpper();
                                if (info.Purview.ContainsKey(purviewCode))
                                {
                                    info.Purview.Remove(purviewCode);
                                }
                            }

                            Cache.Add(info);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// 清除用户句柄中的所有权限缓存
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="agentUserID">代理的用户账号(0为非代理)</param>
        public void ClearPurview(long userID, long agentUserID)
        {
            // Clears both the answers and the class lists, but keeps the URL-to-code map.
            EaUser info = Cache.Get(userID, agentUserID);
            bool isRemove = false;
            if (info != null)
            {
                if (info.Purview.Count > 0)
                {
                    isRemove = true;
                    info.Purview.Clear();
                }
                if (info.PurviewClassXml.Count > 0)
                {
                    isRemove = true;
                    info.PurviewClassXml.Clear();
                }
                // Cache.Add runs only when at least one of the two collections was non-empty.
                if (isRemove)
                {
                    Cache.Add(info);
                }
            }
        }
        /// <summary>
        /// 清除用户句柄中的所有权限缓存
        /// </summary>
        /// <param name="userID">登录账号</param>
        /// <param name="agentUserID">代理的用户账号(0为非代理)</param>
        public void ClearPurview(IList<long> userIDs, long agentUserID)
        {
            // The same agentUserID applies to every id in the list, so each call clears only that
            // one user/agent pair.
            foreach (long userID1 in userIDs)
            {
                ClearPurview(userID1, agentUserID);
            }
        }
        /// <summary>
        /// 清除指定用户组下所有用户句柄的权限缓存
        /// </summary>
        /// <param name="groupCode">指定的用户组编码</param>
        public void ClearPurview(string groupCode)
        {
            // Every user/agent pair the procedure returns for the group is cleared through the
            // single-user overload.
            SqlParameter parameter = new SqlParameter("@groupCode", groupCode);
            try
            {
                using (SqlDataReader dr = SqlHelper.ExecuteReader(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr, CommandType.StoredProcedure, "EA_spUserGroupUserGetByGroupCode", parameter))
                {
                    while (dr.Read())
                    {
                        // Each row supplies its own agent id, so agent sessions of group members
                        // are cleared too.
                        long userID = Convert.ToInt64(dr["UserID"]);
                        long agentUserID = Convert.ToInt64(dr["AgentUserID"]);
                        ClearPurview(userID, agentUserID);
                    }
                }
            }
            catch { }
        }
        #endregion
        #region 语言字典
        /// <summary>
        /// 清除字典缓存
        /// </summary>
        public void ClearLang()
        {
            // Clears the whole language dictionary cache held by LangCache.
            DorraTor.EaLogin.LangCache.Clear();
        }
        /// <summary>
        /// 根据指定参数获取字典内容
        /// </summary>
        /// <param name="lang">语言</param>
        /// <param name="pageUrl">页面URL</param>
        /// <param name="key">Key</param>
        /// <returns></returns>
        public string GetLang(string key, string lang, string pageUrl, string subs)
        {
            // Passes key, lang, pageUrl and subs unchanged to LangCache, which does the lookup.
            return DorraTor.EaLogin.LangCache.Get(key, lang, pageUrl, subs);
        }
        #endregion
    }
}
