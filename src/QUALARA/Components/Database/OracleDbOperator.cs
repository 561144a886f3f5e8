/*
 * Wraps one Oracle connection and one reusable command object behind the DbOperator interface, and
 * opens the connection as soon as an instance is built. Each query or update method points the
 * shared command at the connection and attaches the open transaction when BeginTrans has set
 * m_InTransaction. It then runs the SQL and, in most methods, records a status or error text
 * through SetLastErrorMsg instead of throwing. The command, its parameter collection and the
 * transaction are instance state, so calls must run one after another. SQL text is built by
 * concatenating the caller's table, field and condition strings.
 */
using System;
using System.Data;
using System.Data.OracleClient;
using QUALARA.Components.Utility;
using System.Web;

namespace QUALARA.Components.Database
{
	/// <summary>
	/// An instance holds one connection, one command and at most one transaction, so two callers
	/// sharing an instance would overwrite each other's command text and parameters.
	/// </summary>
	public class OracleDbOperator:DbOperator
	{
		/// <summary>
		/// Set to null by Dispose, after which OpenDB returns false and the finalizer returns at
		/// once.
		/// </summary>
		private OracleConnection m_Conn; 
		private OracleTransaction m_Trans;
		/// <summary>
		/// Reused by every execution method; parameters added by GetBinaryCmd or the large-field
		/// updates stay attached until a later call clears the collection.
		/// </summary>
		public OracleCommand m_Cmd;

		/// <summary>
		/// A failed open is not thrown, only recorded through SetLastErrorMsg, so a caller must
		/// check the last error text or call OpenDB again to learn the state.
		/// </summary>
		public OracleDbOperator()
		{
            m_Conn = new OracleConnection(DbOperator.ConnectionString);
			m_Cmd = new OracleCommand(); 
            OpenDB();
		}

		public OracleDbOperator(string connectionString)
		{
			m_Conn = new OracleConnection(connectionString);
			m_Cmd = new OracleCommand(); 
			OpenDB();
		}

		/// <summary>
		/// Returns early when Dispose has already nulled the connection; otherwise it closes and
		/// disposes it.
		/// </summary>
		~OracleDbOperator()
		{
			if(m_Conn==null)
				return; 
			Dispose(true);
			GC.SuppressFinalize(this); 
		} 

		/// <summary>
		/// 释放数据库操作相关资源
		/// </summary>
		/// <param name="disposing">调用<paramref name="disposing"/>是否释放数据库操作相关资源</param>
		public override void Dispose(bool disposing)
		{
			// Any exception while closing is swallowed and only recorded; with disposing false
			// nothing is released.
			try
			{ 
				if (disposing)
				{
					// Release managed resources
					if (m_Conn !=null)
					{
						// The state is compared by its name, so only ConnectionState.Open leads to
						// Close; Dispose runs in every state.
						if (m_Conn.State.ToString().ToUpper()=="OPEN")
							m_Conn.Close();
						m_Conn.Dispose(); 
						m_Conn=null;
					}
				}
			}
			catch
			{
				SetLastErrorMsg("释放资源系统发生异常！");
			}
		}
 
		/// <summary>
		/// 连接数据库，如果连接已经是打开的直接返回true
		/// </summary>
		/// <returns>true or false</returns>
		public bool OpenDB()
		{ 
			// Returns true both when it opens the connection and when it was already open; only
			// the recorded message tells the two apart.
			if (m_Conn==null)
			{
				SetLastErrorMsg("数据库连接实例创建失败，建立数据库连接异常！");
				return false; 
			}

			// Any other state, such as Closed or Broken, leads to an Open attempt; a failure there
			// returns false with the exception text.
			if (m_Conn.State.ToString().ToUpper()!="OPEN")
			{ 
				try
				{ 
					m_Conn.Open(); 
					SetLastErrorMsg("数据库连接成功！");
					return true; 
				}
				catch(Exception ex)
				{
					SetLastErrorMsg("数据库连接出现异常，请检查连接设置是否正确！【异常代码】"+ex.ToString());
					return false; 
				}
			}		
            else 
			{
				SetLastErrorMsg("数据库已经建立连接！" );
				return true; 
			}
		}
 
