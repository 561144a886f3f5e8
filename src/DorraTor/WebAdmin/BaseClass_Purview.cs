/*
 * Loads a user's menu and function permissions from stored procedures on the framework connection
 * string, and returns them either as menu entities or as raw DataTables. Most methods build the
 * same user, agent-user and menu-code parameters, run one procedure and keep only its first result
 * table. If the call throws, they keep the empty table they started with. Menu lists are built row
 * by row through fillSystemMenu, which rewrites each link with SystemRootConfig.UrlTrans.
 * UserGrant checks a validation code against a per-corporation cached map before it calls the
 * grant procedure, and then calls UserHandle.RemovePurview for the granted code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using DorraTor.WebAdmin.Entity;
using DorraTor.FrameWork.Entity;
using DorraTor.ClassLib;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Utility;
namespace DorraTor.WebAdmin
{
    /// <summary>
    /// 权限菜单数据获取类
    /// </summary>
    public class Purview
    {
        /// <summary>
        /// Backing field for Instance, created on the first read; the public constructor still
        /// allows separate instances.
        /// </summary>
        private static Purview _Instance = null;
        public Purview()
        { }
        #region 字段属性

        public static Purview Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new Purview();
                }
                return _Instance;
            }
        }
        #endregion

        #region Purview菜单
        /// <summary>
        /// 用户权限菜单
        /// </summary>
        /// <param name="userID">用户编号</param>
        /// <param name="menuCode">菜单编号</param>
        /// <param name="groupCode">分组编号</param>
        public IList<EnSystemMenu> GetUserPurviewChildMenuByMenuCode(long userID, string menuCode, string groupCode)
        {
            DataTable dt = new DataTable();
            SqlParameter[] prams ={   
                                   new SqlParameter("@userID",userID),
                                   new SqlParameter("@menuCode",menuCode),
                                   new SqlParameter("@groupCode",groupCode)
                                   };
            try
            {
                // Only the first result table is used; any exception is swallowed and dt stays the
                // new, column-less DataTable.
                dt = SqlHelper.ExecuteDataset(Common.FrameWorkSqlConnStr, CommandType.StoredProcedure, "EA_spSystemMenuAndLastPurviewGetByMenuCodeAndGroupCode", prams).Tables[0];
            }
            catch { }
            // Selects the direct children of menuCode; null is treated as an empty string and
            // single quotes are doubled so the code stays inside the filter literal, e.g. "a'b"
            // becomes "ParentCode='a''b'".
            DataRow[] dr = dt.Select(string.Format("ParentCode='{0}'", (menuCode ?? string.Empty).Replace("'", "''")));
            // All leaf rows in the result, used below to decide whether a non-leaf child has any
            // permitted leaf beneath it.
            DataRow[] dr2 = dt.Select("IsLastMenu=1");

            IList<EnSystemMenu> listMenu = new List<EnSystemMenu>();
            foreach (DataRow item in dr)
            {
                // Leaf children are permitted entries in their own right and are added directly.
                if (item["IsLastMenu"].ToString() == "1")
                {
                    listMenu.Add(fillSystemMenu(item));
                }
                else
                {
                    // A non-leaf child is kept only when some leaf code is longer and starts with
                    // the child's code, e.g. child "0102" and leaf "010203" match, while a leaf
                    // "0102" of equal length does not; the break stops it from being added twice.
                    foreach (DataRow item2 in dr2)
                    {
                        string menuCode1 = item["MenuCode"].ToString();
                        string menuCode2 = item2["MenuCode"].ToString();

                        if (menuCode2.Length > menuCode1.Length && menuCode1 == menuCode2.Substring(0, menuCode1.Length))
                        {
                            listMenu.Add(fillSystemMenu(item));
                            break;
                        }
                    }
                }
            }
            // Entries follow the row order returned by the child filter.
            return listMenu;
        }
        #endregion

        #region 用户权限菜单(最下级菜单)
        /// <summary>
        /// 用户权限菜单(最下级菜单)
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="systemCode">系统编号</param>
        /// <returns>Menu集合</returns>
        public IList<EnSystemMenu> GetUserPurviewLastMenuBySystem(long userID, string systemCode)
        {
            // Passes agent user 0 for the plain user lookup.
            return GetUserPurviewLastMenuBySystem(userID, 0, systemCode);
        }
        /// <summary>
        /// 用户权限菜单(最下级菜单)
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="systemCode">系统编号</param>
        /// <returns>Menu集合</returns>
        public IList<EnSystemMenu> GetUserPurviewLastMenuBySystem(long userID, long agentUserID, string systemCode)
        {
            SqlParameter[] prams ={
                                       new SqlParameter("@userID",userID),
                                       new SqlParameter("@agentUserID",agentUserID),
                                       new SqlParameter("@menuCode",systemCode)
                                   };
            DataTable dt = new DataTable();
            IList<EnSystemMenu> listMenu = new List<EnSystemMenu>();
            try
            {
                dt = SqlHelper.ExecuteDataset(Common.FrameWorkSqlConnStr,
                                                    CommandType.StoredProcedure, "EA_spSystemMenuLastPurviewGetByMenuCode", prams).Tables[0];
            }
            catch { }
            // Every returned row becomes one menu entry; a failed call leaves the list empty.
            foreach (DataRow dr in dt.Rows)
            {
                listMenu.Add(fillSystemMenu(dr));
            }
            return listMenu;
        }

        /// <summary>
        /// 获取系统菜单
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="systemCode">系统编号</param>
        /// <returns>菜单DataTable</returns>
        public DataTable GetUserPurviewSubMenuByMenuCode(long userID, long agentUserID, string systemCode)
        {
            SqlParameter[] prams ={
                                       new SqlParameter("@userID",userID),
                                       new SqlParameter("@agentUserID",agentUserID),
                                       new SqlParameter("@menuCode",systemCode)
                                   };
            DataTable dt = new DataTable();
            try
            {
                dt = SqlHelper.ExecuteDataset(Common.FrameWorkSqlConnStr,
                                                    CommandType.StoredProcedure, "EA_spSystemSubMenuPurviewGetByMenuCode", prams).Tables[0];
            }
            catch { }
            // Callers get the raw table, which is empty and has no columns if the procedure
            // failed.
            return dt;
        }

        /// <summary>
        /// 判断系统模块是否有子级菜单
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="agentUserID">代理人ID</param>
        /// <param name="systemCode">系统编号</param>
        /// <returns>true|false</returns>
        public bool IsHadSubMenu(long userID, long agentUserID, string systemCode)
        {
            SqlParameter[] prams ={
                                       new SqlParameter("@userID",userID),
                                       new SqlParameter("@agentUserID",agentUserID),
                                       new SqlParameter("@menuCode",systemCode)
                                   };
            DataTable dt = new DataTable();
            try
            {
                // Runs the same procedure as GetUserPurviewSubMenuByMenuCode, but only checks
                // whether any row comes back; a failure yields false.
                dt = SqlHelper.ExecuteDataset(Common.FrameWorkSqlConnStr,
                                                    CommandType.StoredProcedure, "EA_spSystemSubMenuPurviewGetByMenuCode", prams).Tables[0];
            }
            catch { return false; }
            return dt != null && dt.Rows.Count > 0;
        }

        /// <summary>
        /// 获取系统菜单
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="systemCode">系统编号</param>
        /// <returns>菜单DataTable</returns>
        public DataTable GetUserPurviewMenuAndLastByMenuCode(long userID, long agentUserID, string systemCode)
        {
            SqlParameter[] prams ={
                                       new SqlParameter("@userID",userID),
                                       new SqlParameter("@agentUserID",agentUserID),
                                       new SqlParameter("@menuCode",systemCode)
                                   };
            DataTable dt = new DataTable();
            try
            {
                // Same procedure as GetUserPurviewChildMenuByMenuCode, but here with the
                // agent-user parameter and no filtering.
                dt = SqlHelper.ExecuteDataset(Common.FrameWorkSqlConnStr,
                                                    CommandType.StoredProcedure, "EA_spSystemMenuAndLastPurviewGetByMenuCode", prams).Tables[0];
            }
            catch { }
            return dt;
        }

        /// <summary>
        /// 获取系统菜单和最下级菜单权限编码
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="systemCode">系统编号</param>
        /// <returns>菜单DataTable</returns>
        public DataTable GetUserPurviewMenuAndLastCodeByMenuCode(long userID, long agentUserID, string systemCode)
        {
            SqlParameter[] prams ={
                                       new SqlParameter("@userID",userID),
                                       new SqlParameter("@agentUserID",agentUserID),
                                       new SqlParameter("@menuCode",systemCode)
                                   };
            DataTable dt = new DataTable();
            try
            {
                dt = SqlHelper.ExecuteDataset(Common.FrameWorkSqlConnStr,
                                                    CommandType.StoredProcedure, "EA_spSystemMenuAndLastPurviewCodeGetByMenuCode", prams).Tables[0];
            }
            catch { }
            return dt;
        }
        #endregion

        #region 用户权限功能菜单
        /// <summary>
        /// 用户权限功能菜单
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="menuCode">当前菜单的权限码</param>
        /// <returns>Function集合</returns>
        public DataTable GetUserPurviewFunctionByMenu(long userID, string menuCode)
        {
            // Passes agent user 0 for the plain user lookup.
            return GetUserPurviewFunctionByMenu(userID, 0, menuCode);
        }
        /// <summary>
        /// 用户权限功能菜单
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <param name="menuCode">当前菜单的权限码</param>
        /// <returns>Function集合</returns>
        public DataTable GetUserPurviewFunctionByMenu(long userID, long agentUserID, string menuCode)
        {
            SqlParameter[] prams ={
                                       new SqlParameter("@userID",userID),
                                       new SqlParameter("@agentUserID",agentUserID),
                                       new SqlParameter("@menuCode",menuCode)
                                   };
            DataTable dt = new DataTable();
            try
            {
                dt = SqlHelper.ExecuteDataset(Common.FrameWorkSqlConnStr,
                                                    CommandType.StoredProcedure, "EA_spFunctionPurviewGetByMenuCode", prams).Tables[0];
            }
            catch { }
            return dt;
        }
        #endregion

        /// <summary>
        /// 用户授权
        /// </summary>
        /// <param name="validate">验证码(权限码第三位和第四位)</param>
        /// <param name="userID">授权用户ID</param>
        /// <param name="purviewCode">授权权限码</param>
        /// <param name="type">权限类型 1<<菜单>>, 2<<功能>></param>
        /// <returns>int</returns> <value>0，1，2，3，4，5，6</value>
        /// <example>0:成功,1:参数错误或授权未能执行,2:受派者未开通,3:不可以给上级授权,4:功能菜单都未授权</example>
        public int UserGrant(string validate, long userID, string purviewCode, int type)
        {
            // The cache key includes the current corporation ID, so each corporation keeps its own
            // validate-to-menu-code map.
            string cacheKey = DorraTor.FrameWork.Utility.Const.CACHE_USER_GRANT_CONFIG + "_" + EaUser.Instance.CorpID;
            object objModel = System.Web.HttpContext.Current.Cache[cacheKey];
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // On a cache miss, every Validate/MenuCode pair is read; a duplicate Validate makes
            // Add throw, which skips the cache insert and leaves only the pairs read so far.
            if (objModel == null)
            {
                try
                {
                    using (SqlDataReader dr = SqlHelper.ExecuteReader(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr,
                                                    CommandType.StoredProcedure, "EA_spGrantConfigGetList"))
                    {
                        while (dr.Read())
                        {
                            dic.Add(dr["Validate"].ToString(), dr["MenuCode"].ToString());
                        }
                    }
                    // Absolute expiry six days ahead with no sliding window.
                    System.Web.HttpContext.Current.Cache.Insert(cacheKey, dic, null, DateTime.Now.AddDays(6), TimeSpan.Zero);
                }
                catch { }
            }
            else
            {
                dic = objModel as Dictionary<string, string>;
            }
            // A grant runs only when validate is known and purviewCode begins with its mapped menu
            // code, ignoring case; with "AB"→"0102", code "010203" proceeds, while "020102" (index
            // 2) returns 1.
            if (dic.ContainsKey(validate) &&
                purviewCode.IndexOf(dic[validate], StringComparison.OrdinalIgnoreCase) == 0)
            {

                // The agent is fixed to "0" and the class XML is empty; the last parameter
                // receives the procedure's result code.
                SqlParameter[] prams ={new SqlParameter("@userID", userID),
                                       new SqlParameter("@agentID", "0"),
                                       new SqlParameter("@purviewCode", purviewCode),
                                       new SqlParameter("@classXml", ""),
                                       new SqlParameter("@type",type),
                                       new SqlParameter("@result",SqlDbType.Int)};
                prams[5].Direction = System.Data.ParameterDirection.Output;
                // Stays 1 if the procedure throws, matching the "parameter error or not executed"
                // code.
                int result = 1;
                try
                {
                    SqlHelper.ExecuteNonQuery(FrameWork.Utility.Common.FrameWorkSqlConnStr, CommandType.StoredProcedure,
                        "EA_spMenuOrFunctionPurviewGrant", prams);
                    result = Convert.ToInt32(prams[5].Value);
                    // Runs only after the procedure returns, removing the user's stored purview
                    // for this code.
                    UserHandle.RemovePurview(userID, purviewCode);
                }
                catch { }
                return result;
            }
            // A failed validation check reports 1.
            return 1;
        }

        #region 私有方法
        /// <summary>
        /// 填充一条EnSystemMenu
        /// </summary>
        /// <param name="dr">DataRow</param>
        /// <returns>EnSystemMenu对象</returns>
        private EnSystemMenu fillSystemMenu(DataRow dr)
        {
            // Columns that are DBNull leave their property at its default; LinkUrl goes through
            // UrlTrans for @UID substitution, query-value encoding and root placeholder
            // replacement.
            EnSystemMenu enSystemMenu = new EnSystemMenu();

            enSystemMenu.MenuCode = dr["MenuCode"].ToString();
            if (dr["MenuName"] != DBNull.Value)
            {
                enSystemMenu.MenuName = dr["MenuName"].ToString();
            }
            if (dr["MenuTip"] != DBNull.Value)
            {
                enSystemMenu.MenuTip = dr["MenuTip"].ToString();
            }
            if (dr["LinkUrl"] != DBNull.Value)
            {
                enSystemMenu.LinkUrl = SystemRootConfig.UrlTrans(dr["LinkUrl"].ToString());
            }
            return enSystemMenu;
        }
        #endregion
    }
}
