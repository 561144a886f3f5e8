/*
 * Implements DbOperator for SQL Server through SqlClient, with one connection opened when the
 * object is built, one shared SqlCommand and at most one transaction at a time. Almost every
 * execute method follows the same steps: point m_Cmd at m_Conn, set its text, attach m_Trans while
 * m_InTransaction is set, run it, and report failure through a sentinel return value (null, false,
 * -1, -2 or an empty string) plus a message passed to SetLastErrorMsg instead of throwing. Because
 * m_Cmd is reused, methods that change its parameters or CommandType reset them afterwards. The
 * command builders leave parameters on m_Cmd for the next call that does not clear them.
 * Transactions run BeginTrans, then CommitTrans or RollTrans.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using QUALARA.Components.Utility;

namespace QUALARA.Components.Database
{
    /// <summary>
    /// Each instance owns one open connection and one command object, so calls made through the
    /// same instance at the same time would share and overwrite the same command state.
    /// </summary>
    public class SqlDbOperator : DbOperator
    {
        #region  成员变量
        /// <summary>
        /// Owned by this instance. Dispose(true) closes it, disposes it and sets it to null.
        /// </summary>
        private SqlConnection m_Conn = null;             //SqlConnection对象
        /// <summary>
        /// Only attached to commands while m_InTransaction is true, so a finished transaction still
        /// held here has no effect.
        /// </summary>
        private SqlTransaction m_Trans = null;           //SqlTransaction对象
        /// <summary>
        /// Reused by most calls. Its Parameters, CommandText, Transaction and CommandType stay in
        /// place between calls unless a method resets them.
        /// </summary>
        public  SqlCommand m_Cmd;               //SqlCommand对象
        #endregion

        #region  构造函数
        /// <summary>
        /// Uses the inherited ConnectionString and opens at once. A failed open does not throw; it
        /// leaves a message and a closed connection, so check DBActive. A malformed connection
        /// string throws from the SqlConnection constructor, because that call is outside OpenDB's
        /// try.
        /// </summary>
        public SqlDbOperator()
        {
            m_Conn = new SqlConnection(ConnectionString);
            m_Cmd = new SqlCommand();
            OpenDB();
        }

        /// <summary>
        /// Same as the default constructor, but with the caller's connection string.
        /// </summary>
        public SqlDbOperator(string connectionString)
        {
            m_Conn = new SqlConnection(connectionString);
            m_Cmd = new SqlCommand();
            OpenDB();
        }
        #endregion

        #region  析构函数
        /// <summary>
        /// Does nothing when Dispose has already set m_Conn to null. Otherwise it closes and
        /// disposes the connection from the finalizer thread.
        /// </summary>
        ~SqlDbOperator()
        {
            if (m_Conn == null) return;

            Dispose(true);

            GC.SuppressFinalize(this);
        }
        #endregion

        #region  创建数据库连接
        /// <summary>
        /// Only Closed and Broken count as inactive. Every other ConnectionState value reports
        /// true.
        /// </summary>
        public override bool DBActive()
        {
            if (m_Conn.State == ConnectionState.Closed || m_Conn.State == ConnectionState.Broken)
                return false;

            return true;
        }
        #endregion

        #region  显示释放资源
        /// <summary>
        /// Does nothing when disposing is false. After the first real call m_Conn is null, so a
        /// second call skips the body. m_Trans and m_Cmd are not touched, and any exception is
        /// swallowed and only recorded as a message.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            try
            {
                if (!disposing) return;

                if (m_Conn != null)
                {
                    // Compares the enum's name in upper case, so only ConnectionState.Open leads
                    // to Close before the connection is disposed.
                    if (m_Conn.State.ToString().ToUpper() == "OPEN")
                        m_Conn.Close();

                    m_Conn.Dispose();
                    m_Conn = null;
                }
            }
            catch
            {
                SetLastErrorMsg("释放资源系统发生异常！");
            }
        }
        #endregion

        #region  启动数据库
        /// <summary>
        /// Returns true when the connection was already open or opens now. It returns false when
        /// m_Conn is null or Open throws. Every branch overwrites the last message, including the
        /// success branches.
        /// </summary>
        public bool OpenDB()
        {
            if (m_Conn == null)
            {
                SetLastErrorMsg("数据库连接实例创建失败，建立数据库连接异常！");
                return false;
            }

            // Any state other than Open, Broken included, leads to an Open attempt. If that
            // throws, the catch turns it into false.
            if (m_Conn.State.ToString().ToUpper() != "OPEN")
            {
                try
                {
                    m_Conn.Open();
                    SetLastErrorMsg("数据库连接成功！");
                    return true;
                }
                catch (Exception ex)
                {
                    SetLastErrorMsg("数据库连接出现异常，请检查连接设置是否正确！【异常代码】" + ex.ToString());
                    return false;
                }
            }
            else
            {
                SetLastErrorMsg("数据库已经建立连接！");
                return true;
            }
        }
        #endregion

        #region  数据库事务处理常规方式
        /// <summary>
        /// Transactions do not nest: a second call returns false and sets no message. After
        /// success, every command method attaches m_Trans until CommitTrans or RollTrans clears the
        /// flag. If the connection is not open, BeginTransaction throws and the method returns
        /// false.
        /// </summary>
        public override bool BeginTrans()
        {
            if (m_InTransaction)
                return false;

            try
            {
                m_Trans = m_Conn.BeginTransaction();
                m_InTransaction = true;
                SetLastErrorMsg("事务已启动！");
                return true;
            }
            catch (Exception ex)
            {
                SetLastErrorMsg("启动事务出现异常！【异常代码】" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns false when no transaction is active. A failed commit is rolled back, and then
        /// the commit error message is recorded, so it replaces anything RollTrans wrote.
        /// </summary>
        public override bool CommitTrans()
        {
            if (!m_InTransaction)
                return false;

            try
            {
                m_Trans.Commit();
                m_InTransaction = false;
                SetLastErrorMsg("事务已提交！");
                return true;
            }
            catch (Exception ex)
            {
                // This works because m_InTransaction is still true here: the flag is only cleared
                // after a successful Commit, and otherwise RollTrans would return at once.
                RollTrans();
                SetLastErrorMsg("事务提交出现异常！【异常代码】" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Unlike CommitTrans, success records no message. If Rollback throws, m_InTransaction
        /// stays true, so BeginTrans keeps refusing and later commands still attach m_Trans.
        /// </summary>
        public override bool RollTrans()
        {
            if (!m_InTransaction)
                return false;

            try
            {
                m_Trans.Rollback();
                m_InTransaction = false;
                return true;
            }
            catch (Exception ex)
            {
                SetLastErrorMsg("事务回滚出现异常！【异常代码】" + ex.ToString());
                return false;
            }
        }
        #endregion

        #region  定义SQL命令串执行接口
        /// <summary>
        /// Returns the first column of the first row, or null when there is no row or a
        /// SqlException occurs. A SQL NULL value comes back as DBNull. Parameters left on m_Cmd by
        /// GetBinaryCmd or GetInsertCmd are sent along, because this overload does not clear them.
        /// Exceptions other than SqlException, such as those raised on a closed connection, reach
        /// the caller.
        /// </summary>
        public override object ExecuteScalar(string sql)
        {
            m_Cmd.Connection = m_Conn;
            m_Cmd.CommandText = sql;
            if (m_InTransaction) m_Cmd.Transaction = m_Trans;

            try
            {
                return m_Cmd.ExecuteScalar();
            }
            catch (SqlException ex)
            {
                SetLastErrorMsg("执行 SQL 命令系统出现异常！【异常代码】" + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// An empty sql returns a boxed true, not null, without running anything. Every non-null
        /// array entry must be a SqlParameter: the cast throws InvalidCastException before the try,
        /// while null entries are skipped.
        /// </summary>
        public override object ExecuteScalar(string sql, object[] parameters)
        {
            if (sql == "") return true;

            ///$$生成该条SQL命令串 $$///
            m_Cmd.Parameters.Clear();
            if (parameters != null)
            {
                foreach (object par in parameters)
                {
                    SqlParameter p = (SqlParameter)par;
                    if (p != null)
                    {
                        // Changes the caller's parameter object: an input value that is null or
                        // prints as an empty string is sent as SQL NULL. For example, "" becomes
                        // DBNull, while 0 prints as "0" and is kept.
                        if ((p.Direction == ParameterDirection.InputOutput || p.Direction == ParameterDirection.Input) &&
                            (p.Value == null || string.IsNullOrEmpty(p.Value.ToString())))
                        {
                            p.Value = DBNull.Value;
                        }
                        // A SqlParameter can belong to only one command's collection at a time.
                        // That is why the finally block below clears the collection, so the caller
                        // can reuse the same objects.
                        m_Cmd.Parameters.Add(p);
                    }
                }
            }
            ///$$--------------------------$$///

            m_Cmd.Connection = m_Conn;
            m_Cmd.CommandText = sql;
            if (m_InTransaction) m_Cmd.Transaction = m_Trans;
            try
            {
                return m_Cmd.ExecuteScalar();
            }
            catch (SqlException ex)
            {
                SetLastErrorMsg("执行 SQL 命令系统出现异常！【异常代码】" + ex.ToString());
                return null;
            }
            finally
            {
                // Detaches the caller's parameters even on failure, so they do not go out with the
                // next call that does not clear them. Output values stay readable on the caller's
                // objects.
                m_Cmd.Parameters.Clear();
            }
        }

        /// <summary>
        /// Returns "" in three cases that look the same to the caller: no row (ExecuteScalar gives
        /// null), a NULL value (DBNull prints as ""), and a SqlException.
        /// </summary>
        public override string ExecuteScalarForNotNull(string sql)
        {
            m_Cmd.Connection = m_Conn;
            m_Cmd.CommandText = sql;
            if (m_InTransaction) m_Cmd.Transaction = m_Trans;
            try
            {
                object o = m_Cmd.ExecuteScalar();
                if (o == null) o = string.Empty;
                return o.ToString();
            }
            catch (SqlException ex)
            {
                SetLastErrorMsg("执行 SQL 命令系统出现异常！【异常代码】" + ex.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// An empty sql counts as success and runs nothing. Parameters already on m_Cmd are sent
        /// with the statement.
        /// </summary>
        public override bool ExecSqlCommand(string sql)
        {
            if (sql == "") return true;

            m_Cmd.Connection = m_Conn;
            m_Cmd.CommandText = sql;
            if (m_InTransaction) m_Cmd.Transaction = m_Trans;

            try
            {
                m_Cmd.ExecuteNonQuery();
                SetLastErrorMsg("执行 SQL 命令成功！");
                return true;
            }
            catch (SqlException ex)
            {
                SetLastErrorMsg("执行 SQL 命令系统出现异常！【异常代码】" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Binds parameters exactly as the scalar overload does and clears them afterwards. The
        /// difference is that it returns true or false instead of a value, and an empty sql returns
        /// true.
        /// </summary>
        public override bool ExecSqlCommand(string sql, object[] parameters)
        {
            if (sql == "") return true;

            ///$$生成该条SQL命令串 $$///
            m_Cmd.Parameters.Clear();
            if (parameters != null)
            {
                foreach (object par in parameters)
                {
                    SqlParameter p = (SqlParameter)par;
                    if (p != null)
                    {
                        if ((p.Direction == ParameterDirection.InputOutput || p.Direction == ParameterDirection.Input) &&
                            (p.Value == null || string.IsNullOrEmpty(p.Value.ToString())))
                        {
                            p.Value = DBNull.Value;
                        }
                        m_Cmd.Parameters.Add(p);
                    }
                }
            }
            ///$$--------------------------$$///

            m_Cmd.Connection = m_Conn;
            m_Cmd.CommandText = sql;
            if (m_InTransaction) m_Cmd.Transaction = m_Trans;
            try
            {
                m_Cmd.ExecuteNonQuery();
                SetLastErrorMsg("执行 SQL 命令成功！");
                return true;
            }
            catch (SqlException ex)
            {
                SetLastErrorMsg("执行 SQL 命令系统出现异常！【异常代码】" + ex.ToString());
                return false;
            }
            finally
            {
                m_Cmd.Parameters.Clear();
            }
        }

        /// <summary>
        /// Returns ExecuteNonQuery's count, or -1 on SqlException. ExecuteNonQuery itself returns
        /// -1 for statements with no row count, such as a SELECT or anything run under SET NOCOUNT
        /// ON, so here -1 does not prove a failure.
        /// </summary>
        public override int ExecSqlCommandForAffectRow(string sql)
        {
            m_Cmd.Connection = m_Conn;
            m_Cmd.CommandText = sql;
            if (m_InTransaction) m_Cmd.Transaction = m_Trans;

            try
            {
                int AffectRow = m_Cmd.ExecuteNonQuery();
                SetLastErrorMsg("执行 SQL 命令成功！");
                return AffectRow;
            }
            catch (SqlException ex)
            {
                SetLastErrorMsg("执行 SQL 命令系统出现异常！【异常代码】" + ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Here an empty sql gives -1 and a SqlException gives -2, so a failure can be told apart
        /// from ExecuteNonQuery's own -1.
        /// </summary>
        public override int ExecSqlCommandForAffectRow(string sql, object[] parameters)
        {
            if (sql == "") return -1;

            ///$$生成该条SQL命令串 $$///
            m_Cmd.Parameters.Clear();
            if (parameters != null)
            {
                foreach (object par in parameters)
                {
                    SqlParameter p = (SqlParameter)par;

                    if (p != null)
                    {
                        if ((p.Direction == ParameterDirection.InputOutput || p.Direction == ParameterDirection.Input) &&
                            (p.Value == null || string.IsNullOrEmpty(p.Value.ToString())))
                        {
                            p.Value = DBNull.Value;
                        }
                        m_Cmd.Parameters.Add(p);
                    }
                }
            }
            ///$$--------------------------$$///

            m_Cmd.Connection = m_Conn;
            m_Cmd.CommandText = sql;
            if (m_InTransaction) m_Cmd.Transaction = m_Trans;
            try
            {
                int rows = m_Cmd.ExecuteNonQuery();
                SetLastErrorMsg("执行 SQL 命令成功！");
                return rows;
            }
            catch (SqlException ex)
            {
                SetLastErrorMsg("执行 SQL 命令系统出现异常！【异常代码】" + ex.ToString());
                return -2;
            }
            finally
            {
                m_Cmd.Parameters.Clear();
            }
        }

        /// <summary>
        /// ExecuteNonQuery's -1 is mapped to 0, while both an empty sql and a SqlException return
        /// -1. So -1 means the statement was not run or failed, and 0 also covers "no count
        /// reported".
        /// </summary>
        public override int ExecSqlCommandForAffectRow2(string sql, object[] parameters)
        {
            if (sql == "") return -1;

            ///$$生成该条SQL命令串 $$///
            m_Cmd.Parameters.Clear();
            if (parameters != null)
            {
                foreach (object par in parameters)
                {
                    SqlParameter p = (SqlParameter)par;

                    if (p != null)
                    {
                        if ((p.Direction == ParameterDirection.InputOutput || p.Direction == ParameterDirection.Input) &&
                            (p.Value == null || string.IsNullOrEmpty(p.Value.ToString())))
                        {
                            p.Value = DBNull.Value;
                        }
                        m_Cmd.Parameters.Add(p);
                    }
                }
            }
            ///$$--------------------------$$///

            m_Cmd.Connection = m_Conn;
            m_Cmd.CommandText = sql;
            if (m_InTransaction) m_Cmd.Transaction = m_Trans;
            try
            {
                int rows = m_Cmd.ExecuteNonQuery();
                if (rows == -1) rows = 0;
                SetLastErrorMsg("执行 SQL 命令成功！");
                return rows;
            }
            catch (SqlException ex)
            {
                SetLastErrorMsg("执行 SQL 命令系统出现异常！【异常代码】" + ex.ToString());
                return -1;
            }
            finally
            {
                m_Cmd.Parameters.Clear();
            }
        }

        /// <summary>
        /// m_Cmd serves as the adapter's SelectCommand, and each result set becomes one table
        /// (Table, Table1, and so on). The connection is already open, so Fill leaves it open.
        /// Returns null on SqlException.
        /// </summary>
        public override DataSet ExecSqlForDataSet(string sql)
        {
            m_Cmd.Connection = m_Conn;
            m_Cmd.CommandText = sql;
            if (m_InTransaction) m_Cmd.Transaction = m_Trans;

            SqlDataAdapter sa = null;
            try
            {
                DataSet ds = new DataSet();
                sa = new SqlDataAdapter();
                sa.SelectCommand = m_Cmd;
                sa.Fill(ds);
                SetLastErrorMsg("执行 SQL 查询语句完毕！");
                return ds;
            }
            catch (SqlException ex)
            {
                SetLastErrorMsg("执行 SQL 查询出现异常！【异常代码】" + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Fill(DataTable) loads only the first result set. Returns null on SqlException.
        /// </summary>
        public override DataTable ExecSqlForTable(string sql)
        {
            m_Cmd.Connection = m_Conn;
            m_Cmd.CommandText = sql;
            if (m_InTransaction) m_Cmd.Transaction = m_Trans;

            SqlDataAdapter sa = null;
            try
            {
                DataTable dt = new DataTable();
                sa = new SqlDataAdapter();
                sa.SelectCommand = m_Cmd;
                sa.Fill(dt);
                SetLastErrorMsg("执行 SQL 查询语句完毕！");
                return dt;
            }
            catch (SqlException ex)
            {
                SetLastErrorMsg("执行 SQL 查询出现异常！【异常代码】" + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the first row of the first result set. A query with no rows and a SqlException
        /// both give null. The row stays attached to its DataTable, which the caller can reach
        /// through row.Table.
        /// </summary>
        public override DataRow ExecSqlForDataRow(string sql)
        {
            m_Cmd.Connection = m_Conn;
            m_Cmd.CommandText = sql;
            if (m_InTransaction) m_Cmd.Transaction = m_Trans;

            SqlDataAdapter sa = null;
            try
            {
                DataTable dt = new DataTable();
                sa = new SqlDataAdapter();
                sa.SelectCommand = m_Cmd;
                sa.Fill(dt);
                SetLastErrorMsg("执行 SQL 查询语句完毕！");
                if (dt.Rows.Count == 0) return null;

                return dt.Rows[0];
            }
            catch (SqlException ex)
            {
                SetLastErrorMsg("执行 SQL 查询出现异常！【异常代码】" + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// The caller owns the returned reader and must close it. It is opened without
        /// CommandBehavior.CloseConnection, so closing it leaves m_Conn open. While the reader is
        /// open, other commands on the same connection normally fail unless the connection string
        /// enables multiple active result sets.
        /// </summary>
        public SqlDataReader ExeSqlForReader(string sql)
        {
            m_Cmd.Connection = m_Conn;
            m_Cmd.CommandText = sql;
            if (m_InTransaction) m_Cmd.Transaction = m_Trans;

            SqlDataReader dr = null;
            try
            {
                dr = m_Cmd.ExecuteReader();
                SetLastErrorMsg("执行查询语句完毕！");
                return dr;

            }
            catch (SqlException ex)
            {
                SetLastErrorMsg("执行查询语句出现异常！【异常代码】" + ex.ToString());
                return null;
            }
        }
        #endregion

        #region  兼容型SQL执行接口

        /// <summary>
        /// Same result as ExecSqlCommandForAffectRow(string), except that success records no
        /// message.
        /// </summary>
        public override int ExecCmd(string commandText)
        {
            m_Cmd.Connection = m_Conn;
            m_Cmd.CommandText = commandText;
            if (m_InTransaction) m_Cmd.Transaction = m_Trans;

            try
            {
                int u = m_Cmd.ExecuteNonQuery();
                return u;
            }
            catch (SqlException ex)
            {
                SetLastErrorMsg("执行 SQL 命令系统出现异常！【异常代码】" + ex.ToString());
                return -1;
            }
        }

        //取记录集：TBName为空时将SELECT的语句作为表名 Keys主键（多个字段以’;‘分隔，如果为空使用数据库定义的主键） Clear记录集是否要清除
        public override int GetDS(string TBName, string Keys, string commandText, bool Clear, DataSet DS)
        {
            // Only text whose first six characters read SELECT, in any case, is run. For example,
            // " select ..." with a leading space returns -1. Text shorter than six characters
            // throws ArgumentOutOfRangeException here, before the try.
            if (commandText.Substring(0, 6).ToUpper() != "SELECT")
            {
                return -1;
            }

            // Uses its own adapter and command, so parameters on m_Cmd are neither sent nor
            // changed.
            SqlDataAdapter da = new SqlDataAdapter(commandText, m_Conn);
            if (m_InTransaction) da.SelectCommand.Transaction = m_Trans;
            try
            {
                // Without Clear, Fill merges into an existing table of the same name and appends
                // its rows.
                if (Clear)
                {
                    DS.Tables.Clear();
                }
                // Without TBName, Fill uses the default table name "Table". The count returned
                // below reads Tables[0], which is the table just filled only when DS was empty or
                // Clear was set.
                if (string.IsNullOrEmpty(TBName))
                    da.Fill(DS);
                else
                    da.Fill(DS, TBName);

                if (!string.IsNullOrEmpty(Keys))
                    DbOperator.FillKeys(Keys, DS.Tables[TBName]);

                if (string.IsNullOrEmpty(TBName))
                    return DS.Tables[0].Rows.Count;
                else
                    return DS.Tables[TBName].Rows.Count;

            }
            catch
            {
                // Every failure after the SELECT check, not only a SqlException, gives -1.
                return -1;
            }
            finally
            {
                // The adapter is disposed on every path out of the try.
                da.Dispose();
            }
        }
        #endregion

        #region  数据库命令串生成

        //取二进制部分SQL指令
        public override string GetBinaryCmd(string FieldName, object FieldValue)
        {
            // When no name is given, the placeholder name comes from CommonAPI.GetVariableName(3).
            if (FieldName == null || FieldName == "")
                FieldName = CommonAPI.GetVariableName(3);

            SqlParameter SqlParam = new SqlParameter("@" + FieldName, SqlDbType.Image);

            // When FieldValue is a string, the string itself is not stored. The value is read from
            // the ASP.NET cache under "Cache_UF_" + the request's REMOTE_HOST + "_" + FieldName,
            // and a missing entry becomes NULL. This needs HttpContext.Current, so it only works
            // inside a web request.
            if (FieldValue is string)
            {
                SqlParam.Value = HttpContext.Current.Cache["Cache_UF_" + HttpContext.Current.Request.ServerVariables["REMOTE_HOST"] + "_" + FieldName];
                if (SqlParam.Value == null) SqlParam.Value = DBNull.Value;
            }
            else
            {
                SqlParam.Value = FieldValue;
            }
            // Added without clearing, so it builds up with other parameters on m_Cmd. The returned
            // "@name" goes into SQL text that must then run through a method that does not clear
            // parameters, such as ExecSqlCommand(string).
            m_Cmd.Parameters.Add(SqlParam);
            return "@" + FieldName;
        }

        /// <summary>
        /// Clears m_Cmd's parameters, then adds every column name together with its
        /// GetFieldValueCmd text. For example, table T with columns A and B gives "Insert Into T
        /// (A,B) Values (va,vb)" once the leading commas are removed. A table with no columns
        /// returns "". Any parameters the value builder adds stay on m_Cmd for the execute call
        /// that follows.
        /// </summary>
        public override string GetInsertCmd(DataRow Row)
        {
            string v = "", f = "";

            if (m_Cmd.Parameters != null)
            {
                m_Cmd.Parameters.Clear();
            }

            foreach (DataColumn dc in Row.Table.Columns)
            {
                f += "," + dc.ColumnName;
                v += "," + GetFieldValueCmd(Row, dc);
            }
            if (v != "")
            {
                f = f.Remove(0, 1);
                v = v.Remove(0, 1);
                v = "Insert Into " + Row.Table.TableName + " (" + f + ") Values (" + v + ")";
            }
            return v;
        }

        /// <summary>
        /// Sets every column, key columns included, with the same value text as the insert, for
        /// example "Update T Set A = va,B = vb Where ...". The WHERE text comes from GetKeyWhere. A
        /// table with no columns returns "".
        /// </summary>
        public override string GetUpdateCmd(DataRow Row)
        {
            string v = "";
            if (m_Cmd.Parameters != null)
            {
                m_Cmd.Parameters.Clear();
            }
            foreach (DataColumn dc in Row.Table.Columns)
            {
                v += "," + dc.ColumnName + " = " + GetFieldValueCmd(Row, dc);
            }
            if (v != "")
            {
                v = v.Remove(0, 1);
                v = "Update " + Row.Table.TableName + " Set " + v + " Where " + GetKeyWhere(Row);
            }
            return v;
        }

        /// <summary>
        /// Uses the TBName passed in rather than Row.Table.TableName, and leaves m_Cmd's parameters
        /// as they are.
        /// </summary>
        public override string GetDeleteCmd(string TBName, DataRow Row)
        {
            return "Delete from " + TBName + " Where " + GetKeyWhere(Row);
        }
        #endregion

        #region  SQL数据库更新接口
        public override bool UpdateBinanyField(byte[] Image, string TableName, string FieldName, string SqlWhere)
        {
            try
            {
                string V = "@" + FieldName;
                if (Image.Length == 0)
                {
                    V = "NULL";
                }
                else
                {
                    if (m_Cmd.Parameters != null)
                    {
                        m_Cmd.Parameters.Clear();
                    }

                    SqlParameter ImageParam = new SqlParameter("@" + FieldName, SqlDbType.Image);
                    ImageParam.Value = Image;  // Set the value of the parameter
                    m_Cmd.Parameters.Add(ImageParam); //Add the parameter to the command
                }

                m_Cmd.CommandText = "update " + TableName + " set " + FieldName + " = " + V + " where " + SqlWhere;
                m_Cmd.Connection = m_Conn;
                if (m_InTransaction) m_Cmd.Transaction = m_Trans;
                m_Cmd.ExecuteNonQuery();

                SetLastErrorMsg("数据库图片字段更新完毕！");
                return true;
            }
            catch (InvalidOperationException ex)
            {
                SetLastErrorMsg("图片更新操作出现异常，异常原因：" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Same as UpdateBinanyField, but binds the text as SqlDbType.Text, turns "" into NULL, and
        /// catches every exception, so a null FieldValue returns false.
        /// </summary>
        public override bool UpdateLongField(string TableName, string FieldName, string FieldValue, string SqlWhere)
        {
            try
            {
                string V = "@" + FieldName;
                if (FieldValue.Equals(string.Empty))
                {
                    V = "NULL";
                }
                else
                {
                    if (m_Cmd.Parameters != null)
                    {
                        m_Cmd.Parameters.Clear();
                    }
                    SqlParameter ImageParam = new SqlParameter("@" + FieldName, SqlDbType.Text);
                    ImageParam.Value = FieldValue;  // Set the value of the parameter
                    m_Cmd.Parameters.Add(ImageParam); //Add the parameter to the command
                }

                m_Cmd.CommandText = "update " + TableName + " set " + FieldName + " = " + V + " where " + SqlWhere;
                m_Cmd.Connection = m_Conn;
                if (m_InTransaction) m_Cmd.Transaction = m_Trans;
                m_Cmd.ExecuteNonQuery();

                SetLastErrorMsg("数据库大字节字段更新完毕！");
                return true;
            }
            catch (Exception ex)
            {
                SetLastErrorMsg("大字节字段更新操作出现异常，异常原因：" + ex.ToString());
                return false;
            }
        }

        public override bool ExecInsertSqlByLongFiled(string sql, string FieldName, string FieldValue)
        {
            try
            {
                sql = sql.Replace(":" + FieldName, "@" + FieldName);
                if (FieldValue.Equals(string.Empty))
                {
                    sql = sql.Replace("@" + FieldName, "NULL");
                }
                else
                {
                    if (m_Cmd.Parameters != null)
                    {
                        m_Cmd.Parameters.Clear();
                    }
                    SqlParameter ImageParam = new SqlParameter("@" + FieldName, SqlDbType.Text);
                    ImageParam.Value = FieldValue;  // Set the value of the parameter
                    m_Cmd.Parameters.Add(ImageParam); //Add the parameter to the command
                }

                m_Cmd.CommandText = sql;
                m_Cmd.Connection = m_Conn;
                if (m_InTransaction) m_Cmd.Transaction = m_Trans;
                m_Cmd.ExecuteNonQuery();

                SetLastErrorMsg("数据库大字节字段更新完毕！");
                return true;
            }
            catch (Exception ex)
            {
                SetLastErrorMsg("大字节字段更新操作出现异常，异常原因：" + ex.ToString());
                return false;
            }
        }
        #endregion

        #region  调用通用分页存储过程
        /// <summary>
        /// Builds one SELECT. If pageSize is 0, it counts the rows and returns them all; otherwise
        /// it hands paging to the stored-procedure overload. If tableName contains "select" in any
        /// case, it is wrapped as a derived table with CRLF turned into spaces; otherwise the alias
        /// TBN is appended. For example, ("Orders", "*", where "Qty&gt;1", orderBy "order by Id")
        /// gives "select * from Orders TBN WHERE Qty&gt;1 order by Id". orderBy must carry its own
        /// ORDER BY keyword.
        /// </summary>
        public override DataTable GetPagingDataTable(string tableName, string selectedFields, string keyField, int pageSize, int pageIndex, string sqlWhere, string orderBy, ref int totalCount)
        {
            try
            {
                string sql = "";
                if (tableName.ToLower().IndexOf("select") != -1)
                    tableName = "(" + tableName.Replace("\r\n", " ") + ") TBN";
                else
                    tableName += " TBN";

                // A "{0}" inside tableName marks where sqlWhere goes, in place of a trailing WHERE
                // clause.
                if (tableName.IndexOf("{0}") == -1)
                {
                    sql = string.Format("select {0} from {1}{2}{3}", selectedFields, tableName, string.IsNullOrEmpty(sqlWhere) ? "" : " WHERE " + sqlWhere, string.IsNullOrEmpty(orderBy) ? "" : " " + orderBy);
                }
                else
                {
                    sql = string.Format("select {0} from {1}{2}", selectedFields, tableName.Replace("{0}", sqlWhere), string.IsNullOrEmpty(orderBy) ? "" : " " + orderBy);
                }

                // If the count query fails, ExecuteScalar returns null and Convert.ToInt32(null)
                // gives 0, so totalCount becomes 0 rather than an error.
                if (pageSize == 0)
                {
                    if (tableName.IndexOf("{0}") == -1)
                        totalCount = Convert.ToInt32(ExecuteScalar(string.Format("select COUNT(1) from {0}{1}", tableName, string.IsNullOrEmpty(sqlWhere) ? "" : " WHERE " + sqlWhere)));
                    else
                        totalCount = Convert.ToInt32(ExecuteScalar("select count(1) from " + tableName.Replace("{0}", sqlWhere)));

                    return ExecSqlForTable(sql);
                }
                // Every pageSize other than 0, negative values included, is passed to the stored
                // procedure.
                return GetPagingDataTable(sql, pageSize, pageIndex, ref totalCount);
            }
            catch (Exception ex)
            {
                SetLastErrorMsg("执行存储过程出现异常！【异常代码】" + ex.ToString());
                return null;
            }
        }

        public DataTable GetPagingDataTable(string sql, int pageSize, int pageIndex, ref int totalCount)
        {
            try
            {
                m_Cmd.Parameters.Clear();
                m_Cmd.Connection = m_Conn;
                m_Cmd.CommandText = "up_zbh_DivPageBySql";
                m_Cmd.CommandType = CommandType.StoredProcedure;
                if (m_InTransaction) m_Cmd.Transaction = m_Trans;

                SqlParameter parameter = m_Cmd.Parameters.Add("@strSql", SqlDbType.VarChar, 5000);
                parameter.Value = sql;

                parameter = m_Cmd.Parameters.Add("@nPageSize", SqlDbType.Int, 4);
                parameter.Value = pageSize;

                parameter = m_Cmd.Parameters.Add("@nPageCount", SqlDbType.Int, 4);
                parameter.Value = pageIndex;

                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = m_Cmd;
                DataSet ds = new DataSet();
                da.Fill(ds);
                da.Dispose();

                SetLastErrorMsg("执行存储过程成功！");
                if (ds != null)
                {
                    totalCount = Convert.ToInt32(ds.Tables[1].Rows[0]["nRecordCount"]);
                    return ds.Tables[2];
                }
                return null;
            }
            catch (Exception ex)
            {
                SetLastErrorMsg("执行存储过程出现异常！【异常代码】" + ex.ToString());
                return null;
            }
            finally
            {
                m_Cmd.Parameters.Clear();
                m_Cmd.CommandType = CommandType.Text;
            }
        }

        /// <summary>
        /// Without "select" in tableName, no TBN alias is added, unlike in GetPagingDataTable. If
        /// the query fails, ExecuteScalar returns null and Convert.ToInt32 turns it into 0.
        /// </summary>
        public override int GetRecordCount(string tableName, string sqlWhere)
        {
            if (tableName.ToLower().IndexOf("select") != -1)
                tableName = "(" + tableName.Replace("\r\n", " ") + ") TBN";

            tableName = tableName.Replace("{0}", sqlWhere);
            string sql = string.Empty;
            if (string.IsNullOrEmpty(sqlWhere))
                sql = "select count(0) from " + tableName;
            else
                sql = "select count(0) from " + tableName + " where " + sqlWhere;

            return Convert.ToInt32(ExecuteScalar(sql));
        }
        #endregion

        #region  调用SQL存储过程
        /// <summary>
        /// Each entry becomes "@"+ParamName, typed by FormatParamType. Types "P" and "T" (Image and
        /// Text) get no size; every other type parses ParamLength, and a FormatException there is
        /// caught and gives false. Output entries get no input value. After the call, each output
        /// value's ToString (DBNull gives "") is written back into the pack.
        /// </summary>
        public bool ExecProcedure(string ProcedureName, ref CParamsPack ParamsPack)
        {
            try
            {
                m_Cmd.Connection = m_Conn;
                m_Cmd.CommandText = ProcedureName;
                m_Cmd.CommandType = CommandType.StoredProcedure;
                if (m_InTransaction) m_Cmd.Transaction = m_Trans;

                int ParamsNum = ParamsPack.GetParamNum();
                SqlParameter[] param = new SqlParameter[ParamsNum];

                for (int i = 0; i < ParamsNum; i++)
                {
                    if (ParamsPack[i].ParamType == "P" || ParamsPack[i].ParamType == "T")
                        param[i] = new SqlParameter("@" + ParamsPack[i].ParamName, FormatParamType(ParamsPack[i]));
                    else
                        param[i] = new SqlParameter("@" + ParamsPack[i].ParamName, FormatParamType(ParamsPack[i]), Int32.Parse(ParamsPack[i].ParamLength));

                    if (ParamsPack[i].ParamOutput)
                        param[i].Direction = ParameterDirection.Output;
                    else
                        param[i].Value = ParamsPack[i].ParamValue;

                    m_Cmd.Parameters.Add(param[i]);
                }

                m_Cmd.ExecuteNonQuery();


                // Writes each output value back at the same index through ModifyItem, so the
                // caller sees it in the pack passed by ref.
                SParam m_TempParam = new SParam();
                for (int i = 0; i < ParamsNum; i++)
                {
                    if (ParamsPack[i].ParamOutput)
                    {
                        m_TempParam = ParamsPack[i];
                        m_TempParam.ParamValue = param[i].Value.ToString();
                        ParamsPack.ModifyItem(m_TempParam, i);
                    }
                }

                SetLastErrorMsg("执行存储过程成功！");
                return true;
            }
            catch (Exception ex)
            {
                SetLastErrorMsg("执行存储过程出现异常！【异常代码】" + ex.ToString());
                return false;
            }
            finally
            {
                // Clears the parameters and restores Text, so later plain SQL calls on m_Cmd still
                // work after a procedure.
                m_Cmd.Parameters.Clear();
                m_Cmd.CommandType = CommandType.Text;
            }
        }

        /// <summary>
        /// SetParamProperty fills in types from the table's columns and drops untyped entries that
        /// match no column, before the procedure runs.
        /// </summary>
        public bool ExecProcedure(string TableName, string ProcedureName, ref CParamsPack ParamsPack)
        {
            SetParamProperty(TableName, ref ParamsPack);
            return (ExecProcedure(ProcedureName, ref ParamsPack));
        }

        /// <summary>
        /// Uses a separate SqlCommand, so m_Cmd needs no reset afterwards. Every entry is sent as
        /// input, and ParamOutput is ignored. Each result set becomes one table, and the adapter is
        /// disposed only when Fill succeeds.
        /// </summary>
        public DataSet ExecProcedureForDataSet(string ProcedureName, CParamsPack ParamsPack)
        {
            try
            {
                SqlDataAdapter m_Command = new SqlDataAdapter();
                m_Command.SelectCommand = new SqlCommand();
                m_Command.SelectCommand.Connection = m_Conn;
                m_Command.SelectCommand.CommandText = ProcedureName;
                m_Command.SelectCommand.CommandType = CommandType.StoredProcedure;
                if (m_InTransaction) m_Command.SelectCommand.Transaction = m_Trans;

                int ParamsNum = ParamsPack.GetParamNum();
                SqlParameter[] param = new SqlParameter[ParamsNum];

                for (int i = 0; i < ParamsNum; i++)
                {
                    if (ParamsPack[i].ParamType == "P" || ParamsPack[i].ParamType == "T")
                        param[i] = new SqlParameter("@" + ParamsPack[i].ParamName, FormatParamType(ParamsPack[i]));
                    else
                        param[i] = new SqlParameter("@" + ParamsPack[i].ParamName, FormatParamType(ParamsPack[i]), Int32.Parse(ParamsPack[i].ParamLength));
                    param[i].Value = ParamsPack[i].ParamValue;
                    m_Command.SelectCommand.Parameters.Add(param[i]);
                }

                DataSet m_DataSet = new DataSet();
                m_Command.Fill(m_DataSet);
                m_Command.Dispose();

                SetLastErrorMsg("执行存储过程成功！");
                return m_DataSet;
            }
            catch (Exception ex)
            {
                SetLastErrorMsg("执行存储过程出现异常！【异常代码】" + ex.ToString());
                return null;
            }
        }

        public DataSet ExecProcedureForDataSet(string TableName, string ProcedureName, CParamsPack ParamsPack)
        {
            SetParamProperty(TableName, ref ParamsPack);
            return (ExecProcedureForDataSet(ProcedureName, ParamsPack));
        }

        /// <summary>
        /// Parameters are bound as in ExecProcedureForDataSet, all as input. The finally block only
        /// resets m_Cmd; the reader returned stays open, and the caller must close it before the
        /// connection can run other commands.
        /// </summary>
        public SqlDataReader ExecProcedureForReader(string ProcedureName, CParamsPack ParamsPack)
        {
            try
            {
                m_Cmd.Connection = m_Conn;
                m_Cmd.CommandText = ProcedureName;
                m_Cmd.CommandType = CommandType.StoredProcedure;
                if (m_InTransaction) m_Cmd.Transaction = m_Trans;

                int ParamsNum = ParamsPack.GetParamNum();
                SqlParameter[] param = new SqlParameter[ParamsNum];
                for (int i = 0; i < ParamsNum; i++)
                {
                    if (ParamsPack[i].ParamType == "P" || ParamsPack[i].ParamType == "T")
                        param[i] = new SqlParameter("@" + ParamsPack[i].ParamName, FormatParamType(ParamsPack[i]));
                    else
                        param[i] = new SqlParameter("@" + ParamsPack[i].ParamName, FormatParamType(ParamsPack[i]), Int32.Parse(ParamsPack[i].ParamLength));
                    param[i].Value = ParamsPack[i].ParamValue;
                    m_Cmd.Parameters.Add(param[i]);
                }

                SqlDataReader reader = m_Cmd.ExecuteReader();
                SetLastErrorMsg("执行存储过程成功！");
                return reader;

            }
            catch (Exception ex)
            {
                SetLastErrorMsg("执行存储过程出现异常！【异常代码】" + ex.ToString());
                return null;
            }
            finally
            {
                m_Cmd.Parameters.Clear();
                m_Cmd.CommandType = CommandType.Text;
            }
        }

        public SqlDataReader ExecProcedureForReader(string TableName, string ProcedureName, CParamsPack ParamsPack)
        {
            SetParamProperty(TableName, ref ParamsPack);
            return (ExecProcedureForReader(ProcedureName, ParamsPack));
        }
        #endregion

        #region  调用SQL存储过程的辅助函数
        //查询表名，设置存储过程参数已经匹配的参数的类型
        public void SetParamProperty(string TableName, ref CParamsPack ParamsPack)
        {
            // The condition 0>1 matches no row, so the table carries only the column schema with
            // .NET data types.
            DataTable Table = ExecSqlForTable("select * from " + TableName + " where 0>1");
            int ParamsNum = ParamsPack.GetParamNum();
            for (int i = 0; i < ParamsNum; i++)
            {
                SParam TempParam = ParamsPack[i];
                // Entries whose type is already set are kept unchanged, even if their name matches
                // no column.
                if (TempParam.ParamType != null)
                {
                    //什么也不做
                }
                else if (!Table.Columns.Contains(TempParam.ParamName))
                {
                    // Moving i back one and shrinking ParamsNum makes the next pass re-examine the
                    // same index with a smaller bound, which fits a pack that shifts later items
                    // down after DeleteItem. For example, with [A,B,C] where B is no column, C is
                    // checked next at index 1.
                    ParamsPack.DeleteItem(TempParam.ParamName);
                    i--;
                    ParamsNum--;
                }
                else
                {
                    // Maps the column's .NET type name to a type code that FormatParamType
                    // understands. For example, a decimal column gives "Decimal", then "F", then
                    // SqlDbType.Float. Int64 gives "N", which FormatParamType turns into
                    // SqlDbType.Int. Types not listed, such as Guid, become "S" (VarChar).
                    switch (Table.Columns[TempParam.ParamName].DataType.Name)
                    {
                        case "Char":
                            TempParam.ParamType = "C";
                            break;
                        case "String":
                            TempParam.ParamType = "S";
                            break;
                        case "Text":
                            TempParam.ParamType = "T";
                            break;
                        case "Boolean":
                            TempParam.ParamType = "B";
                            break;
                        case "Byte":
                            TempParam.ParamType = "N";
                            break;
                        case "Int16":
                            TempParam.ParamType = "N";
                            break;
                        case "Int32":
                            TempParam.ParamType = "N";
                            break;
                        case "Int64":
                            TempParam.ParamType = "N";
                            break;
                        case "UInt16":
                            TempParam.ParamType = "N";
                            break;
                        case "UInt32":
                            TempParam.ParamType = "N";
                            break;
                        case "UInt64":
                            TempParam.ParamType = "N";
                            break;
                        case "SByte":
                            TempParam.ParamType = "N";
                            break;
                        case "Decimal":
                            TempParam.ParamType = "F";
                            break;
                        case "Double":
                            TempParam.ParamType = "F";
                            break;
                        case "Single":
                            TempParam.ParamType = "F";
                            break;
                        case "DateTime":
                            TempParam.ParamType = "D";
                            break;
                        case "Byte[]":
                            TempParam.ParamType = "P";
                            break;
                        case "Money":
                            TempParam.ParamType = "M";
                            break;
                        default:
                            TempParam.ParamType = "S";
                            break;
                    }
                    // Stores the typed entry back at index i.
                    ParamsPack.ModifyItem(TempParam, i);
                }
            }
        }

        //格式转换
        public SqlDbType FormatParamType(SParam Param)
        {
            // An unknown code, null included, records an error and returns Variant instead of
            // throwing. "V" (NVarChar) can only come from the caller, because SetParamProperty
            // never assigns it.
            switch (Param.ParamType)
            {
                case "N":
                    return SqlDbType.Int;
                case "F":
                    return SqlDbType.Float;
                case "S":
                    return SqlDbType.VarChar;
                case "V":
                    return SqlDbType.NVarChar;
                case "D":
                    return SqlDbType.DateTime;
                case "B":
                    return SqlDbType.Bit;
                case "P":
                    return SqlDbType.Image;
                case "M":
                    return SqlDbType.Money;
                case "T":
                    return SqlDbType.Text;
                case "C":
                    return SqlDbType.Char;
                default:
                    SetLastErrorMsg("数据类型参数错误！");
                    return SqlDbType.Variant;
            }
        }
        #endregion
    }
}