		/// <summary>
		/// 启动事务
		/// </summary>
		/// <returns>true or false</returns>
		public override bool BeginTrans()
		{ 
			// A second BeginTrans while one is active is refused with false and leaves the last
			// message unchanged.
			if (m_InTransaction)
				return false;
			try
			{ 
				// The execution methods attach this transaction to m_Cmd only while
				// m_InTransaction is true.
				m_Trans = m_Conn.BeginTransaction();  
				m_InTransaction = true;
                SetLastErrorMsg("事务已启动！");
                return true;
			} 
			catch(Exception ex)
			{
				SetLastErrorMsg("启动事务出现异常！【异常代码】"+ex.ToString());
				return false;
			}
		}

		/// <summary>
		/// 提交事务
		/// </summary>
		/// <returns>true or false</returns>
		public override bool CommitTrans()
		{
			// Returns false without touching the database when no transaction was started.
			if (!m_InTransaction)
				return false;
			try
			{
				m_Trans.Commit(); 
				m_InTransaction = false;
				SetLastErrorMsg("事务已提交！");
				return true;
			}
			catch(Exception ex)
			{
				// On a commit failure it rolls back first, which clears m_InTransaction on
				// success; the commit error text then replaces the rollback message.
				RollTrans(); 
				SetLastErrorMsg("事务提交出现异常！【异常代码】" + ex.ToString());
				return false;
			}
		}

		/// <summary>
		/// 事务回滚
		/// </summary>
		/// <returns>true or false</returns>
		public override bool RollTrans()
		{
			if (!m_InTransaction)
				return false;
			try
			{
				m_Trans.Rollback();
				m_InTransaction = false;
				SetLastErrorMsg("事务已回滚！");
				return true;
			}
			catch(Exception ex)
			{
				SetLastErrorMsg("事务回滚出现异常！【异常代码】"+ex.ToString());
				return false;
			} 
		}

		/// <summary>
		/// ExecuteScalar
		/// </summary>
		/// <returns>return object</returns>
		public override object ExecuteScalar(string sql) 
		{
			m_Cmd.Connection = m_Conn; 
			m_Cmd.CommandText = sql; 
			if (m_InTransaction)
				m_Cmd.Transaction = m_Trans; 
			try
			{
				// Only OracleException is caught and turned into null; other exception types reach
				// the caller.
				return m_Cmd.ExecuteScalar(); 
			} 
			catch(OracleException ex)
			{ 
				SetLastErrorMsg("执行 SQL 命令系统出现异常！【异常代码】"+ex.ToString());
				return null;
			} 
		}

		/// <summary>
		/// ExecuteScalarForNotNull
		/// </summary>
		/// <returns>return string</returns>
		public override string ExecuteScalarForNotNull(string sql) 
		{
			m_Cmd.Connection = m_Conn; 
			m_Cmd.CommandText = sql; 
			if (m_InTransaction)
				m_Cmd.Transaction = m_Trans; 
			try
			{
                // Both no row (null) and a database NULL (DBNull, whose ToString is empty) come
                // back as an empty string.
                object o = m_Cmd.ExecuteScalar();
                if (o == null) o = string.Empty;
                return o.ToString();
			} 
			catch(OracleException ex)
			{ 
				SetLastErrorMsg("执行 SQL 命令系统出现异常！【异常代码】"+ex.ToString());
				return string.Empty;
			} 
		}

