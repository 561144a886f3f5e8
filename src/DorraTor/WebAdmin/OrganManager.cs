/*
 * Reads departments from ZZ_Dept, persons from ZZ_Person and role groups from EA_UserGroup for the
 * current user's corporation, and turns them into strings of this.nodes['parent_child']=...
 * assignments for a client-side tree, or into plain lists and JSON-like text. Several of these
 * results, and the department and person tables, are kept in HttpContext.Current.Cache for twelve
 * hours, one entry per corporation, and the recursive descendant lookups walk the cached
 * department table rather than the database. EditTreeViewAction and SaveDeptInfo change ZZ_Dept
 * through SqlHelper. The ClearCache methods remove the local entries and then call a
 * cacheclear.ashx handler over HTTP, so cached output reflects a change only after a clear or
 * after expiry. Most methods rely on HttpContext.Current and EaUser.Instance, so they only work
 * inside a web request.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Text;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Utility;
using DorraTor.ClassLib;
using System.Data.SqlClient;
using System.Net;
using QUALARA.Components;

namespace DorraTor.WebAdmin
{

    /// <summary>
    /// All members are static, and the only field is the expiration constant. Shared state lives in
    /// HttpContext.Current.Cache under keys ending in "_" plus the corporation id, so each
    /// corporation gets its own cached copies.
    /// </summary>
    public class OrganManager
    {
        /// <summary>
        /// Used as an absolute expiration: every Cache.Insert below passes DateTime.Now plus this
        /// many hours with a zero sliding window. An entry is therefore dropped 12 hours after it
        /// was built, however often it is read, unless a ClearCache method removes it sooner.
        /// </summary>
        private static readonly double CACHE_EXPIRATION_HOUR = 12d;

        /// <summary>
        /// 获取部门树形Js
        /// </summary>
        public static string GetDeptTreeNodes()
        {
            // Builds the department tree straight from the database on each call. There is no
            // caching and no filter on the enabled column, and rows come in ascending sort order
            // so siblings appear in display order.
            string corpID = EaUser.Instance.CorpID.ToString();
            string strQuery = string.Format("SELECT id,pid,name,islast,sort FROM ZZ_Dept WHERE CorpID={0} ORDER BY sort", corpID);
            DataSet ds = SqlHelper.ExecuteDataset(Common.FrameWorkSqlConnStr, CommandType.Text, strQuery);
            if (ds == null) return string.Empty;
            DataTable dt = ds.Tables[0];
            StringBuilder sb = new StringBuilder();
            DataRow row = null;
            // The corporation itself is emitted first as node '0_1', id 1 under parent 0;
            // departments hang beneath it through the parent-id part of their key.
            sb.Append(string.Format("this.nodes['0_1'] = \\\"text:{0}\\\";", Corp.GetCorpName(corpID)));
            for (int i = 0, j = dt.Rows.Count; i < j; i++)
            {
                row = dt.Rows[i];
                // Node keys are parent id, underscore, own id. A row whose pid is NULL or empty is
                // attached to the root 1; for example, pid NULL and id 5 give this.nodes['1_5'].
                sb.Append("this.nodes['" + (string.IsNullOrEmpty(row["pid"].ToString()) ? "1" : row["pid"].ToString()) + "_" + row["id"] + "']=\\\"");
                // The name goes through JavaScriptStringEncode, so quotes and backslashes in a
                // department name are escaped before it is placed in the generated script.
                sb.Append("text:" + HttpUtility.JavaScriptStringEncode(row["name"].ToString()) + ";");
                // nt is the inverse of islast: a leaf department (islast 1) gets nt:0, and any
                // other value gets nt:1.
                sb.Append("nt:" + (row["islast"].ToString() == "1" ? "0" : "1") + ";");
                sb.Append("showno:" + row["sort"] + ";");
                // The C# literal \\\" writes a backslash followed by a quote, so each node value
                // in the output is delimited by \" rather than by a bare quote.
                sb.Append("\\\";");
            }
            return sb.ToString();
        }

        /// <summary>
        /// 树操作
        /// </summary>
        public static string EditTreeViewAction()
        {
            // Dispatches a tree edit taken from the query string. Each subaction builds one SQL
            // batch plus its parameters, and a single ExecuteNonQuery at the end runs it.
            HttpRequest req = HttpContext.Current.Request;
            string strResult = "";
            string TABLENAME = "ZZ_Dept";
            // Returned on success for every subaction except add, which replaces it with the newly
            // allocated id.
            string newTreeID = "1";
            List<SqlParameter> parameters = new List<SqlParameter>();
            string subaction = req.QueryString["subaction"];
            // A request without a subaction makes ToLower throw before any SQL is built.
            switch (subaction.ToLower())
            {
                //增加
                case "add":
                    //获取构建信息  
                    string sResult = GetNewTreeNodeID();
                    // The new department receives Name as both its name and its full name, and its
                    // new id doubles as its sort value.
                    strResult = "INSERT INTO " + TABLENAME + "(id,Name,FullName,pid,sort,layer,CorpID)VALUES(@id,@Name,@Name,@ParentID,@id,@Layer,@CorpID)";
                    // The second statement marks the parent as no longer a leaf, so tree builders
                    // that test islast show it as having children.
                    strResult += ";UPDATE " + TABLENAME + " SET IsLast=0 WHERE ID=@ParentID";
                    // GetNewTreeNodeID can return null; CreateParameter turns that into DBNull, as
                    // it does for every other missing query value.
                    parameters.Add(CreateParameter("@id", sResult));
                    parameters.Add(CreateParameter("@Name", req.QueryString["Name"] ?? string.Empty));
                    parameters.Add(CreateParameter("@ParentID", req.QueryString["ParentID"]));
                    parameters.Add(CreateParameter("@Layer", req.QueryString["Layer"]));
                    parameters.Add(CreateParameter("@CorpID", EaUser.Instance.CorpID));
                    // Lets the caller learn the id of the inserted node, since add returns it
                    // instead of "1".
                    newTreeID = sResult;
                    break;
                case "rename":
                    // The update is limited to the caller's CorpID, so an ID belonging to another
                    // corporation matches no row and the result is "0".
                    strResult = "UPDATE " + TABLENAME + " SET name=@Name,FullName=@FullName WHERE id=@ID AND CorpID=@CorpID";
                    parameters.Add(CreateParameter("@Name", req.QueryString["Name"] ?? string.Empty));
                    parameters.Add(CreateParameter("@FullName", req.QueryString["FullName"] ?? string.Empty));
                    parameters.Add(CreateParameter("@ID", req.QueryString["ID"]));
                    parameters.Add(CreateParameter("@CorpID", EaUser.Instance.CorpID));
                    break;
                case "delete":
                    long deleteID;
                    // ID must parse as a long; otherwise "0" is returned without touching the
                    // database.
                    if (!long.TryParse(req.QueryString["ID"], out deleteID)) return "0";
                    // deleteID is a parsed long and CorpID comes from EaUser.Instance, so both
                    // concatenated values are plain numbers.
                    strResult = "DELETE FROM " + TABLENAME + " WHERE id=" + deleteID + " AND CorpID=" + EaUser.Instance.CorpID;
                    // GetAllDeptSubClassIDs returns the id followed by every descendant found in
                    // the cached department table. For example, deleting 5, whose children are 7
                    // and 9, yields IN(5,7,9). Only enabled departments are in that table, so
                    // disabled descendants are not listed.
                    strResult = strResult + ";DELETE FROM ZZ_Dept where id IN(" + GetAllDeptSubClassIDs(deleteID.ToString()) + ") AND CorpID=" + EaUser.Instance.CorpID;
                    break;
                case "moveto":
                    // Reads the highest sort among the destination's children, or 0 when it has
                    // none, and places the moved node one above it so it ends up last. For
                    // example, siblings with sort 3 and 8 give the moved node sort 9.
                    int newShowNo = Convert.ToInt32(SqlHelper.ExecuteScalar(Common.FrameWorkSqlConnStr, CommandType.Text, "SELECT ISNULL(MAX(sort),0) FROM " + TABLENAME + " WHERE pid=@DesID", new SqlParameter[] { CreateParameter("@DesID", req.QueryString["DesID"]) }));
                    strResult = "UPDATE " + TABLENAME + " SET pid=@DesID,sort=" + (newShowNo + 1) + " WHERE id=@SrcID AND CorpID=@CorpID";
                    parameters.Add(CreateParameter("@DesID", req.QueryString["DesID"]));
                    parameters.Add(CreateParameter("@SrcID", req.QueryString["SrcID"]));
                    parameters.Add(CreateParameter("@CorpID", EaUser.Instance.CorpID));
                    break;
                case "moveup":
                // Both directions are the same swap: the client sends the two ids and their
                // current sort values, and each node receives the other's value. For example,
                // SrcShowNO 4 and DesShowNO 6 leave the source at 6 and the destination at 4.
                case "movedown":
                    strResult = "UPDATE " + TABLENAME + " SET sort=@SrcShowNO WHERE id=@DesID AND CorpID=@CorpID";
                    strResult += ";UPDATE " + TABLENAME + " SET sort=@DesShowNO WHERE id=@SrcID AND CorpID=@CorpID";
                    parameters.Add(CreateParameter("@SrcShowNO", req.QueryString["SrcShowNO"]));
                    parameters.Add(CreateParameter("@DesID", req.QueryString["DesID"]));
                    parameters.Add(CreateParameter("@DesShowNO", req.QueryString["DesShowNO"]));
                    parameters.Add(CreateParameter("@SrcID", req.QueryString["SrcID"]));
                    parameters.Add(CreateParameter("@CorpID", EaUser.Instance.CorpID));
                    break;
            }
            // ExecuteNonQuery reports rows affected over the whole batch, so the action counts as
            // done when any statement changed at least one row.
            bool bl = (SqlHelper.ExecuteNonQuery(Common.FrameWorkSqlConnStr, CommandType.Text, strResult, parameters.ToArray()) > 0);
            // Yields the new id after add, "1" after any other successful action, and "0" when
            // nothing changed.
            return bl ? newTreeID : "0";
        }

        /// <summary>
        /// ADO.NET treats a parameter whose Value is null as not supplied, so null is replaced with
        /// DBNull.Value to send SQL NULL instead.
        /// </summary>
        private static SqlParameter CreateParameter(string name, object value)
        {
            return new SqlParameter(name, value ?? DBNull.Value);
        }

        #region 树操作相关

        /// <summary>
        /// 获取新的节点ID
        /// </summary>
        public static string GetNewTreeNodeID()
        {
            // The maximum is taken over the whole table across all corporations, so a new id is
            // unique table-wide.
            string strQuery = "SELECT MAX(id) FROM ZZ_Dept";
            object sResult = SqlHelper.ExecuteScalar(Common.FrameWorkSqlConnStr, CommandType.Text, strQuery);
            // A null scalar yields null, and an empty table (DBNull) yields "2". Otherwise the
            // result is max plus one but never below 2; for example, max 1 gives 2 and max 40
            // gives 41. The floor keeps new departments off id 1, which the trees use for the
            // corporation root.
            if (sResult != null)
                if (sResult == DBNull.Value) return ("2");
                else return Math.Max(Convert.ToInt32(sResult) + 1, 2).ToString();
            else return null;
        }
        /// <summary>
        /// Returns sortID followed by ",id" for each descendant, in depth-first order, read from
        /// the cached table. An unavailable table gives an empty string, and a department without
        /// children gives sortID alone.
        /// </summary>
        public static string GetAllDeptSubClassIDs(string sortID)
        {
            DataTable dt = OrganManager.GetCacheDeptTable();
            if (dt == null) return string.Empty;
            string subSortids = GetDeptSubClassIDs(dt, sortID);
            if (subSortids == "") return sortID;
            return sortID + subSortids;
        }

        /// <summary>
        /// Recursive helper: for every row whose pid equals typeID, it appends ",id" and then that
        /// child's own subtree. For example, 5 with children 7 and 9, where 7 has child 11, yields
        /// ",7,11,9". typeID is placed into a DataTable filter expression, so it must be numeric
        /// text.
        /// </summary>
        public static string GetDeptSubClassIDs(DataTable dt, string typeID)
        {
            string strReturn = "";
            DataRow[] pDRow = dt.Select("pid=" + typeID);
            DataRow pDR;
            foreach (DataRow pDR2 in pDRow)
            {
                pDR = pDR2;
                strReturn += "," + pDR["id"].ToString();
                strReturn += GetDeptSubClassIDs(dt, pDR["id"].ToString());
            }
            return strReturn;
        }

        /// <summary>
        /// Returns the leaf departments (islast 1) beneath sortID as a comma list, or sortID itself
        /// when it is a leaf. A null dt makes it load the cached table, and if that also fails the
        /// result is empty.
        /// </summary>
        public static string GetAllDeptZJSubClassIDs(DataTable dt, string sortID)
        {
            if (dt == null)
            {
                dt = GetCacheDeptTable();
                if (dt == null) return "";
            }
            string returnvalue = "";
            // Select returns an empty array for an id that is not in the table, such as a disabled
            // department, and indexing [0] then throws.
            DataRow roomdr = dt.Select("id=" + sortID)[0];
            if (roomdr["islast"].ToString() == "1")
                returnvalue = sortID;
            else
            {
                returnvalue += GetDeptZJSubClassIDs(dt, sortID);
                // The helper prefixes every id with a comma, so the leading one is trimmed here.
                returnvalue = returnvalue.Trim(',');
            }

            return returnvalue;
        }

        /// <summary>
        /// For each child, a leaf adds its own id. A non-leaf child adds nothing itself but hands
        /// off to GetDeptSubClassIDs, which appends every descendant of that child, leaf or not.
        /// </summary>
        private static string GetDeptZJSubClassIDs(DataTable dt, string typeID)
        {
            string strReturn = "";
            DataRow[] pDRow = dt.Select("pid=" + typeID);
            DataRow pDR;
            foreach (DataRow pDR2 in pDRow)
            {
                pDR = pDR2;
                // Example: 5 has a leaf child 7 and a non-leaf child 9, whose child 12 has a child
                // 13; the result is ",7,12,13".
                if (pDR["islast"].ToString() == "1")
                {
                    strReturn += "," + pDR["id"].ToString();
                }
                else
                    strReturn += GetDeptSubClassIDs(dt, pDR["id"].ToString());
            }
            return strReturn;
        }

        /// <summary>
        /// 获取部门信息
        /// </summary>
        public static string GetDeptInfo(string sortID)
        {
            // Reads every column of one department by id, without a CorpID filter.
            DataSet ds = SqlHelper.ExecuteDataset(Common.FrameWorkSqlConnStr, CommandType.Text, "SELECT * FROM ZZ_Dept WHERE id=@id", new SqlParameter[] { CreateParameter("@id", sortID) });
            // Returns "" when there is no result set; an id with no row still fails at Rows[0].
            if(ds==null || ds.Tables.Count==0) return string.Empty;
            DataRow dr=ds.Tables[0].Rows[0];
            List<string> output = new List<string>();
            foreach (DataColumn dc in dr.Table.Columns)
            {
                // Each column becomes "name":"value" from the raw ToString of the cell, so NULL
                // cells become empty strings.
                output.Add("\"" + dc.ColumnName + "\":\"" + dr[dc.ColumnName].ToString() + "\"");
            }
            // The object is wrapped in parentheses, the form used when such text is evaluated as a
            // JavaScript expression rather than read as a block.
            return "({" + string.Join(",", output.ToArray()) + "})";
        }

        /// <summary>
        /// 保存部门信息
        /// </summary>
        public static string SaveDeptInfo(string sortID)
        {
            // Every column is taken from the posted form. A field missing from the post arrives as
            // null and is written as SQL NULL, so the form must send all fields to keep existing
            // values.
            HttpRequest request = HttpContext.Current.Request;
            string name = request.Form["name"];
            string fullname = request.Form["fullname"];
            string layer = request.Form["layer"];
            string IsAlone = request.Form["IsAlone"];
            string islast = request.Form["islast"];
            string phone = request.Form["phone"];
            string fax= request.Form["fax"];
            string addr = request.Form["addr"];
            string bmzg = request.Form["bmzg"];
            string bmzg_ids = request.Form["bmzg_ids"];
            string sjzgld = request.Form["sjzgld"];               
            string sjzgld_ids = request.Form["sjzgld_ids"];
            string sjfgld = request.Form["sjfgld"];
            string sjfgld_ids = request.Form["sjfgld_ids"];
            string bmzn = request.Form["bmzn"];

            // The bmzg, sjzgld and sjfgld fields each come with an _ids companion, and both the
            // text and the id list are stored.
            string SQLString = "UPDATE ZZ_Dept SET Name=@name,FullName=@fullname,layer=@layer,islast=@islast,IsAlone=@IsAlone,电话=@电话,传真=@传真,部门地址=@部门地址,部门主管IDs=@部门主管IDs,上级主管领导IDs=@上级主管领导IDs,上级分管领导IDs=@上级分管领导IDs,部门主管=@部门主管,上级主管领导=@上级主管领导,上级分管领导=@上级分管领导,部门职能=@部门职能 WHERE id=@id";
            SqlParameter[] parameters ={
					CreateParameter("@name", name),
					CreateParameter("@fullname", fullname),
					CreateParameter("@layer", layer),
					CreateParameter("@islast", islast),
                    CreateParameter("@IsAlone", IsAlone),
                    CreateParameter("@电话",phone),
                    CreateParameter("@传真",fax),
                    CreateParameter("@部门地址",addr),
                    CreateParameter("@部门主管IDs",bmzg_ids),
                    CreateParameter("@上级主管领导IDs",sjzgld_ids),
                    CreateParameter("@上级分管领导IDs",sjfgld_ids),
                    CreateParameter("@部门主管",bmzg),
                    CreateParameter("@上级主管领导",sjzgld),
                    CreateParameter("@上级分管领导",sjfgld),
                    CreateParameter("@部门职能",bmzn),
                    CreateParameter("@id", sortID)
            };
            // Cached trees and tables keep their old content after this update until
            // ClearCache_Dept runs or they expire.
            bool success = (SqlHelper.ExecuteNonQuery(Common.FrameWorkSqlConnStr, CommandType.Text, SQLString, parameters) > 0);
            // An empty string means success. The message is returned when no row matched the given
            // id.
            if (success)
            {
                return "";
            } else
                return "保存失败";
        }



        #endregion


        #region 缓存相关
        /// <summary>
        /// Clears the department caches of the current user's corporation, both locally and through
        /// the cache-clear handler.
        /// </summary>
        public static void ClearCache_DeptRelated()
        {
            int corpid = EaUser.Instance.CorpID;
            ClearCache_Dept(corpid);            
        }

        #region 获取带权限树型

        /// <summary>
        /// 获取缓存部门树内容
        /// </summary>
        public static string GetCacheDeptTreeNodes2()
        {
            // This variant reads every department regardless of enabled, with no ORDER BY, and
            // adds an islast field to each node. It uses its own cache key with "2_", so it never
            // collides with GetCacheDeptTreeNodes.
            EaUser userinfo = EaUser.Instance;
            string corpID = userinfo.CorpID.ToString();
            string cacheKey = Const.CACHE_DEPT_TREE + "2_" + corpID;
            string cacheValue = string.Empty;
            if (HttpContext.Current.Cache[cacheKey] == null)
            {
                string strQuery = string.Format("SELECT id,pid,name,islast,sort FROM ZZ_Dept WHERE  CorpID={0}", corpID);
                DataSet ds = SqlHelper.ExecuteDataset(Common.FrameWorkSqlConnStr, CommandType.Text, strQuery);
                // When the query yields no DataSet, nothing is cached, so the next call queries
                // again.
                if (ds == null) return string.Empty;
                DataTable dt = ds.Tables[0];
                StringBuilder sb = new StringBuilder();
                DataRow row = null;
                sb.Append(string.Format("this.nodes['0_1'] = \\\"text:{0}\\\";", Corp.GetCorpName(corpID)));
                for (int i = 0, j = dt.Rows.Count; i < j; i++)
                {
                    row = dt.Rows[i];
                    // pid is written as stored: concatenating a NULL pid yields an empty string,
                    // so such a row gets a key like '_5'.
                    sb.Append("this.nodes['" + row["pid"] + "_" + row["id"] + "']=\\\"");
                    sb.Append("text:" + row["name"] + ";");
                    sb.Append("nt:" + (row["islast"].ToString() == "1" ? "0" : "1") + ";");
                    sb.Append("showno:" + row["sort"] + ";");
                    sb.Append("islast:" + row["islast"] + ";");
                    sb.Append("\\\";");
                }
                cacheValue = sb.ToString();
                // The entry expires 12 hours from now with TimeSpan.Zero, the no-sliding value, so
                // reads do not extend it.
                HttpContext.Current.Cache.Insert(cacheKey, cacheValue, null, DateTime.Now.AddHours(CACHE_EXPIRATION_HOUR), TimeSpan.Zero);
            }
            else
            {
                cacheValue = HttpContext.Current.Cache[cacheKey] as string;
            }
            return cacheValue;
        }
        #endregion

        #region 获取无权限树型
        /// <summary>
        /// 获取缓存部门树内容
        /// </summary>
        public static string GetCacheDeptTreeNodes()
        {
            // Builds the same node format as GetDeptTreeNodes but only for enabled departments,
            // with no ORDER BY and with pid written as stored. The text is cached per corporation.
            EaUser userinfo = EaUser.Instance;
            string corpID = userinfo.CorpID.ToString();
            string cacheKey = Const.CACHE_DEPT_TREE + "_" + corpID;
            string cacheValue = string.Empty;
            if (HttpContext.Current.Cache[cacheKey] == null)
            {
                string strQuery = string.Format("SELECT id,pid,name,islast,sort FROM ZZ_Dept WHERE enabled=1 AND CorpID={0}", corpID);
                DataSet ds = SqlHelper.ExecuteDataset(Common.FrameWorkSqlConnStr, CommandType.Text, strQuery);
                if (ds == null) return string.Empty;
                DataTable dt = ds.Tables[0];
                StringBuilder sb = new StringBuilder();
                DataRow row = null;
                sb.Append(string.Format("this.nodes['0_1'] = \\\"text:{0}\\\";", Corp.GetCorpName(corpID)));
                for (int i = 0, j = dt.Rows.Count; i < j; i++)
                {
                    row = dt.Rows[i];
                    sb.Append("this.nodes['" + row["pid"] + "_" + row["id"] + "']=\\\"");
                    sb.Append("text:" + row["name"] + ";");
                    sb.Append("nt:" + (row["islast"].ToString() == "1" ? "0" : "1") + ";");
                    sb.Append("showno:" + row["sort"] + ";");
                    sb.Append("\\\";");
                }
                cacheValue = sb.ToString();
                HttpContext.Current.Cache.Insert(cacheKey, cacheValue, null, DateTime.Now.AddHours(CACHE_EXPIRATION_HOUR), TimeSpan.Zero);
            }
            else
            {
                cacheValue = HttpContext.Current.Cache[cacheKey] as string;
            }
            return cacheValue;
        }
        #endregion

        #region 获取缓存单位内容
        /// <summary>
        /// 获取缓存单位树内容
        /// </summary>
        public static string GetCacheUnitTreeNodes()
        {
            // Builds a tree of only the departments flagged IsAlone=1, taken from the cached
            // table; the resulting string itself is not cached.
            EaUser userinfo = EaUser.Instance;
            string corpID = userinfo.CorpID.ToString();
            DataTable dt = GetCacheDeptTable();
            if (dt == null) return string.Empty;
            // This works because GetCacheDeptTable selects the IsAlone column. A unit keeps its
            // stored pid in its key even when that parent is not IsAlone and so is not emitted.
            DataRow[] rows = dt.Select("IsAlone=1");
            StringBuilder sb = new StringBuilder();
            DataRow row = null;
            sb.Append(string.Format("this.nodes['0_1'] = \\\"text:{0}\\\";", Corp.GetCorpName(corpID)));
            for (int i = 0, j = rows.Length; i < j; i++)
            {
                row = rows[i];
                sb.Append("this.nodes['" + row["pid"] + "_" + row["id"] + "']=\\\"");
                sb.Append("text:" + row["name"] + ";");
                sb.Append("nt:" + (row["islast"].ToString() == "1" ? "0" : "1") + ";");
                sb.Append("showno:" + row["sort"] + ";");
                sb.Append("\\\";");
            }
            return sb.ToString();
        }

        #endregion

        #region 获取机构缓存表

        /// <summary>
        /// 获取部门列表(带缓存)
        /// </summary>
        public static DataTable GetCacheDeptTable()
        {
            // Shared source for the recursive id lookups, the unit tree and the user trees. The
            // cache keeps a reference, so every caller receives the same DataTable instance, and a
            // change made to it is seen by all later requests until expiry.
            EaUser userinfo = EaUser.Instance;
            string corpID = userinfo.CorpID.ToString();
            string cacheKey = Const.CACHE_DEPT_TABLE + "_" + corpID;
            if (HttpContext.Current.Cache[cacheKey] == null)
            {
                //--------取得数据库内容---------
                string strQuery = string.Format("SELECT id,pid,name,islast,sort,IsAlone FROM ZZ_Dept WHERE enabled=1 AND CorpID={0}", corpID);
                // Holds only enabled departments of this corporation, with the columns that the
                // Select filters in this class rely on: id, pid, name, islast, sort and IsAlone.
                DataSet ds = SqlHelper.ExecuteDataset(Common.FrameWorkSqlConnStr, CommandType.Text, strQuery);
                // A missing DataSet returns null and caches nothing, so callers test for null.
                if (ds == null) return null;
                DataTable dt = ds.Tables[0];
                HttpContext.Current.Cache.Insert(cacheKey, dt, null, DateTime.Now.AddHours(CACHE_EXPIRATION_HOUR), TimeSpan.Zero);
                return dt;
            }
            else
            {
                return HttpContext.Current.Cache[cacheKey] as DataTable;
            }
        }

        /// <summary>
        /// 获取用户列表(带缓存)
        /// </summary>
        public static DataTable GetCacheUserTable()
        {
            // Cached per corporation under CACHE_ALL_TREE_USER, the key that _ClearCache_User
            // removes.
            EaUser userinfo = EaUser.Instance;
            string corpID = userinfo.CorpID.ToString();
            string cacheKey = Const.CACHE_ALL_TREE_USER + "_" + corpID;
            if (HttpContext.Current.Cache[cacheKey] == null)
            {
                //----取得数据库内容-----
                string strQuery = string.Format("SELECT UserID,PersonName,PersonCode,DeptID FROM ZZ_Person WHERE CorpID={0} AND (JobState<2 OR JobState IS NULL) ORDER BY PersonName", corpID);
                // Keeps persons whose JobState is below 2 or NULL, ordered by name. DeptID is
                // later split on commas, so one person can belong to several departments.
                DataSet ds = SqlHelper.ExecuteDataset(Common.FrameWorkSqlConnStr, CommandType.Text, strQuery);
                if (ds == null) return null;
                DataTable dt = ds.Tables[0];
                HttpContext.Current.Cache.Insert(cacheKey, dt, null, DateTime.Now.AddHours(CACHE_EXPIRATION_HOUR), TimeSpan.Zero);
                return dt;
            }
            else
            {
                return HttpContext.Current.Cache[cacheKey] as DataTable;
            }
        }

        /// <summary>
        /// 获取下级部门/用户列表(带缓存)
        /// </summary>
        public static string GetSelectUserList(string sortID)
        {
            // Produces "UserID,name,flag" entries joined by ';' for the persons under sortID.
            DataTable dt = GetCacheUserTable();
            if (dt == null) return string.Empty;
            DataRow[] userRows = null;
            // Id 1 is the corporation root, so every cached person is returned without a
            // department test.
            if (sortID == "1") userRows = dt.Select();
            else
            {
                // Otherwise, the leaf department ids under sortID are collected, and each person
                // is kept when Util.SomeIn accepts the person's split DeptID list against those
                // ids.
                string[] arrSort=OrganManager.GetAllDeptZJSubClassIDs(null, sortID).Split(',');
                List<DataRow> listTemp = new List<DataRow>();
                foreach (DataRow row in dt.Rows)
                {
                    if (Util.SomeIn(row["DeptID"].ToString().Split(','), arrSort))
                        listTemp.Add(row);
                }
                userRows = listTemp.ToArray();
            }
            List<string> temp = new List<string>();
            EaUser user = null;
            foreach (DataRow row in userRows)
            {
                // UserHandle.Get is called once per person. The flag is 0 when it returns null or
                // the user's State is Free, and 1 otherwise.
                user = UserHandle.Get(Convert.ToInt64(row["UserID"]));
                // PersonCode stands in when PersonName is NULL; a result might read
                // "42,X,1;43,Y,0".
                temp.Add(string.Format("{0},{1},{2}", row["UserID"], (row["PersonName"] == DBNull.Value) ? row["PersonCode"] : row["PersonName"], (user == null || user.State == UserState.Free) ? 0 : 1));
            }
            return string.Join(";", temp.ToArray());
        }
        #endregion

        #endregion

        #region 在线信息获取修改
        /// <summary>
        /// The user caches are cleared first, locally and through the handler, and then the stored
        /// procedure runs for the one user.
        /// </summary>
        public static void DeleteCache_User(Int64 userID, int corpID)
        {

            ClearCache_User(corpID);
            DeleteUser(userID);
        }
        /// <summary>
        /// userID is a comma list. The caches are cleared before the loop, and Convert.ToInt64
        /// throws on an empty or non-numeric piece, leaving earlier ids already deleted and later
        /// ones untouched.
        /// </summary>
        public static void DeleteCache_User2(string userID, int corpID)
        {
            ClearCache_User(corpID);
            foreach (string userid in userID.Split(','))
            {
                DeleteUser(Convert.ToInt64(userid));
            }
        }
        /// <summary>
        /// Runs EA_spUserDelete for one user. The empty catch discards any exception, so the caller
        /// is not told whether the delete happened.
        /// </summary>
        public static void DeleteUser(Int64 userId)
        {
            try
            {
                SqlParameter[] parameters ={
					new SqlParameter("@userId", userId)};
            SqlHelper.ExecuteNonQuery(Common.FrameWorkSqlConnStr, CommandType.StoredProcedure,
            "[EA_spUserDelete]", parameters);
            }
            catch { }
        }
        #region 基本信息树
        /// <summary>
        /// Builds a department and person tree limited to active users. A department appears only
        /// when some active user belongs beneath it, and persons are listed under leaf departments
        /// only.
        /// </summary>
        public static string GetOrganUserTreeNodes_Online()
        {
            DataTable dt = GetCacheUserTable();
            if (dt == null) return string.Empty;
            DataTable dt2 = GetCacheDeptTable();
            StringBuilder sb = new StringBuilder();
            DataRow row = null;
            string[] DeptArr = null;
            List<string> NoUserDept = new List<string>();
            EaUser user = null;
            sb.Append(string.Format("this.nodes['0_1'] = \\\"text:{0}\\\";", Corp.GetCorpName(EaUser.Instance.CorpID)));
            for (int i = 0, j = dt2.Rows.Count; i < j; i++)
            {
                row = dt2.Rows[i];
                // A department whose parent was already found empty is skipped without a lookup;
                // this only takes effect when the parent row came earlier in the table.
                if (NoUserDept.Contains(row["pid"].ToString())) continue;
                // This is the department's own id when it is a leaf, otherwise its leaf
                // descendants as GetAllDeptZJSubClassIDs collects them.
                DeptArr = GetAllDeptZJSubClassIDs(null, row["id"].ToString()).Split(',');
                List<DataRow> userrow = new List<DataRow>();
                foreach (DataRow row1 in dt.Rows)
                {
                    if (Util.SomeIn(row1["DeptID"].ToString().Split(','), DeptArr))
                    {
                        // A user counts as active unless UserHandle.Get returns null or reports
                        // UserState.Free.
                        user = UserHandle.Get(Convert.ToInt64(row1["UserID"]));
                        if (user == null || user.State == UserState.Free)
                        {
                            continue;
                        }
                        userrow.Add(row1);
                    }
                }
                // An empty department emits nothing and is remembered, so its children are skipped
                // in later iterations.
                if (userrow.Count == 0) NoUserDept.Add(row["id"].ToString());
                else
                {
                    sb.Append("this.nodes['" + row["pid"] + "_" + row["id"] + "']=\\\"");
                    sb.Append("text:" + row["name"] + ";");
                    // Departments are always emitted with nt:1 here, whatever their islast value.
                    sb.Append("nt:1;");
                    sb.Append("showno:" + row["sort"] + ";");
                    sb.Append("\\\";");
                    // Person nodes are added only under leaf departments, and only for users whose
                    // DeptID list contains this exact id. Their keys are department id,
                    // underscore, UserID.
                    if (row["islast"].ToString() == "1")
                    {
                        foreach (DataRow row1 in userrow)
                        {
                            if (Util.Contains(row1["DeptID"].ToString().Split(','), row["id"].ToString()))
                            {
                                sb.Append("this.nodes['" + row["id"] + "_" + row1["UserID"] + "']=\\\"");
                                sb.Append("text:" + row1["PersonName"] + ";");
                                sb.Append("nt:0;");
                                sb.Append("\\\";");
                            }
                        }
                    }
                }
            }
            return sb.ToString(); ;
        }

        #region GetOrganUserTreeNodeChildren
        /// <summary>
        /// 获取在线的客户
        /// </summary>
        public static string GetOrganUserTreeNodes_Online2()
        {
            // Recursive variant of the active-user tree, starting from the departments directly
            // under root 1 with all cached persons.
            DataTable dt = GetCacheUserTable();
            if (dt == null) return string.Empty;
            
            DataTable dt2 = GetCacheDeptTable();
            if (dt2 == null) return string.Empty;
            StringBuilder sb = new StringBuilder();            
            sb.Append(string.Format("this.nodes['0_1'] = \\\"text:{0}\\\";", Corp.GetCorpName(EaUser.Instance.CorpID)));
            // null is passed because the top level has no parent list to consult.
            sb.Append(_GetOrganUserTreeNodes_Online2(dt2.Select("pid=1"), dt.Select(), null));
            return sb.ToString(); 
        }

        /// <summary>
        /// 递归获取有用户的部门或用户
        /// </summary>
        public static string _GetOrganUserTreeNodes_Online2(DataRow[] arrDept, DataRow[] arrUser, List<string> listNoUser)
        {
            // Recursion ends when a level has no departments or no persons left to place.
            if (arrDept.Length == 0 || arrUser.Length == 0) return string.Empty;
            StringBuilder sb = new StringBuilder();
            DataRow deptRow = null;
            string[] deptArr = null;
            EaUser user = null;
            List<string> noUserDept = new List<string>();
            
            for (int i = 0, j = arrDept.Length; i < j; i++)
            {
                deptRow = arrDept[i];
                if (listNoUser!=null && listNoUser.Contains(deptRow["pid"].ToString())) continue;
                deptArr = GetAllDeptZJSubClassIDs(null, deptRow["id"].ToString()).Split(',');  //获取部门本身及以下所有部门ID
                List<DataRow> userIn = new List<DataRow>();
                foreach (DataRow row1 in arrUser)
                {
                    if (Util.SomeIn(row1["DeptID"].ToString().Split(','), deptArr))     //用户部门在机构中
                    {
                        //如果是在缓存中显示则要过滤离岗员工  start
                        user = UserHandle.Get(Convert.ToInt64(row1["UserID"]));
                        if (user == null || user.State == UserState.Free)
                        {
                            continue;
                        }
                        //如果是在缓存中显示则要过滤离岗员工  end
                        userIn.Add(row1);
                    }
                }
                // Departments without an active person are collected in noUserDept, which is
                // handed to the next recursion level.
                if (userIn.Count == 0) noUserDept.Add(deptRow["id"].ToString());
                else
                {
                    // A department line is written before the lines of its descendants, so the
                    // output follows a depth-first walk.
                    sb.Append("this.nodes['" + deptRow["pid"] + "_" + deptRow["id"] + "']=\\\"");
                    sb.Append("text:" + deptRow["name"] + ";");
                    sb.Append("nt:1;");
                    sb.Append("showno:" + deptRow["sort"] + ";");
                    sb.Append("\\\";");
                    if (deptRow["islast"].ToString() == "1")
                    {
                        foreach (DataRow row1 in userIn)
                        {
                            if (Util.Contains(row1["DeptID"].ToString().Split(','), deptRow["id"].ToString()))
                            {
                                sb.Append("this.nodes['" + deptRow["id"] + "_" + row1["UserID"] + "']=\\\"");
                                sb.Append("text:" + row1["PersonName"] + ";");
                                sb.Append("nt:0;");
                                sb.Append("\\\";");
                            }
                        }
                    }
                    // Children are read again from the cached table by pid, and only this
                    // department's userIn rows go down. For example, a department with 10 active
                    // persons passes just those 10 to its sub-departments, so the candidate set
                    // only narrows with depth.
                    sb.Append(_GetOrganUserTreeNodes_Online2(GetCacheDeptTable().Select(string.Format("pid={0}", deptRow["id"])), userIn.ToArray(), noUserDept));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Lists every cached department and, under each leaf department, every cached person whose
        /// DeptID contains that id, with no filtering by activity.
        /// </summary>
        public static string GetOrganUserTreeNodes_All()
        {
            DataTable dt = GetCacheUserTable();
            if (dt == null) return string.Empty;
            DataTable dt2 = GetCacheDeptTable();
            StringBuilder sb = new StringBuilder();
            DataRow row = null;
            EaUser user = null;
            sb.Append(string.Format("this.nodes['0_1'] = \\\"text:{0}\\\";", Corp.GetCorpName(EaUser.Instance.CorpID)));
            for (int i = 0, j = dt2.Rows.Count; i < j; i++)
            {
                row = dt2.Rows[i];
                sb.Append("this.nodes['" + row["pid"] + "_" + row["id"] + "']=\\\"");
                sb.Append("text:" + row["name"] + ";");
                sb.Append("nt:1;");
                sb.Append("showno:" + row["sort"] + ";");
                sb.Append("\\\";");
                if (row["islast"].ToString() == "1")
                {
                    foreach (DataRow row1 in dt.Rows)
                    {
                        if (Util.Contains(row1["DeptID"].ToString().Split(','), row["id"].ToString()))
                        {
                            sb.Append("this.nodes['" + row["id"] + "_" + row1["UserID"] + "']=\\\"");
                            sb.Append("text:" + row1["PersonName"] + ";");
                            sb.Append("nt:0;");
                            user = UserHandle.Get(Convert.ToInt64(row1["UserID"]));
                            // Activity decides only the icon: file2 when UserHandle.Get returns
                            // null or State is Free, file otherwise.
                            sb.Append("icon:" + ((user == null || user.State == UserState.Free) ? "file2" : "file") + ";");
                            sb.Append("\\\";");
                        }
                    }
                }
            }
            return sb.ToString();
        }
        #endregion
        #endregion
        #endregion

        #region 获取权限树型

        /// <summary>
        /// 获取角色权限树
        /// </summary>
        public static string GetRoleTreeNodes()
        {
            // Builds the role group tree for the corporation and caches it under CACHE_ROLE_TREE.
            // Unlike the department trees, it emits no '0_1' root line and wraps node values in
            // single quotes.
            EaUser userinfo = EaUser.Instance;
            string corpID = userinfo.CorpID.ToString();
            string cacheKey = Const.CACHE_ROLE_TREE + "_" + corpID;
            string cacheValue = string.Empty;
            if (HttpContext.Current.Cache[cacheKey] == null)
            {
                string companyCode = userinfo.CorpRoleGroup;
                // An empty CorpRoleGroup selects the root query below.
                bool isRoot = string.IsNullOrEmpty(companyCode);
                string strQuery = "";
                SqlParameter[] parameters = null;
                if (isRoot)
                {
                    // Root query: groups with UserID under 1000000, except the ADMSUP group.
                    strQuery = "SELECT AutoCode,GroupCode,GroupName,ParentCode,IsLastLevel FROM EA_UserGroup T WHERE UserID<1000000 AND GroupCode!='ADMSUP' ORDER BY AutoCode";
                }
                else
                {
                    // Otherwise, only groups whose GroupCode starts with the corporation's code
                    // are selected, via LIKE with a trailing % on the bound parameter.
                    strQuery = "SELECT AutoCode,GroupCode,GroupName,ParentCode,IsLastLevel FROM EA_UserGroup T WHERE GroupCode LIKE @GroupCode + '%' ORDER BY AutoCode";
                    parameters = new SqlParameter[] { CreateParameter("@GroupCode", companyCode) };
                }
                // parameters stays null for the root query.
                DataSet ds = SqlHelper.ExecuteDataset(Common.FrameWorkSqlConnStr, CommandType.Text, strQuery, parameters);
                if (ds == null) return string.Empty;
                DataTable dt = ds.Tables[0];
                StringBuilder sb = new StringBuilder();
                DataRow row = null;
                for (int i = 0, j = dt.Rows.Count; i < j; i++)
                {
                    row = dt.Rows[i];
                    // A group with an empty ParentCode hangs under "1". Keys use GroupCode, so an
                    // empty ParentCode with GroupCode X gives '1_X'.
                    sb.Append("this.nodes['" + (string.IsNullOrEmpty(row["ParentCode"].ToString()) ? "1" : row["ParentCode"].ToString()) + "_" + row["GroupCode"] + "']='");
                    sb.Append("text:" + row["GroupName"] + ";");
                    sb.Append("nt:" + (row["IsLastLevel"].ToString() == "1" ? "0" : "1") + ";");
                    // AutoCode serves as the display order, matching the ORDER BY.
                    sb.Append("showno:" + row["AutoCode"] + ";");
                    sb.Append("';");
                }
                cacheValue = sb.ToString();
                HttpContext.Current.Cache.Insert(cacheKey, cacheValue, null, DateTime.Now.AddHours(CACHE_EXPIRATION_HOUR), TimeSpan.Zero);
            }
            else
            {
                cacheValue = HttpContext.Current.Cache[cacheKey] as string;
            }
            return cacheValue;
        }

        /// <summary>
        /// 获取某用户已选中的权限
        /// </summary>
        public static string GetCheckedRoles(string userId)
        {
            // Returns the user's GroupCodes as a comma list in AutoCode order. An empty userId
            // returns "" without a query.
            if (string.IsNullOrEmpty(userId)) return string.Empty;
            // Codes shorter than six characters are excluded by LEN(GroupCode)>=6.
            DataSet ds = SqlHelper.ExecuteDataset(Common.FrameWorkSqlConnStr, CommandType.Text, "SELECT GroupCode FROM EA_UserGroupUser WHERE LEN(GroupCode)>=6 AND UserID=@UserID ORDER BY AutoCode", new SqlParameter[] { CreateParameter("@UserID", userId) });
            if (ds == null) return string.Empty;
            List<string> temp = new List<string>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                temp.Add(row[0].ToString());
            }
            ds.Dispose();
            return string.Join(",", temp.ToArray());
        }
        #endregion

        #region 清除该模块的缓存
        /// <summary>
        /// 清除部门相关缓存
        /// </summary>
        public static void ClearCache_Dept(int corpID)
        {

            // -1 stands for the current user's corporation. The local entries are removed before
            // the handler is called.
            if (corpID == -1) corpID = EaUser.Instance.CorpID;
            _ClearCache_Dept(corpID);
            ClearSubSysCache("dept", corpID);
        }

        public static void _ClearCache_Dept(int corpID)
        {
            // Removes both department tree texts, the cached department table and the two
            // department entries named in the framework utility constants; the person table is not
            // touched here.
            HttpContext.Current.Cache.Remove(DorraTor.FrameWork.Utility.Const.CACHE_ORIGINAL_DEPARMENTS + "_" + corpID);
            HttpContext.Current.Cache.Remove(DorraTor.FrameWork.Utility.Const.CACHE_ALL_DEPARMENTS + "_" + corpID);
            HttpContext.Current.Cache.Remove(Const.CACHE_DEPT_TREE + "_" + corpID);
            HttpContext.Current.Cache.Remove(Const.CACHE_DEPT_TREE + "2_" + corpID);
            HttpContext.Current.Cache.Remove(Const.CACHE_DEPT_TABLE + "_" + corpID);
        }

        /// <summary>
        /// 清除角色相关缓存
        /// </summary>
        public static void ClearCache_Role(int corpID)
        {
            // Same -1 rule as ClearCache_Dept, applied to the role tree.
            if (corpID == -1) corpID = EaUser.Instance.CorpID;
            _ClearCache_Role(corpID);
            ClearSubSysCache("role", corpID);
        }
        public static void _ClearCache_Role(int corpID)
        {
            HttpContext.Current.Cache.Remove(DorraTor.FrameWork.Utility.Const.CACHE_ROLE_TREE + "_" + corpID);
        }

        /// <summary>
        /// 清除人员相关缓存
        /// </summary>
        public static void ClearCache_User(int corpID)
        {
            // Same -1 rule. Removes the two person caches, including the table that
            // GetCacheUserTable builds.
            if (corpID == -1) corpID = EaUser.Instance.CorpID;
            _ClearCache_User(corpID);
            ClearSubSysCache("user", corpID);
        }
        public static void _ClearCache_User(int corpID)
        {
            HttpContext.Current.Cache.Remove(DorraTor.FrameWork.Utility.Const.CACHE_ALL_HR_USER + "_" + corpID);
            HttpContext.Current.Cache.Remove(DorraTor.FrameWork.Utility.Const.CACHE_ALL_TREE_USER + "_" + corpID);
        }

        /// <summary>
        /// 缓存清除
        /// </summary>
        private static void ClearSubSysCache(string type, int corpID)
        {
            // FrameWorkUrl is lower-cased and "/default.aspx" is removed before the handler path
            // is added. For example, "/FW/Default.aspx" with type dept and corporation 3 gives
            // "/fw/handler/cacheclear.ashx?act=dept&cid=3".
            string url = string.Format("{0}/handler/cacheclear.ashx?act={1}&cid={2}", Const.FrameWorkUrl.ToLower().Replace("/default.aspx", ""), type, corpID);
            // from=biz is added when the current request URL does not start with FrameWorkRoot.
            if (!HttpContext.Current.Request.Url.ToString().StartsWith(Const.FrameWorkRoot)) url += "&from=biz";
            url = new Uri(HttpContext.Current.Request.Url, url).ToString(); // FrameWorkUrl 为站内地址时按当前请求补全
            try
            {
                // The GET runs synchronously and its response body is discarded; only the request
                // itself matters.
                WebClient client = new WebClient();
                client.DownloadString(new Uri(url));
                client.Dispose();
            }
            catch
            {
                // After any exception, the same URL is requested once more asynchronously, and
                // neither the outcome nor the errors of that request are observed.
                WebClient client = new WebClient();
                client.DownloadDataAsync(new Uri(url));
            }
        }
        #endregion
    }
}
