/*
 * Tracks who is logged in to the web application and answers permission questions for that user.
 * EaUser holds one user's data and exposes static shortcuts that forward to UserHandle. UserHandle
 * reads a login cookie holding a user id, a random validate code, an agent id and a hash key, and
 * passes those values to a UserHandleRemoting object for every check, lookup or change. The
 * password and host-based logins in UserHandle write that cookie when the remote check returns 1.
 * UserHandleApp offers login and logout to other systems through one shared remoting proxy.
 * PageCheck and LoginDirect match URL prefixes against lists read from XML files and kept in the
 * ASP.NET cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DorraTor.ClassLib;
using DorraTor.FrameWork.Utility;
using System.Web;
using System.Web.Caching;
using System.Xml;

namespace DorraTor.EaLogin
{
    /// <summary> 登录用户信息 </summary>
    [Serializable]
    public class EaUser
    {
        /// <summary>
        /// Every field keeps its initializer, and Instance returns such an object when nobody is
        /// logged in. Callers therefore get UserID 0 rather than null and can read properties
        /// without a null check.
        /// </summary>
        public EaUser()
        {
        }

        /// <summary> 当前登录人 </summary>
        public static EaUser Instance
        {
            // Calls UserHandle.Get on every access, which reads the cookie and asks the remote
            // object again. Read Instance once into a local when several properties are needed. A
            // missing or rejected cookie yields a fresh default user, but a remote failure still
            // throws.
            get
            {
                EaUser user = UserHandle.Get();
                if (user == null)
                    return new EaUser();
                else
                    return user;
            }
        }

        /// <summary> 判断是否登录 </summary>
        public static bool IsLogin
        {
            get
            {
                // A value stored in the session under IsLogin wins over the cookie, even when it
                // is false and the cookie is valid. A value that is not a bool throws on the cast.
                // The cookie check runs only when the key is absent, and only its result 1 counts
                // as logged in.
                object obj = HttpContext.Current.Session["IsLogin"];
                if (obj != null)
                {
                    return (bool)obj;
                }
                else return UserHandle.LoginCheck() == 1 ? true : false;
            }
        }

        #region 方法===========================

        /// <summary> 判断权限：检验权限码 </summary>
        public static bool CheckPurview(string purviewCode)
        {
            // An empty or null code means the caller demands no permission, so true is returned
            // without reading the cookie. UserHandle.CheckPurview, by contrast, returns false
            // whenever no usable login cookie is found.
            if (string.IsNullOrEmpty(purviewCode)) return true;
            return UserHandle.CheckPurview(purviewCode);
        }
        /// <summary> 判断权限：检验网址,格式：/列表页/详细页.html，如果有权限就返回true </summary>
        public static bool CheckUrlPurview(string url)
        {
            // Same rule as CheckPurview: a null or empty URL has nothing to check and yields true.
            if (string.IsNullOrEmpty(url)) return true;
            return UserHandle.CheckUrlPurview(url);
        }

        /// <summary> 取得指定种类权限的值（单个值转换List，多个值用逗号分割 </summary>
        /// <param name="purviewCode">权限编码</param>
        /// <param name="classType">种类（请参考UserHandle中的ClassType类型 </param>
        public static IList<string> GetPurviewClassCode(string purviewCode, string classType)
        {
            // Returns null when there is no usable login cookie. Otherwise the list is whatever
            // the remote object returns for the cookie's user and agent.
            return UserHandle.GetPurviewClassCode(purviewCode, classType);
        }
        /// <summary> 取得指定种类权限的值（单个值转换List，多个值用逗号分割 </summary>
        /// <param name="purviewCode">权限编码</param>
        /// <param name="classType">种类（请参考UserHandle中的ClassType类型 </param>
        public static IList<string> GetPurviewClassCode(string purviewCode, UserHandle.ClassType classType)
        {
            return UserHandle.GetPurviewClassCode(purviewCode, classType);
        }

        /// <summary> 清空权限 </summary>
        /// <param name="purviewCode">权限编码</param>
        public static void RemovePurview(string purviewCode)
        {
            // Acts on the user and agent taken from the current login cookie, and does nothing
            // when that cookie is missing or rejected.
            UserHandle.RemovePurview(purviewCode);
        }
        /// <summary> 清空权限 </summary>
        public static void RemovePurview(long userID, string purviewCode)
        {
            // Agent id 0 is the value every login in this file writes into the cookie, so this
            // targets the user's own session.
            UserHandle.RemovePurview(userID, 0, purviewCode);
        }
        /// <summary> 清空权限 </summary>
        public static void RemovePurview(long userID, long agentUserID, string purviewCode)
        {
            UserHandle.RemovePurview(userID, agentUserID, purviewCode);
        }
        /// <summary> 清空权限 </summary>
        public static void ClearPurview()
        {
            // Clears for the cookie's user and agent pair and silently does nothing when there is
            // no usable cookie.
            UserHandle.ClearPurview();
        }
        /// <summary> 清空权限 </summary>
        public static void ClearPurview(long userID)
        {
            UserHandle.ClearPurview(userID, 0);
        }
        /// <summary> 清空权限 </summary>
        public static void ClearPurview(long userID, long agentUserID)
        {
            UserHandle.ClearPurview(userID, agentUserID);
        }

        /// <summary> 退出 </summary>
        public static void LoginOut()
        {
            // Remote logout happens first, and the cookie is expired only if that call does not
            // throw.
            UserHandle.LoginOut();
        }

        /// <summary> 取得扩展信息 </summary>
        public static object GetExtend(string key)
        {
            // Returns null when there is no usable login cookie, so a null result alone does not
            // show whether the key was ever set.
            return UserHandle.GetExtend(key);
        }

        /// <summary> 设置扩展信息 </summary>
        public static void SetExtend(string key, object value)
        {
            // Ignored without a usable login cookie, so a value set before login is not kept
            // anywhere.
            UserHandle.SetExtend(key, value);
        }

        /// <summary> 清空扩展信息 </summary>
        public static void RemoveExtend(string key)
        {
            UserHandle.RemoveExtend(key);
        }

        /// <summary> 清空扩展信息 </summary>
        public static void ClearExtend()
        {
            // Clears every extension entry for the cookie's user and agent, in contrast with
            // RemoveExtend, which drops one key.
            UserHandle.ClearExtend();
        }
        #endregion

        /// <summary> 用户编号 </summary>
        public long UserID { get { return _UserID; } set { _UserID = value; } }
        /// <summary>
        /// 0 doubles as the no-user value: GetLoginCookie rejects a cookie whose UserID parses to
        /// 0, and Instance returns an object with this default when nobody is logged in.
        /// </summary>
        private long _UserID = 0;

        /// <summary> 登录用户编号 </summary>
        public long LoginUserID { get { return _LoginUserID; } set { _LoginUserID = value; } }
        private long _LoginUserID = 0;

        /// <summary> 用户代码(非简单的编号) </summary>
        public int UserCode { get { return _UserCode; } set { _UserCode = value; } }
        private int _UserCode = 0;

        /// <summary> 随机码 </summary>
        public string Validate { get { return _Validate; } set { _Validate = value; } }
        private string _Validate = String.Empty;

        /// <summary> 用户姓名 </summary>
        public string UserName { get { return _UserName; } set { _UserName = value; } }
        private string _UserName = String.Empty;

        /// <summary> 风格 </summary>
        public string StyleName { get { return _StyleName; } set { _StyleName = value; } }
        private string _StyleName = "Style2";

        /// <summary> 归属部门Code（暂不启用） </summary>
        public string DepartmentCode { get { return _DepartmentCode; } set { _DepartmentCode = value; } }
        private string _DepartmentCode = String.Empty;

        /// <summary> 当前所在系统编号（暂不启用） </summary>
        public string NowSystemID { get { return _NowSystemID; } set { _NowSystemID = value; } }
        private string _NowSystemID = "EAF";

        /// <summary> 上一所在系统编号（暂不启用） </summary>
        public string OldSystemID { get { return _OldSystemID; } set { _OldSystemID = value; } }
        private string _OldSystemID = "EAF";

        /// <summary> 最后一次点击菜单 </summary>
        public string LastClickMenu { get { return _LastClickMenu; } set { _LastClickMenu = value; } }
        private string _LastClickMenu = string.Empty;

        /// <summary> 代理人编号 </summary>
        public long AgentUserID { get { return _AgentUserID; } set { _AgentUserID = value; } }
        /// <summary>
        /// 0 means no agent is acting. The logins in this file write AgentUserID 0 into the cookie,
        /// and the overloads that take no agent id also pass 0.
        /// </summary>
        private long _AgentUserID = 0;

        /// <summary> 代理人姓名 </summary>
        public string AgentUserName { get { return _AgentUserName; } set { _AgentUserName = value; } }
        private string _AgentUserName = string.Empty;

        /// <summary> 代理开始时间 </summary>
        public DateTime AgentBeginTime { get { return _AgentBeginTime; } set { _AgentBeginTime = value; } }
        /// <summary>
        /// The start and end defaults sit at the far ends of the calendar range the type uses, so
        /// an unset agent window covers any moment.
        /// </summary>
        private DateTime _AgentBeginTime = new DateTime(1900, 1, 1);

        /// <summary> 代理结束时间 </summary>
        public DateTime AgentEndTime { get { return _AgentEndTime; } set { _AgentEndTime = value; } }
        private DateTime _AgentEndTime = new DateTime(9999, 12, 31);

        /// <summary> 用户类型 </summary>
        public string UserType { get { return _UserType; } set { _UserType = value; } }
        private string _UserType = string.Empty;

        /// <summary>
        /// 工作状态
        /// </summary>
        public int JobState { get { return _JobState; } set { _JobState = value; } }
        private int _JobState = 1;

        /// <summary>
        /// 是否OA
        /// </summary>
        public bool IsOA { get { return _IsOA; } set { _IsOA = value; } }
        private bool _IsOA = true;

        /// <summary> 个性化设置 </summary>
        public Hashtable Extend { get { return _Extend; } set { _Extend = value; } }
        /// <summary>
        /// The Hashtable accepts keys and values of any type. UserHandle's extension methods go
        /// through the remote object and do not touch this field directly.
        /// </summary>
        private Hashtable _Extend = new Hashtable();


        /// <summary> 用户拥有的权限链接 </summary>
        public Dictionary<string, bool> Purview { get { return _Purview; } set { _Purview = value; } }
        private Dictionary<string, bool> _Purview = new Dictionary<string, bool>();


        /// <summary> 人员已有URL权限 Hashtable(Key=URL,Value=PurviewCode)</summary>
        public Dictionary<string, string> UrlToPurviewCode { get { return _UrlToPurviewCode; } set { _UrlToPurviewCode = value; } }
        private Dictionary<string, string> _UrlToPurviewCode = new Dictionary<string, string>();


        /// <summary> 人员的周边XML权限。第1个string是权限编码，第2个string是类型（DC部门，XM项目，SS子系统，CR等级）</summary>
        public Dictionary<string, Dictionary<string, IList<string>>> PurviewClassXml { get { return _PurviewClassXml; } set { _PurviewClassXml = value; } }
        /// <summary>
        /// Two-level lookup: the outer key is the permission code, the inner key is the class type
        /// text, and the value is the list of codes for that pair.
        /// </summary>
        private Dictionary<string, Dictionary<string, IList<string>>> _PurviewClassXml = new Dictionary<string, Dictionary<string, IList<string>>>();


        /// <summary> 验证类型 0为Cookies,1为ASPSession，2为其他系统需要登录，3为web service登录，4为远程api登录 </summary>
        public int Way { get { return _Way; } set { _Way = value; } }
        /// <summary>
        /// This field has no initializer, so it starts at 0, the first verification way listed in
        /// its summary.
        /// </summary>
        private int _Way;

        /// <summary> IP </summary>
        public string IP { get { return _IP; } set { _IP = value; } }
        /// <summary>
        /// Unlike the neighbouring string fields, _IP has no initializer and stays null until it is
        /// set.
        /// </summary>
        private string _IP;

        /// <summary> 账户 </summary>
        public string Account { get { return _Account; } set { _Account = value; } }
        private string _Account = string.Empty;

        /// <summary> 企业CorpID </summary>
        public int CorpID { get { return _CorpID; } set { _CorpID = value; } }
        /// <summary>
        /// UnitID reads this same field and has no setter, so setting CorpID changes both values.
        /// </summary>
        private int _CorpID = 0;
        /// <summary> 单位编号（即 CorpID） </summary>
        public int UnitID { get { return _CorpID; } }

        /// <summary>企业CorpRoleGroup </summary>
        public string CorpRoleGroup { get { return _CorpRoleGroup; } set { _CorpRoleGroup = value; } }
        private string _CorpRoleGroup = "";

        /// <summary> 企业信息 </summary>
        public Corp Corp
        {
            get
            {
                // The company is not stored on the user. Every read looks it up in CorpCache by
                // _CorpID, so repeated reads repeat the lookup, and the default CorpID of 0 is
                // passed through as is.
                return CorpCache.Get(_CorpID);
            }
        }

        /// <summary> 工作状态 </summary>
        public UserState State
        {
            get
            {
                return _State;
            }
            set
            {
                _State = value;
            }
        }

        /// <summary>
        /// New user objects start in the online state (value 1), which the Online and Active
        /// aliases share.
        /// </summary>
        private UserState _State = UserState.在线;

        /// <summary>
        /// 最后更新时间
        /// </summary>
        public DateTime LastUpdateDate
        {
            get
            {
                return _LastUpdateDate;
            }
            set
            {
                _LastUpdateDate = value;
            }
        }

        private DateTime _LastUpdateDate = DateTime.Now;

        /// <summary> 企业类型 </summary>
        public int CorpType
        {
            set
            {
                _CorpType = value;
            }
            get
            {
                return _CorpType;
            }
        }
        private int _CorpType = 0;
    }

    /*****************各个系统所使用*****************************/
    public class UserHandleApp
    {
        /// <summary>
        /// 人员登录 
        /// </summary>
        /// <param name="userID">人员</param>
        /// <param name="pass">密码</param>
        /// <param name="ip">IP</param>
        /// <param name="validate">系统随机码</param>
        /// <returns></returns>
        public static int LoginCheck(long userID, string pass, string ip, ref string validate)
        {
            pass = StrLib.Encrypt_MD5(pass);
            // Fixes the verification way at 2, the value that the five-argument overload's
            // documentation lists for logins from other systems.
            return LoginCheck(userID, pass, ip, 2, ref validate);
        }

        /// <summary> 人员登录 </summary>
        /// <param name="userID">人员</param>
        /// <param name="pass">MDS密码</param>
        /// <param name="ip">IP</param>
        /// <param name="way">验证方式,1为ASPSession，2为其他系统需要登录，3为web service登录</param>
        /// <param name="validate">系统随机码</param>
        /// <returns></returns>
        public static int LoginCheck(long userID, string pass, string ip, int way, ref string validate)
        {
            pass = StrLib.Encrypt_MD5(pass);
            return objRemote.LoginCheck(userID, pass, ip, way, ref validate);
        }

        /// <summary> 代理人登录 </summary>
        /// <param name="userID">代理人</param>
        /// <param name="agentUserID">委托人</param>
        /// <returns></returns>
        public static int LoginCheck(long userID, string validate, long agentUserID)
        {
            // Agent login needs no password. The validate code from an earlier login is checked
            // together with agentUserID, the person being represented.
            return objRemote.LoginCheck(userID, validate, agentUserID);
        }

        /// <summary> 退出登录 </summary>
        public static void LoginOut(long userID)
        {
            // Uses agent id 0 and way 2, the same values the password logins in this class use.
            objRemote.LoginOut(userID, 0, 2);
        }


        #region 属性与变量=========================

        /// <summary>
        /// Created once, when the class is first used, and shared by every call.
        /// Activator.GetObject only builds a proxy for Const.TcpChannel, so connection errors
        /// appear on the first remote call, not here.
        /// </summary>
        private static UserHandleRemoting objRemote =
             (UserHandleRemoting)Activator.GetObject(typeof(UserHandleRemoting), Const.TcpChannel);
        #endregion
    }

    /// <summary> 用户操作 </summary>
    public class UserHandle
    {
        /// <summary> 错误信息 </summary>
        private static readonly string errorMsg = string.Format("Remoting远程服务器（{0}）连接异常！！！", Const.TcpChannel);
        /// <summary> BD1 模式与按域名登录共用的身份验证码（每次启动随机生成） </summary>
        private static readonly string sharedValidate = Guid.NewGuid().ToString("N").ToUpper();

        #region 属性与变量===========================

        /// <summary> 返回链接Remoting属性 </summary>
        private static UserHandleRemoting objRemote
        {
            // Builds a new object on every access. With no TcpChannel configured it creates an
            // in-process UserHandleRemoting; otherwise it creates a proxy for that channel, and
            // connection errors appear on the first method call. The setter discards any value
            // given to it.
            get
            {
                if (string.IsNullOrEmpty(Const.TcpChannel))
                {
                    return new UserHandleRemoting();
                }
                else
                {
                    UserHandleRemoting obj =
                        (UserHandleRemoting)Activator.GetObject(typeof(UserHandleRemoting), Const.TcpChannel);
                    return obj;
                }
            }
            set { }
        }

        #endregion

        #region 权限种类

        /// <summary> 种类 </summary>
        public enum ClassType
        {
            /// <summary> 管辖部门 </summary>
            Department,
            /// <summary> 管辖项目 </summary>
            XM,
            /// <summary> 管辖子系统 </summary>
            SubSystems,
            /// <summary> 管辖PMS项目组 </summary>
            PMSGroup
        }

        #endregion

        #region 检查类型

        /// <summary>
        /// 检查类型
        /// </summary>
        public enum CheckType
        {
            /// <summary> 无Frame框架 </summary>
            NoFrame,
            /// <summary> 不检查 </summary>
            NoCheck,
            /// <summary> 只检查不跳转 </summary>
            NoRedirect

        }

        #endregion

        #region 方法==============================

        /// <summary> 人员是否已经登录，登录返回1，未登录返回0 </summary>
        public static int LoginCheck()
        {
            // Returns 0 right away when GetLoginCookie finds no usable cookie. Otherwise it
            // returns whatever the remote check gives, and IsLogin treats only 1 as logged in.
            long userID;
            string validate;
            long agentUserID;

            int result = 0;
            bool b = GetLoginCookie(out userID, out validate, out agentUserID);
            if (b)
            {
                try
                {
                    result = objRemote.LoginCheck(userID, validate, agentUserID);
                }
                catch
                {
                    // Every failure in the try block is replaced by a new Exception that carries
                    // only errorMsg, which names the channel. The original exception is not
                    // attached as an inner exception. The same pattern repeats through this class.
                    throw new Exception(errorMsg);
                }
            }
            return result;
        }
        /// <summary> 人员登录 </summary>
        /// <returns>1验证通过 2超人数 3账号/密码错误 4设了IP限制 5过期 0达时间未验证 -1标记删除</returns>
        public static int LoginCheck(long userID, string pwd)
        {
            string validate = string.Empty;
            // Defaults are the current time as the cookie start and a lifetime of 7 days. Validate
            // starts empty and is passed by ref, so the remote call can set it.
            return LoginCheck(userID, pwd, DateTime.Now, 7, ref validate);
        }
        /// <summary> 人员登录 </summary>
        /// <returns>1验证通过 2超人数 3账号/密码错误 4设了IP限制 5过期 0达时间未验证 -1标记删除</returns>
        public static int LoginCheck(long userID, string pwd, ref string validate)
        {
            return LoginCheck(userID, pwd, DateTime.Now, 7, ref validate);
        }
        /// <summary> 人员登录 </summary>
        /// <returns>1验证通过 2超人数 3账号/密码错误 4设了IP限制 5过期 0达时间未验证 -1标记删除</returns>
        public static int LoginCheck(long userID, string pwd, DateTime dt, int sessionDay, ref string validate)
        {
            // Passes encrypted as false, so LoginCheck_EN hashes pwd with MD5 before it is sent.
            return LoginCheck_EN(userID, pwd, dt, sessionDay, ref validate, false);
        }
        /// <summary> 人员登录(pwd可以是加密() </summary>
        /// <returns>1验证通过 2超人数 3账号/密码错误 4设了IP限制 5过期 0达时间未验证 -1标记删除</returns>
        public static int LoginCheck_EN(long userID, string pwd, DateTime dt, int sessionDay, ref string validate, bool encrypted)
        {
            int result;
            // In BD1 mode every login in this process gets the same validate code, created at
            // startup and also used by LoginCheck3, and any value the caller passed in is
            // overwritten.
            if (Const.Run == Const.RunType.BD1)
            {
                validate = sharedValidate;
            }

            result = 0;
            try
            {
                // When encrypted is true, pwd is taken to be an MD5 hash already and is sent as
                // given; otherwise it is hashed here. The client IP travels with the login so the
                // remote side can apply its IP rules.
                result = objRemote.LoginCheck(userID, encrypted ? pwd : StrLib.Encrypt_MD5(pwd), Const.ClientIP, ref validate);
            }
            catch
            {
                throw new Exception(errorMsg);
            }

            if (result == 1)
            {
                // Runs before the new cookie is set, so GetLoginCookie still reads the request's
                // old cookie, and the cached data of whoever was logged in before is dropped. With
                // no old cookie this does nothing.
                RemoveCacheUser();

                HttpCookie objCook = new HttpCookie(Const.CookieName);
                // An empty value, or DEFAULT in any letter case, leaves the Domain unset, so the
                // cookie stays bound to the current host.
                if (!string.IsNullOrEmpty(Const.DomainName) && Const.DomainName.ToUpper() != "DEFAULT")
                {
                    objCook.Domain = Const.DomainName;
                }
                objCook["UserID"] = userID.ToString();
                objCook["Validate"] = validate;
                objCook["AgentUserID"] = "0";      //无代理时为0
                objCook["Key"] = StrLib.Encrypt_MD5(validate + Const.ClientIP + Const.LoginKeyCauda);
                // For example, sessionDay 7 with dt set to now expires the cookie seven days from
                // now. 0 or a negative value sets no Expires, so the browser drops the cookie when
                // it closes.
                if (sessionDay > 0)
                {
                    objCook.Expires = dt.AddDays(sessionDay);
                }
                // Set replaces any cookie of the same name already queued on this response, so a
                // second login in one request overwrites the first.
                HttpContext.Current.Response.Cookies.Set(objCook);
            }

            return result;
        }

        /// <summary> 人员登录 </summary>
        /// <returns>1验证通过 2超人数 3账号/密码错误 4设了IP限制 5过期 0达时间未验证 -1标记删除</returns>
        public static int LoginCheck2(long userID, string pwd, DateTime dt, int sessionDay, ref string validate)
        {
            // Unlike LoginCheck_EN, pwd is handed to the remote LoginCheck2 without any hashing
            // here. The BD1 validate rule and the cookie written afterwards are the same.
            int result;
            if (Const.Run == Const.RunType.BD1)
            {
                validate = sharedValidate;
            }

            result = 0;
            try
            {
                result = objRemote.LoginCheck2(userID, pwd, Const.ClientIP, ref validate);
            }
            catch
            {
                throw new Exception(errorMsg);
            }

            // The cookie layout here must match LoginCheck_EN, because GetLoginCookie reads the
            // cookies from both the same way.
            if (result == 1)
            {
                RemoveCacheUser();

                HttpCookie objCook = new HttpCookie(Const.CookieName);
                if (!string.IsNullOrEmpty(Const.DomainName) && Const.DomainName.ToUpper() != "DEFAULT")
                {
                    objCook.Domain = Const.DomainName;
                }
                objCook["UserID"] = userID.ToString();
                objCook["Validate"] = validate;
                objCook["AgentUserID"] = "0";      //无代理时为0
                objCook["Key"] = StrLib.Encrypt_MD5(validate + Const.ClientIP + Const.LoginKeyCauda);
                if (sessionDay > 0)
                {
                    objCook.Expires = dt.AddDays(sessionDay);
                }
                HttpContext.Current.Response.Cookies.Set(objCook);
            }

            return result;
        }

        /// <summary> 根据web系统HttpHost网站登录 </summary>
        /// <returns>1验证通过 0未找到用户</returns>
        public static int LoginCheck3()
        {
            long userID;
            string validate;

            // The user is found from the request's host and port (Url.Authority) alone, with no
            // password. Exceptions from this call are not wrapped in errorMsg, so they reach the
            // caller unchanged.
            userID = objRemote.GetCurrentUserByHttp(HttpContext.Current.Request.Url.Authority);
            validate = sharedValidate;

            //用户验证
            int result = 0;
            // Any positive id counts as found. 0 or a negative id gives result 0, and no cookie is
            // written.
            if (userID > 0) result = 1;

            if (result == 1)
            {
                RemoveCacheUser();

                // This cookie gets no Domain and no Expires, so it is a session cookie for the
                // current host. Its four values follow the same layout as in the other logins.
                HttpCookie objCook = new HttpCookie(Const.CookieName);
                string szCook = userID.ToString();
                objCook["UserID"] = szCook;
                objCook["Validate"] = validate;
                objCook["AgentUserID"] = "0";      //无代理时为0
                objCook["Key"] = StrLib.Encrypt_MD5(validate + Const.ClientIP + Const.LoginKeyCauda);
                HttpContext.Current.Response.Cookies.Set(objCook);
            }

            return result;
        }

        /// <summary> 取得登录人 </summary> 
        public static EaUser Get()
        {
            long userID;
            string validate;
            long agentUserID;

            // No usable cookie gives null, which EaUser.Instance turns into an empty default user.
            bool b = GetLoginCookie(out userID, out validate, out agentUserID);
            if (!b)
            {
                return null;
            }
            try
            {
                return objRemote.Get(userID, validate, agentUserID);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }
        /// <summary> 取得 所有登录人 </summary> 
        public static Dictionary<string, EaUser> GetAll()
        {
            try
            {
                // Returns the remote object's whole dictionary of users, not only the one named in
                // the current cookie.
                return objRemote.Get();
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }


        /// <summary> 取得指定人员 </summary>
        public static EaUser Get(long userID)
        {
            // Needs no cookie and is not wrapped in the errorMsg handler, so remote exceptions
            // reach the caller unchanged.
            return objRemote.Get(userID);
        }


        /// <summary> 改变系统编号 </summary>
        public static void ChangeSystem(string nowSystemID)
        {
            long userID;
            string validate;
            long agentUserID;
            // Each Change method needs a usable login cookie and returns silently without one. The
            // cookie's user id, validate code and agent id identify which session the remote
            // object updates.
            if (!GetLoginCookie(out userID, out validate, out agentUserID))
            {
                return;
            }
            try
            {
                objRemote.ChangeSystem(userID, validate, agentUserID, nowSystemID);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }

        /// <summary> 改变风格 </summary>
        public static void ChangeStyle(string styleName)
        {
            long userID;
            string validate;
            long agentUserID;
            if (!GetLoginCookie(out userID, out validate, out agentUserID))
            {
                return;
            }
            try
            {
                objRemote.ChangeStyle(userID, validate, agentUserID, styleName);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }

        /// <summary> 改变状态 </summary>
        public static void ChangeState(UserState state)
        {
            long userID;
            string validate;
            long agentUserID;
            if (!GetLoginCookie(out userID, out validate, out agentUserID))
            {
                return;
            }
            try
            {
                objRemote.ChangeState(userID, validate, agentUserID, state);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }

        /// <summary> 改变最后更新时间 </summary>
        public static void ChangeUserUpdateTime()
        {
            long userID;
            string validate;
            long agentUserID;
            if (!GetLoginCookie(out userID, out validate, out agentUserID))
            {
                return;
            }
            try
            {
                objRemote.ChangeUserUpdateTime(userID, validate, agentUserID);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }

        /// <summary> 改变最后一次点击的菜单 </summary>
        public static void ChangeLastClickMenu(string newMenu)
        {
            long userID;
            string validate;
            long agentUserID;
            if (!GetLoginCookie(out userID, out validate, out agentUserID))
            {
                return;
            }
            try
            {
                objRemote.ChangeLastClickMenu(userID, validate, agentUserID, newMenu);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }

        /// <summary> 退出 </summary>
        public static void LoginOut()
        {
            long userID;
            string validate;
            long agentUserID;

            bool b = GetLoginCookie(out userID, out validate, out agentUserID);

            if (!b) { return; }

            try
            {
                // If the remote logout throws, the exception escapes before RemoveLoginCookie
                // runs, so the browser keeps its cookie.
                objRemote.LoginOut(userID, agentUserID);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
            RemoveLoginCookie();
        }

        /// <summary> 清空缓存中的个人信息 </summary>
        public static void RemoveCacheUser()
        {
            long userID;
            string validate;
            long agentUserID;

            bool b = GetLoginCookie(out userID, out validate, out agentUserID);

            if (!b) return;
            try
            {
                objRemote.RemoveCacheUser(userID, agentUserID);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }
        /// <summary> 清空缓存中的个人信息 </summary>
        public static void RemoveCacheUser(long userID, long agentUserID)
        {
            try
            {
                // Needs no cookie, so any user and agent pair can be evicted from the cache, not
                // just the caller's.
                objRemote.RemoveCacheUser(userID, agentUserID);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }

        /// <summary> 清空缓存中的个人信息 </summary>
        public static void ClearCache()
        {
            try
            {
                objRemote.ClearCache();
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }



        #region Extend扩展

        /// <summary> 取得扩展信息 </summary>
        /// <param name="key">键</param>
        public static object GetExtend(string key)
        {
            long userID;
            string validate;
            long agentUserID;

            bool b = GetLoginCookie(out userID, out validate, out agentUserID);
            if (!b)
            {
                return null;
            }
            try
            {
                return objRemote.GetExtend(userID, validate, agentUserID, key);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }

        /// <summary> 设置扩展信息 </summary>
        /// <param name="key">键</param>
        public static void SetExtend(string key, object value)
        {
            long userID;
            string validate;
            long agentUserID;

            bool b = GetLoginCookie(out userID, out validate, out agentUserID);
            if (!b)
            {
                return;
            }
            try
            {
                objRemote.SetExtend(userID, validate, agentUserID, key, value);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }

        /// <summary> 清空扩展信息 </summary>
        public static void RemoveExtend(string key)
        {
            long userID;
            string validate;
            long agentUserID;

            bool b = GetLoginCookie(out userID, out validate, out agentUserID);
            if (!b)
            {
                return;
            }
            try
            {
                objRemote.RemoveExtend(userID, validate, agentUserID, key);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }

        /// <summary> 清空扩展信息 </summary>
        public static void ClearExtend()
        {
            long userID;
            string validate;
            long agentUserID;

            bool b = GetLoginCookie(out userID, out validate, out agentUserID);
            if (!b)
            {
                return;
            }
            try
            {
                objRemote.ClearExtend(userID, validate, agentUserID);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }

        #endregion


        #region 权限

        /// <summary> 是否拥有权限(true拥有，false没有) </summary>
        /// <param name="purviewCode">权限代码</param>
        public static bool CheckPurview(string purviewCode)
        {

            long userID;
            string validate;
            long agentUserID;

            bool b = GetLoginCookie(out userID, out validate, out agentUserID);
            if (!b)
            {
                // No usable cookie means no permission. EaUser.CheckPurview, by contrast, lets an
                // empty code pass before it reads the cookie.
                return false;
            }
            try
            {
                return objRemote.CheckPurview(userID, validate, agentUserID, purviewCode);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }

        /// <summary> 检验网址,是否有指定页面权限,格式：/列表页/详细页.html，如果有权限就返回true </summary>
        /// <param name="url">资源URL</param>
        public static bool CheckUrlPurview(string url)
        {
            long userID;
            string validate;
            long agentUserID;

            bool b = GetLoginCookie(out userID, out validate, out agentUserID);
            if (!b)
            {
                return false;
            }
            try
            {
                return objRemote.CheckUrlPurview(userID, validate, agentUserID, url);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }

        /// <summary> 取得指定种类权限的值（单个值转换List，多个值用逗号分割 </summary>
        /// <param name="purviewCode">权限编码</param>
        /// <param name="classType">种类（请参考UserHandle中的ClassType类型 </param>
        public static IList<string> GetPurviewClassCode(string purviewCode, string classType)
        {
            long userID;
            string validate;
            long agentUserID;

            bool b = GetLoginCookie(out userID, out validate, out agentUserID);
            if (!b)
            {
                return null;
            }
            try
            {
                IList<string> hs = objRemote.GetPurviewClassCode(userID, validate, agentUserID, purviewCode, classType);
                return hs;
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }
        /// <summary> 取得指定种类权限的值（单个值转换List，多个值用逗号分割 </summary>
        /// <param name="purviewCode">权限编码</param>
        /// <param name="classType">种类（请参考UserHandle中的ClassType类型 </param>
        public static IList<string> GetPurviewClassCode(string purviewCode, ClassType classType)
        {
            // ClassType names are sent as text, so ClassType.PMSGroup becomes "PMSGroup". Renaming
            // an enum member changes the key the remote side receives.
            return GetPurviewClassCode(purviewCode, classType.ToString());
        }


        /// <summary> 清空权限(当前人的登录验证) </summary>
        /// <param name="purviewCode">权限编码</param>
        public static void RemovePurview(string purviewCode)
        {
            long userID;
            string validate;
            long agentUserID;

            bool b = GetLoginCookie(out userID, out validate, out agentUserID);
            if (!b)
            {
                return;
            }
            try
            {
                objRemote.RemovePurview(userID, agentUserID, purviewCode);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }
        /// <summary> 清空权限(指定人员 </summary>
        /// <param name="purviewCode">权限编码</param>
        public static void RemovePurview(long userID, string purviewCode)
        {
            try
            {
                // Agent id 0 matches the AgentUserID that the logins in this file write, so this
                // targets the user's own session.
                objRemote.RemovePurview(userID, 0, purviewCode);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }
        /// <summary> 清空权限(指定人员 </summary>
        /// <param name="purviewCode">权限编码</param>
        public static void RemovePurview(long userID, IList<string> purviewCodes)
        {
            try
            {
                objRemote.RemovePurview(userID, 0, purviewCodes);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }
        /// <summary> 清空权限(指定人员,代理人 </summary>
        /// <param name="purviewCode">权限编码</param>
        public static void RemovePurview(long userID, long agentUserID, string purviewCode)
        {
            try
            {
                objRemote.RemovePurview(userID, agentUserID, purviewCode);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }
        /// <summary> 清空权限(指定人员,代理人 </summary>
        /// <param name="purviewCode">权限编码</param>
        public static void RemovePurview(long userID, long agentUserID, IList<string> purviewCodes)
        {
            try
            {
                objRemote.RemovePurview(userID, agentUserID, purviewCodes);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }

        /// <summary> 清空权限(指定组） </summary>
        public static void RemovePurview(string groupCode, string purviewCode)
        {
            try
            {
                // Targets a group code instead of a user id. Neither group overload reads the
                // login cookie.
                objRemote.RemovePurview(groupCode, purviewCode);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }

        /// <summary> 清空权限(指定组） </summary>
        public static void RemovePurview(string groupCode, IList<string> purviewCodes)
        {
            try
            {
                objRemote.RemovePurview(groupCode, purviewCodes);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }

        /// <summary> 清空权限(当前人,默认自有代理人 </summary>
        public static void ClearPurview()
        {
            long userID;
            string validate;
            long agentUserID;

            bool b = GetLoginCookie(out userID, out validate, out agentUserID);
            if (!b)
            {
                return;
            }
            try
            {
                objRemote.ClearPurview(userID, agentUserID);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }
        /// <summary> 清空权限(指定登录人员的自有权限,默认自有代理人 </summary>
        /// <param name="userID">登录人</param>
        public static void ClearPurview(long userID, long agentUserID)
        {
            try
            {
                objRemote.ClearPurview(userID, agentUserID);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }

        /// <summary> 清空权限(指定登录人员的自有权限,默认自有代理人 </summary>
        /// <param name="userID">登录人</param>
        public static void ClearPurview(IList<long> userIDs)
        {
            try
            {
                // Applies agent id 0 to every user id in the list.
                objRemote.ClearPurview(userIDs, 0);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }
        /// <summary> 清空权限(指定登录人员的自有权限,默认自有代理人 </summary>
        /// <param name="userID">登录人</param>
        public static void ClearPurview(IList<long> userIDs, long agentUserID)
        {
            try
            {
                objRemote.ClearPurview(userIDs, agentUserID);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }

        /// <summary> 清空权限(指定分组） </summary>
        public static void ClearPurview(string groupCode)
        {
            try
            {
                objRemote.ClearPurview(groupCode);
            }
            catch
            {
                throw new Exception(errorMsg);
            }
        }

        #endregion

        /// <summary> 判断权限：检验URL地址 </summary>
        /// <param name="localPath">本地URL</param>
        /// <param name="ct">检验类型</param>
        public static bool PageCheck(string localPath, CheckType ct)
        {
            // The CheckType name picks both the cache entry and the XML section. For example,
            // NoCheck reads the NoCheck/Item nodes under the root and is cached under
            // SystemCode.NoCheck.
            string typeStr = ct.ToString();
            //缓存名称
            string cacheName = string.Format("{0}.{1}", Const.SystemCode, typeStr);

            //从缓存中获取数据，缓存中的数据格式Dictionary(Key=URL地址，Value=true无验证)
            object cache = HttpContext.Current.Cache[cacheName];
            // Starts empty, so when no XML path is configured or the file cannot be read, no
            // prefix matches and false is returned.
            Dictionary<string, bool> ht = new Dictionary<string, bool>();

            //如果缓存中没有数据，就取数据
            if (cache == null)
            {
                XmlDocument doc = new XmlDocument();

                //先判断是否有XML的配置信息
                if (!string.IsNullOrEmpty(Const.HttpModuleXmlPath))
                {
                    // A successful load is cached for at most three days with no sliding
                    // expiration. It is also evicted as soon as the XML file changes, through the
                    // CacheDependency on that file.
                    string xmlPath = HttpContext.Current.Server.MapPath(Const.HttpModuleXmlPath);
                    try
                    {
                        //读取XML格式，如<Item>/REG/</Item>
                        doc.Load(xmlPath);
                        // Item text is upper-cased so it can be compared with the upper-cased
                        // request path below.
                        XmlNodeList nodeList = doc.DocumentElement.SelectNodes(string.Format("{0}/Item", typeStr));
                        foreach (XmlNode node in nodeList)
                        {
                            // Add throws on a repeated Item. The empty catch then skips caching,
                            // so this request uses only the items read so far, and the next call
                            // reads the file again.
                            ht.Add(node.InnerText.ToUpper(), true);
                        }

                        //缓存到Cache中
                        HttpContext.Current.Cache.Insert(cacheName, ht, new CacheDependency(xmlPath),
                            DateTime.Now.AddDays(3), TimeSpan.Zero);
                    }
                    catch
                    {
                    }
                }

            }
            else
            {
                // The cached dictionary is shared by all requests and is only read here, never
                // changed.
                ht = (Dictionary<string, bool>)cache;
            }

            //如果检验的URL地址有 变大写 否则配置的XML中没有大写
            localPath = localPath.ToUpper();
            // Walks the path one prefix at a time. For /mcs/abc.aspx the parts are "", MCS and
            // ABC.ASPX, giving the candidates /, /MCS/ and /MCS/ABC.ASPX. The first candidate
            // whose value is true returns true, so a directory entry covers everything under it.
            string[] array = localPath.Split('/');
            string path = string.Empty;
            for (int i = 0; i < array.Length; i++)
            {
                path += array[i];

                //这个判断是针对 /MCS/  式，/MCS 式不需要时
                if (i < (array.Length - 1) || string.IsNullOrEmpty(array[i]))
                {
                    // A slash follows every part except the last, and also follows an empty last
                    // part. For /MCS/ the parts are "", MCS and "", so the candidates are /, /MCS/
                    // and /MCS//.
                    path += "/";
                }

                //检查缓存中是否有这个URL地址
                if (ht.ContainsKey(path) && ht[path])
                    return true;
            }

            // Reached when no prefix matched, which includes the case where the list is empty.
            return false;
        }

        /// <summary> 登录接口地址配置 </summary>
        public static string LoginDirect(string localPath)
        {
            //缓存名称
            string cacheName = string.Format("{0}.LoginDirect", Const.SystemCode);

            //从缓存中获取数据，缓存中的数据格式Dictionary(Key=URL地址，Value=跳转地址)
            object cache = HttpContext.Current.Cache[cacheName];
            // Maps each upper-cased Item text to the To attribute of its parent Direct node.
            // Caching and failure handling follow PageCheck.
            Dictionary<string, string> ht = new Dictionary<string, string>();

            //如果缓存中没有数据，就取数据
            if (cache == null)
            {
                XmlDocument doc = new XmlDocument();

                //先判断是否有XML的配置信息
                if (!string.IsNullOrEmpty(Const.LoginDirectPath))
                {
                    string xmlPath = HttpContext.Current.Server.MapPath(Const.LoginDirectPath);
                    try
                    {
                        //读取XML格式，如<Item>/REG/</Item>
                        doc.Load(xmlPath);
                        // Only Direct elements directly under the root are read, and each holds
                        // Item children.
                        XmlNodeList nodeList = doc.DocumentElement.SelectNodes("Direct");
                        foreach (XmlNode node in nodeList)
                        {
                            XmlNodeList nodes = node.SelectNodes("Item");
                            foreach(XmlNode itemNode in nodes)
                            {
                                // Indexer assignment means a repeated Item does not throw, and the
                                // later Direct node wins. A Direct node without a To attribute
                                // throws here, and the empty catch then leaves the map uncached.
                                ht[itemNode.InnerText.ToUpper()] = node.Attributes["To"].Value;
                            }
                        }

                        //缓存到Cache中
                        HttpContext.Current.Cache.Insert(cacheName, ht, new CacheDependency(xmlPath),
                            DateTime.Now.AddDays(3), TimeSpan.Zero);
                    }
                    catch{}
                }
            }
            else
            {
                ht = (Dictionary<string, string>)cache;
            }

            //如果检验的URL地址有 变大写 否则配置的XML中没有大写
            string upperPath = localPath.ToUpper();
            string[] array = upperPath.Split('/');
            string path = string.Empty;
            for (int i = 0; i < array.Length; i++)
            {
                // Same prefix walk as PageCheck, but the first prefix present in the map returns
                // its target. A shorter entry such as /MCS/ therefore takes precedence over longer
                // entries under it.
                path += array[i];
                //这个判断是针对 /MCS/ 式，/MCS 式不需要时
                if (i < (array.Length - 1) || string.IsNullOrEmpty(array[i])) { path += "/"; }
                
                //检查缓存中是否有这个URL地址
                if (ht.ContainsKey(path))
                    return ht[path];
            }

            // With no match, the path comes back unchanged, in its original letter case rather
            // than the upper-cased copy.
            return localPath;
        }

        /// <summary> 从Cookie中取得登录信息，true表示有信息，false没有信息 </summary>
        public static bool GetLoginCookie(out long userID, out string validate, out long agentUserID)
        {
            // An empty CookieName falls back to a fixed name here.
            string cookieName = (Const.CookieName.Length == 0) ? "MOWebAdmin" : Const.CookieName;
            HttpCookie objcook = HttpContext.Current.Request.Cookies[cookieName];

            // The outputs are set first, so a missing cookie returns zeros and an empty validate.
            // Later false returns can leave parsed values in them, so callers must check the
            // return value.
            userID = 0;
            validate = string.Empty;
            agentUserID = 0;

            if (objcook == null)
            {
                return false;
            }

            string sUserID = objcook["UserID"];
            validate = objcook["Validate"];
            string key = objcook["Key"];
            string sAgentUserID = objcook["AgentUserID"];

            // TryParse leaves 0 for a missing or non-numeric value. A UserID of abc becomes 0, and
            // the cookie is rejected below; a bad AgentUserID silently becomes 0, meaning no
            // agent.
            long.TryParse(sUserID, out userID);
            long.TryParse(sAgentUserID, out agentUserID);

            if (userID == 0 || string.IsNullOrEmpty(validate) || string.IsNullOrEmpty(key))
            {
                return false;
            }

            //IP验证
            if (Const.Run == Const.RunType.BD6 && key != StrLib.Encrypt_MD5(validate + Const.ClientIP + Const.LoginKeyCauda))
            {
                // Only in BD6 mode is Key recomputed from the validate code, the current client IP
                // and the suffix, so a change of IP rejects the cookie. In every other mode, any
                // non-empty Key is accepted.
                return false;
            }


            return true;
        }

        /// <summary> 清除登录Cookie </summary>
        public static void RemoveLoginCookie()
        {
            // Reuses the request's cookie object, blanks its id fields and sets an expiry in the
            // past so the browser deletes it. Key is not blanked but goes away with the cookie.
            string cookieName = (Const.CookieName.Length == 0) ? "NDWebAdmin" : Const.CookieName;
            HttpCookie objcook = HttpContext.Current.Request.Cookies[cookieName];

            if (objcook == null)
            {
                return;
            }

            // The Domain must match the one used at login, or the browser treats this as a
            // different cookie and keeps the original.
            if (!string.IsNullOrEmpty(Const.DomainName) && Const.DomainName.ToUpper() != "DEFAULT")
            {
                objcook.Domain = Const.DomainName;
            }

            objcook["UserID"] = "";
            objcook["Validate"] = "";
            objcook["AgentUserID"] = "";
            // The string is parsed with the current culture's rules; what matters is only that the
            // expiry lies in the past.
            objcook.Expires = Convert.ToDateTime("1900-1-1");
            // Add, unlike Set, can queue a second cookie of the same name if one was already added
            // to this response.
            HttpContext.Current.Response.Cookies.Add(objcook);
        }

        #endregion

        #region AllLang
        /// <summary> 清空语言包 </summary>
        public static void ClearLang()
        {
            // Both language methods only forward to LangCache and, unlike the user methods, read
            // no login cookie.
            LangCache.Clear();
        }

        /// <summary> 取得语言包得值 </summary>
        public static string GetLang(string key, string lang, string pageUrl, string subs)
        {
            return LangCache.Get(key, lang, pageUrl, subs);
        }
        


        #endregion
    }


    #region ME

    /// <summary> 用户状态 </summary>
    public enum UserState
    {
        /// <summary> 离线 </summary>
        离线 = 0,
        /// <summary> 在线 </summary>
        在线 = 1,
        /// <summary> 离开(还在工作，但暂时离开位置) </summary>
        离开 = 2,
        /// <summary> 忙碌 </summary>
        忙碌 = 3,
        /// <summary> 请勿打扰(不再工作，等待下班) </summary>
        请勿打扰 = 4,
        /// <summary> 隐身 </summary>
        隐身 = 5,
        /// <summary> 在线（英文名） </summary>
        Online = 在线,
        /// <summary> 活动中（在线） </summary>
        Active = 在线,
        /// <summary> 空闲（离线，不在岗） </summary>
        Free = 离线
    }

    #endregion
}