		/// <summary>
		/// ExecSqlCommand
		/// </summary>
		/// <returns>true or false</returns>
		public override bool ExecSqlCommand(string sql)
		{
			// An empty string counts as success without reaching the database or changing the
			// message; null is not matched here and goes on to the command.
			if (sql == "") return true;
			m_Cmd.Connection = m_Conn;
			m_Cmd.CommandText = sql; 
			if (m_InTransaction)
				m_Cmd.Transaction = m_Trans; 
			try
			{
				m_Cmd.ExecuteNonQuery();
				SetLastErrorMsg("执行 SQL 命令成功！");
				return true;
			}
			catch(OracleException ex)
			{ 
				SetLastErrorMsg("执行 SQL 命令系统出现异常！【异常代码】"+ex.ToString());
				return false;
			}
		}

		/// <summary>
		/// 执行指定的 SQL 命令，返回受影响的行数
 		/// </summary>
		/// <param name="sql">sql 命令</param>
		/// <returns>执行结果,失败时返回-1</returns>
		public override int ExecSqlCommandForAffectRow(string sql)
		{
			m_Cmd.Connection = m_Conn;
			m_Cmd.CommandText = sql; 
			if (m_InTransaction)
				m_Cmd.Transaction = m_Trans; 
			try
			{
				// Returns the affected-row count, so -1 is the failure signal for the caller.
				int rt = m_Cmd.ExecuteNonQuery();
				SetLastErrorMsg("执行 SQL 命令成功！");
				return rt;
			}
			catch(OracleException ex)
			{ 
				SetLastErrorMsg("执行 SQL 命令系统出现异常！【异常代码】"+ex.ToString());
				return -1;
			}
		}

		/// <summary>
		/// SQL 查询返回结果 DataSet
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		public override DataSet ExecSqlForDataSet(string sql)
		{
			m_Cmd.Connection = m_Conn;
			m_Cmd.CommandText = sql; 
			if (m_InTransaction)
				m_Cmd.Transaction = m_Trans; 
			try
			{
				DataSet RessultDs = new DataSet();
				OracleDataAdapter Oda = new OracleDataAdapter();
				Oda.SelectCommand = m_Cmd; 
				// Filling a DataSet with no table name creates a table named "Table".
				Oda.Fill(RessultDs);
				SetLastErrorMsg("执行 SQL 查询语句完毕！");
				return RessultDs;
			}
			catch (OracleException ex)
			{
				SetLastErrorMsg("执行 SQL 查询出现异常！【异常代码】"+ex.ToString());
				return null;
			} 
		}

		/// <summary>
		/// SQL 查询返回结果 DataTable
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		public override DataTable ExecSqlForTable(string sql)
		{
			m_Cmd.Connection = m_Conn;
			m_Cmd.CommandText = sql; 
			if (m_InTransaction)
				m_Cmd.Transaction = m_Trans; 
			try
			{
				DataTable RessultDt = new DataTable();
				OracleDataAdapter Oda = new OracleDataAdapter();
				Oda.SelectCommand = m_Cmd; 
				Oda.Fill(RessultDt);
				SetLastErrorMsg("执行 SQL 查询语句完毕！");
				return RessultDt;
			}
			catch (OracleException ex)
			{
				SetLastErrorMsg("执行 SQL 查询出现异常！【异常代码】"+ex.ToString());
				return null;
			}
		}

		/// <summary>
		/// SQL 查询返回结果 一个 DataRow，如果有多行输出则返回第一行；如果没有数据返回值为 null
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		public override DataRow ExecSqlForDataRow(string sql)
		{
			m_Cmd.Connection = m_Conn;
			m_Cmd.CommandText = sql; 
			if (m_InTransaction)
				m_Cmd.Transaction = m_Trans; 
			try
			{
				DataTable RessultDt = new DataTable();
				OracleDataAdapter Oda = new OracleDataAdapter();
				Oda.SelectCommand = m_Cmd; 
				Oda.Fill(RessultDt);
				SetLastErrorMsg("执行 SQL 查询语句完毕！");
				// The returned row still belongs to the filled table, so its columns follow the
				// query's columns.
				if (RessultDt.Rows.Count==0)
					return null;
				else
					return RessultDt.Rows[0];
			}
			catch (OracleException ex)
			{
				SetLastErrorMsg("执行 SQL 查询出现异常！【异常代码】"+ex.ToString());
				return null;
			}
		} 
 
