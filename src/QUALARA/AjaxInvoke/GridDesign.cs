/*
 * Serves grid design configuration to Ajax callers, with one XML-backed DataSet per function code
 * stored in the data directory. Reads go through a cache keyed by the code: on a miss the XML file
 * is loaded, or a new set is built from the config_model.xml template when the caller is
 * permitted. Edits posted as JSON are applied to that cached set, and a separate save call writes
 * it back to disk. All paths and caching depend on the current HttpContext, so every method
 * expects to run inside an ASP.NET request. A few methods read or stamp the template's CreatedTime
 * and encrypted Code columns for trial and registration checks.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Configuration;
using System.IO;

using QUALARA.AjaxPro ;
using QUALARA.Components.Database;
using QUALARA.Components.Encryption;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Utility;

namespace QUALARA.AjaxInvoke
{
    public class GridDesign
    {
        /// <summary>
        /// 加密密钥
        /// </summary>
        private const string DesKey = "DESKEY00";
        /// <summary>
        /// 注册码密钥
        /// </summary>
        private const string RegisterDesKey = "REGKEY00";
        /// <summary>
        /// 基目录
        /// </summary>
        private static string basePath = string.Empty;
        /// <summary>
        /// 数据目录
        /// </summary>
        public static string dataPath = ConfigurationSettings.AppSettings["ConfigXMLPath"];
        /// <summary>
        /// Relative to basePath; the config_model.xml template lives here.
        /// </summary>
        private static string configPath = "hdgrid/Data/";
        /// <summary>
        /// 缓存时间默认为12个小时
        /// </summary>
        private static double cacheHours = 12.0f;
        /// <summary>
        /// 是否能够创建新的
        /// </summary>
        private static bool canCreate = true;
        /// <summary>
        /// 试用天数
        /// </summary>
        private static int Probation = 15;

        /// <summary>
        /// 0=注册使用,1=注册试用,2=未注册试用,3=未注册过期
        /// </summary>
        private static int IsValid = 0;
        /// <summary>
        /// 试用验证日期
        /// </summary>
        private static DateTime RomoteValidateDate;
        /// <summary>
        /// 过期信息
        /// </summary>
        private static string InvalidStr = "1";
        /// <summary>
        /// 当前用户
        /// </summary>
        public static string CurrentUser = string.Empty;
        /// <summary>
        /// 根路径
        /// </summary>
        public static string BasePath
        {
            get
            {
                return basePath;
            }
        }

        /// <summary>
        /// Runs on first use of the class, so that first use must come from a request whose path
        /// contains "hdgrid" in any case; otherwise IndexOf returns -1 and Substring throws, which
        /// fails type initialization. Example: "/app/HDGrid/Design.aspx" gives basePath "/app/".
        /// </summary>
        static GridDesign()
        {
            basePath = System.Web.HttpContext.Current.Request.Path.Substring(0, System.Web.HttpContext.Current.Request.Path.ToLower().IndexOf("hdgrid"));
            if (string.IsNullOrEmpty(dataPath)) dataPath = basePath + "HDGrid/Data/";
        }

        /// <summary>
        /// 缓存类型
        /// </summary>
        /// <returns></returns>
        public static CacheType GetCacheType()
        {
            // Get, Add, Remove and Clear all branch on this value, so with Context the static
            // dictionary branch of those methods is bypassed.
            return CacheType.Context;
        }

        /// <summary>
        /// Process-wide store used by the Static branch, and directly by GetCacheModelConfigDataSet
        /// whatever the cache type; entries here have no expiry.
        /// </summary>
        private static Dictionary<string, DataSet> _cache = new Dictionary<string, DataSet>();
        /// <summary>
        /// 得到缓存中的数据集
        /// </summary>
        /// <param name="fc"></param>
        /// <returns></returns>
        public static DataSet Get(string fc)
        {
            // Returns null both when the key is absent and when the cached object is not a
            // DataSet.
            if (GetCacheType().Equals(CacheType.Context))
            {
                if (System.Web.HttpContext.Current.Cache[fc] != null)
                {
                    return System.Web.HttpContext.Current.Cache[fc] as System.Data.DataSet;
                }
            }
            else
            {
                if (_cache.ContainsKey(fc)) return _cache[fc];
            }
            return null;
        }

        /// <summary>
        /// 添加数据集到缓存
        /// </summary>
        /// <param name="fc"></param>
        /// <param name="ds"></param>
        public static void Add(string fc, DataSet ds)
        {
            if (GetCacheType().Equals(CacheType.Context))
            {
                // Absolute expiry at now plus cacheHours; TimeSpan.Zero turns off sliding
                // expiration, so reads do not extend the entry's life.
                System.Web.HttpContext.Current.Cache.Insert(fc, ds, null, DateTime.Now.AddHours(cacheHours), TimeSpan.Zero);
            }
            else
            {
                _cache[fc] = ds;
            }
        }

        /// <summary>
        ///移除某个缓存的数据
        /// </summary>
        /// <param name="fc"></param>
        public static void Remove(string fc)
        {
            if (GetCacheType().Equals(CacheType.Context))
            {
                System.Web.HttpContext.Current.Cache.Remove(fc);
            }
            else
            {
                if (_cache.ContainsKey(fc))
                {
                    _cache.Remove(fc);
                }
            }
        }

        /// <summary>
        /// 清空缓存
        /// </summary>
        public static void Clear()
        {
            if (GetCacheType().Equals(CacheType.Context))
            {
                System.Web.HttpContext context = System.Web.HttpContext.Current;
                foreach (System.Collections.DictionaryEntry cache in context.Cache)
                {
                    context.Cache.Remove(cache.Key.ToString());
                }
            }
            else
            {
                _cache.Clear();
            }
        }

        /// <summary>
        /// Clones the cached set before filling the Info column so the per-user values never reach
        /// the cached copy or a later save. DesignOpen is true for the fixed user ID or the
        /// EAFXTPHDG purview; otherwise the DesignOpen app setting is inserted unquoted, so it must
        /// read as a JSON literal such as true or false. Returns null when no set can be loaded or
        /// created.
        /// </summary>
        [AjaxMethod]
        /// <summary>
        /// 得到数据集
        /// </summary>
        /// <param name="fc"></param>
        /// <returns></returns>
        public static DataSet GetConfigDataSet(string fc)
        {
            DataSet ds = GetCacheConfigDataSet(fc);
            if (ds != null)
            {
                ds = ds.Copy();
                DataRow dr = ds.Tables[0].Rows[0];
                dr["Info"] = "{\"ApplicationPath\":\"" + basePath + "\",\"CurrentUser\":\"" + EaUser.Instance.UserID.ToString()
                    + "\",\"DesignOpen\":" + (EaUser.Instance.UserID.ToString().Equals("999999") || EaUser.CheckPurview("EAFXTPHDG") ? "true" : ConfigurationSettings.AppSettings["DesignOpen"]) + ",\"CorpID\":"
                    + EaUser.Instance.CorpID + "}";
            }
            return ds;
        }

        /// <summary>
        /// 得到缓存中的数据对象
        /// </summary>
        /// <param name="fc"></param>
        /// <returns></returns>
        public static DataSet GetCacheConfigDataSet(string fc)
        {
            //get ds from cache
            DataSet ds = Get(fc);
            // Only a non-null result is cached, so a code that could not be loaded or created is
            // tried again on each call.
            if (ds == null) //ds not in cache,read from xml file,and put it into cache
            {
                ds = GetConfigDataSetFromXML(fc);
                //put it in to cache
                if (ds != null) Add(fc, ds);
            }
            return ds;
        }

        /// <summary>
        /// 得到模型配置数据集
        /// </summary>
        /// <returns></returns>
        public static DataSet GetCacheModelConfigDataSet()
        {
            // Loaded once per process and kept in the dictionary without expiry, separate from the
            // per-code cache.
            if (!_cache.ContainsKey("config_model"))
            {
                DataSet ds = new DataSet();
                string filePath = System.Web.HttpContext.Current.Server.MapPath(basePath + configPath + "config_model.xml");
                ds.ReadXml(filePath);
                _cache["config_model"] = ds;
                return ds;
            }
            else
            {
                return _cache["config_model"];
            }
        }

        /// <summary>
        /// 就数据集从xml文件中读取出来
        /// </summary>
        /// <param name="fc"></param>
        /// <returns></returns>
        public static DataSet GetConfigDataSetFromXML(string fc)
        {
            // Null codes and codes with characters invalid in a file name yield null before any
            // path is built.
            if (!IsSafeFc(fc)) return null;
            string filePath = System.Web.HttpContext.Current.Server.MapPath(dataPath + fc + ".xml");
            DataSet ds = null;
            if (System.IO.File.Exists(filePath))
            {
                ds = new DataSet();
                ds.ReadXml(filePath);
            }
            else
            {
                // With no file, a set is created in memory only when creation is enabled and the
                // caller is the fixed user ID, has the EAFXTPHDG purview, or CreateOpen is "true";
                // otherwise null is returned.
                if (!canCreate) return null;
                if (EaUser.Instance.UserID.ToString().Equals("999999") || EaUser.CheckPurview("EAFXTPHDG") || ConfigurationSettings.AppSettings["CreateOpen"] == "true")
                {
                    ds = new DataSet();
                    string modelFilePath = System.Web.HttpContext.Current.Server.MapPath(basePath + configPath + "config_model.xml");
                    ds.ReadXml(modelFilePath);
                    DataRow dr = ds.Tables[0].Rows[0];
                    dr["FC"] = fc;
                    // A template whose CreatedTime is empty, or whose Code decrypts to
                    // "1900-01-01", is stamped with the current time and the encrypted Probation
                    // value and written back, so stamping happens only until the template carries
                    // a real Code.
                    if (dr["CreatedTime"].ToString().Equals(string.Empty) || EncryptDecrypt.DecryptDES(dr["Code"].ToString(), DesKey).Equals("1900-01-01"))
                    {
                        dr["CreatedTime"] = DateTime.Now;
                        dr["Code"] = EncryptDecrypt.EncryptDES(Probation.ToString(), DesKey);
                        ds.WriteXml(modelFilePath, XmlWriteMode.WriteSchema); //将数据集写回到磁盘
                    }
                    else
                    {
                        // Later creations only timestamp the new set in memory; the template file
                        // is left as it is.
                        dr["CreatedTime"] = DateTime.Now;
                    }
                }


            }
            // The created set is not written to its own file here; callers cache it and a later
            // save writes it.
            return ds;
        }

        /// <summary>
        /// 创建动态表格
        /// </summary>
        /// <param name="fc"></param>
        /// <returns></returns>
        public static string CreateGrid(string fc)
        {
            try
            {
                if (!canCreate) return string.Empty;
                if (string.IsNullOrEmpty(fc)) return "代码不能为空";
                string filePath = System.Web.HttpContext.Current.Server.MapPath(dataPath + fc + ".xml");
                if (System.IO.File.Exists(filePath)) return "代码已存在";
                DataSet ds = new DataSet();
                string modelFilePath = System.Web.HttpContext.Current.Server.MapPath(basePath + configPath + "config_model.xml");
                ds.ReadXml(modelFilePath);
                DataRow dr = ds.Tables[0].Rows[0];
                dr["FC"] = fc;
                // Same template stamping rule as GetConfigDataSetFromXML.
                if (dr["CreatedTime"].ToString().Equals(string.Empty) || EncryptDecrypt.DecryptDES(dr["Code"].ToString(), DesKey).Equals("1900-01-01"))
                {
                    dr["CreatedTime"] = DateTime.Now;
                    dr["Code"] = EncryptDecrypt.EncryptDES(Probation.ToString(), DesKey);
                    ds.WriteXml(modelFilePath, XmlWriteMode.WriteSchema); //将数据集写回到磁盘
                }
                else
                {
                    dr["CreatedTime"] = DateTime.Now;
                }

                //存储数据集
                Add(fc, ds);

                // The one-argument overload takes the file name from the FC column just set, so
                // the new file is written straight away, subject to the save gates.
                SaveConfigDataSetToXML(ds);
            }
            catch
            {
                return "出错异常";
            }

            return "";
        }

        [AjaxMethod]
        /// <summary>
        /// 保存配置
        /// </summary>
        /// <param name="fc"></param>
        /// <returns></returns>
        public static bool SaveCacheConfigDataSet(string fc)
        {
            // A code not in cache gives null, which the save turns into false.
            DataSet ds = Get(fc);
            if (SaveConfigDataSetToXML(ds, fc))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        [AjaxMethod]
        /// <summary>
        /// 刷新配置
        /// </summary>
        /// <param name="fc"></param>
        /// <returns></returns>
        public static bool RemoveCacheConfigDataSet(string fc)
        {
            // Writes the cached set to disk and leaves the cache entry in place; nothing cached
            // counts as success.
            DataSet ds = Get(fc);
            if (ds == null) return true;
            if (SaveConfigDataSetToXML(ds, fc))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        [AjaxMethod]
        private static bool SaveConfigDataSetToXML(DataSet ds)
        {
            // Passing null makes the overload read the code from the FC column of the first row.
            return SaveConfigDataSetToXML(ds, null);
        }

        [AjaxMethod]
        private static bool SaveConfigDataSetToXML(DataSet ds, string fc)
        {
            // Both gates return true without writing anything, so callers cannot tell a skipped
            // save from a real one. Local runs write only for the fixed user ID or a local request
            // to localhost; remote runs write only for that user or from one fixed client IP.
            if (ds == null) return false;
            try
            {
                //读取权限,保证测试选型结构不变.
                if (Const.Run.Equals(Const.RunType.Local) && !EaUser.Instance.UserID.ToString().Equals("999999")
                    && !(System.Web.HttpContext.Current.Request.IsLocal && System.Web.HttpContext.Current.Request.Url.Authority.ToLower().StartsWith("localhost")))
                {
                    return true;
                }
                //简单ip验证当前机器可以保存。
                if (Const.Run.Equals(Const.RunType.Remote) && !EaUser.Instance.UserID.ToString().Equals("999999")
                    && Const.ClientIP != "192.168.1.112")
                {
                    return true;
                }
                // Only a table at index 4 is dropped before writing, keeping the file to the four
                // tables the editor works with.
                if (ds.Tables.Count > 4) ds.Tables.RemoveAt(4);
                if (fc == null) fc = ds.Tables[0].Rows[0]["FC"].ToString();
                if (!IsSafeFc(fc)) return false;

                string filePath = System.Web.HttpContext.Current.Server.MapPath(dataPath + fc + ".xml");
                // WriteSchema stores column types and keys in the file, so a later ReadXml
                // rebuilds the primary keys that Rows.Find in SaveConfigToDataSet needs.
                ds.WriteXml(filePath, XmlWriteMode.WriteSchema); //将数据集写回到磁盘
            }
            catch
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Applies a JSON edit to the cached set for fc and returns "ok", or "1$" plus a message
        /// when a rename is refused. Changes stay in memory; SaveCacheConfigDataSet writes them.
        /// The same gates as SaveConfigDataSetToXML come first, but here a blocked caller gets "ok"
        /// with no edit applied at all.
        /// </summary>
        [AjaxMethod]
        /// <summary>
        /// 保存表格
        /// </summary>
        /// <param name="fc"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public static string SaveConfigToDataSet(string fc, string config)
        {
            //这里是很重要的，根据 config 重写配置
            //读取权限,保证测试选型结构不变.
            if (Const.Run.Equals(Const.RunType.Local) && !EaUser.Instance.UserID.ToString().Equals("999999")
                && !(System.Web.HttpContext.Current.Request.IsLocal && System.Web.HttpContext.Current.Request.Url.Authority.ToLower().StartsWith("localhost")))
            {
                return "ok";
            }
            //简单ip验证当前机器可以保存。
            if (Const.Run.Equals(Const.RunType.Remote) && !EaUser.Instance.UserID.ToString().Equals("999999")
                && Const.ClientIP != "192.168.1.112")
            {
                return "ok";
            }

            // Loads or creates the set through the cache, so the edits land in the set later calls
            // to Get return.
            DataSet ds = GetCacheConfigDataSet(fc);
            JavaScriptObject jsoAll = (JavaScriptObject)JavaScriptDeserializer.DeserializeFromJson(config, typeof(JavaScriptObject));
            //save pageset
            if (jsoAll.Contains("PageSet"))
            {

                JavaScriptObject pageSet = (JavaScriptObject)jsoAll["PageSet"];
                // Renaming example: fc "A" with PageSet FC "B" checks that B.xml does not exist,
                // moves A.xml to B.xml if present, caches the set under "B" and drops "A"; the key
                // loop below then writes "B" into the FC column.
                if (pageSet.Contains("FC") && pageSet["FC"].ToString() != fc)
                {
                    //当功能代码修改,需要创建新文件,文件命名为新的功能代码,原文件移除
                    if (!IsSafeFc(fc) || !IsSafeFc(pageSet["FC"].ToString()))
                    {
                        return "1$功能代码无效！";
                    }
                    string fcFilePath = System.Web.HttpContext.Current.Server.MapPath(dataPath + pageSet["FC"].ToString() + ".xml");
                    if (System.IO.File.Exists(fcFilePath))
                    {
                        return "1$功能代码已存在！";
                    }
                    //create new fc
                    string oldFilePath = System.Web.HttpContext.Current.Server.MapPath(dataPath + fc + ".xml");
                    System.IO.FileInfo fi = new FileInfo(oldFilePath);
                    if (fi.Exists)
                    {
                        // Only the existing file is moved; edits from this call reach B.xml only
                        // through a later save.
                        fi.MoveTo(fcFilePath); //move oldfc to fcfilepath
                    }

                    //存储数据集
                    Add(pageSet["FC"].ToString(), ds);
                    Remove(fc);
                }

                DataRow dr = ds.Tables[0].Rows[0];

                // Every key in PageSet must name a column of the first table; each value is
                // converted from its string form by DbOperator.GetFieldValue using the column's
                // type name.
                foreach (string key in pageSet.Keys)
                {
                    dr[key] = DbOperator.GetFieldValue(ds.Tables[0].Columns[key].DataType.Name, pageSet[key].ToString());
                }
            }
            //save columnset
            if (jsoAll.Contains("ColumnSet"))
            {
                // Each entry is matched by ID through Rows.Find, which needs a primary key on
                // table 1: a match with Remove is deleted, a match without it is overwritten key
                // by key, an unmatched entry becomes a new row, and an unmatched Remove is
                // ignored.
                JavaScriptArray jsaColumnSet = (JavaScriptArray)jsoAll["ColumnSet"];

                for (int n = 0, cn = (jsaColumnSet).Count; n < cn; n++)
                {
                    JavaScriptObject column = (JavaScriptObject)jsaColumnSet[n];
                    DataRow dr = ds.Tables[1].Rows.Find(column["ID"].ToString());
                    if (dr != null)
                    {
                        if (column.Contains("Remove"))
                        {
                            ds.Tables[1].Rows.Remove(dr);
                        }
                        else
                        {
                            foreach (string key in column.Keys)
                            {
                                dr[key] = DbOperator.GetFieldValue(ds.Tables[1].Columns[key].DataType.Name, column[key].ToString());
                            }
                        }
                    }
                    else
                    {
                        if (!column.Contains("Remove"))
                        {
                            dr = ds.Tables[1].NewRow();
                            foreach (string key in column.Keys)
                            {
                                dr[key] = DbOperator.GetFieldValue(ds.Tables[1].Columns[key].DataType.Name, column[key].ToString());
                            }
                            ds.Tables[1].Rows.Add(dr);
                        }
                    }
                }
                // Commits the pending row states so the set keeps no added, modified or deleted
                // markers.
                ds.Tables[1].AcceptChanges();

            }
            //save queryset
            if (jsoAll.Contains("QuerySet"))
            {
                // Same matching rules as ColumnSet, applied to table 2 by ID.
                JavaScriptArray jsaQuerySet = (JavaScriptArray)jsoAll["QuerySet"];

                for (int n = 0, cn = (jsaQuerySet).Count; n < cn; n++)
                {
                    JavaScriptObject query = (JavaScriptObject)jsaQuerySet[n];
                    DataRow dr = ds.Tables[2].Rows.Find(query["ID"].ToString());
                    if (dr != null)
                    {
                        if (query.Contains("Remove"))
                        {
                            ds.Tables[2].Rows.Remove(dr);
                        }
                        else
                        {
                            foreach (string key in query.Keys)
                            {
                                dr[key] = DbOperator.GetFieldValue(ds.Tables[2].Columns[key].DataType.Name, query[key].ToString());
                            }
                        }
                    }
                    else
                    {
                        if (!query.Contains("Remove"))
                        {
                            dr = ds.Tables[2].NewRow();
                            foreach (string key in query.Keys)
                            {
                                dr[key] = DbOperator.GetFieldValue(ds.Tables[2].Columns[key].DataType.Name, query[key].ToString());
                            }
                            ds.Tables[2].Rows.Add(dr);
                        }
                    }
                }
                ds.Tables[2].AcceptChanges();
            }
            //save EditSet
            if (jsoAll.Contains("EditSet"))
            {
                // Same matching rules as ColumnSet, applied to table 3 by ID.
                JavaScriptArray jsaEditSet = (JavaScriptArray)jsoAll["EditSet"];

                for (int n = 0, cn = (jsaEditSet).Count; n < cn; n++)
                {
                    JavaScriptObject edit = (JavaScriptObject)jsaEditSet[n];
                    DataRow dr = ds.Tables[3].Rows.Find(edit["ID"].ToString());
                    if (dr != null)
                    {
                        if (edit.Contains("Remove"))
                        {
                            ds.Tables[3].Rows.Remove(dr);
                        }
                        else
                        {
                            foreach (string key in edit.Keys)
                            {
                                dr[key] = DbOperator.GetFieldValue(ds.Tables[3].Columns[key].DataType.Name, edit[key].ToString());
                            }
                        }
                    }
                    else
                    {
                        if (!edit.Contains("Remove"))
                        {
                            dr = ds.Tables[3].NewRow();
                            foreach (string key in edit.Keys)
                            {
                                dr[key] = DbOperator.GetFieldValue(ds.Tables[3].Columns[key].DataType.Name, edit[key].ToString());
                            }
                            ds.Tables[3].Rows.Add(dr);
                        }

                    }
                }
                ds.Tables[3].AcceptChanges();
            }

            return "ok";
        }

        [AjaxMethod]
        /// <summary>
        /// 得到数据库连接字符
        /// </summary>
        /// <returns></returns>
        public static string GetConnectionStrings()
        {
            // Returns a JSON array of objects holding only the name of each connection string,
            // never the connection text.
            JavaScriptArray jsaStrings = new JavaScriptArray();
            foreach (System.Configuration.ConnectionStringSettings css in ConfigurationManager.ConnectionStrings)
            {
                // LocalSqlServer is the default entry ASP.NET inherits from machine-level
                // configuration, so it is left out of the list.
                if (css.Name.Equals("LocalSqlServer")) continue;
                else
                {
                    JavaScriptObject item = new JavaScriptObject();
                    item.Add("name", new JavaScriptString(css.Name));
                    jsaStrings.Add(item);
                }
            }
            return JavaScriptSerializer.Serialize(jsaStrings);
        }

        [AjaxMethod]
        //根据连接字符串及表名得到相关的字段名称
        public string GetFieldNameList(string connStr, string tableName)
        {
            string result = "";
            if (!string.IsNullOrEmpty(connStr))
            {
                // A name that matches a connection string is swapped for its connection text; any
                // other name is looked up as an app setting key. An empty connStr is passed to
                // DbBridge unchanged.
                if (ConfigurationManager.ConnectionStrings[connStr] == null) connStr = ConfigurationSettings.AppSettings[connStr];
                else connStr = ConfigurationManager.ConnectionStrings[connStr].ConnectionString;
            }
            DbOperator objDB = DbBridge.GetDbOperator(connStr);
            result = objDB.GetTableFieldList(tableName);
            objDB.Dispose();
            return result;
        }

        /// <summary>
        /// 得到注册信息
        /// </summary>
        /// <param name="fc"></param>
        /// <returns></returns>
        public static string GetRegisterInfo(string fc)
        {
           return "";
        }

        /// <summary>
        /// 验证本次时间
        /// </summary>
        /// <param name="fc"></param>
        /// <param name="cd">创建时间</param>
        /// <param name="dc">过期时间</param>
        private static void RomoteValidate(string fc, string cd, string dc, bool bLocal)
        {

        }

        /// <summary>
        /// 联网注册
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <returns></returns>
        public static bool OnlineRegister(string userName)
        {
            return true;
        }

        /// <summary>
        /// 通过输入码注册
        /// </summary>
        /// <param name="regCode"></param>
        /// <returns></returns>
        public static bool InputCodeRegister(string regCode)
        {
            // Reading the template, converting CreatedTime or decrypting the code can throw; the
            // empty catch turns every such failure into false.
            try
            {
                DataSet ds = new DataSet();
                string filePath = System.Web.HttpContext.Current.Server.MapPath(basePath + configPath + "config_model.xml");
                ds.ReadXml(filePath);
                string s1 = System.Convert.ToDateTime(ds.Tables[0].Rows[0]["CreatedTime"]).ToString("yyyy-MM-dd");
                string s2 = EncryptDecrypt.DecryptDES(regCode, DesKey);
                // A code counts only if it decrypts with DesKey to the template's CreatedTime
                // formatted yyyy-MM-dd; the code itself then replaces the Code column.
                if (s1.Equals(s2))
                {
                    ds.Tables[0].Rows[0]["Code"] = regCode;
                    ds.WriteXml(filePath, XmlWriteMode.WriteSchema); //将数据集写回到磁盘
                    IsValid = 1;
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// 创建签名用的验证码
        /// </summary>
        /// <returns></returns>
        public static string GetRegisterKey()
        {
            // Hands out the template's creation date, formatted yyyy-MM-dd and encrypted with
            // RegisterDesKey, or an empty string when that text does not pass StrLib.isDate.
            DataSet ds = new DataSet();
            string filePath = System.Web.HttpContext.Current.Server.MapPath(basePath + configPath + "config_model.xml");
            ds.ReadXml(filePath);
            string s1 = System.Convert.ToDateTime(ds.Tables[0].Rows[0]["CreatedTime"]).ToString("yyyy-MM-dd");
            if (QUALARA.Components.ClassLib.StrLib.isDate(s1))
            {
                return EncryptDecrypt.EncryptDES(s1, RegisterDesKey);
            }
            return "";
        }

        public GridDesign()
        {
        }

        /// <summary>
        /// True only for a non-null code with no character from Path.GetInvalidFileNameChars, so a
        /// code with a slash or backslash is rejected before MapPath.
        /// </summary>
        private static bool IsSafeFc(string fc)
        {
            return fc != null && fc.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;
        }
    }

    /// <summary>
    /// Selects the cache backend used by Get, Add, Remove and Clear: Context for the ASP.NET
    /// request cache, Static for the dictionary in this class.
    /// </summary>
    public enum CacheType
    {
        Static = 0,
        Context = 1
    }
}
