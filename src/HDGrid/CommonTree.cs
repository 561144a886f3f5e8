/*
 * Reads and edits a tree of nodes kept in the SQL table named by TableName, limited to the current
 * user's CorpID, and turns the rows into JavaScript statements that assign entries keyed 'pid_id'
 * into a nodes object. GetTreeNodes builds that script fresh on each call. GetCacheTreeNodes
 * (enabled rows only, plus an islast field) and GetCacheTreeNodes2 (all rows) keep their result in
 * the ASP.NET cache under a key made of a prefix, CorpID and table name. EditTreeViewAction
 * carries out add, rename, delete, move and reorder requests taken from the query string; it uses
 * GetNewTreeNodeID for new ids and GetAllSubClassIDs to find descendants on delete. Cached scripts
 * stay stale until ClearCache_Related or ClearCache_Related2 removes them or six hours pass.
 * TableName must be set before any call, because every query embeds it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.Caching;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Utility;
using DorraTor.ClassLib;

namespace HDGrid
{
    /// <summary>
    /// Holds only the three settable properties as state; each call reads the company from
    /// EaUser.Instance and the request from HttpContext.Current.
    /// </summary>
    public class CommonTree
    {
        /// <summary>
        /// Key prefix for the enabled-only script; CorpID and table name are appended, so each
        /// company and table pair gets its own entry.
        /// </summary>
        static readonly string CACHE_TREENODES = "现有使能的树节点信息";
        /// <summary>
        /// Key prefix for the all-rows script, distinct from the one above so both can be cached at
        /// once.
        /// </summary>
        static readonly string CACHE_TREENODES2 = "所有树节点信息";
        /// <summary>
        /// Absolute lifetime in hours of both cached scripts.
        /// </summary>
        static readonly double CACHE_EXPIRATION_HOUR = 6;

        private string _tableName = null;
        /// <summary>
        /// Read only when GetNewTreeNodeID finds the table empty, to decide whether to create the
        /// companion "[table]_Lang" table.
        /// </summary>
        private bool _multiLang = false;
        /// <summary>
        /// When set, emitted as the '0_1' root entry; the cached builders fall back to the company
        /// name when it is empty.
        /// </summary>
        private string _rootName = null;


        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        public bool MultiLang
        {
            get { return _multiLang; }
            set { _multiLang = value; }
        }

        public string RootName
        {
            get { return _rootName; }
            set { _rootName = value; }
        }

        /// <summary>
        /// 获取树节点数组
        /// </summary>
        /// <returns></returns>
        public string GetTreeNodes()
        {
            // Reads every row of the company in sort order with no caching, so edits show at once
            // here.
            string corpID = EaUser.Instance.CorpID.ToString();
            
            string sql = "";
            sql = string.Format("SELECT id,pid,name,islast,sort FROM {0} WHERE CorpID={1} order by sort", _tableName, corpID);

            DataSet ds = SqlHelper.ExecuteDataset(Common.HDSSqlConnStr, CommandType.Text, sql);
            
            // A null dataset gives an empty script rather than an exception.
            if (ds == null)
                return string.Empty;

            DataTable dt = ds.Tables[0];

            StringBuilder builder = new StringBuilder();
            DataRow dr = null;

            // Unlike the cached builders, no root entry is written when RootName is empty.
            if (!string.IsNullOrEmpty(_rootName))
                builder.Append(string.Format("this.nodes['0_1'] = 'text:{0}';", _rootName));

            
            //字符串格式和顺序：this.nodes['pid_id'] = 'text:Name;nt:1,0;toc:1;lev:2;rev:false';
            //nt为nodetype节点类型：0->最后一级，1->有子节点；toc:1->是顶级节点， 0->不是；lev:2节点级数； rev是否反转；
            for (int i = 0, j = dt.Rows.Count; i < j; i++)
            {
                dr = dt.Rows[i];
                // A null or empty pid (DBNull prints as "") is keyed under parent "1"; for example
                // a row with id 5 and no pid becomes this.nodes['1_5'].
                builder.Append("this.nodes['" + (string.IsNullOrEmpty(dr["pid"].ToString())?"1":dr["pid"].ToString()) + "_" + dr["id"] + "']='");
                // JavaScript-encoding the name keeps quotes in it from ending the single-quoted
                // literal.
                builder.Append( "text:" + System.Web.HttpUtility.JavaScriptStringEncode(dr["name"].ToString()) + ";");
                // nt is the inverse of islast: islast "1" gives nt:0 (leaf), any other value gives
                // nt:1. Example row id 5, pid 2, name A, islast 1, sort 3 gives
                // this.nodes['2_5']='text:A;nt:0;showno:3;';
                builder.Append("nt:" + (dr["islast"].ToString() == "1" ? "0" : "1") + ";");
                builder.Append("showno:" + dr["sort"] + ";");
                builder.Append("';");
            }
            return builder.ToString();
        }

        /// <summary>
        /// 操作节点
        /// </summary>
        /// <returns></returns>
        public string EditTreeViewAction()
        {
            // Every argument comes from the current request's query string.
            HttpRequest request = HttpContext.Current.Request;

            string sql = "";
            List<SqlParameter> parameters = new List<SqlParameter>();

            //以下是树节点编辑规则所需参数
            string tableName = _tableName;
            // Success returns "1", except add, which returns the new id; any failure returns "0".
            string result = "1";
            string subAction = request.QueryString["subaction"];
            
            // A missing subaction makes ToLower throw NullReferenceException; an unrecognised one
            // leaves sql empty.
            switch (subAction.ToLower())
            {
                case "add":
                    // The new id is also used as the sort value, and CorpID is formatted in, while
                    // name, parent and layer go in as parameters.
                    string newID = GetNewTreeNodeID();
                    string sqlAdd = "INSERT INTO " + tableName + "(id,name,pid,sort,layer,CorpID)VALUES({0},@Name,@ParentID,{1},@Layer,{2})";
                    sql = string.Format(sqlAdd, newID, newID, EaUser.Instance.CorpID);
                    // A missing Name is stored as an empty string; other missing values become
                    // NULL through CreateParameter.
                    parameters.Add(CreateParameter("@Name", request.QueryString["Name"] ?? string.Empty));
                    parameters.Add(CreateParameter("@ParentID", request.QueryString["ParentID"]));
                    parameters.Add(CreateParameter("@Layer", request.QueryString["Layer"]));
                    result = newID;
                    break;
                case "rename":
                    sql = "UPDATE " + tableName + " SET name=@Name WHERE id=@ID AND CorpID=" + EaUser.Instance.CorpID;
                    parameters.Add(CreateParameter("@Name", request.QueryString["Name"] ?? string.Empty));
                    parameters.Add(CreateParameter("@ID", request.QueryString["ID"]));
                    break;
                case "delete":
                    // GetAllSubClassIDs runs while the rows still exist, so descendants are found
                    // before the batch deletes them. Example: node 5 with children 7 and 8, and 9
                    // under 7, gives a second statement for IN(5,7,9,8).
                    sql = "DELETE FROM " + tableName + " WHERE id=@ID AND CorpID=" + EaUser.Instance.CorpID;
                    parameters.Add(CreateParameter("@ID", request.QueryString["ID"]));
                    int deleteID;
                    if (int.TryParse(request.QueryString["ID"], out deleteID))
                        sql += ";DELETE FROM " + tableName + " where id IN(" + GetAllSubClassIDs(deleteID.ToString()) + ") AND CorpID=" + EaUser.Instance.CorpID;
                    break;                                      
                case "moveto":
                    // ISNULL returns 0 when the destination has no children, so the moved node
                    // gets max sort + 1 and goes last. Example: sibling sorts 1 and 4 give sort 5;
                    // no siblings give 1.
                    int pid = Convert.ToInt32(DorraTor.ClassLib.SqlHelper.ExecuteScalar(DorraTor.FrameWork.Utility.Common.HDSSqlConnStr, CommandType.Text, "SELECT ISNULL(MAX(sort),0) FROM " + tableName + " WHERE pid=@DesID", CreateParameter("@DesID", request.QueryString["DesID"])));
                    sql = "UPDATE " + tableName + " SET pid=@DesID,sort=" + (pid + 1) + " WHERE id=@SrcID AND CorpID=" + EaUser.Instance.CorpID;
                    parameters.Add(CreateParameter("@DesID", request.QueryString["DesID"]));
                    parameters.Add(CreateParameter("@SrcID", request.QueryString["SrcID"]));
                    break;
                // Both directions swap two sort values. Example: SrcID 3 with SrcShowNO 2 and
                // DesID 4 with DesShowNO 1 leave node 4 at 2 and node 3 at 1.
                case "moveup":
                case "movedown":
                    sql = "UPDATE " + tableName + " SET sort=@SrcShowNO WHERE id=@DesID AND CorpID=" + EaUser.Instance.CorpID;
                    sql += ";UPDATE " + tableName + " SET sort=@DesShowNO WHERE id=@SrcID AND CorpID=" + EaUser.Instance.CorpID;
                    parameters.Add(CreateParameter("@SrcShowNO", request.QueryString["SrcShowNO"]));
                    parameters.Add(CreateParameter("@DesID", request.QueryString["DesID"]));
                    parameters.Add(CreateParameter("@DesShowNO", request.QueryString["DesShowNO"]));
                    parameters.Add(CreateParameter("@SrcID", request.QueryString["SrcID"]));
                    break;
            }

            // The call counts as successful when at least one row is affected across the batch.
            if (SqlHelper.ExecuteNonQuery(DorraTor.FrameWork.Utility.Common.HDSSqlConnStr, CommandType.Text, sql, parameters.ToArray()) > 0)
            {
                return result;
            }

            return "0";
        }

        /// <summary>
        /// A null value becomes DBNull.Value, so an absent query value reaches SQL as NULL instead
        /// of failing parameter binding.
        /// </summary>
        private static SqlParameter CreateParameter(string name, string value)
        {
            return new SqlParameter(name, (object)value ?? DBNull.Value);
        }

        /// <summary>
        /// 获取新节点的ID值
        /// </summary>
        /// <returns></returns>
        public string GetNewTreeNodeID()
        {
            // The maximum is taken over the whole table, not per company, so ids stay unique
            // across companies.
            string sql = string.Format("SELECT MAX(id) FROM {0}", _tableName);

            object maxID = SqlHelper.ExecuteScalar(DorraTor.FrameWork.Utility.Common.HDSSqlConnStr, CommandType.Text, sql);
            // A null scalar means no result at all, and null is returned.
            if (maxID == null)
                return null;

            // Ids never start below 2: a max of 0 gives "2", and a max of 10 gives "11".
            if (maxID != DBNull.Value)
                return Math.Max((Convert.ToInt32(maxID) + 1), 2).ToString();
            else
            {
                // On an empty table with MultiLang set, it creates "[table]_Lang" with columns k,
                // f, v and l if that table does not exist, then hands out id 2.
                if (MultiLang)
                    SqlHelper.ExecuteNonQuery(DorraTor.FrameWork.Utility.Common.HDSSqlConnStr, CommandType.Text, 
                          string.Format(" if not exists (select * from sysobjects where id = OBJECT_ID('[{0}_Lang]') and OBJECTPROPERTY(id, 'IsUserTable') = 1) CREATE TABLE [{0}_Lang] ([k] [varchar] (16) NOT NULL ,[f] [varchar] (50) NOT NULL ,[v] [text] NULL ,[l] [varchar] (16) NOT NULL )", TableName)
                          );

                return "2";
            }
        }

        /// <summary>
        /// 获取节点及其所有子节点的ID
        /// </summary>
        public string GetAllSubClassIDs(string sortID)
        {
            // Loads id and pid for the company once and walks the tree in memory instead of
            // running a query per level.
            DataSet dsClass = SqlHelper.ExecuteDataset(DorraTor.FrameWork.Utility.Common.HDSSqlConnStr, CommandType.Text, string.Format("SELECT id,pid FROM {0} WHERE CorpID={1}", _tableName, EaUser.Instance.CorpID));
            if (dsClass == null)
                return string.Empty;

            DataTable dtClass = dsClass.Tables[0];
            string strClassID = this.GetSubClassIDs(dtClass, sortID);

            // Gives just sortID when there are no descendants, otherwise sortID followed by ",id"
            // for each descendant, such as "5,7,9,8".
            if (strClassID == "")
                return sortID;
            
            return sortID + strClassID;
        }

        /// <summary>
        /// Depth-first and pre-order: each child is added with a leading comma before its own
        /// subtree. typeID must be numeric text for the Select filter to parse, and the pid links
        /// must form a tree for the recursion to end.
        /// </summary>
        public string GetSubClassIDs(DataTable dt, string typeID)
        {
            String strClassID = "";
            DataRow[] drClass = dt.Select("pid=" + typeID);
            foreach (DataRow drSubClass in drClass)
            {
                strClassID = strClassID + "," + drSubClass["id"].ToString();
                strClassID += GetSubClassIDs(dt, drSubClass["id"].ToString());
            }
            return strClassID;
        }

        /// <summary>
        /// 获取节点下的末级节点ID
        /// </summary>
        /// <param name="sortID"></param>
        /// <returns></returns>
        public string GetAllZJSubClassIDs(string sortID)
        {
            // Passes null so the overload below loads the company's rows itself.
            return GetAllZJSubClassIDs(null, sortID);
        }

        /// <summary>
        /// 获取节点下的末级节点ID
        /// </summary>
        /// <param name="sortID"></param>
        /// <returns></returns>
        public string GetAllZJSubClassIDs(DataTable dt, string sortID)
        {
            if (dt == null)
            {
                // Also loads islast, which decides which ids are reported.
                DataSet ds = SqlHelper.ExecuteDataset(DorraTor.FrameWork.Utility.Common.HDSSqlConnStr, CommandType.Text, string.Format("SELECT id,pid,islast FROM {0} WHERE CorpID={1}", _tableName, EaUser.Instance.CorpID));
                dt = ds.Tables[0];
            }

            string sortIDs = "";
            
            // Indexing [0] throws IndexOutOfRangeException if sortID is not in the table.
            DataRow dr = dt.Select("id="+sortID)[0];
            // A leaf returns itself. Otherwise only leaf descendants are listed, with the leading
            // comma trimmed: node 5 with leaf 7 and a non-leaf 8 holding leaf 9 gives "7,9".
            if (dr["islast"].ToString() == "1")
                sortIDs = sortID;
            else
                sortIDs += GetZJSubClassIDs(dt, sortID).Trim(',');

            return sortIDs;
        }

        /// <summary>
        /// Non-leaf nodes are searched through but never listed, and each leaf id carries a leading
        /// comma.
        /// </summary>
        private string GetZJSubClassIDs(DataTable dt, string typeID)
        {
            String strClassID = "";
            DataRow[] drClass = dt.Select("pid=" + typeID);
            foreach (DataRow drSubClass in drClass)
            {
                if (drSubClass["islast"].ToString() == "1")
                {
                    strClassID = strClassID + ","+drSubClass["id"].ToString(); 
                }
                else
                    strClassID += GetZJSubClassIDs(dt, drSubClass["id"].ToString());
                    
            }
            return strClassID;
        }


        public string GetInfo(string sortID)
        {
            // Looks up one row by id without a CorpID condition; the id is passed as a parameter.
            DataSet dsTreeNode = SqlHelper.ExecuteDataset(DorraTor.FrameWork.Utility.Common.HDSSqlConnStr, CommandType.Text, string.Format("SELECT * FROM {0} WHERE id=@id", _tableName), CreateParameter("@id", sortID));
            if (dsTreeNode == null || dsTreeNode.Tables.Count == 0 || dsTreeNode.Tables[0].Rows.Count == 0)
                return string.Empty;

            DataRow drTreeNode = dsTreeNode.Tables[0].Rows[0];

            List<string> builder = new List<string>();

            foreach (DataColumn dc in drTreeNode.Table.Columns)
            {
                // Every column becomes a JavaScript-encoded string value, whatever its SQL type.
                builder.Add("\"" + dc.ColumnName + "\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(drTreeNode[dc.ColumnName].ToString()) + "\"");
            }

            // The object is wrapped in parentheses, such as ({"id":"5","name":"A"}), and a missing
            // row gives an empty string.
            return "({" + string.Join(",", builder.ToArray()) + "})";
        }

        /// <summary>
        /// 清除树节点的缓存
        /// </summary>
        public void ClearCache_Related()
        {
            int corpID = EaUser.Instance.CorpID;
            // Removes both cached scripts for the current company and table, so the next Get call
            // rebuilds them.
            HttpContext.Current.Cache.Remove(CACHE_TREENODES + corpID + _tableName);
            HttpContext.Current.Cache.Remove(CACHE_TREENODES2 + corpID + _tableName);
            
            // For this one table a second host is also told to clear its cache.
            if (_tableName == "JXC_商品分类")
            {
                //POS同步商品分类
                string host = HttpContext.Current.Request.UrlReferrer.Host;

                // The notification is skipped when the referrer host contains "localhost" or
                // "192.168.1".
                if (host.IndexOf("localhost") == -1 && host.IndexOf("192.168.1") == -1)
                {
                    // Replaces the first label of the host with "pos", so a.b.c becomes pos.b.c. A
                    // host without a dot makes Substring(-1) throw.
                    host = "pos" + host.Substring(host.IndexOf("."));
                    string requestURI = "http://" + host + "/hdgrid/handler/clearcache.ashx?act=proclass&cid=" + corpID;
                    System.Net.WebClient webClient = new System.Net.WebClient();
                    // A synchronous GET whose response is ignored; if it fails, the exception
                    // escapes after the local entries are already removed.
                    webClient.DownloadString(requestURI);
                }
            }
        }

        /// <summary>
        /// 清除树节点的缓存
        /// </summary>
        public static void ClearCache_Related2(int corpID, string tableName)
        {
            // Static form for callers without an instance; it clears the same two keys but sends
            // no remote notification.
            HttpContext.Current.Cache.Remove(CACHE_TREENODES + corpID + tableName);
            HttpContext.Current.Cache.Remove(CACHE_TREENODES2 + corpID + tableName);
        }

        /// <summary>
        /// 从缓存中(网站级别)获取现有树节点信息
        /// </summary>
        /// <returns></returns>
        public string GetCacheTreeNodes()
        {
            string cacheKey = CACHE_TREENODES + EaUser.Instance.CorpID + _tableName;

            string treeNodes = string.Empty;

            if (HttpContext.Current.Cache[cacheKey] == null)
            {
                string corpID = EaUser.Instance.CorpID.ToString();
                string sql = "";

                // Only rows with enabled=1 are included, unlike GetTreeNodes and
                // GetCacheTreeNodes2.
                sql = string.Format("SELECT id,pid,name,islast,sort FROM {1} WHERE enabled=1 AND CorpID={0} order by sort", corpID, _tableName);

                DataSet ds = SqlHelper.ExecuteDataset(DorraTor.FrameWork.Utility.Common.HDSSqlConnStr, CommandType.Text, sql);

                // A null dataset returns an empty string and caches nothing, so the next call
                // queries again.
                if (ds == null)
                    return string.Empty;

                DataTable dt = ds.Tables[0];

                StringBuilder builder = new StringBuilder();
                DataRow dr = null;

                if (!string.IsNullOrEmpty(_rootName))
                    builder.Append(string.Format("this.nodes['0_1'] = 'text:{0}';", _rootName));
                else
                    builder.Append(string.Format("this.nodes['0_1'] = 'text:{0}';", DorraTor.FrameWork.Utility.Corp.GetCorpName(corpID)));

                //字符串格式和顺序：this.nodes['pid_id'] = 'text:Name;nt:1,0;toc:1;lev:2;rev:false';
                //nt为nodetype节点类型：0->最后一级，1->有子节点；toc:1->是顶级节点， 0->不是；lev:2节点级数； rev是否反转；
                for (int i = 0, j = dt.Rows.Count; i < j; i++)
                {
                    dr = dt.Rows[i];
                    // pid is written as is, with no "1" substitution, so a row without a parent is
                    // keyed '_id'.
                    builder.Append("this.nodes['" + dr["pid"] + "_" + dr["id"] + "']='");
                    builder.Append("text:" + System.Web.HttpUtility.JavaScriptStringEncode(dr["name"].ToString()) + ";");
                    builder.Append("nt:" + (dr["islast"].ToString() == "1" ? "0" : "1") + ";");
                    builder.Append("showno:" + dr["sort"] + ";");
                    // The raw islast value is added next to nt.
                    builder.Append("islast:" + dr["islast"] + ";");
                    builder.Append("';");
                }

                treeNodes = builder.ToString();

                // TimeSpan.Zero means no sliding expiration, so the entry is dropped six hours
                // after insertion however often it is read.
                HttpContext.Current.Cache.Insert(cacheKey, treeNodes,
                    null, DateTime.Now.AddHours(CACHE_EXPIRATION_HOUR), TimeSpan.Zero);
            }
            else
            {
                treeNodes = HttpContext.Current.Cache[cacheKey] as string;
            }

            return treeNodes;
        }

        /// <summary>
        /// 从缓存中(网站级别)获取所有树节点信息
        /// </summary>
        /// <returns></returns>
        public string GetCacheTreeNodes2()
        {
            // Same build and caching as GetCacheTreeNodes, but it includes disabled rows, adds no
            // islast field and uses its own key prefix.
            string cacheKey = CACHE_TREENODES2 + EaUser.Instance.CorpID + _tableName;

            string treeNodes = string.Empty;

            if (HttpContext.Current.Cache[cacheKey] == null)
            {
                string corpID = EaUser.Instance.CorpID.ToString();
                string sql = "";
                sql = string.Format("SELECT id,pid,name,islast,sort FROM {1} WHERE CorpID={0} order by sort", corpID, _tableName);

                DataSet ds = SqlHelper.ExecuteDataset(DorraTor.FrameWork.Utility.Common.HDSSqlConnStr, CommandType.Text, sql);

                if (ds == null)
                    return string.Empty;

                DataTable dt = ds.Tables[0];

                StringBuilder builder = new StringBuilder();
                DataRow dr = null;

                if (!string.IsNullOrEmpty(_rootName))
                    builder.Append(string.Format("this.nodes['0_1'] = 'text:{0}';", _rootName));
                else
                    builder.Append(string.Format("this.nodes['0_1'] = 'text:{0}';", DorraTor.FrameWork.Utility.Corp.GetCorpName(corpID)));

                //字符串格式和顺序：this.nodes['pid_id'] = 'text:Name;nt:1,0;toc:1;lev:2;rev:false';
                //nt为nodetype节点类型：0->最后一级，1->有子节点；toc:1->是顶级节点， 0->不是；lev:2节点级数； rev是否反转；
                for (int i = 0, j = dt.Rows.Count; i < j; i++)
                {
                    dr = dt.Rows[i];
                    builder.Append("this.nodes['" + dr["pid"] + "_" + dr["id"] + "']='");
                    builder.Append("text:" + System.Web.HttpUtility.JavaScriptStringEncode(dr["name"].ToString()) + ";");
                    builder.Append("nt:" + (dr["islast"].ToString() == "1" ? "0" : "1") + ";");
                    builder.Append("showno:" + dr["sort"] + ";");
                    builder.Append("';");
                }

                treeNodes = builder.ToString();

                HttpContext.Current.Cache.Insert(cacheKey, treeNodes,
                    null, DateTime.Now.AddHours(CACHE_EXPIRATION_HOUR), TimeSpan.Zero);
            }
            else
            {
                treeNodes = HttpContext.Current.Cache[cacheKey] as string;
            }

            return treeNodes;
        }
    }
}