		/// <summary>
		/// SQL 查询返回结果 DataReader
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		public OracleDataReader ExeSqlForReader(string sql)
		{
			m_Cmd.Connection = m_Conn;
			m_Cmd.CommandText = sql; 
			if (m_InTransaction)
				m_Cmd.Transaction = m_Trans; 
			try
			{
				// The open reader is handed to the caller, who owns it and has to close it.
				OracleDataReader dr = m_Cmd.ExecuteReader();
				SetLastErrorMsg("执行查询语句完毕！"); 
				return dr;
			}
			catch (OracleException ex)
			{ 
				SetLastErrorMsg("执行查询语句出现异常！【异常代码】"+ex.ToString());
				return null;
			} 
		}

		/// <summary>
		/// 执行
		/// </summary>
		/// <param name="commandText"></param>
		/// <returns></returns>
		public override int ExecCmd(string commandText)
		{
			m_Cmd.Connection = m_Conn;
			m_Cmd.CommandText =commandText;
             if(m_InTransaction)
                m_Cmd.Transaction=m_Trans;
			// Unlike ExecSqlCommand, nothing is caught here, so database errors propagate.
			return m_Cmd.ExecuteNonQuery(); 
		}

		/// <summary>
		/// 取得数据集
		/// </summary>
		/// <param name="TBName">表名</param>
		/// <param name="Keys">关键字段</param>
		/// <param name="commandText">SQL语句</param>
		/// <param name="Clear">是否清除数据</param>
		/// <param name="DS">数据集</param>
		/// <returns>返回结果</returns>
		public override int GetDS(string TBName,string Keys,string commandText,bool Clear,DataSet DS)
		{ 
			// Only text whose first six characters read SELECT in any case is accepted; for
			// example " select * from T" with a leading space returns -1, and null text throws.
			if (commandText.Length < 6 || commandText.Substring(0,6).ToUpper() != "SELECT")
			{ 
				return -1;
			} 

			// The adapter gets its own command, so parameters held on m_Cmd are not sent with this
			// query.
			OracleDataAdapter Adapter =new OracleDataAdapter(commandText,m_Conn);
			if (m_InTransaction)
				Adapter.SelectCommand.Transaction = m_Trans;
			try
			{
				if (Clear)
				{
					// With Clear false, Fill adds to an existing table of that name, and the
					// returned count then includes rows already present.
					DS.Tables.Clear();
				}
				Adapter.Fill(DS,TBName);
                DbOperator.FillKeys(Keys, DS.Tables[TBName]);
				return (DS.Tables[TBName].Rows.Count);
			} 
			finally
			{
				// There is no catch, so Fill errors reach the caller, but the adapter is disposed
				// either way.
				Adapter.Dispose();
			}
		}

		/// <summary>
		/// 取得二进制字段的参数
		/// </summary>
		/// <param name="FieldName">字段名</param>
		/// <param name="FieldValue">字段值</param>
		/// <returns>参数名</returns>
		public override string GetBinaryCmd(string FieldName,object FieldValue)
		{
			if (FieldName == null || FieldName == "")
				FieldName = CommonAPI.GetVariableName(3);
			OracleParameter pp = new OracleParameter("@" + FieldName,SqlDbType.Image);
			if (FieldValue is string)
			{
				pp.Value = HttpContext.Current.Cache["Cache_UF_" + HttpContext.Current.Request.ServerVariables["REMOTE_HOST"] + "_" + FieldName];
				if (pp.Value == null)
					pp.Value = DBNull.Value;
			}
			else
			{
				pp.Value = FieldValue;
			}
			// The parameter is added without clearing the collection, and the returned "@" name is
			// the placeholder the caller puts in the SQL text.
			m_Cmd.Parameters.Add(pp);
			return "@" + FieldName;
		}

