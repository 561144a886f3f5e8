/*
 * Wraps one OleDbConnection and one shared OleDbCommand to run SQL, fill DataSets and DataTables,
 * manage a single transaction, build insert, update and delete text from DataRows, and page query
 * results. Most methods report failure through the return value and the inherited last-error
 * message instead of throwing. The constructors open the connection at once, and every later call
 * assumes it is open. Each execute method rebinds m_Cmd's connection and text, and attaches
 * m_Trans while m_InTransaction is set. The overloads taking a parameter array clear
 * m_Cmd.Parameters before and after running, while the one-argument overloads send whatever
 * GetBinaryCmd or the builders left staged. Paging uses nested TOP queries for Access and a stored
 * procedure for any other database type.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web.UI.WebControls;
using System.Web;

namespace QUALARA.Components.Database
{
    /// <summary>
    /// Class OleDbOperator 实现用于 OleDbOperator 数据库的数据操作管理功能。
    /// </summary>
    public class OleDbOperator : DbOperator
    {
        //声明全局变量
        OleDbConnection m_Conn; //数据库连接对象

        /// <summary>
        /// Assigned only by BeginTrans and never cleared after a commit or rollback, so
        /// m_InTransaction, not this field, tells whether a transaction is live.
        /// </summary>
        OleDbTransaction m_Trans;//数据库事务对象
        /// <summary>
        /// One command object reused by every method here and exposed publicly. Its Parameters
        /// collection carries state between calls: a parameter added by GetBinaryCmd stays until
        /// some method clears the collection.
        /// </summary>
        public OleDbCommand m_Cmd; //SQL命令对象

        #region 构造函数与析构函数

        /// <summary>
        /// 初始化OleDbOperator实例类。
        /// </summary>
        public OleDbOperator()
        {
            //初始化数据库连接对象
            this.m_Conn = new OleDbConnection(DbOperator.ConnectionString);

            //初始化SQL对象
            this.m_Cmd = new OleDbCommand();

            //操作数据库，以执行加载配置操作；
            OpenDB();
        }
        /// <summary>
        /// 初始化OleDbOperator实例类。
        /// </summary>
        /// <param name="connectionString">连接字符串</param>
        public OleDbOperator(string connectionString)
        {
            //初始化数据库连接对象
            this.m_Conn = new OleDbConnection(connectionString);

            //初始化SQL对象
            this.m_Cmd = new OleDbCommand();

            //操作数据库，以执行加载配置操作；
            OpenDB();
        }
        /// <summary>
        /// OleDbOperator实例析构函数，释放资源。
        /// </summary>
        ~OleDbOperator()
        {
            //关闭数据库连接
            if (this.m_Conn == null)
                return;
            // Dispose(true) closes and releases the connection and sets m_Conn to null, which is
            // what makes the null check above return early on a disposed instance.
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

        #region 方法和属性

        /// <summary>
        /// 获取数据库连接状态值。
        /// </summary>
        /// <returns>
        /// 如果数据库当前处于打开状态，则为 true；否则为 false。
        /// </returns>
        public override bool DBActive()
        {
            // Only Closed and Broken count as inactive. Open, Connecting, Executing and Fetching
            // all return true. This must not be called after Dispose, which sets m_Conn to null.
            if (this.m_Conn.State == ConnectionState.Closed ||
                this.m_Conn.State == ConnectionState.Broken)
            {
                return false;
            }
            return true;
        }
        public override void Dispose(bool disposing)
        {

            {
                //释放资源
                try
                {
                    // Only a true disposing argument does any work. Any exception raised while
                    // closing is swallowed and recorded as the last error message.
                    if (!disposing) return;
                    if (this.m_Conn != null)
                    {

                        //关闭数据库连接
                        if (this.m_Conn.State.ToString().ToUpper() == "OPEN")
                            this.m_Conn.Close();

                        //释放连接资源
                        this.m_Conn.Dispose();
                        // Nulling the field lets OpenDB and the finalizer recognise the disposed
                        // state instead of reusing a released connection.
                        this.m_Conn = null;
                    }
                }
                catch
                {
                    //设置当前错误
                    SetLastErrorMsg("释放资源系统发生异常！");
                }

            }
        }

        /// <summary>
        /// 操作数据库，
        /// 如果数据库连接对象不存在，则操作失败；
        /// 如果数据库处于关闭状态，则打开连接，实现打开数据库操作。
        /// </summary>
        /// <returns>
        /// true: 操作成功，数据库处于打开状态；
        /// false: 操作失败，数据库处于关闭或不可用状态。
        /// </returns>
        public bool OpenDB()
        {
            // m_Conn is null only after Dispose, so OpenDB on a disposed instance fails with a
            // message instead of creating a new connection.
            if (this.m_Conn == null)
            {
                SetLastErrorMsg("数据库连接实例创建失败，建立数据库连接异常！");
                return false;
            }

            // The state is compared as an upper-cased string, so only the exact Open state skips
            // the Open() attempt; every other state tries to open.
            if (this.m_Conn.State.ToString().ToUpper() != "OPEN")
            {
                //如果数据库连接处于关闭状态，则打开数据库
                try
                {
                    this.m_Conn.Open();
                    //设置数据库操作状态值
                    SetLastErrorMsg("数据库连接成功！");
                    return true;
                }
                catch (Exception ex)
                {
                    //设置数据库操作状态值
                    SetLastErrorMsg("数据库连接出现异常，请检查连接设置是否正确！" +
                                                "【异常代码】" + ex.ToString());
                    // The full exception text goes into the message. The constructors ignore this
                    // return value, so after construction callers should check DBActive or the
                    // last error.
                    return false;
                }

            }

            //设置数据库操作状态值
            SetLastErrorMsg("数据库已经建立连接！");
            return true;
        }



        /// <summary>
        /// 启动事务，准备执行提交回滚操作，提交用CommitTrans()操作，回滚用RollTrans()操作；
        /// </summary>
        /// <returns>
        /// true: 启动事务成功；
        /// false: 当前事务没有结束，此事务不能启动。
        /// </returns>
        public override bool BeginTrans()
        {
            // Only one transaction can be active at a time. A second BeginTrans before CommitTrans
            // or RollTrans returns false and leaves the existing transaction untouched.
            if (this.m_InTransaction)
                return false; //当前事务没有结束，此事务不能启动

            try
            {
                // BeginTransaction needs an open connection. If the constructor's OpenDB failed,
                // this throws and the catch turns it into false.
                this.m_Trans = this.m_Conn.BeginTransaction();

                //设置当前数据库操作状态为执行事务状态
                this.m_InTransaction = true;

                //设置当前错误
                SetLastErrorMsg("事务已启动！");
                return true;
            }
            catch (Exception ex)
            {
                //设置当前错误
                SetLastErrorMsg("启动事务出现异常！【异常代码】" + ex.ToString());
                return false;

            }
        }

        /// <summary>
        /// 提交事务。
        /// </summary>
        /// <returns>
        /// true: 提交事务成功；
        /// false: 提交事务失败，没有当前事务或事务启动失败。
        /// </returns>
        public override bool CommitTrans()
        {
            if (m_InTransaction == false)
                return false;

            try
            {
                // m_InTransaction is cleared only after a successful commit. If Commit throws, the
                // catch calls RollTrans, which clears the flag only if its own rollback succeeds.
                this.m_Trans.Commit();

                //设置当前数据库操作状态为事务状态
                this.m_InTransaction = false;

                //设置当前错误
                SetLastErrorMsg("事务已提交！");
                return true;
            }
            catch (Exception ex)
            {
                //提交数据库事务，回滚操作
                RollTrans();

                //设置数据库操作状态
                SetLastErrorMsg("事务提交出现异常！" +
                                            "【异常代码】" + ex.ToString());
                return false;

            }
        }

        /// <summary>
        /// 提交事务回滚。
        /// </summary>
        /// <returns>
        /// true: 提交事务回滚成功；
        /// false: 提交事务回滚失败，没有当前事务或事务启动失败。
        /// </returns>
        public override bool RollTrans()
        {
            if (this.m_InTransaction == false)
                return false;

            try
            {
                // If Rollback throws, m_InTransaction stays true. Later commands keep attaching
                // the same m_Trans, and BeginTrans keeps refusing to start a new one.
                this.m_Trans.Rollback();

                //设置当前数据库操作状态为事务状态
                this.m_InTransaction = false;

                //设置当前错误
                SetLastErrorMsg("事务已回滚！");
                return true;
            }
            catch (Exception ex)
            {
                //设置当前错误
                SetLastErrorMsg("事务回滚出现异常！" +
                                            "【异常代码】" + ex.ToString());
                return false;

            }
        }

        /// <summary>
        /// 从数据库执行一个 SQL 语句，并返回结果集中首行首列的值。
        /// </summary>
        /// <param name="sql">SQL字符串</param>
        /// <returns>
        /// 返回查询结果的首行首列，执行异常返回 null。
        /// </returns>
        public override object ExecuteScalar(string sql)
        {

            //设置SQL命令对象
            m_Cmd.Connection = this.m_Conn;
            // The parameter collection is not cleared here, so any parameters staged on m_Cmd
            // earlier, for example by GetBinaryCmd, are sent with this statement.
            m_Cmd.CommandText = sql;

            //判断是否有事务处理操作
            if (this.m_InTransaction)
                m_Cmd.Transaction = this.m_Trans;

            try
            {
                // Only OleDbException is caught and turned into null; other exception types reach
                // the caller. ExecuteScalar also returns null when the query yields no rows, so a
                // null result alone does not mean failure.
                return this.m_Cmd.ExecuteScalar();
            }
            catch (OleDbException ex)
            {
                //设置当前错误
                SetLastErrorMsg("执行 SQL 命令系统出现异常！" +
                                            "【异常代码】" + ex.ToString());
                return null;

            }
        }

        /// <summary>
        /// 从数据库执行一个带参数的 SQL 语句，并返回结果集中首行首列的值。
        /// </summary>
        /// <param name="sql">SQL字符串</param>
        /// <param name="parameters">参数列表</param>
        /// <returns>
        /// 返回查询结果的首行首列，SQL为空返回 true，执行异常返回 null。
        /// </returns>
        public override object ExecuteScalar(string sql, object[] parameters)
        {
            if (sql == "")
                return true;

            //预注参数
            this.m_Cmd.Parameters.Clear();
            // A null array adds nothing and null entries are skipped. Every non-null element must
            // be an OleDbParameter, or the foreach cast throws InvalidCastException.
            if (parameters != null)
            {
                foreach (OleDbParameter parameter in parameters)
                {
                    if (parameter != null)
                    {
                        //备参处理，查找备参为空的赋为 DBNull.Value 的参数；
                        if ((parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.Input)
                            && (parameter.Value == null || string.IsNullOrEmpty(parameter.Value.ToString())))
                        {
                            // Input and InputOutput parameters whose value is null or prints as an
                            // empty string are sent as DBNull, so a value of "" is written as NULL
                            // rather than as an empty string. Output and ReturnValue parameters
                            // keep their values.
                            parameter.Value = DBNull.Value;
                        }

                        //添加参数；
                        this.m_Cmd.Parameters.Add(parameter);
                    }
                }
            }

            //设置SQL命令对象
            m_Cmd.Connection = this.m_Conn;
            m_Cmd.CommandText = sql;

            //判断是否有事务处理操作
            if (this.m_InTransaction) m_Cmd.Transaction = this.m_Trans;
            try
            {
                return this.m_Cmd.ExecuteScalar();
            }
            catch (OleDbException ex)
            {
                //设置当前错误
                SetLastErrorMsg("执行 SQL 命令系统出现异常！" +
                                            "【异常代码】" + ex.ToString());
                return null;
            }
            finally
            {
                // Clearing in finally empties m_Cmd.Parameters whether or not the statement
                // succeeded, so nothing from this call reaches the next command.
                this.m_Cmd.Parameters.Clear();       //走前先清空参数
            }
        }

        /// <summary>
        /// 从数据库执行一个 SQL 语句，并以字符串形式返回结果集中首行首列的值。
        /// </summary>
        /// <param name="sql">SQL字符串</param>
        /// <returns>
        /// string: 返回查询所得字符串；
        /// </returns>
        public override string ExecuteScalarForNotNull(string sql)
        {
            //设置SQL命令对象
            m_Cmd.Connection = this.m_Conn;
            m_Cmd.CommandText = sql;

            //判断是否有事务处理操作
            if (this.m_InTransaction)
                m_Cmd.Transaction = this.m_Trans;

            try
            {
                // ExecuteScalar gives null when there are no rows. A NULL column arrives as
                // DBNull, whose ToString is empty. Both cases therefore come back as "".
                object ret = this.m_Cmd.ExecuteScalar();
                if (ret == null)
                    ret = string.Empty;

                return ret.ToString();
            }
            catch (OleDbException ex)
            {
                //设置当前错误
                SetLastErrorMsg("执行 SQL 命令系统出现异常！" +
                                            "【异常代码】" + ex.ToString());
                // Errors also return "", so callers must check the last error message to tell a
                // failure from an empty result.
                return string.Empty;

            }
        }

        /// <summary>
        /// 从数据库执行一个不返回数据行的Transact-SQL 语句；
        /// 用法：非SQL返回查询，比如插入、更新、删除之类命令，例如“ExecuteNonQuery("insert into sta values('CISCO','CISCO')");”。
        /// </summary>
        /// <param name="sql">SQL字符串</param>
        /// <returns>
        /// true: 操作成功；
        /// false: 操作失败。
        /// </returns>
        public override bool ExecSqlCommand(string sql)
        {
            // An empty statement counts as success without touching the database.
            if (sql == "")
                return true;

            //设置SQL命令对象
            m_Cmd.Connection = this.m_Conn;
            m_Cmd.CommandText = sql;

            //判断是否有事务处理操作
            if (this.m_InTransaction)
                m_Cmd.Transaction = this.m_Trans;

            try
            {
                // The affected-row count is discarded; ExecSqlCommandForAffectRow returns it
                // instead.
                m_Cmd.ExecuteNonQuery();

                //设置当前错误
                SetLastErrorMsg("执行 SQL 命令成功！");
                return true;
            }
            catch (OleDbException ex)
            {
                //设置当前错误
                SetLastErrorMsg("执行 SQL 命令系统出现异常！" +
                                            "【异常代码】" + ex.ToString());
                return false;
            }

        }

        /// <summary>
        /// 执行一个不返回数据行的Transact-SQL 语句；
        /// 用法：非SQL返回查询，比如插入、更新、删除之类命令，例如“ExecuteNonQuery("insert into sta values('CISCO','CISCO')");”。
        /// </summary>
        /// <param name="sql">SQL字符串</param>
        /// <param name="parameters">参数列表</param>
        /// <returns>
        /// true: 操作成功；
        /// false: 操作失败。
        /// </returns>
        public override bool ExecSqlCommand(string sql, object[] parameters)
        {
            // Unlike the one-argument overload, an empty statement returns false here.
            if (sql == "")
                return false;

            //预注参数
            this.m_Cmd.Parameters.Clear();
            if (parameters != null)
            {
                foreach (OleDbParameter parameter in parameters)
                {
                    if (parameter != null)
                    {
                        //备参处理，查找备参为空的赋为 DBNull.Value 的参数；
                        if ((parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.Input)
                            && (parameter.Value == null || string.IsNullOrEmpty(parameter.Value.ToString())))
                        {
                            parameter.Value = DBNull.Value;
                        }

                        //添加参数；
                        this.m_Cmd.Parameters.Add(parameter);
                    }
                }
            }

            //设置SQL命令对象
            m_Cmd.Connection = this.m_Conn;
            m_Cmd.CommandText = sql;

            //判断是否有事务处理操作
            if (this.m_InTransaction)
                m_Cmd.Transaction = this.m_Trans;

            try
            {
                m_Cmd.ExecuteNonQuery();

                //设置当前错误
                SetLastErrorMsg("执行 SQL 命令成功！");
                return true;
            }
            catch (OleDbException ex)
            {
                //设置当前错误
                SetLastErrorMsg("执行 SQL 命令系统出现异常！" +
                                            "【异常代码】" + ex.ToString());
                return false;

            }
            finally
            {
                this.m_Cmd.Parameters.Clear();       //走前先清空参数
            }
        }

        /// <summary>
        /// 从数据库执行一个不返回数据行的Transact-SQL 语句；
        /// 用法：非SQL返回查询，比如插入、更新、删除之类命令，例如“ExecuteNonQuery("insert into sta values('CISCO','CISCO')");”。
        /// </summary>
        /// <param name="sql">SQL字符串</param>
        /// <returns>
        /// true: 操作成功，返回命令执行后影响的行数；
        /// false: 操作失败，则为 -1。
        /// </returns>
        public override int ExecSqlCommandForAffectRow(string sql)
        {
            //设置SQL命令对象
            m_Cmd.Connection = this.m_Conn;
            m_Cmd.CommandText = sql;

            //判断是否有事务处理操作
            if (this.m_InTransaction)
                m_Cmd.Transaction = this.m_Trans;

            try
            {
                // For statements other than INSERT, UPDATE and DELETE the provider reports -1, the
                // same value the catch below returns on failure.
                int ret = m_Cmd.ExecuteNonQuery();

                //设置当前错误
                SetLastErrorMsg("执行 SQL 命令成功！");
                return ret;         //返回命令执行后影响的行数；
            }
            catch (OleDbException ex)
            {
                //设置当前错误
                SetLastErrorMsg("执行 SQL 命令系统出现异常！" +
                                            "【异常代码】" + ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// 从数据库执行一个不返回数据行的Transact-SQL 语句；
        /// 用法：非SQL返回查询，比如插入、更新、删除之类命令，例如“ExecuteNonQuery("insert into sta values('CISCO','CISCO')");”。
        /// </summary>
        /// <param name="sql">SQL字符串</param>
        /// <param name="parameters">参数列表</param>
        /// <returns>
        /// true: 操作成功，返回命令执行后影响的行数；
        /// false: 操作失败，则为 -1。
        /// </returns>
        public override int ExecSqlCommandForAffectRow(string sql, object[] parameters)
        {
            // An empty statement returns -1 before the collection is cleared, so parameters staged
            // earlier stay on m_Cmd.
            if (sql == "")
                return -1;

            //预注参数
            this.m_Cmd.Parameters.Clear();
            if (parameters != null)
            {
                foreach (OleDbParameter parameter in parameters)
                {
                    if (parameter != null)
                    {
                        //备参处理，查找备参为空的赋为 DBNull.Value 的参数；
                        if ((parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.Input)
                            && (parameter.Value == null || string.IsNullOrEmpty(parameter.Value.ToString())))
                        {
                            parameter.Value = DBNull.Value;
                        }

                        //添加参数；
                        this.m_Cmd.Parameters.Add(parameter);
                    }
                }
            }

            //设置SQL命令对象
            m_Cmd.Connection = this.m_Conn;
            m_Cmd.CommandText = sql;

            //判断是否有事务处理操作
            if (this.m_InTransaction) m_Cmd.Transaction = this.m_Trans;

            try
            {
                int ret = m_Cmd.ExecuteNonQuery();

                //设置当前错误
                SetLastErrorMsg("执行 SQL 命令成功！");
                return ret;         //返回命令执行后影响的行数；
            }
            catch (OleDbException ex)
            {
                //设置当前错误
                SetLastErrorMsg("执行 SQL 命令系统出现异常！" +
                                            "【异常代码】" + ex.ToString());
                return -1;
            }
            finally
            {
                this.m_Cmd.Parameters.Clear();       //走前先清空参数
            }
        }

        /// <summary>
        /// 执行SQL语句，并返回 DataSet 数据集合。
        /// </summary>
        /// <param name="sql">SQL查询语句</param>
        /// <returns>返回 DataSet 对象，执行异常返回 null</returns>
        public override DataSet ExecSqlForDataSet(string sql)
        {
            //绑定数据库连接对象
            m_Cmd.Connection = this.m_Conn;
            m_Cmd.CommandText = sql;

            //判断是否有事务处理操作
            if (this.m_InTransaction) m_Cmd.Transaction = this.m_Trans;

            try
            {
                DataSet retDataSet = new DataSet();
                OleDbDataAdapter selectCmd = new OleDbDataAdapter(); //数据查询适配器
                selectCmd.SelectCommand = this.m_Cmd;        //设置SELECT查询
                // The adapter runs m_Cmd as its SelectCommand on the already open connection and
                // leaves that connection open. Fill adds one table per result set, named Table,
                // Table1 and so on.
                selectCmd.Fill(retDataSet);                 //填充数据集

                //设置当前错误
                SetLastErrorMsg("执行 SQL 查询语句完毕！");
                return retDataSet;
            }
            catch (OleDbException ex)
            {
                //设置当前错误
                SetLastErrorMsg("执行 SQL 查询出现异常！" +
                                            "【异常代码】" + ex.ToString());
                // Only provider errors become null; other exception types reach the caller.
                return null;
            }
        }

        /// <summary>
        /// 执行SQL语句，并返回数据表对象（DataTable）。
        /// </summary>
        /// <param name="sql">SQL查询语句</param>
        /// <returns>返回 DataTable 对象，执行异常返回 null。</returns>
        public override DataTable ExecSqlForTable(string sql)
        {
            //绑定数据库连接对象
            m_Cmd.Connection = this.m_Conn;
            m_Cmd.CommandText = sql;

            //判断是否有事务处理操作
            if (this.m_InTransaction) m_Cmd.Transaction = this.m_Trans;

            try
            {
                DataTable retTable = new DataTable();
                OleDbDataAdapter selectCmd = new OleDbDataAdapter(); //数据查询适配器
                selectCmd.SelectCommand = this.m_Cmd;        //设置SELECT查询
                // Filling a DataTable keeps only the first result set of the statement.
                selectCmd.Fill(retTable);                 //填充数据集

                //设置当前错误
                SetLastErrorMsg("执行 SQL 查询语句完毕！");
                return retTable;
            }
            catch (OleDbException ex)
            {
                //设置当前错误
                SetLastErrorMsg("执行 SQL 查询出现异常！" +
                                            "【异常代码】" + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 执行SQL语句，并返回数据行对象（DataRow）。
        /// </summary>
        /// <param name="sql">SQL查询语句</param>
        /// <returns>返回 DataRow 对象，没有数据或执行异常返回 null。</returns>
        public override DataRow ExecSqlForDataRow(string sql)
        {
            //绑定数据库连接对象
            m_Cmd.Connection = this.m_Conn;
            m_Cmd.CommandText = sql;

            //判断是否有事务处理操作
            if (this.m_InTransaction) m_Cmd.Transaction = this.m_Trans;

            try
            {
                // Every matching row is loaded, then only the first one is returned. The row still
                // belongs to retTable, so its Table property still gives the column schema.
                DataTable retTable = new DataTable();
                OleDbDataAdapter selectCmd = new OleDbDataAdapter(); //数据查询适配器
                selectCmd.SelectCommand = this.m_Cmd;        //设置SELECT查询
                selectCmd.Fill(retTable);                 //填充数据集

                //设置当前错误
                SetLastErrorMsg("执行 SQL 查询语句完毕！");

                //返回数据集首行，没有数据则返回 null
                if (retTable.Rows.Count == 0)
                    return null;
                else
                    return retTable.Rows[0];
            }
            catch (OleDbException ex)
            {
                //设置当前错误
                SetLastErrorMsg("执行 SQL 查询出现异常！" +
                                            "【异常代码】" + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 执行查询SELECT语句，并返回OleDbDataReader实例类。
        /// </summary>
        /// <param name="sql">SQL查询语句</param>
        /// <returns>返回 OleDbDataReader 实例对象，执行异常返回 null。</returns>
        public OleDbDataReader ExeSqlForReader(string sql)
        {
            //绑定数据库连接对象
            m_Cmd.Connection = this.m_Conn;
            m_Cmd.CommandText = sql;

            //判断是否有事务处理操作
            if (this.m_InTransaction) m_Cmd.Transaction = this.m_Trans;

            try
            {
                OleDbDataReader retReader;                      //数据读取器
                // The reader runs on the shared m_Cmd and keeps the connection busy. The caller
                // must close it before anything else is executed through this instance.
                retReader = m_Cmd.ExecuteReader();

                //设置当前错误
                SetLastErrorMsg("执行查询语句完毕！");
                return retReader;
            }
            catch (OleDbException ex)
            {
                //设置当前错误
                SetLastErrorMsg("执行查询语句出现异常！" +
                                            "【异常代码】" + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 执行SQL语句，返回执行的行数。
        /// </summary>
        /// <param name="commandText">SQL语句</param>
        /// <returns>返回SQL语句执行后影响行数，错误返回 -1。</returns>
        public override int ExecCmd(string commandText)
        {
            // This is the same work as ExecSqlCommandForAffectRow, but it sets no success message,
            // so after success the last message is whatever an earlier call left.
            if (commandText == "")
                return -1;

            try
            {
                m_Cmd.Connection = this.m_Conn;
                m_Cmd.CommandText = commandText;

                //判断是否有事务处理操作
                if (this.m_InTransaction) m_Cmd.Transaction = this.m_Trans;

                return this.m_Cmd.ExecuteNonQuery();
            }
            catch (OleDbException ex)
            {
                //设置当前错误
                SetLastErrorMsg("执行 SQL 命令系统出现异常！" +
                                            "【异常代码】" + ex.ToString());
                return -1;
            }
        }

        /// <summary>
        /// 执行SQL语句，返回一个数据集。
        /// </summary>
        /// <param name="TBName">表名称</param>
        /// <param name="Keys">关键字</param>
        /// <param name="commandText">SQL语句</param>
        /// <param name="Clear">清理标志</param>
        /// <param name="DS">数据集</param>
        /// <returns>返回数据集的行数，错误返回 -1。</returns>
        public override int GetDS(string TBName, string Keys, string commandText, bool Clear, DataSet DS)
        {
            // Only text whose first six characters read SELECT, in any case, is filled; anything
            // else returns -1. Leading spaces count, so " select" is refused, and text shorter
            // than six characters makes Substring throw.
            if (commandText.Substring(0, 6).ToUpper() != "SELECT")
            {
                return -1; //Not query commands
            }

            // A separate adapter with its own command is built here, so m_Cmd and its staged
            // parameters are not used. The active transaction is attached to that new command.
            OleDbDataAdapter myDA = new OleDbDataAdapter(commandText, this.m_Conn);
            if (this.m_InTransaction) myDA.SelectCommand.Transaction = this.m_Trans;
            try
            {
                // With Clear false, an existing table named TBName receives the new rows as well:
                // matching rows are merged by primary key, and without a key the rows are
                // appended. The returned count then includes rows that were already there.
                if (Clear)
                {
                    DS.Tables.Clear();
                }
                myDA.Fill(DS, TBName);

                //填充关键字
                DbOperator.FillKeys(Keys, DS.Tables[TBName]);

                return DS.Tables[TBName].Rows.Count;
            }
            finally
            {
                // There is no catch, so exceptions from Fill or FillKeys reach the caller. The
                // adapter is disposed either way.
                myDA.Dispose();
            }

        }

        /// <summary>
        /// 生成二进制字段的参数，并添加到SQL命令对象中，以便以二进制流的方式写入Binary字段中；
        /// </summary>
        /// <param name="FieldName">字段名</param>
        /// <param name="FieldValue">取字段值，Byte数组或字符串；如果是字符串，则认为是缓存KEY，要求通过 Cache_UF_UserHostAddress_FieldName 键获取文件内容；</param>
        /// <returns>返回参数占位符，以便数据库操作时绑定使用。</returns>
        public override string GetBinaryCmd(string FieldName, object FieldValue)
        {
            //设置参数值
            if (FieldName == null || FieldName == "")
                FieldName = Utility.CommonAPI.GetVariableName(3);

            // OleDb binds text-command parameters by position to ? markers, so this parameter
            // fills the next ? after any parameters already on m_Cmd.
            OleDbParameter P1 = new OleDbParameter("@P1" + FieldName, OleDbType.Binary);
            if (FieldValue is String)
            {
                // A string value is treated as a cache key built from the request's REMOTE_HOST
                // and the field name; host h1 and field Photo give "Cache_UF_h1_Photo". The cached
                // object becomes the value, or DBNull if the key is absent. This needs a current
                // HttpContext.
                P1.Value = System.Web.HttpContext.Current.Cache["Cache_UF_" + System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_HOST"] + "_" + FieldName];
                if (P1.Value == null)
                    P1.Value = DBNull.Value;

            }
            else
            {
                P1.Value = FieldValue;
            }
            // The parameter is appended without clearing, so several binary fields can be staged
            // for one statement, in the same order as their ? markers.
            this.m_Cmd.Parameters.Add(P1);

            // The caller places this marker in the SQL text where the binary value belongs.
            return "?";
        }

        /// <summary>
        /// 生成插入命令字符串；
        /// </summary>
        /// <param name="Row">行对象</param>
        /// <returns>返回插入命令</returns>
        public override string GetInsertCmd(System.Data.DataRow Row)
        {
            string ColumnsValue = "";
            string ColumnsName = "";

            if (this.m_Cmd.Parameters != null)
            {
                // Clearing first drops parameters left from earlier statements, so only what is
                // staged while building this row's text remains on m_Cmd.
                this.m_Cmd.Parameters.Clear();
            }

            foreach (DataColumn column in Row.Table.Columns)
            {
                // Column names are bracketed so names containing spaces or reserved words stay
                // valid. The table name below is used as is.
                ColumnsName += ",[" + column.ColumnName + "]";
                //注意运算符优先次序，会影响运算结果，先做字符串验证运算出值后再进行加法运算； 
                ColumnsValue += "," + GetFieldValueCmd(Row, column);

            }

            // Columns Id and Name build ",[Id],[Name]" and ",v1,v2". The leading commas are
            // removed, giving Insert Into T ([Id],[Name]) Values (v1,v2). A table without columns
            // returns "".
            if (ColumnsValue != "")
            {
                ColumnsName = ColumnsName.Remove(0, 1);
                ColumnsValue = ColumnsValue.Remove(0, 1);
                ColumnsValue = "Insert Into " + Row.Table.TableName + " (" + ColumnsName + ") Values (" + ColumnsValue + ")";
            }

            return ColumnsValue;
        }

        /// <summary>
        /// 生成更新命令字符串；
        /// </summary>
        /// <param name="Row">行对象</param>
        /// <returns>返回修改命令</returns>
        public override string GetUpdateCmd(System.Data.DataRow Row)
        {
            string ColumnsValue = "";
            if (this.m_Cmd.Parameters != null)
            {
                this.m_Cmd.Parameters.Clear();
            }

            string TBKey = "";

            // Only the first primary-key column is left out of the SET list. Without a primary
            // key, every column is assigned.
            if (Row.Table.PrimaryKey.Length > 0)
                TBKey = Row.Table.PrimaryKey[0].ColumnName;

            foreach (DataColumn column in Row.Table.Columns)
            {
                if (column.ColumnName == TBKey)
                {
                }
                else
                {
                    // For table T with key Id and columns Id, Name and Qty, this builds ",[Name] =
                    // v1,[Qty] = v2"; the leading comma is removed below.
                    ColumnsValue += "," + "[" + column.ColumnName + "] = " + GetFieldValueCmd(Row, column);

                }
            }

            if (ColumnsValue != "")
            {
                ColumnsValue = ColumnsValue.Remove(0, 1);
                // The WHERE clause comes from GetKeyWhere on the same row.
                ColumnsValue = "Update " + Row.Table.TableName + " Set " + ColumnsValue + " Where " + GetKeyWhere(Row);
            }

            // If the key is the only column, nothing is assigned and an empty string is returned
            // instead of a statement.
            return ColumnsValue;
        }

        /// <summary>
        /// 生成删除命令字符串；
        /// </summary>
        /// <param name="TBName">表名列表</param>
        /// <param name="Row">行对象</param>
        /// <returns>返回删除命令</returns>
        public override string GetDeleteCmd(string TBName, DataRow Row)
        {
            // The table comes from TBName rather than Row.Table.TableName, so the caller chooses
            // which table the delete runs against.
            return "Delete from " + TBName + " Where " + GetKeyWhere(Row);
        }

        /// <summary>
        /// 从服务器取出尺码图片写入数据库
        /// 返回写入是否成功
        /// </summary>
        public override bool UpdateBinanyField(byte[] Image, string TableName, string FieldName, string SqlWhere)
        {
            try
            {
                string imageKey = "@" + FieldName;

                // An empty array writes the literal NULL and stages no parameter. Image itself
                // must not be null, because Length is read first.
                if (Image.Length == 0)
                {
                    imageKey = "NULL";
                }
                else
                {
                    if (this.m_Cmd.Parameters != null)
                    {
                        this.m_Cmd.Parameters.Clear();
                    }
                    OleDbParameter Param = new OleDbParameter("@" + FieldName, OleDbType.Binary);
                    Param.Value = Image;
                    this.m_Cmd.Parameters.Add(Param);
                }

                // Table, field and condition are joined directly into the statement text; imageKey
                // is either the parameter name or NULL.
                this.m_Cmd.CommandText = "update " + TableName + " set " + FieldName + " = " + imageKey + " where " + SqlWhere;
                this.m_Cmd.Connection = this.m_Conn;                             //绑定数据库连接对象
                if (m_InTransaction) this.m_Cmd.Transaction = this.m_Trans;     //增加事务支持

                this.m_Cmd.ExecuteNonQuery();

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
        /// /从服务器取出尺码字符写入数据库
        /// 返回写入是否成功
        /// </summary>
        public override bool UpdateLongField(string TableName, string FieldName, string FieldValue, string SqlWhere)
        {
            try
            {
                string strKey = "@" + FieldName;

                // Equals is called on FieldValue, so it must not be null; passing String.Empty
                // writes NULL.
                if (FieldValue.Equals(String.Empty))
                {
                    strKey = "NULL";
                }
                else
                {
                    if (this.m_Cmd.Parameters != null)
                    {
                        this.m_Cmd.Parameters.Clear();
                    }
                    //注意OleDbType.Long是不存在的，取LongVarChar是对应SQLServer的Text，而非Ntext；
                    OleDbParameter Param = new OleDbParameter("@" + FieldName, OleDbType.LongVarChar);
                    // LongVarChar carries the long text value as a single parameter instead of
                    // placing it in the SQL text.
                    Param.Value = FieldValue;
                    this.m_Cmd.Parameters.Add(Param);
                }

                this.m_Cmd.CommandText = "update " + TableName + " set " + FieldName + " = " + strKey + " where " + SqlWhere;
                this.m_Cmd.Connection = this.m_Conn;                             //绑定数据库连接对象
                if (m_InTransaction) this.m_Cmd.Transaction = this.m_Trans;     //增加事务支持

                this.m_Cmd.ExecuteNonQuery();

                SetLastErrorMsg("数据库大字节字段更新完毕！");
                return true;
            }
            catch (Exception ex)
            {
                // Unlike UpdateBinanyField, every exception type is caught here and returns false.
                SetLastErrorMsg("大字节字段更新操作出现异常，异常原因：" + ex.ToString());
                return false;
            }
        }


        /// <summary>
        /// 执行含冒号参数的SQL命令，实现比较大的字符串字段写入数据库中；
        /// 返回写入是否成功
        /// </summary>
        public override bool ExecInsertSqlByLongFiled(string sql, string FieldName, string FieldValue)
        {
            try
            {
                // With FieldName Memo, "insert into T values(1, :Memo)" becomes "insert into T
                // values(1, @Memo)". If FieldValue is empty, the next step makes it "insert into T
                // values(1, NULL)".
                sql = sql.Replace(":" + FieldName, "@" + FieldName);//注意冒号换成@

                if (FieldValue.Equals(String.Empty))
                {
                    sql = sql.Replace("@" + FieldName, "NULL");
                }
                else
                {
                    if (this.m_Cmd.Parameters != null)
                    {
                        this.m_Cmd.Parameters.Clear();
                    }
                    // A parameter is staged only when there is text to write; the empty case
                    // already replaced the marker with NULL.
                    OleDbParameter Param = new OleDbParameter(":" + FieldName, OleDbType.LongVarChar);
                    Param.Value = FieldValue;
                    this.m_Cmd.Parameters.Add(Param);
                }

                this.m_Cmd.CommandText = sql;
                this.m_Cmd.Connection = this.m_Conn;                             //绑定数据库连接对象
                if (m_InTransaction) this.m_Cmd.Transaction = this.m_Trans;     //增加事务支持

                this.m_Cmd.ExecuteNonQuery();

                SetLastErrorMsg("数据库大字节字段更新完毕！");
                return true;
            }
            catch (Exception ex)
            {
                SetLastErrorMsg("大字节字段更新操作出现异常，异常原因：" + ex.ToString());
                return false;
            }
        }

        #endregion 方法和属性

        #region 高性能查询方法

        /// <summary>
        /// 返回分页操作后的数据表，pageSize大于0才实现真正的分页并返回指定的记录数；
        /// 如果 tableName 中包含参数 {0}，表示 sqlWhere 是间接参数，参数在 tableName 的开头出现；
        /// </summary>
        /// <param name="tableName">表格的名称；</param>
        /// <param name="selectedFields">表格的查询字段；</param>
        /// <param name="keyField">SQL关键字段（必须唯一，不可为空）；</param>
        /// <param name="pageSize">页面记录数；</param>
        /// <param name="pageIndex">页面的当前页码；</param>
        /// <param name="sqlWhere">记录约束条件，如："ProdID='0521069652158' and 状态 = '1'"；</param>
        /// <param name="orderBy">排序规则（必须是关键字列排序，Access数据库要求，"order by ProdID"）；</param>
        /// <param name="totalCount">记录的总条数；</param>
        public override DataTable GetPagingDataTable(string tableName, string selectedFields, string keyField, int pageSize,
            int pageIndex, string sqlWhere, string orderBy, ref int totalCount)
        {
            /***
             * 注意：对于大表格的查询应当采用速度更快的查询方式（查询代码采用的是基于关键字查询的性能最高算法，该算法只对双关键字以上的表有效，
             * 单关键字的大表格速度次之，其它的非关键字列的查询，性能就差得多了；
             * 
             * 算法的实质：通过一个分组的总数少的结果集A来驱动表格，只筛查表格中关键字列的数据，查询不涉及非关键字列的数据，
             * 当查询进行到第二个子查询的时候，就已经使表格从原来非关键字列的性能瓶颈区中脱离出来了，
             * 查询到第三层的时候，查询已经进入高性能区，查询的效率已经很高了；
             * 
             * 如果有特殊查询影响到查询的性能，可以通过查询日志监控到，然后根据实际情况调整查询方式；
             * 
             * 关键字列要建好索引，最好是数值型索引字段；trim()性能很差，一般不要在排序列、关联列上使用；
             * 
             * 用法案例：[0]=表格名, [1]=表格查询字段, [2]=关键字, [3]=pageSize, [4]=currentNumber,  [5]=Where条件, [6]=Order by排序语句;
             * DataTable table=DbOperator.GetPagingDataTable("[产品档案表]", "ProdID,商品名称,商品原名称", "ProdID", 18, 1, " str='1' ", " ORDER BY ProdID"); 
             * 
             ***/

            //Access数据库分页方式（由于没有存储过程，只好用Select语句直接实现动态的分页操作）
            if (DbOperator.DbType.ToUpper() == "ACCESS")
            {
                //定义存储Select语句的分页语句
                string strPaging = "";

                //处理排序字段和相关条件
                if (orderBy == null) orderBy = ""; else orderBy = " " + orderBy;
                // A {0} in tableName marks where the condition goes: "(select * from T where {0})"
                // with sqlWhere "a=1" becomes "(select * from T where a=1)". sqlWhere is then
                // emptied so the condition is not appended a second time.
                if (tableName.IndexOf("{0}") != -1)
                {
                    tableName = tableName.Replace("{0}", sqlWhere);
                    sqlWhere = "";
                }
                else
                {
                    // Without a {0} marker, a non-empty condition is appended to the table as a
                    // normal WHERE clause.
                    if (!string.IsNullOrEmpty(sqlWhere)) sqlWhere = " where " + sqlWhere;
                }

                //如果库名称中包含select则表名采用后面的替换方式
                if (tableName.ToLower().IndexOf("select") != -1 && tableName.Trim().ToLower().IndexOf("(select") != 0)
                    tableName = ("(" + tableName.Replace("\r\n", " ") + ") TBN");
                else
                    tableName = (tableName + " TBN");

                // Text containing select that does not already start with "(select" was wrapped
                // above as a derived table aliased TBN; a plain name just got the alias.
                // Convert.ToInt32 turns a null scalar into 0, so a failed count reports 0 rows.
                totalCount = System.Convert.ToInt32(this.ExecuteScalar("select count(*) from " + tableName + sqlWhere));

                // A pageSize of 0 returns every matching row unpaged, while totalCount still holds
                // the full count.
                if (pageSize == 0)
                {
                    return this.ExecSqlForTable("select " + selectedFields + " from " + tableName + sqlWhere + orderBy);
                }
                else
                {
                    // The first page needs only a single TOP over the ordered source.
                    if (pageIndex == 1)
                    {
                        strPaging = "select top " + pageSize + " " + selectedFields + " from " + tableName + sqlWhere + orderBy;
                    }
                    else
                    {
                        // With pageSize 10 and pageIndex 3, the top 30 ordered rows are taken,
                        // then rows whose keyField is among the top 20 are dropped, leaving rows
                        // 21 to 30. keyField must be unique, and orderBy must order both
                        // subqueries the same way, or pages overlap.
                        strPaging = "select " + selectedFields + " from (select top " + (pageIndex * pageSize) + " * from " + tableName + sqlWhere + orderBy +
                                    ") AR where AR." + keyField + " not in (select top " + (pageSize * (pageIndex - 1)) + " " + keyField + " from " + tableName +
                                    sqlWhere + orderBy + ")";
                    }
                    return this.ExecSqlForTable(strPaging);
                }
            }
            else //SqlServer数据库分页方式（采用的是存储过程分页，效率最高，扩展性强，操作更简单）
            {
                try
                {
                    string strSql = "";

                    // Here any text containing select is wrapped, even text that already starts
                    // with a parenthesis, unlike the Access branch.
                    if (tableName.ToLower().IndexOf("select") != -1)
                        tableName = ("(" + tableName.Replace("\r\n", " ") + ") TBN");
                    else
                        tableName = (tableName + " TBN");

                    // The {0} test runs on the already wrapped name. When the marker is present,
                    // sqlWhere is substituted into it and no WHERE clause is appended.
                    if (tableName.IndexOf("{0}") == -1)
                    {
                        strSql = string.Format("select {0} from {1}{2}{3}", selectedFields, tableName
                            , string.IsNullOrEmpty(sqlWhere) ? "" : " WHERE " + sqlWhere, string.IsNullOrEmpty(orderBy) ? "" : " " + orderBy);
                    }
                    else
                    {
                        strSql = string.Format("select {0} from {1}{2}", selectedFields, tableName.Replace("{0}", sqlWhere)
                            , string.IsNullOrEmpty(orderBy) ? "" : " " + orderBy);
                    }

                    //返回总记录数，以便绑定记录总数
                    if (pageSize == 0)
                    {
                        // totalCount is computed here only for unpaged requests; for paged ones
                        // the stored procedure supplies it.
                        if (tableName.IndexOf("{0}") == -1)
                            totalCount = System.Convert.ToInt32(ExecuteScalar(string.Format("select COUNT(1) from {0}{1}", tableName, string.IsNullOrEmpty(sqlWhere) ? "" : " WHERE " + sqlWhere)));
                        else
                            totalCount = System.Convert.ToInt32(ExecuteScalar("select count(1) from " + tableName.Replace("{0}", sqlWhere)));
                        return ExecSqlForTable(strSql);
                    }

                    // The fully built SELECT, including its ORDER BY, is handed to the
                    // stored-procedure overload, which pages that text.
                    return this.GetPagingDataTable(strSql, pageSize, pageIndex, ref totalCount);
                }
                catch (Exception ex)
                {
                    //设置当前错误
                    SetLastErrorMsg("执行存储过程出现异常！" +
                                                "【异常代码】" + ex.ToString());
                    return null;
                }
            }
        }

        /// <summary>
        /// 返回分页操作后的数据表；
        /// </summary>
        /// <param name="sql">查询命令；</param>
        /// <param name="pageSize">每页的记录数；</param>
        /// <param name="pageIndex">页面的当前页码；</param>
        /// <param name="totalCount">记录的总条数；</param>
        public DataTable GetPagingDataTable(string sql, int pageSize, int pageIndex, ref int totalCount)
        {
            try
            {
                m_Cmd.Connection = this.m_Conn;
                // The shared command is switched to StoredProcedure here and set back to Text in
                // finally, because every other method runs m_Cmd as a text command.
                m_Cmd.CommandText = "up_zbh_DivPageBySql";
                m_Cmd.CommandType = CommandType.StoredProcedure;

                //判断是否有事务处理操作
                if (this.m_InTransaction) m_Cmd.Transaction = this.m_Trans;

                // Parameters are added to the existing collection without clearing it first. They
                // bind by position, so the collection is expected to be empty on entry.
                OleDbParameter myParam = m_Cmd.Parameters.Add("@strSql", OleDbType.VarChar, 5000);
                myParam.Value = sql;

                myParam = m_Cmd.Parameters.Add("@nPageSize", OleDbType.Integer, 4);
                myParam.Value = pageSize;

                myParam = m_Cmd.Parameters.Add("@nPageCount", OleDbType.Integer, 4);
                // The procedure's @nPageCount parameter receives the page index.
                myParam.Value = pageIndex;

                OleDbDataAdapter myCommad = new OleDbDataAdapter();  //创建数据库连接适配器
                myCommad.SelectCommand = m_Cmd;                 //绑定SQL查询
                DataSet myDataSet = new DataSet();               //创建数据集
                // Fill names the procedure's result sets Table, Table1 and Table2. At least three
                // are required, because the second and third are read below.
                myCommad.Fill(myDataSet);                           //从数据库中查询填充数据集
                myCommad.Dispose();                                 //释放内存

                //设置当前错误
                SetLastErrorMsg("执行存储过程成功！");

                if (myDataSet != null)
                {
                    // The total comes from column nRecordCount in the first row of the second
                    // result set, and the page rows are the third set. If the procedure returns
                    // fewer sets, this throws and the catch returns null.
                    totalCount = System.Convert.ToInt32(myDataSet.Tables[1].Rows[0]["nRecordCount"]);
                    return myDataSet.Tables[2];
                }

                return null;

            }
            catch (Exception ex)
            {
                //设置当前错误
                SetLastErrorMsg("执行存储过程出现异常！" +
                                            "【异常代码】" + ex.ToString());
                return null;
            }
            finally
            {
                //恢复命令对象，以免影响后续的SQL命令
                m_Cmd.CommandType = CommandType.Text;
                // Clearing the parameters restores the shared command for the next caller, whether
                // or not the procedure succeeded.
                m_Cmd.Parameters.Clear();
            }
        }

        /// <summary>
        /// 取总记录数
        /// </summary>
        /// <param name="tableName">表格名称</param>
        /// <param name="sqlWhere">条件</param>
        /// <returns>返回记录总数</returns>
        public override int GetRecordCount(string tableName, string sqlWhere)
        {
            // Text containing select is wrapped as a derived table aliased TBN. Unlike
            // GetPagingDataTable, a plain table name gets no alias.
            if (tableName.ToLower().IndexOf("select") != -1) tableName = ("(" + tableName.Replace("\r\n", " ") + ") TBN");

            // A {0} marker takes the condition, and sqlWhere is emptied so the condition is not
            // added twice.
            if (tableName.IndexOf("{0}") != -1) { tableName = tableName.Replace("{0}", sqlWhere); sqlWhere = ""; }

            string strSql = string.Empty;

            if (string.IsNullOrEmpty(sqlWhere))
                strSql = "select count(0) from " + tableName;
            else
                strSql = ("select count(0) from " + tableName + " where " + sqlWhere);

            // Table T with sqlWhere "a=1" runs "select count(0) from T where a=1". A null scalar
            // from a failed query converts to 0.
            return System.Convert.ToInt32(ExecuteScalar(strSql));
        }

        /// <summary>
        /// 一种从指定表中获取列表框绑定用的数据集合的 ADO 存在方式，效率很高，推荐使用；实现从数据表中获取数据并一次性绑定到下拉列表框控件的操作
        /// 说明：常用于省市地区信息，产品分类信息，产品基本信息的绑定，以便客户端下拉框的实现；
        /// 参数说明：
        /// [DropDownList] 下拉列列框控件对象
        /// [TableName] 表格名称
        /// [valueField] 下拉框项的Value值对应表格中的字段名
        /// [nameField] 下拉框项的Text值对应表格中的字段名
        /// [sqlWhere] 查询条件，可以为空
        /// [nullText] 第一个选项的显示值，如果为NULL，也就意味着第一个选项的Value值取空值，同"[choose]请选择"类似的效果；
        /// [selectedValue] 指定默认的选择项目,具备与写Dropdownlist.SelectedValue = Value相同含义；
        /// 说明：设计此方法的用意是为了减少网页中绑定下拉框数据集重复的代码量
        /// </summary>
        public override bool BindDropDownListFromDB(DropDownList objDropDownList, String tableName, string valueField,
           string nameField, string sqlWhere, string nullText, string selectedValue)
        {
            try
            {
                //声明SQL变量
                string strSql;

                // A null condition becomes empty, and a non-empty one gets a leading " where ".
                if (sqlWhere == null) sqlWhere = ""; else if (sqlWhere != "") sqlWhere = " where " + sqlWhere;

                //先把DropDownList里面所有的数据项清除 
                objDropDownList.Items.Clear();

                //查询表格字段名，注意名称和值的优先顺序
                objDropDownList.DataTextField = nameField;   //dropDownList的项Text属性的显示，相当于ComboBox的DisplayMember
                objDropDownList.DataValueField = valueField;  //dropDownList绑定的值域Value，相当于ComboBox的ValueMember

                //定义SQL字符串，并取数据 
                strSql = "select " + nameField + "," + valueField + " from " + tableName + sqlWhere;
                // ExecSqlForDataSet returns null on a provider error, and that null is bound as
                // the data source.
                DataSet MyDataSet = this.ExecSqlForDataSet(strSql); //执行SQL命令，返回数据集列表

                //设置DataSet为绑定DDL列表的数据源，然后调用DataBind()方法即可完成操作 
                objDropDownList.DataSource = MyDataSet;
                // With no DataMember set, the list binds to the first table of the DataSet.
                objDropDownList.DataBind();

                //设置start节点，以便DDL列表选择的时候不出错 
                //首先判断nullText不为空，如果为空也就意味着，第一选项的Value值取Null,比如常规[Choose]选项；
                if (nullText != null)
                {
                    // A null nullText, or "NULL" in any case, adds no placeholder. Any other text,
                    // even an empty one, becomes a first item with an empty value. It is inserted
                    // after DataBind so the binding does not remove it.
                    if (nullText.ToUpper() != "NULL")
                        objDropDownList.Items.Insert(0, new ListItem(nullText, ""));
                }           //也就是说当为Null的时候则不用插入选项；

                //选择默认的选项
                if (selectedValue != null)
                    objDropDownList.SelectedValue = selectedValue;

            }
            catch
            {
                // Every exception returns false, including one raised by selecting a value that is
                // not among the items.
                return false;
            }

            return true;
        }

        #endregion
    }
}
