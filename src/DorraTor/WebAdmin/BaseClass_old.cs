/*
 * Older admin base page that, besides exposing the current user and style paths, offers static
 * permission checks in single and batch forms and a delegated-permission check that queries the
 * database directly. Single checks go to EaUser static methods; the batch overloads call the
 * single check once per code and return results in the same order. The agent methods run stored
 * procedures on the framework connection string and turn any exception into a negative answer:
 * false for a check, an empty table for a list. The user reference is read from EaUser.Instance
 * when the page is created.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DorraTor.EaLogin;
using DorraTor.ClassLib;
using DorraTor.FrameWork.Utility;

namespace DorraTor.WebAdmin
{
    /// <summary>
    /// 后台基页类
    /// </summary>
    public class BaseClass : System.Web.UI.Page
    {
        
        /// <summary>
        /// The field carries the same name as its type; in the static methods below,
        /// EaUser.CheckPurview binds to the type's static method under C#'s rule for a member named
        /// like its type.
        /// </summary>
        public readonly EaUser EaUser = EaUser.Instance;
        public BaseClass()
        {
        }

        /// <summary>
        /// 作为BaseClass的一个代码块
        /// </summary>
        private void Page_Init(object sender, System.EventArgs e)
        {
        }


        #region 用户
        /// <summary>
        /// 当前用户
        /// </summary>
        public EaUser CurrentUser
        {
            get
            {
                return EaUser;
            }
        }
        #endregion


        #region 样式

        /// <summary>
        /// 样式路径
        /// </summary>
        public string StylePath
        {
            get
            {
                // Builds the skin stylesheet path, e.g. StyleName "blue" gives FrameWorkUrl +
                // "/Lib/Skin/blue/style.css"; a null StyleName concatenates as empty, yielding
                // "/Lib/Skin//style.css".
                return Const.FrameWorkUrl + "/Lib/Skin/" + EaUser.StyleName + "/style.css";
            }
        }
        #endregion


        #region 系统虚拟目录转换

        /// <summary>
        /// 获取系统虚拟目录(默认key为当前系统)
        /// </summary>
        public static string GetSystemUrl()
        {
            return GetSystemUrl(Const.SystemCode);
        }
        /// <summary>
        /// 获取系统虚拟目录([需要key]:可以利用sqlserver)
        /// </summary>
        /// <param name="key">根key</param>
        public static string GetSystemUrl(string key)
        {
            Entity.EnSystemRoot enSystem = SystemRootConfig.GetRootConfigByKey(key);
            if (enSystem != null)
            {
                return enSystem.Url;
            }
            return string.Empty;
        }

        #endregion

        #region 输出属性

        /// <summary>
        /// 输出公共库链接
        /// </summary>
        protected string LibUrl
        {
            get
            {
                return Const.LibUrl;
            }
        }
        /// <summary>
        /// 输出样式链接
        /// </summary>
        protected string Style
        {
            get
            {
                // Reads EaUser.Instance again instead of the field, and has no fallback when
                // StyleName is null.
                return EaLogin.EaUser.Instance.StyleName;
            }
        }
        #endregion

        #region 方法
        protected void SetErrorMsg(string msg)
        {
            Response.Write(msg);
            // Response.End ends the request by raising a ThreadAbortException in classic ASP.NET,
            // so nothing after this call runs.
            Response.End();
        }
        #endregion

        #region 权限验证
        /// <summary>
        /// 权限验证
        /// </summary>
        /// <param name="purviewCode">权限码</param>
        public static bool CheckPurview(long purviewCode)
        {
            // A long code is checked as its decimal string, so 1001 checks the same as "1001".
            return EaUser.CheckPurview(purviewCode.ToString());
        }
        /// <summary>
        /// 权限验证
        /// </summary>
        /// <param name="purviewCode">权限码</param>
        public static bool CheckPurview(string purviewCode)
        {
            return EaUser.CheckPurview(purviewCode);
        }
        /// <summary>
        /// 验证Url权限
        /// </summary>
        /// <param name="url">页面地址</param>
        public static bool CheckUrlPurview(string url)
        {
            return EaUser.CheckUrlPurview(url);
        }

        /// <summary>
        /// 权限验证(字符串权限码数组验证)
        /// </summary>
        /// <param name="purviewCode">权限码</param>
        public static bool[] CheckPurview(params string[] purviewCode)
        {
            // One slot per code, in input order; an empty argument list returns an empty array,
            // and a call with a single string binds to the non-array overload instead.
            bool[] bls = new bool[purviewCode.Length];
            for (int i = 0; i < purviewCode.Length; i++)
            {
                bls[i] = EaUser.CheckPurview(purviewCode[i]);
            }
            return bls;
        }
        /// <summary>
        /// 权限验证(长整型权限码数组验证)
        /// </summary>
        /// <param name="purviewCode">权限码</param>
        public static bool[] CheckPurview(params long[] purviewCode)
        {
            // Same as the string batch form, each code converted to its decimal string before the
            // check.
            bool[] bls = new bool[purviewCode.Length];
            for (int i = 0; i < purviewCode.Length; i++)
            {
                bls[i] = EaUser.CheckPurview(purviewCode[i].ToString());
            }
            return bls;
        }
        #endregion

        #region 用户组授权代理
        /// <summary>
        /// 试用权代理(长整型权限码数组验证)
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="agentUserID">代理ID</param>
        /// <param name="purviewCode">权限码</param>
        /// <returns>bool</returns>
        public static bool HavePurview(long userID, long agentUserID, long purviewCode)
        {
            // Delegates to the string form so both code types share the one database query.
            return HavePurview(userID, agentUserID, purviewCode.ToString());
        }
        /// <summary>
        /// 试用权代理(字符串权限码数组验证)
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="agentUserID">代理ID</param>
        /// <param name="purviewCode">权限码</param>
        /// <returns>bool</returns>
        public static bool HavePurview(long userID, long agentUserID, string purviewCode)
        {
            // Passed by name to the stored procedure EA_spCheckPurview together with the user and
            // agent IDs.
            SqlParameter[] prams ={
                                       new SqlParameter("@userID",userID),
                                       new SqlParameter("@agentUserID",agentUserID),
                                       new SqlParameter("@purviewCode",purviewCode)
                                   };
            bool result = false;
            try
            {
                using (SqlDataReader dr = SqlHelper.ExecuteReader(Common.FrameWorkSqlConnStr,
                                                    CommandType.StoredProcedure, "EA_spCheckPurview", prams))
                {
                    if (dr.Read())
                    {
                        // Only the first column of the first row counts: true when its text is
                        // exactly "1"; no rows, a "0", "True" or any other value gives false.
                        result = dr[0].ToString() == "1" ? true : false;
                    }
                }
            }
            catch
            {
            }
            // Any exception from the connection or the procedure is swallowed above, so a database
            // failure reads as no permission.
            return result;
        }
        /// <summary>
        /// 试用权代理(长整型权限码数组验证)
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="agentUserID">代理ID</param>
        /// <param name="purviewCode">数组</param>
        /// <returns>结果数组</returns>
        public static bool[] HavePurview(long userID, long agentUserID, params long[] purviewCode)
        {
            // Each code costs a separate stored-procedure call; result i belongs to
            // purviewCode[i].
            bool[] bls = new bool[purviewCode.Length];
            for (int i = 0; i < purviewCode.Length; i++)
            {
                bls[i] = HavePurview(userID, agentUserID, purviewCode[i]);
            }
            return bls;
        }
        /// <summary>
        /// 试用权代理(字符串权限码数组验证)
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="agentUserID">代理ID</param>
        /// <param name="purviewCode">数组</param>
        /// <returns>结果数组</returns>
        public static bool[] HavePurview(long userID, long agentUserID, params string[] purviewCode)
        {
            // Same per-code loop for string codes; an empty list returns an empty array without
            // touching the database.
            bool[] bls = new bool[purviewCode.Length];
            for (int i = 0; i < purviewCode.Length; i++)
            {
                bls[i] = HavePurview(userID, agentUserID, purviewCode[i]);
            }
            return bls;
        }

        /// <summary>
        /// 获取代理列表
        /// </summary>
        /// <returns>代理列表</returns>
        public static DataTable GetAgentList(long userID)
        {
            SqlParameter prams = new SqlParameter("@userID", userID);

            // Starts empty so that a failure below still returns a table, one with no rows or
            // columns.
            DataTable dt = new DataTable();
            try
            {
                // Takes only the first table of the result set; any exception, including one for a
                // result with no tables, leaves the empty table from above.
                dt = SqlHelper.ExecuteDataset(Common.FrameWorkSqlConnStr,
                                                    CommandType.StoredProcedure, "EA_spUserGroupAgentUserGetList", prams).Tables[0];
            }
            catch { }
            return dt;
        }
        #endregion
    }
}