		/// <summary>
		/// 取得插入语句
		/// </summary>
		/// <param name="Row">数据行</param>
		/// <returns>SQL语句</returns>
		public override string GetInsertCmd(DataRow Row)
		{
			string values = "";
			string fields = "";
			// Clearing first means the parameters present when the statement runs are the ones
			// added while this row's values are built.
			if (m_Cmd.Parameters != null)
			{
				m_Cmd.Parameters.Clear();
			}
			foreach (DataColumn col in Row.Table.Columns)
			{
				// Each column adds a leading comma that is stripped afterwards: columns ID and
				// NAME give ",ID,NAME", then "ID,NAME". A table with no columns yields an empty
				// string.
				fields = fields + "," + col.ColumnName;
				values = values + "," + GetFieldValueCmd(Row, col);
			}
			if (values != "")
			{
				fields = fields.Remove(0,1);
				values = values.Remove(0,1);
				values = "Insert Into " + Row.Table.TableName + " (" + fields + ") Values (" + values + ")";
			}
			return values;
		}

		/// <summary>
		/// 取得更新语句
		/// </summary>
		/// <param name="Row">数据行</param>
		/// <returns>SQL语句</returns>
		public override string GetUpdateCmd(DataRow Row)
		{
			string sets = "";
			if (m_Cmd.Parameters != null)
			{
				m_Cmd.Parameters.Clear();
			}
			foreach (DataColumn col in Row.Table.Columns)
			{
				// Every column, key columns included, goes into SET; the row is located by the
				// condition GetKeyWhere builds from it.
				sets = sets + "," + col.ColumnName + " = " + GetFieldValueCmd(Row, col);
			}
			if (sets != "")
			{
				sets = sets.Remove(0,1);
				sets = "Update " + Row.Table.TableName + " Set " + sets + " Where " + GetKeyWhere(Row);
			}
			return sets;
		}

		/// <summary>
		/// 取得删除语句
		/// </summary>
		/// <param name="TBName">表名</param>
		/// <param name="Row">数据行</param>
		/// <returns>SQL语句</returns>
		public override string GetDeleteCmd(string TBName,DataRow Row)
		{
			// The table name comes from TBName, not from Row.Table.TableName.
			return "Delete from " + TBName + " Where " + GetKeyWhere(Row);
		}

		/// <summary>
		/// 以二进制流更新表字段
		/// </summary>
		/// <param name="Image">二进制流</param>
		/// <param name="FieldName">Byte字段名</param>
		/// <param name="SqlWhere">表过滤条件　Where ...</param>
		/// <returns>是否成功</returns>
		public override bool UpdateBinanyField(byte[] Image,string TableName,string FieldName,string SqlWhere)
		{
			try
			{
				string p = ":" + FieldName;
				// An empty array writes a NULL literal and adds no parameter.
				if (Image.Length == 0) 
				{
					p = "NULL";
				} 
				else
				{ 
					if (m_Cmd.Parameters != null)
					{
						m_Cmd.Parameters.Clear();
					}
					OracleParameter pp = new OracleParameter(":" + FieldName,SqlDbType.Image); 
					pp.Value = Image;
					m_Cmd.Parameters.Add(pp);
				}
				m_Cmd.CommandText = "update " + TableName + " set " + FieldName + " = " + p + " where " + SqlWhere;
				m_Cmd.Connection = m_Conn;
				if (m_InTransaction)
					m_Cmd.Transaction = m_Trans; 
				// Only InvalidOperationException is caught; an OracleException from this update
				// reaches the caller, and so does a null Image.
				m_Cmd.ExecuteNonQuery();
				SetLastErrorMsg("数据库图片字段更新完毕！");
				return true;
			}
			catch(InvalidOperationException ex)
			{
				SetLastErrorMsg("图片更新操作出现异常，异常原因："+ex.ToString());
				return false; 
			}
		}

