/*
 * Serves a client-side data grid over AJAX: it loads grid configuration DataSets, runs SQL reads
 * after stripping listed keywords, and performs inserts, updates and deletes inside DbOperator
 * transactions. Every database method first resolves connStr, trying a named connection string and
 * then an appSettings key. It then gets a DbOperator from DbBridge and disposes it once the call
 * is done. Optional hook methods are called by reflection through InvokeMethod, and a trailing
 * underscore on the hook name decides whether the hook runs before or after the write. Shared
 * static flags switch result caching, soft delete, sync marking and the suppression of writes for
 * one corp. Successful writes are logged through WriteLog, keyed by the current request's fc query
 * value.
 */
using System;
using System.Data;
using System.Web;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Configuration;
using System.Collections.Specialized;
using QUALARA.AjaxPro;
using DorraTor.WebAdmin;
using DorraTor.EaLogin;
using QUALARA.Components.Ajax;
using QUALARA.Components.ClassLib;
using DorraTor.FrameWork.Utility;
using DorraTor.FrameWork.Business;
using QUALARA.Components.Database;

namespace QUALARA.AjaxInvoke
{
    /// <summary>
    /// Every public member except GetDTFromExcel is static, so the only state shared between
    /// requests is the static flags below and whatever the HttpContext cache, Application or
    /// Session holds.
    /// </summary>
    public class HDGrid
    {   
        #region HDGrid配置和方法
        /// <summary>
        /// Becomes true on the first configuration load and is never reset, so Inited reports
        /// whether any grid configuration has been requested in this application domain.
        /// </summary>
        private static bool _inited = false;
        public static bool Inited
        {
            get { return _inited; }
        }

        /// <summary>
        /// Enables the HttpContext cache in GetDataList; even when true, only queries containing
        /// CO_TypeName are actually stored.
        /// </summary>
        private static bool _cached = true;
        /// <summary>
        /// When true, deletes on a table that has an isdel column only set isdel=1. A real delete
        /// happens only when appSettings RealDelete is present and not "0".
        /// </summary>
        private static bool _isdel = true;
        /// <summary>
        /// When true, writes to a table that has a sync column also set sync: 1 on insert, 2 on
        /// update and 3 on soft delete.
        /// </summary>
        private static bool _sync = false;
        /// <summary>
        /// Checked together with EaUser.Instance.CorpID == 1 by ModifyRecord2, ModifyField,
        /// ModifyField1 and the delete endpoints. When both hold, these return their success value
        /// without touching the database.
        /// </summary>
        private static bool _istest = true;//试用机构是否允许操作数据，true:不允许

        /// <summary>
        /// Client entry point that always goes through the configuration cache.
        /// </summary>
        [AjaxMethod]
        public static DataSet GetConfigDataSet(string fc)
        {
            // Passing null for url makes this identical to the two-argument private overload.
            return _getConfigDataSet(fc, true);
        }

        /// <summary>
        /// Same as GetConfigDataSet, but url is passed to the three-argument loader.
        /// </summary>
        [AjaxMethod]
        public static DataSet GetConfigDataSet2(string fc,string url)
        {
            return _getConfigDataSet(fc, true, url);
        }

        /// <summary>
        /// Convenience overload without url.
        /// </summary>
        private static DataSet _getConfigDataSet(string fc, bool cache)
        {
            return _getConfigDataSet(fc, cache, null);
        }

        /// <summary>
        /// Table 0 row 0 holds grid-level settings and receives the Info and Code values. Table 1
        /// holds the column definitions that SaveColumnConfigToDataSet and DeleteRecord2 read.
        /// Returns null when no configuration exists for fc, and then nothing else is filled in.
        /// </summary>
        private static DataSet _getConfigDataSet(string fc, bool cache, string url)
        {

            // Set before anything is loaded, so Inited turns true even when no configuration is
            // found.
            _inited = true;

            DataSet ds = null;
            EaUser curUser = EaUser.Instance;
            // The login user ID is used first; when it is "0" the plain UserID is used instead.
            string pUserID = curUser.LoginUserID.ToString();
            if (pUserID == "0") pUserID = curUser.UserID.ToString();

            if (cache)
            {
                // The cached DataSet is copied before it is changed. Writing Info and Code and
                // appending a schema table therefore affect only this response and not the shared
                // cache entry.
                ds = GridDesign.GetCacheConfigDataSet(fc);
                if (ds != null) ds = ds.Copy();
            }
            else
                ds = GridDesign.GetConfigDataSetFromXML(fc);

            if (ds != null)
            {              
                // The settings are gathered into one JavaScriptObject, serialized to a JSON
                // string, and stored in the Info column of row 0.
                JavaScriptObject objInfo = new JavaScriptObject();

                objInfo.Add("ApplicationPath", new JavaScriptString(GridDesign.BasePath));
                // The Database column of row 0 names a connection setting; here it gives the
                // database type, and further down it selects the connection for the schema query.
                objInfo.Add("DbType", new JavaScriptString(DbOperator.GetDBType(ds.Tables[0].Rows[0]["Database"].ToString())));

                // User ID 999999 always gets DesignOpen "true". Other users get "true" if
                // EaUser.CheckPurview grants the listed code, otherwise whatever string the
                // DesignOpen appSetting holds.
                if (pUserID == "999999")
                {
                    objInfo.Add("DesignOpen", new JavaScriptString("true"));
                }
                else
                {
                    objInfo.Add("DesignOpen", EaUser.CheckPurview("EAFXTPHDG") ? new JavaScriptString("true") : new JavaScriptString(ConfigurationSettings.AppSettings["DesignOpen"]));
                }
                objInfo.Add("CurrentUser", new JavaScriptString(pUserID));
                objInfo.Add("UserName", new JavaScriptString(curUser.Account));
                objInfo.Add("RealName", new JavaScriptString(curUser.UserName));
                objInfo.Add("Style", new JavaScriptString(curUser.StyleName));
                // The Const.Run enum value's name in upper case, so the client sees the current
                // run type as text.
                objInfo.Add("RunType", new JavaScriptString(Const.Run.ToString().ToUpper()));
                // accessRight is always true in this response.
                objInfo.Add("accessRight", new JavaScriptBoolean(true));

                // Writing these into the copied row means the client gets settings and
                // registration info in the same DataSet as the grid definition.
                ds.Tables[0].Rows[0]["Info"] = JavaScriptSerializer.Serialize(objInfo);
                ds.Tables[0].Rows[0]["Code"] = GridDesign.GetRegisterInfo(fc);

                //如果有查询条件设置，就传递查询返回的第一行数据结构过去
                if (ds.Tables.Count == 4)
                {
                    // Runs only when the DataSet has exactly four tables and BSelectAllField is
                    // false. A fifth table carrying the view's column schema is then appended.
                    if (!Convert.ToBoolean(ds.Tables[0].Rows[0]["BSelectAllField"]))
                    {
                        string pName = ds.Tables[0].Rows[0]["ViewTableName"].ToString();

                        if (!string.IsNullOrEmpty(pName))
                        {
                            // A ViewTableName containing "select" in any case is treated as a
                            // query and wrapped as a derived table with CRLFs flattened; for
                            // example "select a from t" becomes "(select a from t) TBN".
                            if (pName.ToLower().IndexOf("select") != -1) pName = "(" + pName.Replace("\r\n", " ") + ") TBN";
                            // Any {0} placeholder in the view text is filled with the tautology
                            // 1>0, so the text is complete SQL without a caller-supplied
                            // condition.
                            pName=pName.Replace("{0}", "1>0");

                            string conn = ds.Tables[0].Rows[0]["Database"].ToString();
                            // Connection names are looked up in connectionStrings first and then
                            // in appSettings. An empty name stays empty and is passed to DbBridge
                            // as is; every other database method here repeats this lookup.
                            if (!string.IsNullOrEmpty(conn))
                            {
                                if (ConfigurationManager.ConnectionStrings[conn] == null)
                                    conn = ConfigurationSettings.AppSettings[conn];
                                else
                                    conn = ConfigurationManager.ConnectionStrings[conn].ConnectionString;
                            }
                            DbOperator objDB = DbBridge.GetDbOperator(conn);
                            // WHERE 0=1 returns no rows but the full column schema of the view,
                            // which is all that is sent.
                            System.Data.DataTable objDT = objDB.ExecSqlForTable(string.Format("SELECT * FROM {0} WHERE 0=1", pName));
                            objDB.Dispose();

                            // A null result adds no table, and the DataSet keeps its four tables.
                            if (objDT != null)
                                ds.Tables.Add(objDT);
                        }
                    }
                }
            }

            return ds;
        }

