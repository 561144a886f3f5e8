/*
 * Builds the matching DbOperator subclass from the DbType and connection string read once from
 * AppSettings; DbType defaults to "SQL" when the setting is absent. The parameterless overload
 * uses the configured string, and each call also copies DbType into the shared static
 * DbOperator.DbType.
 */
using System;
using System.Configuration;
using System.Web;
using System.Text.RegularExpressions;

namespace QUALARA.Components.Database{

	/// <summary>
	///DbBridge 的摘要说明
	/// </summary>
	public class DbBridge{

		/// <summary>
		/// 数据库类型
		/// </summary>
		public static string DbType = System.Configuration.ConfigurationManager.AppSettings["DbType"] ?? "SQL";

		/// <summary>
		/// 数据库连接字串
		/// </summary>
		public static string ConnectionString = System.Configuration.ConfigurationManager.AppSettings["HDSSqlConnStr"];

		/// <summary>
		/// 获取数据库操作对象
		/// </summary>
		public static DbOperator GetDbOperator()
		{
			return GetDbOperator(ConnectionString);
		}

		/// <summary>
		/// 获取数据库操作对象
		/// </summary>
		/// <param name="connectionString">数据库连接字串</param>
		public static DbOperator GetDbOperator(string connectionString)
		{
			// A null or empty argument falls back to the configured connection string.
			if(string.IsNullOrEmpty(connectionString))
			{
				connectionString = ConnectionString;
			}
            DbOperator.DbType = DbType;
			// Type names compare case-insensitively; any unrecognised type gets an OleDbOperator.
			if(DbType.ToUpper() == "SQL"){
				connectionString = DbOperator.GetDecryptConnStr(connectionString);
                // After decryption, a string naming a Provider is routed to OLE DB instead of
                // SqlDbOperator.
                if (connectionString.IndexOf("Provider=") == -1)
                    return new SqlDbOperator(connectionString);//Sql数据库
                else
                    return new OleDbOperator(connectionString);
			}else if(DbType.ToUpper() == "ACCESS"){
                // Without a colon the path counts as relative: "Data Source=~/App_Data/a.mdb" maps
                // "~/App_Data" through MapPath, keeping "/a.mdb".
                if (connectionString.IndexOf(":") == -1)
                {
                    connectionString = new Regex(@"Data Source[\s]*\=[\s]*([^;]+)(/[^;/]+)(;|$)").Replace(connectionString, new MatchEvaluator(restoreDBPath));
                }
                return new OleDbOperator(connectionString);//Access数据库
			}else if (DbType.ToUpper() == "ORACLE")
                return new OracleDbOperator(connectionString); //Oracle数据库
            //else if (DbType.ToUpper() == "XML")
            //    return new XmlDbOperator(); //Xml数据库
            else
                return new OleDbOperator(connectionString);
		}

        private static string restoreDBPath(Match match)
        {
            // Needs HttpContext.Current, so it works only within a web request.
            return "Data Source=" + HttpContext.Current.Server.MapPath(match.Groups[1].Value) + match.Groups[2].Value + match.Groups[3].Value;
        }
    }
}