		/// <summary>
		/// Reads the one row whose key column equals keyValue, places the bytes in the DataRow, and
		/// lets the adapter write them with its explicit UPDATE, where :vPHOTO takes its value from
		/// the row's fieldName column. The adapter's commands are not given m_Trans.
		/// </summary>
		public bool UpdateBLOB(string tableName, string fieldName, byte[] content, string keyField, string keyValue)
		{
			try
			{
				OracleDataAdapter myCommand = new OracleDataAdapter("SELECT " + keyField + "," + fieldName + "  FROM " + tableName + " WHERE " + keyField + "=:vKEY", m_Conn);
                myCommand.SelectCommand.Parameters.Add(":vKEY", OracleType.VarChar).Value = keyValue;
                DataSet ds = new DataSet(tableName); 
                myCommand.UpdateCommand = new OracleCommand("UPDATE " + tableName + " SET " + fieldName + " = :vPHOTO WHERE " + keyField + "=:vKEY", m_Conn); 
                myCommand.UpdateCommand.Parameters.Add(":vPHOTO", OracleType.Blob, content.Length, fieldName); 
                myCommand.UpdateCommand.Parameters.Add(":vKEY", OracleType.VarChar).Value = keyValue;
                myCommand.MissingSchemaAction = MissingSchemaAction.AddWithKey; 
                myCommand.FillSchema(ds, SchemaType.Source, tableName); 
                myCommand.Fill(ds, tableName); 
                DataTable tb = ds.Tables[tableName]; 
                // The primary key is set to keyField explicitly so that Rows.Find(keyValue)
                // searches that column; when no row matches, Find returns null and the next line
                // throws.
                tb.PrimaryKey = new DataColumn[] { tb.Columns[keyField] }; 
                DataRow dr = tb.Rows.Find(keyValue); 
                dr.BeginEdit();
				// With empty content the row is left unchanged, so Update finds no modified row
				// and sends no UPDATE.
				if(content.Length != 0)
				{
					dr[fieldName] = content;
				}
                dr.EndEdit();
				myCommand.Update(ds, tableName);
				return true;
			}
			catch(Exception ex)
			{
				// Errors are rethrown instead of returning false, unlike the other update methods.
				throw ex;
			}
		}

		/// <summary>
		/// 以大字段存储超大字符串数据
		/// </summary>
		/// <param name="TableName"></param>
		/// <param name="FieldName"></param>
		/// <param name="FieldValue"></param>
		/// <param name="SqlWhere"></param>
		/// <returns></returns>
		public override bool UpdateLongField(string TableName,string FieldName,string FieldValue,string SqlWhere)
		{
			try
			{
                string p = ":" + FieldName;
				// An empty string writes a NULL literal; a null value throws, and the catch turns
				// that into false.
				if (FieldValue.Equals(string.Empty)) 
				{
					p = "NULL";
				} 
				else
				{ 
					if (m_Cmd.Parameters != null)
					{
						m_Cmd.Parameters.Clear();
					}
					OracleParameter pp = new OracleParameter(":" + FieldName,OracleType.Clob);
					pp.Value = FieldValue;
					m_Cmd.Parameters.Add(pp);
				}
				m_Cmd.CommandText = "update " + TableName + " set " + FieldName + " = " + p + " where " + SqlWhere;
				m_Cmd.Connection = m_Conn;
				if (m_InTransaction)
					m_Cmd.Transaction = m_Trans; 
				m_Cmd.ExecuteNonQuery();
				SetLastErrorMsg("数据库大字节字段更新完毕！");
				return true;
			}
			catch(Exception ex)
			{
				SetLastErrorMsg("大字节字段更新操作出现异常，异常原因："+ex.ToString());
				return false; 
			}
		}

		
		/// <summary>
		/// 执行带有大字节值的sql语句
		/// </summary>
		/// <param name="sql">标准格式的sql语句(插入)</param>
		/// <param name="FieldName">大字段名</param>
		/// <param name="FieldValue">字段值</param>
		/// <returns></returns>
		public override bool ExecInsertSqlByLongFiled(string sql,string FieldName,string FieldValue)
		{
			try
			{
				// The caller writes an "@" placeholder, e.g. "insert into T (ID, MEMO) values (1,
				// @MEMO)" with FieldName MEMO becomes ":MEMO", or "NULL" when the value is empty.
				sql = sql.Replace("@" + FieldName,":" + FieldName);
				if (FieldValue.Equals(string.Empty)) 
				{
					sql = sql.Replace(":"+FieldName,"NULL");
				} 
				else
				{
					if (m_Cmd.Parameters != null)
					{
						m_Cmd.Parameters.Clear();
					}
					OracleParameter pp = new OracleParameter(":" + FieldName,OracleType.Clob);
					pp.Value = FieldValue;
					m_Cmd.Parameters.Add(pp);
				}
				
				m_Cmd.CommandText = sql;
				m_Cmd.Connection = m_Conn;
				if (m_InTransaction)
					m_Cmd.Transaction = m_Trans; 
				m_Cmd.ExecuteNonQuery();
				SetLastErrorMsg("数据库大字节字段更新完毕！");
				return true;
			}
			catch(Exception ex)
			{
				SetLastErrorMsg("大字节字段更新操作出现异常，异常原因："+ex.ToString());
				return false; 
			}
		}

    

