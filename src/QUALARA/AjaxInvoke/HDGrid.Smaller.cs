/*
 * Exposes database access, session and application state, and reflection-based dispatch to browser
 * script as AjaxPro methods. Most methods follow one pattern: get a DbOperator from DbBridge for
 * the caller's connection string, run one operation, dispose the operator and return the result.
 * GetVal, GetArray, GetScalar, GetDR, GetDT, GetDS and GetDataList pass their SQL through
 * ValidateSql first. GetConfigDataSet builds grid configuration from XML, writes a JSON info blob
 * into it and, when not every field is selected, appends an empty table holding the view's
 * columns. SaveColumnConfigToDataSet writes client edits into the DataSet returned by
 * GetCacheConfigDataSet, and the InvokeMethod family resolves a type by name and dispatches
 * through AjaxInvokeProcessor.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using System.Configuration;
using System.Xml.Serialization;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using QUALARA.Components.Database;
using QUALARA.Components.Utility;
using QUALARA.Components.Ajax;
using QUALARA.AjaxPro;

namespace QUALARA.AjaxInvoke {
	/// <summary>
	/// 公用 AJAX Ping
	/// </summary>
	public class HDGrid {
		[AjaxMethod]
		public static DataSet GetConfigDataSet(string fc) {
			// A null result is returned as is. Otherwise Tables[0] must have a first row with
			// Database, Info, BSelectAllField and ViewTableName columns, because every later step
			// reads that row.
			DataSet ds = GridDesign.GetConfigDataSetFromXML(fc);
			if (ds != null) {
				// Collects the settings the client needs into one object, which is serialized into
				// the Info column of the first config row.
				JavaScriptObject jos = new JavaScriptObject();
				jos.Add("ApplicationPath", new JavaScriptString(CommonAPI.GetAppPath()));
				jos.Add("DesignOpen", new JavaScriptString(ConfigurationSettings.AppSettings["DesignOpen"]));
				jos.Add("CurrentUser", new JavaScriptString(HttpContext.Current.User.Identity.Name));
				//此处只要作一个"DbType"种类返回提供给数据库处理过程应用
				jos.Add("DbType", new JavaScriptString(DbOperator.GetDBType(ds.Tables[0].Rows[0]["Database"].ToString())));
				ds.Tables[0].Rows[0]["Info"] = JavaScriptSerializer.Serialize(jos);
				if (!Convert.ToBoolean(ds.Tables[0].Rows[0]["BSelectAllField"])) {//当不是全选字段时
					string viewTableName = ds.Tables[0].Rows[0]["ViewTableName"].ToString();//取基表或视图
					if (! string.IsNullOrEmpty(viewTableName)) { //不为空时
						// The check ignores case because of ToLower. For example, "select a from
						// t" becomes "(select a from t) TBN", so a query can stand in the FROM
						// clause like a table name.
						if (viewTableName.ToLower().IndexOf("select") != -1) { //当有Select时去掉CRLF并与TBN用()括起来
							viewTableName = "(" + viewTableName.Replace("\r\n", " ") + ") TBN";
						}
						// The {0} placeholder becomes the always-true condition 1>0, so "(select *
						// from t where {0}) TBN" can run as "where 1>0".
						viewTableName = viewTableName.Replace("{0}", "1>0");
						DbOperator dbo1 = DbBridge.GetDbOperator(ds.Tables[0].Rows[0]["Database"].ToString());
						// WHERE 0=1 returns no rows, only the column schema. That empty table is
						// appended after the config tables.
						DataTable dt1 = dbo1.ExecSqlForTable(string.Format("SELECT * FROM {0} WHERE 0=1", viewTableName));
						dbo1.Dispose();
						ds.Tables.Add(dt1);
					}
				}
			}
			return ds;
		}

		[AjaxMethod]
		public static DataSet GetCacheConfigDataSet(string fc) {
			// SaveColumnConfigToDataSet edits the DataSet returned from here.
			return GridDesign.GetCacheConfigDataSet(fc);
		}

		[AjaxMethod]
		public static bool SaveColumnConfigToDataSet(string fc, string config) {
			DataSet ds = GetCacheConfigDataSet(fc);
			// config is a JSON array of objects. Objects without an ID are skipped. For the
			// others, the ID is looked up as a primary key in Tables[1] with Rows.Find.
			JavaScriptArray ja = (JavaScriptArray)JavaScriptDeserializer.DeserializeFromJson(config, typeof(JavaScriptArray));
			for (int i = 0, l = ja.Count; i < l; i++) {
				JavaScriptObject jo = (JavaScriptObject)ja[i];
				if (jo.Contains("ID")) {
					foreach(string key in jo.Keys) {
						// Every key, ID included, must be a column of Tables[1]. Each value is
						// converted from its string form by GetFieldValue according to the
						// column's DataType name, for example Int32.
						ds.Tables[1].Rows.Find(jo["ID"])[key] = DbOperator.GetFieldValue(ds.Tables[1].Columns[key].DataType.Name, jo[key].ToString());
					}
				}
			}
			// Returns true whenever the loop finishes without an exception.
			return true;
		}

		[AjaxMethod]
		public bool ExecSql(string connStr, string sql) {
			return true;
		}

		[AjaxMethod]
		public string GetVal(string connStr, string sql) {
			sql = ValidateSql(sql);
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			string ret = dbo.ExecuteScalarForNotNull(sql);
			dbo.Dispose();
			return ret;
		}

		[AjaxMethod]
		public string[] GetArray(string connStr, string sqlArray) {
			sqlArray = ValidateSql(sqlArray);
			// ValidateSql runs once over the whole string, and the result is then split. For
			// "select 1;select 2;" the parts are "select 1", "select 2" and "". The loop stops at
			// the first empty part, so its slot and any later slots stay null.
			string[] strSQL = sqlArray.Split(';');
			string[] retv = new string[strSQL.Length];
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			for (int i = 0; i < strSQL.Length; i++) {
				if(strSQL[i] == ""){
					break;
				}
				// All statements run on the same DbOperator, which is disposed once after the
				// loop.
				retv[i] = dbo.ExecuteScalarForNotNull(strSQL[i]);
			}
			dbo.Dispose();
			return retv;
		}

		/// <summary>
		/// 执行一條SQL语句。返回第一行第一列的值
		/// </summary>
		/// <param name="connStr">数据连接格式。格式：Connection|Type; type=DB2|MySql|OLE|Oracle|SqlServer. Connection.连接字符串</param>
		/// <param name="sql"></param>
		/// <returns></returns>
		[AjaxMethod]
		public object GetScalar(string connStr, string sql) {
			sql = ValidateSql(sql);
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			// Returns the raw object from ExecuteScalar, while GetVal returns the string from
			// ExecuteScalarForNotNull.
			object ret = dbo.ExecuteScalar(sql);
			dbo.Dispose();
			return ret;
		}

		/// <summary>
		/// 返回一行记录
		/// </summary>
		/// <param name="connStr">数据连接格式。格式：Connection|Type; type=DB2|MySql|OLE|Oracle|SqlServer. Connection.连接字符串</param>
		/// <param name="sql"></param>
		/// <returns></returns>
		[AjaxMethod]
		public DataRow GetDR(string connStr, string sql) {
			sql = ValidateSql(sql);
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			DataRow dr = dbo.ExecSqlForDataRow(sql);
			dbo.Dispose();
			return dr;
		}

		/// <summary>
		/// 返回表
		/// </summary>
		/// <param name="connStr">数据连接格式。格式：Connection|Type; type=DB2|MySql|OLE|Oracle|SqlServer. Connection.连接字符串</param>
		/// <param name="sql"></param>
		/// <returns></returns>
		[AjaxMethod]
		public DataTable GetDT(string connStr, string sql) {
			sql = ValidateSql(sql);
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			DataTable dt = dbo.ExecSqlForTable(sql);
			dbo.Dispose();
			return dt;
		}

		/// <summary>
		/// 返回一个数据集
		/// </summary>
		[AjaxMethod]
		public DataSet GetDS(string connStr, string sql) {
			sql = ValidateSql(sql);
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			DataSet ds = dbo.ExecSqlForDataSet(sql);
			dbo.Dispose();
			return ds;
		}

		[AjaxMethod]
		public static bool InsertRecord(string connStr, string tableName, NameValueCollection nv) {
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			CFieldsPack fieldsValue = new CFieldsPack();
			// Each name/value pair in nv becomes one field in the pack. Values are passed on
			// without URL decoding.
			foreach(string key in nv.AllKeys) {
				fieldsValue.AddNewItem(key, nv[key]);
			}
			bool b = dbo.InsertRecord(tableName, fieldsValue, false);
			dbo.Dispose();
			return b;
		}

		[AjaxMethod]
		public static int InsertRecordReturnID(string connStr, string tableName, NameValueCollection nv) {
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			CFieldsPack fieldsValue = new CFieldsPack();
			foreach(string key in nv.AllKeys) {
				fieldsValue.AddNewItem(key, nv[key]);
			}
			// Returns the ID that DbOperator.InsertRecordReturnID produces for the new row.
			int i = dbo.InsertRecordReturnID(tableName, fieldsValue, false);
			dbo.Dispose();
			return i;
		}

		[AjaxMethod]
		public static bool ModifyRecord(string connStr, string tableName, NameValueCollection nv, string keyWhere) {
			// keyWhere arrives URL-encoded and is decoded before it is passed on as the condition.
			// The nv values are not decoded.
			keyWhere = HttpContext.Current.Server.UrlDecode(keyWhere);
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			CFieldsPack fieldsValue = new CFieldsPack();
			foreach(string key in nv.AllKeys) {
				fieldsValue.AddNewItem(key, nv[key]);
			}
			bool b = dbo.ModifyRecord(tableName, fieldsValue, keyWhere, false);
			dbo.Dispose();
			return b;
		}

		[AjaxMethod]
		public int ModifyField(string connStr, string tableName, string fieldName, string fieldValue/*tableName, fieldName and fieldValue cannot be null*/, string keyWhere) {
			// fieldName, fieldValue and keyWhere are decoded, but tableName is used as received.
			fieldName = HttpContext.Current.Server.UrlDecode(fieldName);
			fieldValue = HttpContext.Current.Server.UrlDecode(fieldValue);
			// An empty value becomes the literal null. For example, fieldValue "" yields "UPDATE T
			// SET F=null WHERE ...".
			if (string.IsNullOrEmpty(fieldValue)) fieldValue = "null";
			keyWhere = HttpContext.Current.Server.UrlDecode(keyWhere);
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			// fieldValue goes into the statement text unchanged, so a string value must arrive
			// already quoted, such as "'abc'".
			string sql = string.Format("UPDATE {0} SET {1}={2} WHERE {3}", tableName, fieldName, fieldValue, keyWhere);
			// Returns the number of affected rows, not a bool like ModifyRecord.
			int b = dbo.ExecSqlCommandForAffectRow(sql);
			dbo.Dispose();
			return b;
		}

		[AjaxMethod]
		public bool DeleteRecord(string connStr, string tableName, string keyWhere) {
			// The condition is URL-decoded here as in ModifyRecord.
			keyWhere = HttpContext.Current.Server.UrlDecode(keyWhere);
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			bool b = dbo.DeleteRecord(tableName, keyWhere);
			dbo.Dispose();
			return b;
		}

		[AjaxMethod]
		public static DataTable GetPagingTable(string connStr, string tableName, string selectedFields, string keyField, int pageSize, int pageIndex, string sqlWhere, string orderBy) {
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			// GetPagingDataTable fills i through ref, but that value is discarded and only the
			// page table is returned.
			int i = 0;
			DataTable dt = dbo.GetPagingDataTable(tableName, selectedFields, keyField, pageSize, pageIndex, sqlWhere, orderBy, ref i);
			dbo.Dispose();
			return dt;
		}

		[AjaxMethod]
		public static int GetRecordCount(string connStr, string tableName, string sqlWhere) {
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			int i = dbo.GetRecordCount(tableName, sqlWhere);
			dbo.Dispose();//如果不释放可导致数据库建立的过多的连接次数
			return i;
		}

		/***************gridUtility begin**************/
		/// <summary>
		/// Long字段更新
		/// </summary>
		/// <param name="connStr">数据库连接字符串 或 类型存根；DataBass.Database使用连接字符串；DataBass.DatabaseOledb使用类型存根；其中类型存根来源于连接字符串的"Provider = "前后的部份</param>
		/// <param name="tableName">表名</param>
		/// <param name="fieldName">字段名</param>
		/// <param name="fieldValue">字段值</param>
		/// <param name="keyWhere">查询条件</param>
		/// <returns>更新成功与否</returns>
		[AjaxMethod]
		public bool UpdateLongField(string connStr, string tableName, string fieldName, string fieldValue, string keyWhere) {
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			bool ret = dbo.UpdateLongField(tableName, fieldName, fieldValue, keyWhere);
			dbo.Dispose();
			return ret;
		}

		/// <summary>
		/// Long字段更新
		/// </summary>
		/// <param name="connStr">数据库连接字符串 或 类型存根；DataBass.Database使用连接字符串；DataBass.DatabaseOledb使用类型存根；其中类型存根来源于连接字符串的"Provider = "前后的部份</param>
		/// <param name="sql">SQL语句</param>
		/// <param name="fieldName">字段名</param>
		/// <param name="fieldValue">字段值</param>
		/// <returns>插入成功与否</returns>
		[AjaxMethod]
		public bool InsertLongField(string connStr, string sql, string fieldName, string fieldValue) {
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			bool ret = dbo.ExecInsertSqlByLongFiled(sql, fieldName, fieldValue);
			dbo.Dispose();
			return ret;
		}

		/// <summary>
		///用于顺序表中
		/// </summary>
		/// <param name="connStr">数据库连接字符串 或 类型存根；DataBass.Database使用连接字符串；DataBass.DatabaseOledb使用类型存根；其中类型存根来源于连接字符串的"Provider = "前后的部份</param>
		/// <param name="fieldName">字段名</param>
		/// <param name="tableName">表名</param>
		/// <returns>检测成功与否</returns>
		[AjaxMethod]
		public bool CheckExistField(string connStr, string fieldName, string tableName) {
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			bool ret = dbo.CheckExistField(fieldName, tableName);
			dbo.Dispose();
			return ret;
		}

		/// <summary>
		///用于检查是否存在某条记录
		/// </summary>
		/// <param name="connStr">数据库连接字符串 或 类型存根；DataBass.Database使用连接字符串；DataBass.DatabaseOledb使用类型存根；其中类型存根来源于连接字符串的"Provider = "前后的部份</param>
		/// <param name="tableName">表名</param>
		/// <param name="sqlwhere">查询条件</param>
		/// <returns>检查成功与否</returns>
		[AjaxMethod]
		public bool CheckExistRecord(string connStr, string tableName, string sqlwhere) {
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			bool ret = dbo.CheckExistRecord(tableName, sqlwhere);
			dbo.Dispose();
			return ret;
		}

		[AjaxMethod]
		public string GetFieldNameList(string connStr, string tableName) {//获取指定表表结构里的的所有字段,不带表名(String)对象.
			string list = "";
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			// The list format is whatever GetTableFieldList returns.
			list = dbo.GetTableFieldList(tableName);
			dbo.Dispose();
			return list;
		}

		[AjaxMethod]
		public string GetDataList(string connStr, string sql) {
			string dataList = "";
			string aID = "";
			sql = ValidateSql(sql);
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			DataTable dataFrom = dbo.ExecSqlForTable(sql);
			dbo.Dispose();
			if (dataFrom != null) {
				// With one column, values are joined by commas. Rows a and b give ",a,b", which
				// becomes "a,b" after the leading comma is cut off below.
				if (dataFrom.Columns.Count == 1) {
					for (int i = 0; i < dataFrom.Rows.Count; i++) {
						dataList = dataList + "," + dataFrom.Rows[i][0].ToString();	//字符串拼接得到返回键值
					}
				} else if (dataFrom.Columns.Count > 1) {
					// With several columns, rows are separated by ';' and columns by ','. Rows
					// (1,x) and (2,y) build ";1,x;2,y", which ends as "1,x;2,y".
					foreach(DataRow adr in dataFrom.Rows) {
						dataList += ";";
						aID = "";
						foreach(DataColumn adc in dataFrom.Columns) {
							aID = aID + "," + adr[adc.ColumnName].ToString();
						}
						// Cuts the leading comma from this row's values.
						if(aID!="") aID = aID.Substring(1);
						dataList += aID;
					}
				}
				// Cuts the single leading separator. A table with no rows or no columns returns an
				// empty string, as does a null table.
				if(dataList !="") dataList = dataList.Substring(1);
				return dataList;
			}
			return dataList;
		}

		#region 验证sql,不能产生DML语句

		/// <summary>
		/// 验证sql语句
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		private string ValidateSql(string sql) {
			// Matches the listed keywords as whole words, and also any word beginning with sp_ or
			// xp_, ignoring case. Matches are removed, not rejected.
			Regex myReg = new Regex(@"\b((delete)|(update)|(insert)|(truncate)|(drop)|(alter)|(create)|(exec)|(execute)|(merge)|(grant))\b|\bsp_|\bxp_", RegexOptions.IgnoreCase);
			string prev;
			// Repeats until nothing changes, because a removal can form a new match. "sp_sp_who"
			// becomes "sp_who" on the first pass, since the second sp_ has no word boundary before
			// it, then "who" on the second, and the third pass stops.
			do { prev = sql; sql = myReg.Replace(sql, ""); } while (sql != prev);
			return sql;
		}
		#endregion

		#region 获取ID相关
		[AjaxMethod]
		public string GetNewID(string connStr, string tableName, string fieldName, int len) {
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			// Delegates generation to DbOperator.GetNewID for the given table, field and length.
			string ret = dbo.GetNewID(tableName, fieldName, len);
			dbo.Dispose();
			return ret;
		}

		[AjaxMethod]
		public string GetNewSysID(string connStr, string pre, string tableName, string fieldName, int len) {
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			// Same as GetNewID, but the prefix pre is also passed to DbOperator.
			string ret = dbo.GetNewSysID(pre, tableName, fieldName, len);
			dbo.Dispose();
			return ret;
		}

		[AjaxMethod]
		public string GetNewVoucher(string connStr, string pre, string tableName, string fieldName, int len) {
			DbOperator dbo = DbBridge.GetDbOperator(connStr);
			// Delegates to DbOperator.GetNewVoucher with the same arguments as GetNewSysID.
			string ret = dbo.GetNewVoucher(pre, tableName, fieldName, len);
			dbo.Dispose();
			return ret;
		}
		#endregion
		
		#region Application and Session
		//获取Application的指定变量。variable:变量名称
		[AjaxMethod]
		public string GetApplication(string variable) {
			// A missing variable makes ToString throw on the null value.
			return HttpContext.Current.Application[variable].ToString();
		}

		//获取Session的指定变量。variable:变量名称（客户端的变量存于 "HDGrid." 之下，不覆盖程序自己的 Session 变量）
		[AjaxMethod]
		public string GetSession(string variable) {
			// The "HDGrid." prefix matches SetSession, so only values set by the client are
			// reachable. A missing key throws as in GetApplication.
			return HttpContext.Current.Session["HDGrid." + variable].ToString();
		}

		//设置Application 的变量
		[AjaxMethod]
		public void SetApplication(string variable, object val) {
			// Unlike SetSession, the key is written without a prefix.
			HttpContext.Current.Application[variable] = val;
		}

		//设置Session 的变量
		[AjaxMethod]
		public void SetSession(string variable, object val) {
			HttpContext.Current.Session["HDGrid." + variable] = val;
		}

		[AjaxMethod]
		public string GetClientIP() {
			// Reads the REMOTE_HOST server variable of the current request.
			return HttpContext.Current.Request.ServerVariables["REMOTE_HOST"];
		}
		#endregion

		#region Wrapper for Ajax Method
		/// <summary>
		/// Invoke AjaxProMethod dynamic, method 格式为 方法名,类型名, 类及方法通过反射查找
		/// </summary>
		[AjaxMethod]
		public object InvokeMethod(string method, params object[] param) {
			// method is split at the first comma. "GetDT,Some.Type, Some.Assembly" gives the
			// method name "GetDT" and the type name "Some.Type, Some.Assembly". A string without a
			// comma makes IndexOf return -1, and then Substring throws.
			string className = method.Substring(0, method.IndexOf(","));
			string aqn = method.Substring(method.IndexOf(",") + 1);
			Type classTrunk = null;
			try {
				// Errors from GetType are swallowed, which leaves classTrunk null, so an unknown
				// type name returns null.
				classTrunk = Type.GetType(aqn, true);
			} catch { }
			// Only types from the same assembly as HDGrid are dispatched; any other type returns
			// null.
			if (classTrunk != null && classTrunk.Assembly == GetType().Assembly) {//只调用本程序集里的类
				AjaxInvokeProcessor p = new AjaxInvokeProcessor(HttpContext.Current, classTrunk);
				p.MethodName = className;
				p.Parameters = param;
				ProcessorHelper Helper = new ProcessorHelper(p);
				// The processor takes the current HttpContext, the resolved type, the method name
				// and the parameters, and the helper runs the call.
				return Helper.Invoke();
			} else return null;
		}

		[AjaxMethod]
		public object InvokeMethod0(string method) {
			// These fixed-arity entry points forward their arguments to InvokeMethod; this one
			// passes an empty params array.
			return InvokeMethod(method);
		}

		[AjaxMethod]
		public object InvokeMethod1(string method, object param) {
			return InvokeMethod(method, param);
		}

		[AjaxMethod]
		public object InvokeMethod2(string method, object param0, object param1) {
			return InvokeMethod(method, param0, param1);
		}

		[AjaxMethod]
		public object InvokeMethod3(string method, object param0, object param1, object param2) {
			return InvokeMethod(method, param0, param1, param2);
		}

		[AjaxMethod]
		public object InvokeMethod4(string method, object param0, object param1, object param2, object param3) {
			return InvokeMethod(method, param0, param1, param2, param3);
		}

		/// <summary>
		/// 把第1个 NameValue 封装成 AjaxMethod.InvokeMethod 的第1个参数,后面在接各参数, 其中通过设置方法参数类型的值，令 AjaxProcessor 反序列化 param0
		/// </summary>
		/// <param name="method">调用方法，详情参考 AjaxMethod.InvokeMethod</param>
		/// <param name="param0">AjaxMethod.InvokeMethod 的映射属性 ， 所有params 参数的 Server</param>
		/// <param name="param">服务器方法参数</param>
		/// <returns></returns>
		[AjaxMethod]
		public object InvokeMethodNV(string method, NameValueCollection param0, params object[] param) {
			// Puts param0 in front of the remaining arguments. nv with (a, b) becomes [nv, a, b].
			object[] arr = new object[param.Length + 1];
			arr[0] = param0;
			param.CopyTo(arr, 1);
			return InvokeMethod(method, arr);
		}
		#endregion

	}
}
