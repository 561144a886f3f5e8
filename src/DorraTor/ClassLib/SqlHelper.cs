using System;
using System.Data;
using System.Data.SqlClient;

namespace DorraTor.ClassLib
{
    /// <summary>
    /// SQL Server 数据访问帮助类：按连接字串执行 SQL 语句或存储过程，连接随用随开随关
    /// </summary>
    public static class SqlHelper
    {
        #region  辅助函数
        /// <summary>
        /// 生成命令对象并挂上参数（输入参数值为 null 时改为 DBNull）
        /// </summary>
        private static SqlCommand PrepareCommand(SqlConnection connection, CommandType commandType, string commandText, SqlParameter[] commandParameters)
        {
            SqlCommand cmd = new SqlCommand(commandText, connection);
            cmd.CommandType = commandType;
            if (commandParameters != null)
            {
                foreach (SqlParameter p in commandParameters)
                {
                    if (p == null) continue;
                    if (p.Value == null && (p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput))
                        p.Value = DBNull.Value;
                    cmd.Parameters.Add(p);
                }
            }
            return cmd;
        }

        /// <summary>
        /// 打开连接执行命令，执行后取下参数（输出参数值保留在参数对象中）并关闭连接
        /// </summary>
        private static T Execute<T>(string connectionString, CommandType commandType, string commandText, SqlParameter[] commandParameters, Func<SqlCommand, T> action)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                using (SqlCommand cmd = PrepareCommand(connection, commandType, commandText, commandParameters))
                {
                    try
                    {
                        return action(cmd);
                    }
                    finally
                    {
                        cmd.Parameters.Clear();
                    }
                }
            }
        }
        #endregion

        #region  ExecuteNonQuery
        /// <summary>
        /// 执行不返回结果集的命令，返回受影响的行数
        /// </summary>
        /// <param name="connectionString">连接字串</param>
        /// <param name="commandType">命令类型（存储过程或 SQL 语句）</param>
        /// <param name="commandText">存储过程名或 SQL 语句</param>
        /// <param name="commandParameters">参数</param>
        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Execute(connectionString, commandType, commandText, commandParameters, cmd => cmd.ExecuteNonQuery());
        }
        #endregion

        #region  ExecuteDataset
        /// <summary>
        /// 执行命令，返回全部结果集
        /// </summary>
        /// <param name="connectionString">连接字串</param>
        /// <param name="commandType">命令类型（存储过程或 SQL 语句）</param>
        /// <param name="commandText">存储过程名或 SQL 语句</param>
        /// <param name="commandParameters">参数</param>
        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Execute(connectionString, commandType, commandText, commandParameters, cmd =>
            {
                DataSet ds = new DataSet();
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    da.Fill(ds);
                }
                return ds;
            });
        }

        /// <summary>
        /// 执行存储过程，返回全部结果集；parameterValues 为按名称对应的 SqlParameter
        /// </summary>
        /// <param name="connectionString">连接字串</param>
        /// <param name="spName">存储过程名</param>
        /// <param name="parameterValues">SqlParameter 参数</param>
        public static DataSet ExecuteDataset(string connectionString, string spName, params object[] parameterValues)
        {
            SqlParameter[] commandParameters = null;
            if (parameterValues != null)
            {
                commandParameters = new SqlParameter[parameterValues.Length];
                for (int i = 0; i < parameterValues.Length; i++)
                {
                    commandParameters[i] = parameterValues[i] as SqlParameter;
                    if (commandParameters[i] == null && parameterValues[i] != null)
                        throw new ArgumentException("存储过程 " + spName + " 的第 " + (i + 1) + " 个参数不是 SqlParameter！", "parameterValues");
                }
            }
            return ExecuteDataset(connectionString, CommandType.StoredProcedure, spName, commandParameters);
        }
        #endregion

        #region  ExecuteReader
        /// <summary>
        /// 执行命令，返回 SqlDataReader；关闭 reader 时关闭连接
        /// </summary>
        /// <param name="connectionString">连接字串</param>
        /// <param name="commandType">命令类型（存储过程或 SQL 语句）</param>
        /// <param name="commandText">存储过程名或 SQL 语句</param>
        /// <param name="commandParameters">参数</param>
        public static SqlDataReader ExecuteReader(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            SqlConnection connection = new SqlConnection(connectionString);
            try
            {
                connection.Open();
                SqlCommand cmd = PrepareCommand(connection, commandType, commandText, commandParameters);
                SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                //只有输入参数时取下参数，以便参数对象再用；有输出参数时须等 reader 关闭后才有值，不能取下
                bool inputOnly = true;
                foreach (SqlParameter p in cmd.Parameters)
                {
                    if (p.Direction != ParameterDirection.Input) inputOnly = false;
                }
                if (inputOnly) cmd.Parameters.Clear();
                return reader;
            }
            catch
            {
                connection.Close();
                throw;
            }
        }
        #endregion

        #region  ExecuteScalar
        /// <summary>
        /// 执行命令，返回首行首列
        /// </summary>
        /// <param name="connectionString">连接字串</param>
        /// <param name="commandType">命令类型（存储过程或 SQL 语句）</param>
        /// <param name="commandText">存储过程名或 SQL 语句</param>
        /// <param name="commandParameters">参数</param>
        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            return Execute(connectionString, commandType, commandText, commandParameters, cmd => cmd.ExecuteScalar());
        }
        #endregion
    }
}
