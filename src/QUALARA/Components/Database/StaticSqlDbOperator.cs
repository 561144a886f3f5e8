using System;
using System.Data;
using System.Data.SqlClient;

namespace QUALARA.Components.Database
{
    /// <summary>
    /// SqlDbOperator 的静态调用方式：每次调用按连接字串打开一个 SqlDbOperator，执行后释放；
    /// 不带连接字串的重载使用默认连接（DbOperator.ConnectionString）
    /// </summary>
    public static class StaticSqlDbOperator
    {
        #region  辅助函数
        /// <summary>
        /// 在连接字串（为空时为默认连接）上打开 SqlDbOperator 执行 action，执行后释放
        /// </summary>
        private static T Run<T>(string connStr, Func<SqlDbOperator, T> action)
        {
            using (SqlDbOperator op = string.IsNullOrEmpty(connStr) ? new SqlDbOperator() : new SqlDbOperator(DbOperator.GetDecryptConnStr(connStr)))
            {
                return action(op);
            }
        }

        /// <summary>
        /// 把参数挂到 SqlDbOperator 的命令对象上执行查询，执行后取下参数（参数对象可再用）
        /// </summary>
        private static T RunWithParameters<T>(string connStr, SqlParameter[] parameters, Func<SqlDbOperator, T> query)
        {
            return Run(connStr, op =>
            {
                op.m_Cmd.Parameters.Clear();
                if (parameters != null)
                {
                    foreach (SqlParameter p in parameters)
                    {
                        if (p == null) continue;
                        if (p.Value == null) p.Value = DBNull.Value;
                        op.m_Cmd.Parameters.Add(p);
                    }
                }
                try
                {
                    return query(op);
                }
                finally
                {
                    op.m_Cmd.Parameters.Clear();
                }
            });
        }
        #endregion

        #region  执行命令
        /// <summary>
        /// 在默认连接上执行 SQL 命令，返回是否成功
        /// </summary>
        public static bool ExecSqlCommand(string sql)
        {
            return Run(null, op => op.ExecSqlCommand(sql));
        }

        /// <summary>
        /// 执行 SQL 命令，返回是否成功
        /// </summary>
        /// <param name="connStr">连接字串</param>
        /// <param name="sql">SQL 命令</param>
        public static bool ExecSqlCommand(string connStr, string sql)
        {
            return Run(connStr, op => op.ExecSqlCommand(sql));
        }

        /// <summary>
        /// 执行带参数的 SQL 命令，返回是否成功
        /// </summary>
        public static bool ExecSqlCommand(string connStr, string sql, SqlParameter[] parameters)
        {
            return Run(connStr, op => op.ExecSqlCommand(sql, parameters));
        }

        /// <summary>
        /// 在默认连接上执行 SQL 命令，返回受影响的行数
        /// </summary>
        public static int ExecSqlCommandForAffectRow(string sql)
        {
            return Run(null, op => op.ExecSqlCommandForAffectRow(sql));
        }

        /// <summary>
        /// 执行 SQL 命令，返回受影响的行数
        /// </summary>
        public static int ExecSqlCommandForAffectRow(string connStr, string sql)
        {
            return Run(connStr, op => op.ExecSqlCommandForAffectRow(sql));
        }

        /// <summary>
        /// 在默认连接上执行带参数的 SQL 命令，返回受影响的行数
        /// </summary>
        public static int ExecSqlCommandForAffectRow(string sql, SqlParameter[] parameters)
        {
            return Run(null, op => op.ExecSqlCommandForAffectRow(sql, parameters));
        }

        /// <summary>
        /// 执行带参数的 SQL 命令，返回受影响的行数
        /// </summary>
        public static int ExecSqlCommandForAffectRow(string connStr, string sql, SqlParameter[] parameters)
        {
            return Run(connStr, op => op.ExecSqlCommandForAffectRow(sql, parameters));
        }
        #endregion

        #region  查询
        /// <summary>
        /// 在默认连接上查询第一行
        /// </summary>
        public static DataRow ExecSqlForDataRow(string sql)
        {
            return Run(null, op => op.ExecSqlForDataRow(sql));
        }

        /// <summary>
        /// 查询第一行，无数据或出错返回 null
        /// </summary>
        public static DataRow ExecSqlForDataRow(string connStr, string sql)
        {
            return Run(connStr, op => op.ExecSqlForDataRow(sql));
        }

        /// <summary>
        /// 带参数查询第一行，无数据或出错返回 null
        /// </summary>
        public static DataRow ExecSqlForDataRow(string connStr, string sql, SqlParameter[] parameters)
        {
            return RunWithParameters(connStr, parameters, op => op.ExecSqlForDataRow(sql));
        }

        /// <summary>
        /// 查询返回 DataSet，出错返回 null
        /// </summary>
        public static DataSet ExecSqlForDataSet(string connStr, string sql)
        {
            return Run(connStr, op => op.ExecSqlForDataSet(sql));
        }

        /// <summary>
        /// 在默认连接上查询返回 DataTable
        /// </summary>
        public static DataTable ExecSqlForTable(string sql)
        {
            return Run(null, op => op.ExecSqlForTable(sql));
        }

        /// <summary>
        /// 查询返回 DataTable，出错返回 null
        /// </summary>
        public static DataTable ExecSqlForTable(string connStr, string sql)
        {
            return Run(connStr, op => op.ExecSqlForTable(sql));
        }

        /// <summary>
        /// 带参数查询返回 DataTable，出错返回 null
        /// </summary>
        public static DataTable ExecSqlForTable(string connStr, string sql, SqlParameter[] parameters)
        {
            return RunWithParameters(connStr, parameters, op => op.ExecSqlForTable(sql));
        }

        /// <summary>
        /// 查询首行首列，出错返回 null
        /// </summary>
        public static object ExecuteScalar(string connStr, string sql)
        {
            return Run(connStr, op => op.ExecuteScalar(sql));
        }

        /// <summary>
        /// 在默认连接上带参数查询首行首列
        /// </summary>
        public static object ExecuteScalar(string sql, SqlParameter[] parameters)
        {
            return Run(null, op => op.ExecuteScalar(sql, parameters));
        }

        /// <summary>
        /// 带参数查询首行首列，出错返回 null
        /// </summary>
        public static object ExecuteScalar(string connStr, string sql, SqlParameter[] parameters)
        {
            return Run(connStr, op => op.ExecuteScalar(sql, parameters));
        }

        /// <summary>
        /// 在默认连接上查询首行首列的字符串
        /// </summary>
        public static string ExecuteScalarForNotNull(string sql)
        {
            return Run(null, op => op.ExecuteScalarForNotNull(sql));
        }

        /// <summary>
        /// 查询首行首列的字符串，为空或出错返回空串
        /// </summary>
        public static string ExecuteScalarForNotNull(string connStr, string sql)
        {
            return Run(connStr, op => op.ExecuteScalarForNotNull(sql));
        }

        /// <summary>
        /// 在默认连接上带参数查询首行首列的字符串，为空或出错返回空串
        /// </summary>
        public static string ExecuteScalarForNotNull(string sql, SqlParameter[] parameters)
        {
            return Convert.ToString(ExecuteScalar(sql, parameters));
        }

        /// <summary>
        /// 查询结果转为字符串：一列时以“,”连接各值；多列时各列以“,”、各行以“;”连接
        /// </summary>
        public static string GetDataList(string connStr, string sql)
        {
            return Run(connStr, op => op.GetDataList(sql));
        }
        #endregion
    }
}