		/// <summary>
		/// 包装数据库的查询字符串
		/// </summary>
		/// <param name="tableName">查询对象</param>
		/// <param name="selectedFields">选定字段</param>
		/// <param name="keyField">关键字段</param>
		/// <param name="pageSize">每页数据大小</param>
		/// <param name="pageIndex">分页索引</param>
		/// <param name="sqlWhere">查询条件</param>
		/// <param name="orderBy">排序字符串</param>
		/// <param name="totalCount">结果总数</param>
		/// <returns>显示结果</returns>
		public override DataTable GetPagingDataTable(string tableName,string selectedFields,string keyField,int pageSize,int pageIndex,string sqlWhere,string orderBy,ref int totalCount)
		{ 
			string sqlStr=""; 
            // orderBy is given a leading space, e.g. "order by ID" becomes " order by ID"; null
            // becomes empty.
            if (sqlWhere != "") sqlWhere = " where " + sqlWhere;
            if (orderBy == null) orderBy = "";
            else orderBy = " " + orderBy;
            // A query passed as the table, such as "select a, b from t", becomes the inline view
            // "(select a, b from t) TBN" with line breaks turned into spaces, unless it already
            // starts with "(select".
            if (tableName.ToLower().IndexOf("select") != -1 && tableName.Trim().ToLower().IndexOf("(select") != 0)
                tableName = "(" + tableName.Replace("\r\n", " ") + ") TBN";
			// If the count query fails, ExecuteScalar returns null and Convert.ToInt32 turns it
			// into 0.
			totalCount = Convert.ToInt32(ExecuteScalar("select count(*) from " + tableName + sqlWhere)); 
			// A page size of 0 returns every matching row, ordered.
			if (pageSize==0) return ExecSqlForTable("select "+selectedFields+" from " + tableName +sqlWhere + orderBy);
			if(pageIndex==1)sqlStr="select * from (select " + selectedFields + " from " + tableName  + sqlWhere + orderBy + ") where rownum <= " + pageSize;
			else sqlStr = "select " + selectedFields + " from (select AR.*, rownum RN_ from (select * from " + tableName  + sqlWhere + orderBy + ") AR where rownum <= " + (pageIndex * pageSize) + ") where RN_ > " + ((pageIndex - 1) * pageSize); 
			return ExecSqlForTable(sqlStr);
		}
	} 
} 