        /// <summary>
        /// Applies column edits from the client directly to the cached configuration, so every
        /// later reader of that cache entry sees them. Returns true on every path, including when
        /// the guards below skip the update.
        /// </summary>
        [AjaxMethod]
        public static bool SaveColumnConfigToDataSet(string fc, string config)
        {
            // In NormalWeb mode, users other than 999999 may save only from a local request whose
            // host starts with localhost. Otherwise the call returns true without changing
            // anything.
            bool bL = (Const.Run == Const.RunType.NormalWeb && !EaUser.Instance.UserID.ToString().Equals("999999"))?(HttpContext.Current.Request.IsLocal && HttpContext.Current.Request.Url.Authority.ToLower().StartsWith("localhost")):true;
            if (!bL) return true;
            // In DebugWeb mode, users other than 999999 must come from one fixed client IP; other
            // callers get true with nothing changed.
            bool bIP = (Const.Run == Const.RunType.DebugWeb && !EaUser.Instance.UserID.ToString().Equals("999999")) ? (Const.ClientIP == "192.168.1.112") : true;
            if (!bIP)
                return true;

            // Unlike the loader, no Copy is made: the edits go into the shared cached object. A
            // null DataSet makes the Tables access throw.
            DataSet ds = GridDesign.GetCacheConfigDataSet(fc);

            // config is a JSON array of objects. Each object with an ID key picks a table-1 row by
            // primary key, and its other keys give new values; for example
            // [{"ID":5,"Width":"120"}] sets Width on the row whose key is 5.
            JavaScriptArray arrData = (JavaScriptArray)JavaScriptDeserializer.DeserializeFromJson(config, typeof(JavaScriptArray));

            for (int i = 0, j = arrData.Count; i < j; i++)
            {
                JavaScriptObject info=(JavaScriptObject)arrData[i];
                if (info.Contains("ID"))
                {
                    foreach (string key in info.Keys)
                    {
                        if (key == "ID") continue;
                        // Each value is converted by DbOperator.GetFieldValue from the target
                        // column's CLR type name. An ID with no matching row makes Find return
                        // null, and the indexer then throws.
                        ds.Tables[1].Rows.Find(info["ID"])[key] = DbOperator.GetFieldValue(ds.Tables[1].Columns[key].DataType.Name, info[key].ToString());
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Evicts fc from the configuration cache, so the next cached load has to rebuild it.
        /// </summary>
        [AjaxMethod]
        public static bool RemoveCacheConfigDataSet(string fc)
        {
            return GridDesign.RemoveCacheConfigDataSet(fc);
        }

        [AjaxMethod]
        public static bool ExecSql(string connStr, string sql)
        {
            return true;
        }

        /// <summary>
        /// The SQL first passes through ValidateSql, so any listed keyword it contains is removed
        /// before execution. A log entry is written only when ExecSqlCommand reports success.
        /// </summary>
        [AjaxMethod]
        public static bool ExecCmd(string connStr, string sql)
        {
            sql = ValidateSql(sql);
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            bool bResult = objDB.ExecSqlCommand(sql);
            objDB.Dispose();

            if (bResult)
                WriteLog(string.Format("执行SQL语句：SQL({0})", sql));
            return bResult;
        }

        [AjaxMethod]
        public static string GetVal(string connStr, string sql)
        {
            sql = ValidateSql(sql);
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            string ret = objDB.ExecuteScalarForNotNull(sql);
            objDB.Dispose();
            return ret;
        }

        /// <summary>
        /// Runs several scalar queries, separated by semicolons, on one connection and returns one
        /// slot per segment. Keywords are stripped before the split. Processing stops at the first
        /// empty segment, leaving later slots null; for example "select 1;select 2;" splits into
        /// three parts, and the third slot stays null.
        /// </summary>
        [AjaxMethod]
        public static string[] GetArray(string connStr, string sqlArray)
        {
            sqlArray = ValidateSql(sqlArray);
            string[] sqls = sqlArray.Split(';');
            string[] ret = new string[sqls.Length];

            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            for (int i = 0; i < sqls.Length; i++)
            {
                if (sqls[i] == "")
                    break;
                ret[i] = objDB.ExecuteScalarForNotNull(sqls[i]);
            }
            objDB.Dispose();
            return ret;
        }

        /// <summary>
        /// Unlike GetVal, returns the raw scalar object from ExecuteScalar.
        /// </summary>
        [AjaxMethod]
        public static object GetScalar(string connStr, string sql)
        {
            sql = ValidateSql(sql);
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            object ret = objDB.ExecuteScalar(sql);
            objDB.Dispose();
            return ret;
        }

        /// <summary>
        /// Returns a single row from ExecSqlForDataRow after keyword stripping.
        /// </summary>
        [AjaxMethod]
        public static DataRow GetDR(string connStr, string sql)
        {
            sql = ValidateSql(sql);
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            System.Data.DataRow ret = objDB.ExecSqlForDataRow(sql);
            objDB.Dispose();
            return ret;
        }

        /// <summary>
        /// Returns the full result table after keyword stripping.
        /// </summary>
        [AjaxMethod]
        public static DataTable GetDT(string connStr, string sql)
        {
            sql = ValidateSql(sql);
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            System.Data.DataTable ret = objDB.ExecSqlForTable(sql);
            objDB.Dispose();
            return ret;
        }

        /// <summary>
        /// Returns every result set of the stripped SQL as one DataSet.
        /// </summary>
        [AjaxMethod]
        public static DataSet GetDS(string connStr, string sql)
        {
            sql = ValidateSql(sql);
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            System.Data.DataSet ret = objDB.ExecSqlForDataSet(sql);
            objDB.Dispose();
            return ret;
        }

        /// <summary>
        /// Insert without a hook method.
        /// </summary>
        [AjaxMethod]
        public static string InsertRecord(string connStr, string tableName, System.Collections.Specialized.NameValueCollection nv)
        {
            return InsertRecord2(connStr, tableName, nv, null);
        }

        /// <summary>
        /// Inserts one row built from nv inside a transaction. Returns the last generated ID if any
        /// value was a generator token, "1" for a plain successful insert, and "" on failure or
        /// rollback. A hook name ending in "_" runs before the insert (with the underscore
        /// removed); any other name runs after it. Either way the hook gets (objDB, nv), and a
        /// false result rolls back.
        /// </summary>
        [AjaxMethod]
        public static string InsertRecord2(string connStr, string tableName, System.Collections.Specialized.NameValueCollection nv, string method)
        {
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            bool bOK = true;
            string newID = "";
            try
            {
                objDB.BeginTrans();
                // The pre-insert hook shares the open transaction, so anything it writes rolls
                // back with the insert.
                if (!string.IsNullOrEmpty(method) && method.EndsWith("_"))
                {
                    bOK = Convert.ToBoolean(InvokeMethod2(method.Substring(0, method.Length - 1), objDB, nv));
                    if (!bOK)
                    {
                        objDB.RollTrans();
                        objDB.Dispose();
                        return "";
                    }
                }
                CFieldsPack myFields = new CFieldsPack();
                
                string[] nKeys = nv.AllKeys;
                string json = "";

                foreach (string key in nKeys)
                {
                    string kType;
                    //处理自动生成的值
                    if (nv[key].StartsWith("@@"))
                    {
                        nv[key] = kType = nv[key].Substring(2);
                        // When several keys carry generator tokens, the last key processed decides
                        // newID.
                        newID = kType;
                    }
                    else if (nv[key].StartsWith("@New"))
                    {
                        if (nv[key].StartsWith("@NewID"))
                        {
                            nv[key] = kType = objDB.GetNewIDs(nv[key].Substring(7));
                            newID = kType;
                        }
                        else if (nv[key].StartsWith("@NewSysID"))
                        {
                            nv[key] = kType = objDB.GetNewSysIDs(nv[key].Substring(10));
                            newID = kType;
                        }
                        else if (nv[key].StartsWith("@NewVoucher"))
                        {
                            nv[key] = kType = objDB.GetNewVouchers(nv[key].Substring(12));
                            newID = kType;
                        }
                    }
                    else if (nv[key].StartsWith("@Now"))
                    {
                        // "@NowDate" becomes the server date as yyyy-MM-dd and "@NowTime" adds
                        // HH:mm:ss. Any other "@Now..." value is stored unchanged.
                        if (nv[key].StartsWith("@NowDate"))
                            nv[key] = DateTime.Now.ToString("yyyy-MM-dd");
                        else if (nv[key].StartsWith("@NowTime"))
                            nv[key] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    
                    // The resolved value is also written back into nv, so an after-insert hook
                    // sees the generated IDs and dates rather than the tokens.
                    myFields.AddNewItem(key, nv[key]);
                    // Only the log text is shortened: a 300-character value is logged as its first
                    // 128 characters, while the field stores all 300.
                    if (nv[key].Length > 128)
                        json = json + key + ":" + nv[key].Substring(0, 128) + "; ";
                    else
                        json = json + key + ":" + nv[key] + "; ";
                }


                //加上同步标记
                if (_sync)
                {
                    // The sync column is set to 1 only if the table has one, which costs an extra
                    // schema check per insert.
                    if (objDB.CheckExistField("sync", tableName))
                    {
                        myFields.AddNewItem("sync", 1);
                    }
                }
                bOK = objDB.InsertRecord(tableName, myFields, false);

                // Loop that runs at most once and serves as a breakable block; each break goes
                // straight to the commit-or-rollback decision.
                while (bOK)
                {
                    if (!string.IsNullOrEmpty(method) && !method.EndsWith("_"))
                    {
                        bOK = Convert.ToBoolean(InvokeMethod2(method, objDB, nv));
                        if (!bOK)
                            break;
                    }
                    break;
                }

                if (bOK)
                {
                    objDB.CommitTrans();
                    // The log is written only after commit, so rolled-back inserts leave no entry.
                    WriteLog(string.Format("添加记录：表名({0}),内容({1})", tableName, json));
                }
                else
                {
                    objDB.RollTrans();
                }
            }
            catch
            {
                // Any exception, from a hook or the insert, rolls back and yields "".
                objDB.RollTrans();
                bOK = false;
            }
            // Every path except the early hook failure, which disposes on its own, ends here.
            objDB.Dispose();

            if (bOK)
            {
                if (string.IsNullOrEmpty(newID))
                    return "1";
                else
                    return newID;
            }
            return "";
        }

        [AjaxMethod]
        public static int InsertRecordReturnID(string connStr, string tableName, System.Collections.Specialized.NameValueCollection nv)
        {
            return InsertRecordReturnID2(connStr, tableName, nv, null);
        }

        [AjaxMethod]
        public static int InsertRecordReturnID2(string connStr, string tableName, System.Collections.Specialized.NameValueCollection nv, string method)
        {
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            int newID = -1;

            try
            {
                objDB.BeginTrans();
                object ret;

                if (!string.IsNullOrEmpty(method) && method.EndsWith("_"))
                {
                    // The pre-insert hook still receives -1 as the ID, because no row exists yet.
                    ret = InvokeMethod3(method.Substring(0, method.Length - 1), objDB, nv, newID);
                    if (ret == null)
                        newID = -2;
                    else if (!Convert.ToBoolean(ret))
                        newID = -1;

                    // Both the null and the false hook result roll back and return at once, with
                    // the -2 or -1 set just above.
                    if (ret == null || !Convert.ToBoolean(ret))
                    {
                        objDB.RollTrans();
                        objDB.Dispose();
                        return newID;
                    }
                }

                CFieldsPack myFields = new CFieldsPack();

                string[] nKeys = nv.AllKeys;
                string json = "";
                for (int i = 0; i < nKeys.Length; i++)
                {                    
                    if (nv[nKeys[i]].StartsWith("@Now"))
                    {
                        if (nv[nKeys[i]].StartsWith("@NowDate"))
                            nv[nKeys[i]] = DateTime.Now.ToString("yyyy-MM-dd");
                        else if (nv[nKeys[i]].StartsWith("@NowTime"))
                            nv[nKeys[i]] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    }                    
                    myFields.AddNewItem(nKeys[i], nv[nKeys[i]]);
                    if (nv[nKeys[i]].Length > 128)
                        json = json + nKeys[i] + ":" + nv[nKeys[i]].Substring(0, 128) + "; ";
                    else
                        json = json + nKeys[i] + ":" + nv[nKeys[i]] + "; ";
                }
                //加上同步标记
                if (_sync)
                {
                    if (objDB.CheckExistField("sync", tableName))
                    {
                        myFields.AddNewItem("sync", 1);
                    }
                }
                newID = objDB.InsertRecordReturnID(tableName, myFields, false);

                // A non-positive ID counts as failure: the transaction rolls back, and that value
                // is returned unchanged.
                bool bOK = newID > 0;

                while (bOK)
                {
                    if (!string.IsNullOrEmpty(method) && !method.EndsWith("_"))
                    {
                        // The after-insert hook gets the real new ID, so it can write child rows
                        // in the same transaction.
                        ret = InvokeMethod3(method, objDB, nv, newID);
                        if (ret == null)
                        {
                            newID = -2;
                            bOK = false;
                            break;
                        }
                        bOK = Convert.ToBoolean(ret);
                        if (!bOK)
                        {
                            newID = -1;
                            bOK = false;
                            break;
                        }
                    }
                    break;
                }

                if (bOK)
                {
                    objDB.CommitTrans();
                    WriteLog(string.Format("添加记录：表名({0}),内容({1})", tableName, json));
                }
                else
                {
                    objDB.RollTrans();
                }

            }
            catch
            {
                objDB.RollTrans();
                // An exception rolls back and reports -1, whatever value newID held before.
                newID = -1;
            }
            objDB.Dispose();
            return newID;
        }

        [AjaxMethod]
        public static bool ModifyRecord(string connStr, string tableName, System.Collections.Specialized.NameValueCollection nv, string keyWhere)
        {
            return ModifyRecord2(connStr, tableName, nv, keyWhere, null);
        }

        /// <summary>
        /// Updates the rows matched by keyWhere with the values in nv, in one transaction. Hook
        /// order is the reverse of inserts: a name without "_" runs before the update, and a name
        /// ending in "_" runs after it. Both get (objDB, nv, keyWhere), and a false result rolls
        /// back.
        /// </summary>
        [AjaxMethod]
        public static bool ModifyRecord2(string connStr, string tableName, System.Collections.Specialized.NameValueCollection nv, string keyWhere, string method)
        {
            // For the suppressed corp the method reports success and nothing is written.
            if (_istest && EaUser.Instance.CorpID == 1)
                return true;

            // keyWhere is URL-decoded and then used as the WHERE text of the update.
            keyWhere = HttpContext.Current.Server.UrlDecode(keyWhere);

            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            bool bOK = false;

            try
            {
                objDB.BeginTrans();
                string json = "";
                // Loop that runs at most once; any break leaves bOK as it is for the commit
                // decision.
                while (true)
                {
                    if (!string.IsNullOrEmpty(method) && !method.EndsWith("_"))
                    {
                        bOK = Convert.ToBoolean(InvokeMethod3(method, objDB, nv, keyWhere));
                        if (!bOK)
                            break;
                    }

                    CFieldsPack myFields = new CFieldsPack();

                    string[] nKeys = nv.AllKeys;
                    for (int i = 0; i < nKeys.Length; i++)
                    {
                        if (nv[nKeys[i]].StartsWith("@Now"))
                        {
                            if (nv[nKeys[i]].StartsWith("@NowDate"))
                                nv[nKeys[i]] = DateTime.Now.ToString("yyyy-MM-dd");
                            else if (nv[nKeys[i]].StartsWith("@NowTime"))
                                nv[nKeys[i]] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        myFields.AddNewItem(nKeys[i], nv[nKeys[i]]);
                        if (nv[nKeys[i]].Length > 128)
                            json = json + nKeys[i] + ":" + nv[nKeys[i]].Substring(0, 128) + "; ";
                        else
                            json = json + nKeys[i] + ":" + nv[nKeys[i]] + "; ";
                    }
                    if (_sync)
                    {
                        if (objDB.CheckExistField("sync", tableName))
                        {
                            // Updates mark sync with 2, separate from the 1 used for inserts.
                            myFields.AddNewItem("sync", 2);
                        }
                    }

                    // A false result from the update skips the after-update hook and rolls back.
                    bOK = objDB.ModifyRecord(tableName, myFields, keyWhere, false);
                    if (!bOK)
                        break;

                    if (!string.IsNullOrEmpty(method) && method.EndsWith("_"))
                    {
                        bOK = Convert.ToBoolean(InvokeMethod3(method.Substring(0, method.Length - 1), objDB, nv, keyWhere));
                        if (!bOK)
                            break;
                    }
                    break;
                }

                if (bOK)
                {
                    objDB.CommitTrans();
                    // With an empty nv the update may still commit, but nothing is logged.
                    if(nv.Count > 0)
                        WriteLog(string.Format("修改记录：表名({0}),记录行({1}),新值({2})", tableName, keyWhere, json));

                }
                else
                {
                    objDB.RollTrans();
                }
            }
            catch
            {
                bOK = false;
                objDB.RollTrans();
            }
            finally
            {
                // The finally block disposes on every path, including exceptions.
                objDB.Dispose();
            }
            return bOK;
        }

        /// <summary>
        /// Same flow as ModifyRecord2 without the suppressed-corp check, but hooks return a message
        /// instead of a flag. Any non-empty message aborts the update, rolls back, and is returned.
        /// On success the result is "", and a failure without a message gives "error".
        /// </summary>
        [AjaxMethod]
        public static string ModifyRecord3(string connStr, string tableName, System.Collections.Specialized.NameValueCollection nv, string keyWhere, string method)
        {
            keyWhere = HttpContext.Current.Server.UrlDecode(keyWhere);

            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            bool bOK = true;
            string info = "";
            try
            {
                objDB.BeginTrans();
                string json = "";
                while (true)
                {
                    if (!string.IsNullOrEmpty(method) && !method.EndsWith("_"))
                    {
                        // Convert.ToString of a null hook result gives "", so a hook returning
                        // null counts as success.
                        info = Convert.ToString(InvokeMethod3(method, objDB, nv, keyWhere));
                        if (!string.IsNullOrEmpty(info))
                        {
                            bOK = false;
                            break;
                        }
                    }

                    CFieldsPack myFields = new CFieldsPack();

                    string[] nKeys = nv.AllKeys;
                    
                    for (int i = 0; i < nKeys.Length; i++)
                    {
                        if (nv[nKeys[i]].StartsWith("@Now"))
                        {
                            if (nv[nKeys[i]].StartsWith("@NowDate"))
                                nv[nKeys[i]] = DateTime.Now.ToString("yyyy-MM-dd");
                            else if (nv[nKeys[i]].StartsWith("@NowTime"))
                                nv[nKeys[i]] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        myFields.AddNewItem(nKeys[i], nv[nKeys[i]]);
                        if (nv[nKeys[i]].Length > 128)
                            json = json + nKeys[i] + ":" + nv[nKeys[i]].Substring(0, 128) + "; ";
                        else
                            json = json + nKeys[i] + ":" + nv[nKeys[i]] + "; ";
                    }
                    if (_sync)
                    {
                        if (objDB.CheckExistField("sync", tableName))
                        {
                            myFields.AddNewItem("sync", 2);
                        }
                    }

                    bOK = objDB.ModifyRecord(tableName, myFields, keyWhere, false);
                    if (!bOK)
                        break;

                    if (!string.IsNullOrEmpty(method) && method.EndsWith("_"))
                    {
                        info = Convert.ToString(InvokeMethod3(method.Substring(0, method.Length - 1), objDB, nv, keyWhere));
                        if (!string.IsNullOrEmpty(info))
                        {
                            bOK = false;
                            break;
                        }
                    }
                    break;
                }

                if (bOK)
                {
                    objDB.CommitTrans();
                    if (nv.Count > 0)
                        WriteLog(string.Format("修改记录：表名({0}),记录行({1}),新值({2})", tableName, keyWhere, json));

                }
                else
                {
                    objDB.RollTrans();
                }
            }
            catch
            {
                bOK = false;
                objDB.RollTrans();
            }
            finally
            {
                objDB.Dispose();
            }
            if (bOK) return string.Empty;
            // Failures from the update itself or from an exception carry no message, so they are
            // reported as "error".
            if (string.IsNullOrEmpty(info)) info = "error";
            return info;
        }
        /// <summary>
        /// Builds the UPDATE statement directly from the decoded arguments. fieldValue is placed as
        /// is, so the caller supplies the SQL literal, quotes included. For example, Qty, 5 and
        /// ID=3 give "UPDATE T SET Qty=5 WHERE ID=3". Returns the affected row count, or 1 for the
        /// suppressed corp.
        /// </summary>
        [AjaxMethod]
        public static int ModifyField(string connStr, string tableName, string fieldName, string fieldValue, string keyWhere)
        {
            if (_istest && EaUser.Instance.CorpID == 1)
                return 1;

            fieldName = HttpContext.Current.Server.UrlDecode(fieldName);
            fieldValue = HttpContext.Current.Server.UrlDecode(fieldValue);
            // An empty value or a bare '' pair is turned into SQL NULL.
            if (string.IsNullOrEmpty(fieldValue) || fieldValue == "''") fieldValue = "NULL";
            keyWhere = HttpContext.Current.Server.UrlDecode(keyWhere);

            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            string sql = string.Format("UPDATE {0} SET {1}={2} WHERE {3}", tableName, fieldName, fieldValue, keyWhere);
            int result = objDB.ExecSqlCommandForAffectRow(sql);
            objDB.Dispose();

            if (result > 0)
                WriteLog(string.Format("修改一个字段值：表名({0}),记录行({1}),字段名({2}),新值({3})", tableName, keyWhere, fieldName, fieldValue));
            return result;
        }

        /// <summary>
        /// Single-field update with int-returning hooks and no trial bypass of its own beyond the
        /// corp check. A pre-hook (no "_") returning -1 rolls back; 0 skips the update but still
        /// commits, so 0 is returned; a positive value lets the update run. After an update that
        /// changes at least one row, the "_" hook runs: -1 rolls back, and any other value replaces
        /// the row count as the result.
        /// </summary>
        [AjaxMethod]
        public static int ModifyField1(string connStr, string tableName, string fieldName, string fieldValue, string keyWhere, string method)
        {
            if (_istest && EaUser.Instance.CorpID == 1)
                return 1;

            fieldName = HttpContext.Current.Server.UrlDecode(fieldName);
            fieldValue = HttpContext.Current.Server.UrlDecode(fieldValue);
            keyWhere = HttpContext.Current.Server.UrlDecode(keyWhere);

            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            int iResult = 1;
            try
            {
                objDB.BeginTrans();
                while (true)
                {
                    if (!string.IsNullOrEmpty(method) && !method.EndsWith("_"))
                    {
                        // The pre-hook sees the value before the empty-to-NULL conversion further
                        // down.
                        iResult = Convert.ToInt32(InvokeMethod4(method, objDB, fieldName, fieldValue, keyWhere));
                        if (iResult ==-1)
                            break;
                    }
                    if (iResult > 0)
                    {

                        // The NULL conversion happens only here, after the pre-hook, so hooks and
                        // the log see different forms of an empty value.
                        if (string.IsNullOrEmpty(fieldValue) || fieldValue == "''") fieldValue = "NULL";
                        string sql = string.Format("UPDATE {0} SET {1}={2} WHERE {3}", tableName, fieldName, fieldValue, keyWhere);
                        iResult = objDB.ExecSqlCommandForAffectRow(sql);
                        // An update that matches no rows returns 0, skips the after-hook, and
                        // still commits.
                        if (iResult > 0)
                        {
                            if (!string.IsNullOrEmpty(method) && method.EndsWith("_"))
                            {
                                iResult = Convert.ToInt32(InvokeMethod4(method.Substring(0, method.Length - 1), objDB, fieldName, fieldValue, keyWhere));
                                if (iResult == -1)
                                    break;
                            }

                            WriteLog(string.Format("修改一个字段值：表名({0}),记录行({1}),字段名({2}),新值({3})", tableName, keyWhere, fieldName, fieldValue));
                        }
                    }
                    break;
                }
                // Every result other than -1 commits, including 0.
                if (iResult > -1)
                {
                    objDB.CommitTrans();
                }
                else
                {
                    objDB.RollTrans();
                }
            }
            catch
            {
                objDB.RollTrans();
                iResult = -1;
            }
            objDB.Dispose();
            return iResult;
        }

        /// <summary>
        /// Deletes without a transaction or hooks. It soft-deletes (isdel=1) when _isdel is on, the
        /// table has an isdel column, and RealDelete is "0" or missing; otherwise it removes the
        /// rows.
        /// </summary>
        [AjaxMethod]
        public static bool DeleteRecord0(string connStr, string tableName, string keyWhere)
        {
            if (_istest && EaUser.Instance.CorpID == 1)
                return true;

            keyWhere = HttpContext.Current.Server.UrlDecode(keyWhere);

            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr  = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            bool bResult = false;
            
            // A missing RealDelete setting becomes "0" through ??, so soft delete is the default
            // for tables with isdel.
            if (_isdel && objDB.CheckExistField("isdel", tableName) && (ConfigurationSettings.AppSettings["RealDelete"] ?? "0") == "0")
            {
                bResult = objDB.ExecSqlCommand(string.Format("UPDATE {0} SET isdel=1 WHERE {1}", tableName, keyWhere));
            }
            else
            {
                bResult = objDB.DeleteRecord(tableName, keyWhere);
            }
            
            objDB.Dispose();
            //记日志
            if (bResult)
            {
                WriteLog(string.Format("删除记录：表名({0}),记录行({1})", tableName, keyWhere));
            }

            return bResult;
        }

        /// <summary>
        /// Delete without a hook method.
        /// </summary>
        [AjaxMethod]
        public static bool DeleteRecord(string connStr, string fc, string tableName, string keyWhere)
        {
            return DeleteRecord2(connStr, fc, tableName, keyWhere, null);
        }

        /// <summary>
        /// Deletes rows in one transaction, first running the hook and clearing the matching
        /// language rows. A hook name is passed unchanged with (objDB, keyWhere) and always runs
        /// before the delete, whether or not it ends in "_". Returns true for the suppressed corp
        /// without writing.
        /// </summary>
        [AjaxMethod]
        public static bool DeleteRecord2(string connStr, string fc, string tableName, string keyWhere, string method)
        {
            if (_istest && EaUser.Instance.CorpID == 1)
                return true;

            keyWhere = HttpContext.Current.Server.UrlDecode(keyWhere);

            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            bool bResult = true;

            try
            {
                //收集使用标准语言支持的字段配置
                DataSet ds = GridDesign.GetCacheConfigDataSet(fc);
                DataTable dtCols = ds.Tables[1];
                List<string> lang = new List<string>();
                List<string> sqlArray = new List<string>();
                if (dtCols.Columns.Contains("BLang"))
                {
                    foreach (DataRow dr in dtCols.Rows)
                    {
                        // Compares with "True", which is how a boolean true cell prints; rows
                        // holding other text are skipped.
                        if (dr["BLang"].ToString() == "True") { lang.Add(dr["FieldName"].ToString()); }
                    }
                }

                objDB.BeginTrans();
                while (bResult)
                {
                    if (!string.IsNullOrEmpty(method))
                    {
                        bResult = Convert.ToBoolean(InvokeMethod2(method, objDB, keyWhere));
                        if (!bResult)
                            break;
                    }

                    if (lang.Count > 0)
                    {
                        foreach (string s in lang)
                        {
                            // For table Goods, field Name and keyWhere ID=7 this yields "DELETE
                            // FROM Goods_Lang WHERE f='Name' AND k IN(SELECT Name FROM Goods WHERE
                            // ID=7)".
                            sqlArray.Add(string.Format("DELETE FROM {0}_Lang WHERE f='{1}' AND k IN(SELECT {1} FROM {0} WHERE {2})", tableName, s, keyWhere));
                        }
                    }

                    if (sqlArray.Count > 0)
                    {
                        // The language deletes are joined with ";" and run as one command, before
                        // the main delete, so their subqueries still find the rows being removed.
                        bResult = objDB.ExecSqlCommand(string.Join(";", sqlArray.ToArray()));
                        if (!bResult)
                            break;
                    }

                    if (_isdel && objDB.CheckExistField("isdel", tableName) && (ConfigurationSettings.AppSettings["RealDelete"] ?? "0") == "0")
                    {
                        // In a soft delete with sync enabled, sync=3 is set together with isdel=1.
                        if (_sync && objDB.CheckExistField("sync", tableName))
                            bResult = objDB.ExecSqlCommand(string.Format("UPDATE {0} SET sync=3,isdel=1 WHERE {1}", tableName, keyWhere));
                        else
                            bResult = objDB.ExecSqlCommand(string.Format("UPDATE {0} SET isdel=1 WHERE {1}", tableName, keyWhere));
                    }
                    else
                    {
                        bResult = objDB.DeleteRecord(tableName, keyWhere);
                    }

                    if (!bResult)
                        break;

                    // The log entry is written inside the transaction, before the commit just
                    // below.
                    WriteLog(string.Format("删除记录：表名({0}),记录行({1})", tableName, keyWhere));
                    break;
                }
                if (bResult)
                {
                    objDB.CommitTrans();
                }
                else
                {
                    objDB.RollTrans();
                }
            }
            catch
            {
                objDB.RollTrans();
                bResult = false;
            }
            objDB.Dispose();

            return bResult;
        }

        /// <summary>
        /// Returns one page of rows from GetPagingDataTable and carries the total match count in
        /// the name of an extra empty column. For example, 57 matches add a string column named
        /// "57".
        /// </summary>
        [AjaxMethod]
        public static DataTable GetPagingTable(string connStr, string tableName, string selectedFields, string keyField, int pageSize, int pageIndex, string sqlWhere, string orderBy)
        {
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            int recordCount = 0;
            DataTable dt = objDB.GetPagingDataTable(tableName, selectedFields, keyField, pageSize, pageIndex, sqlWhere, orderBy, ref recordCount);
            // A null table from the paging call makes this Add throw.
            dt.Columns.Add(new DataColumn(recordCount.ToString(), System.Type.GetType("System.String")));
            objDB.Dispose();
            return dt;
        }

        /// <summary>
        /// Runs a paging stored procedure through SqlHelper with the four named parameters. connStr
        /// is passed as is, without the name lookup used elsewhere. Returns the first table, or
        /// null when no DataSet comes back.
        /// </summary>
        [AjaxMethod]
        public static DataTable GetPagingTable_ByProc(string connStr, string procName, string sqlWhere, string orderBy, int pageSize, int pageIndex)
        {

            System.Data.SqlClient.SqlParameter[] parameterArray = new System.Data.SqlClient.SqlParameter[] { 
                    new System.Data.SqlClient.SqlParameter("@SqlWhere", sqlWhere),
			        new System.Data.SqlClient.SqlParameter("@OrderBy", orderBy),
			        new System.Data.SqlClient.SqlParameter("@PageSize", pageSize),
			        new System.Data.SqlClient.SqlParameter("@PageIndex", pageIndex)
                    };

            DataSet ds = DorraTor.ClassLib.SqlHelper.ExecuteDataset(connStr, procName, parameterArray);

            if (ds != null)
                return ds.Tables[0];

            return null;
        }

        [AjaxMethod]
        public static object GetPagingTable_ByMethod(string methodName, string sqlWhere, string orderBy, int pageSize, int pageIndex)
        {
            // Arguments are passed by position as (sqlWhere, orderBy, pageSize, pageIndex), so the
            // target method must declare them in that order.
            return InvokeMethod(methodName, new object[] { sqlWhere, orderBy, pageSize, pageIndex });
        }

        /// <summary>
        /// Counts the rows of tableName matching sqlWhere through DbOperator.GetRecordCount.
        /// </summary>
        [AjaxMethod]
        public static int GetRecordCount(string connStr, string tableName, string sqlWhere)
        {
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            int ret = objDB.GetRecordCount(tableName, sqlWhere);
            objDB.Dispose();
            return ret;
        }

        /// <summary>
        /// Writes fieldValue into a single field through DbOperator.UpdateLongField, which receives
        /// the value separately from the table, field and keyWhere.
        /// </summary>
        [AjaxMethod]
        public static bool UpdateLongField(string connStr, string tableName, string fieldName, string fieldValue, string keyWhere)
        {
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            bool ret = objDB.UpdateLongField(tableName, fieldName, fieldValue, keyWhere);
            objDB.Dispose();
            return ret;
        }

        /// <summary>
        /// Runs the given insert SQL with fieldValue passed separately to ExecInsertSqlByLongFiled.
        /// </summary>
        [AjaxMethod]
        public static bool InsertLongField(string connStr, string sql, string fieldName, string fieldValue)
        {
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            bool ret = objDB.ExecInsertSqlByLongFiled(sql, fieldName, fieldValue);
            objDB.Dispose();
            return ret;
        }

        /// <summary>
        /// Reports whether fieldName exists in tableName on the resolved connection.
        /// </summary>
        [AjaxMethod]
        public static bool CheckExistField(string connStr, string fieldName, string tableName)
        {
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            bool ret = objDB.CheckExistField(fieldName, tableName);
            objDB.Dispose();
            return ret;
        }

        /// <summary>
        /// Reports whether any row of tableName matches sqlwhere.
        /// </summary>
        [AjaxMethod]
        public static bool CheckExistRecord(string connStr, string tableName, string sqlwhere)
        {
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            bool ret = objDB.CheckExistRecord(tableName, sqlwhere);
            objDB.Dispose();
            return ret;
        }

        /// <summary>
        /// Returns the table's field list as the single string produced by GetTableFieldList.
        /// </summary>
        [AjaxMethod]
        public static string GetFieldNameList(string connStr, string tableName)
        {
            string ret = "";
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            ret = objDB.GetTableFieldList(tableName);
            objDB.Dispose();
            return ret;
        }

        /// <summary>
        /// Flattens a query result into one string. A single column gives comma-joined values, so
        /// rows A, B, C give "A,B,C". Several columns separate rows with ";" and values with ",";
        /// rows (1,x) and (2,y) give "1,x;2,y;", with a trailing semicolon. No rows give "".
        /// </summary>
        [AjaxMethod]
        public static string GetDataList(string connStr, string sql)
        {
            sql = ValidateSql(sql);
            // The cache key is the SQL text after stripping, and connStr is not part of it.
            if (!_cached || HttpContext.Current.Cache[sql] == null)
            {
                string ret = "";
                string vars = "";
                if (!string.IsNullOrEmpty(connStr))
                {
                    if (ConfigurationManager.ConnectionStrings[connStr] == null)
                        connStr = ConfigurationSettings.AppSettings[connStr];
                    else
                        connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
                }
                DbOperator objDB = DbBridge.GetDbOperator(connStr);
                DataTable dt = objDB.ExecSqlForTable(sql);
                objDB.Dispose();
                // A null table returns "" and is not cached.
                if (dt == null)
                    return ret;

                if (dt.Columns.Count == 1)
                {
                    for(int i=0;i<dt.Rows.Count;i++)
                    {
                        ret = ret + "," + dt.Rows[i][0].ToString();
                    }


                }
                else if(dt.Columns.Count>1)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        ret += ";";
                        vars = "";
                        foreach (DataColumn dc in dt.Columns)
                        {
                            vars = vars + "," + dr[dc.ColumnName].ToString();
                        }
                        if (vars != "") vars = vars.Substring(1);
                        ret += vars;
                    }

                    // The closing ";" added here stays on the result, because only the leading
                    // character is removed below.
                    if (ret != "") ret += ";";
                }

                if (ret != "") ret = ret.Substring(1);

                if (_cached)
                {
                    int cacheTime = 0;
                    // Only queries mentioning CO_TypeName get a cache lifetime, 240 minutes; every
                    // other query is rebuilt on each call.
                    if (sql.IndexOf("CO_TypeName") != -1) cacheTime = 240;//下拉列表缓存4小时
                    // Absolute expiry with TimeSpan.Zero as the sliding window, so entries expire
                    // on time regardless of use.
                    if (cacheTime > 0) HttpContext.Current.Cache.Insert(sql, ret, null, System.DateTime.Now.AddMinutes(cacheTime), System.TimeSpan.Zero);
                }
                return ret;
            }
            else
            {
                return (string)HttpContext.Current.Cache[sql];
            }
        }

        /// <summary>
        /// Removes each listed keyword as a whole word, case-insensitively, and also any sp_ or xp_
        /// prefix at a word start; "sp_who" becomes "who". Passes repeat until nothing changes. For
        /// example, "sp_sp_x" becomes "sp_x" after the first pass, because the second prefix has no
        /// word boundary before it, and "x" after the second.
        /// </summary>
        private static string ValidateSql(string sql)
        {
            Regex myReg = new Regex(@"\b((delete)|(update)|(insert)|(truncate)|(drop)|(alter)|(create)|(exec)|(execute)|(merge)|(grant))\b|\bsp_|\bxp_", RegexOptions.IgnoreCase);
            string prev;
            do { prev = sql; sql = myReg.Replace(sql, ""); } while (sql != prev);
            return sql;
        }

        /// <summary>
        /// The only instance method here; it returns the first sheet table read by ExcelOperator,
        /// or null.
        /// </summary>
        [AjaxMethod]
        public DataTable GetDTFromExcel(string fileName, string sheetName)
        {
            DataSet ds = ExcelOperator.GetDSFromExcelFile(fileName, sheetName);
            if (ds != null)
                return ds.Tables[0];

            return null;
        }

        #endregion

        #region 静态常用方法
        /// <summary>
        /// Forwards to DbOperator.GetNewID, with pre placed ahead of tableName in the call.
        /// </summary>
        [AjaxMethod]
        public static string GetNewID(string connStr, string tableName, string pre, string fieldName, int len, string where)
        {
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            string ret = objDB.GetNewID(pre, tableName, fieldName, len, where);
            objDB.Dispose();
            return ret;
        }

        /// <summary>
        /// Same as GetNewID but through GetNewSysID.
        /// </summary>
        [AjaxMethod]
        public static string GetNewSysID(string connStr, string tableName, string pre, string fieldName, int len, string where)
        {
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            string ret = objDB.GetNewSysID(pre, tableName, fieldName, len, where);
            objDB.Dispose();
            return ret;
        }

        /// <summary>
        /// Like GetNewSysID, with an extra suffix argument passed to GetNewVoucher.
        /// </summary>
        [AjaxMethod]
        public static string GetNewVoucher(string connStr, string tableName, string pre, string fieldName, int len, string suf, string where)
        {
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            string ret = objDB.GetNewVoucher(pre, tableName, fieldName, len, suf, where);
            objDB.Dispose();
            return ret;
        }

        /// <summary>
        /// Random identifier of the requested length from DbOperator.NewGuid.
        /// </summary>
        [AjaxMethod]
        public static string GetNewRandomID(int len)
        {
            return DbOperator.NewGuid(len);
        }

        [AjaxMethod]
        public static string GetNewLongID()//根据服务器时间生成
        {
            // The current CorpID is the first argument and 0 the second.
            return DbOperator.GetNewLongID(EaUser.Instance.CorpID.ToString(), 0);
        }

        [AjaxMethod]
        public static string GetNewShowNO(string connStr, string tableName, string fieldName, string where)
        {
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            // Next value of fieldName for the current corp, from GetMaxPlusOne.
            string ret = objDB.GetMaxPlusOne(tableName, fieldName, where, EaUser.Instance.CorpID);
            objDB.Dispose();
            return ret;
        }

        [AjaxMethod]
        public static string GetApplication(string variable)
        {
            // A missing Application entry makes ToString throw a NullReferenceException.
            return HttpContext.Current.Application[variable].ToString();
        }

        //客户端的 Session 变量存于 "HDGrid." 之下，不覆盖程序自己的 Session 变量
        [AjaxMethod]
        public static string GetSession(string variable)
        {
            // For example, variable "Tab" reads Session["HDGrid.Tab"]; a missing entry throws on
            // ToString.
            return HttpContext.Current.Session["HDGrid." + variable].ToString();
        }

        [AjaxMethod]
        public static void SetApplication(string variable, object val)
        {
            // Application state is shared by all users of the application, unlike SetSession.
            HttpContext.Current.Application[variable] = val;
        }

        [AjaxMethod]
        public static void SetSession(string variable, object val)
        {
            // Stores under the same "HDGrid." prefix that GetSession reads.
            HttpContext.Current.Session["HDGrid." + variable] = val;
        }

        [AjaxMethod]
        public static string GetCorpVar(string variable)
        {
            // Every "@V_" is removed before lookup, so "@V_Tax" reads the corp config entry "Tax".
            return CorpCache.Get(EaUser.Instance.CorpID).GetConfig(variable.Replace("@V_", ""));
        }

        [AjaxMethod]
        public static string GetClientIP()
        {
            // Returns the REMOTE_HOST server variable as reported for this request.
            return HttpContext.Current.Request.ServerVariables["REMOTE_HOST"];
        }

        [AjaxMethod]
        public static string GetEncryptedPwd(string pwd)
        {
            // MD5 digest of the password, as computed by StrLib.Encrypt_MD5.
            return StrLib.Encrypt_MD5(pwd);
        }

        [AjaxMethod]
        public static bool CheckPurview(string purviewCode)
        {
            // Codes starting with ADM are checked against the user's group rows with codes of at
            // least 6 characters, and user 999999 always passes. Any other code goes to
            // EaUser.CheckPurview.
            if (purviewCode.StartsWith("ADM"))
            {
                if (EaUser.Instance.UserID == 999999) return true;
                // Single quotes in the code are doubled before the code is placed into the SQL
                // text.
                return StaticSqlDbOperator.ExecuteScalar(Common.FrameWorkSqlConnStr, string.Format("SELECT GroupCode FROM EA_UserGroupUser WHERE LEN(GroupCode)>=6 AND UserID={0} AND GroupCode='{1}'", EaUser.Instance.UserID, purviewCode.Replace("'", "''"))) != null;
            }
            return EaUser.CheckPurview(purviewCode);
        }
        [AjaxMethod]
        public static string GetCustomID(string connStr, string name, string corpID = null)
        {
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            string ret = objDB.ExecuteScalarForNotNull(string.Format("SELECT [Value] FROM CO_Config WHERE Name='{0}' AND CorpID={1}", (name ?? "").Replace("'", "''"), corpID == null ? EaUser.Instance.CorpID.ToString() : Convert.ToInt64(corpID).ToString()));
            objDB.Dispose();

            if (string.IsNullOrEmpty(ret))
            {
                ret = string.Format("@NewSysID&yyyyMMdd&{0}&12&CorpID=@CorpID", name.Substring(name.LastIndexOf("_") + 1));
            }
            return ret;
        }
        
        /// <summary>
        /// Same lookup on the caller's DbOperator, so it runs on that connection and does not
        /// dispose it; corpID is inserted as given.
        /// </summary>
        public static string GetCustomID2(DbOperator objDB, string name, string corpID = null)
        {

            string ret = objDB.ExecuteScalarForNotNull(string.Format("SELECT [Value] FROM CO_Config WHERE Name='{0}' AND CorpID={1}", (name ?? "").Replace("'", "''"), corpID == null ? EaUser.Instance.CorpID.ToString() : corpID));

            if (string.IsNullOrEmpty(ret))
            {
                ret = string.Format("@NewSysID&yyyyMMdd&{0}&12&CorpID=@CorpID", name.Substring(name.LastIndexOf("_") + 1));
            }
            return ret;
        }

        /// <summary>
        /// Opens its own connection, resolves the rule and generates the value, with no field name.
        /// </summary>
        public static string GetCustomIDValue(string connStr, string tableName, string name, string corpID = null)
        {
            if (!string.IsNullOrEmpty(connStr))
            {
                if (ConfigurationManager.ConnectionStrings[connStr] == null)
                    connStr = ConfigurationSettings.AppSettings[connStr];
                else
                    connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            string ret = GetCustomIDValue2(objDB, tableName, name, null, corpID);
            objDB.Dispose();
            return ret;
        }

        /// <summary>
        /// Convenience overloads that end in the five-argument version, defaulting the field name
        /// to null and corpID to the current corp.
        /// </summary>
        public static string GetCustomIDValue2(DbOperator objDB, string tableName, string name)
        {
            return GetCustomIDValue2(objDB, tableName, name, null);
        }

        public static string GetCustomIDValue2(DbOperator objDB, string tableName, string name, string fieldName)
        {
            return GetCustomIDValue2(objDB, tableName, name, fieldName, EaUser.Instance.CorpID.ToString());
        }

        /// <summary>
        /// Turns a stored or default ID rule into a value. The rule is split on "&amp;": the first
        /// part picks the generator, and the rest give prefix, field, length and filter. When name
        /// is empty, "&lt;tableName&gt;_编号" is used. An unknown first part returns the rule text
        /// unchanged.
        /// </summary>
        public static string GetCustomIDValue2(DbOperator objDB, string tableName, string name, string fieldName, string corpID)
        {
            if (string.IsNullOrEmpty(name))
                name = tableName + "_编号";

            string ret = HDGrid.GetCustomID2(objDB,name, corpID);
            if (string.IsNullOrEmpty(ret))
            {
                if (string.IsNullOrEmpty(fieldName))
                {
                    if (objDB.CheckExistField("单号", tableName))
                        ret = "@NewSysID&@CorpID&单号&8&CorpID=@CorpID";
                    else
                        ret = "@NewSysID&@CorpID&编号&8&CorpID=@CorpID";
                }
                else
                {
                    ret = "@NewSysID&@CorpID&" + fieldName + "&8&CorpID=@CorpID";
                }
            }

            string val = ret;
            string[] arr = val.Split('&');
            string variable = arr.Length > 1 ? arr[1] : "";

            val = ret;
            // Tracing the default rule "@NewSysID&yyyyMMdd&Code&12&CorpID=@CorpID" with corpID 8:
            // the prefix stays "yyyyMMdd", the field is "Code", the length 12, and the filter
            // becomes "CorpID=8".
            switch (arr[0])
            {
                case "@NewID":
                    // For @NewID the second part goes to GetNewID without variable replacement;
                    // only the fourth part is replaced.
                    val = objDB.GetNewID(tableName, arr.Length > 1 ? arr[1] : "", arr.Length > 2 ? Convert.ToInt32(arr[2]) : 0, arr.Length > 3 ? ReplaceVariable(arr[3], corpID) : "");
                    break;
                case "@NewSysID":
                    variable = ReplaceVariable(variable, corpID);
                    val = objDB.GetNewSysID(variable, tableName, arr.Length > 2 ? arr[2] : "", arr.Length > 3 ? Convert.ToInt32(arr[3]) : 0, arr.Length > 4 ? ReplaceVariable(arr[4], corpID) : "");
                    break;
                case "@NewVoucher":
                    variable = ReplaceVariable(variable, corpID);
                    // @NewVoucher uses prefix, field and length only, so any filter part is
                    // ignored.
                    val = objDB.GetNewVoucher(variable, tableName, arr.Length > 2 ? arr[2] : "", arr.Length > 3 ? Convert.ToInt32(arr[3]) : 0);
                    break;
                default:
                    break;
            }
            return val;
        }

        private static string ReplaceVariable(string variable, string corpID)
        {
            corpID = corpID == null ? EaUser.Instance.CorpID.ToString() : corpID;
            if (variable.IndexOf("@CorpID") != -1)
                variable = variable.Replace("@CorpID", corpID);
            if (variable.IndexOf("@CID") != -1)
                variable = variable.Replace("@CID", corpID);
            if (variable.IndexOf("@UID") != -1)
            {
                string uid = EaUser.Instance.UserID.ToString();
                variable = variable.Replace("@UID", uid.Substring(uid.Length - 2));
            }
            return variable;
        }

        [AjaxMethod]
        public static string GetPCorpID()
        {
            // Always uses the framework connection and returns the PID of the current corp from
            // ZZ_Unit.
            DbOperator objDB = DbBridge.GetDbOperator(Common.FrameWorkSqlConnStr);

            string val = objDB.ExecuteScalarForNotNull(string.Format("SELECT PID FROM ZZ_Unit WHERE ID={0}", EaUser.Instance.CorpID));

            objDB.Dispose();

            return val;
        }

        /// <summary>
        /// Maps a virtual path and deletes the file. A missing file still returns true, and only an
        /// exception returns false.
        /// </summary>
        public static bool DeleteFile(string path)
        {
            try
            {
                string physicalPath = HttpContext.Current.Server.MapPath(path);
                if (System.IO.File.Exists(physicalPath))
                {
                    System.IO.File.Delete(physicalPath);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
        #endregion

        #region 静态通用调用方法
        /// <summary>
        /// 动态反射调用方法，最多只支持4个参数，若不足写null或-1（无效值）补齐，按照传递参数的顺序，匹配方法的参数，
        /// 故调用的方法，需要跟传递的参数的顺序一致，不一致返回参数不匹配的异常，也可以使用InvokeMethodNV方法，直接通过
        /// 控件的ID传递参数，不需要方法里的参数顺序保持一致。
        /// </summary>
        /// <param name="method">格式:方法名,程序集.命名空间.类名,程序集名称为"Web"时可省略，如"JsFunctioning.Compute,Web"；只调用本程序集里的类</param>
        /// <param name="param">多个参数</param>
        /// <returns></returns>
        [AjaxMethod]
        public static object InvokeMethod(string method, params object[] param)
        {
            // method is split at its first comma. "Compute,NS.Cls,Web" gives method Compute and
            // type "NS.Cls,Web", so the assembly part follows the type name. A string without a
            // comma makes Substring throw.
            string methodName = method.Substring(0, method.IndexOf(","));
            string invokeType = method.Substring(method.IndexOf(",") + 1);

            Type type = null;
            try
            {
                // A type that cannot be resolved returns null, and write endpoints read that null
                // as a failed hook.
                type = Type.GetType(invokeType, true);
            }
            catch
            {
                return null;
            }
            // Only types from the same assembly as HDGrid are invoked; any other type gives null.
            if (type.Assembly != typeof(HDGrid).Assembly)
                return null;

            // AjaxInvokeProcessor, bound to the current HttpContext, finds the method by name;
            // ProcessorHelper runs it with the positional parameters.
            IMethodProcessor processor = new AjaxInvokeProcessor(HttpContext.Current, type);
            processor.MethodName = methodName;
            processor.Parameters = param;
            
            ProcessorHelper ph = new ProcessorHelper(processor);
            
            return ph.Invoke();
        }

        [AjaxMethod]
        public static object InvokeMethod0(string method)
        {
            // Fixed-arity wrappers from zero to four arguments; the write endpoints use the two-
            // and three-argument ones to pass objDB and the request data.
            return InvokeMethod(method, new object[] { });
        }

        [AjaxMethod]
        public static object InvokeMethod1(string method, object param)
        {
            return InvokeMethod(method, new object[] { param });
        }

        [AjaxMethod]
        public static object InvokeMethod2(string method, object param0, object param1)
        {
            return InvokeMethod(method, new object[] { param0, param1 });
        }

        [AjaxMethod]
        public static object InvokeMethod3(string method, object param0, object param1, object param2)
        {
            return InvokeMethod(method, new object[] { param0, param1, param2 });
        }

        [AjaxMethod]
        public static object InvokeMethod4(string method, object param0, object param1, object param2, object param3)
        {
            return InvokeMethod(method, new object[] { param0, param1, param2, param3 });
        }

        [AjaxMethod]
        public static object InvokeMethodNV(string method, NameValueCollection param0, params object[] param)
        {
            // The collection becomes the first argument, and the remaining params follow in order.
            object[] allParam = new object[param.Length + 1];
            allParam[0] = param0;
            param.CopyTo(allParam, 1);
            return InvokeMethod(method, allParam);
        }
        #endregion

        #region 私人方法
        /// <summary>
        /// Log entries are keyed by the fc query value of the current request, not by any fc
        /// argument of the caller. The subsystem code is resolved from it through
        /// BizSystemMenuLast.
        /// </summary>
        private static void WriteLog(string content)
        {
            string subSystemCode = null;

            string FC = HttpContext.Current.Request.QueryString["fc"];
            subSystemCode = BizSystemMenuLast.GetSubSystemCode(FC);
            Log.Instance.Add(subSystemCode, FC, content);
        }
        #endregion
    }
}
