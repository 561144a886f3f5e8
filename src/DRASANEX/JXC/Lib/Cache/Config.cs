/*
 * Reads and writes name/value settings in CO_Config and caches the JXC_IsAccountOpen flag in a
 * static field shared by the whole process. Reads and deletes match on Name alone, while SetValue
 * updates an existing row or inserts a new one tagged with the current CorpID.
 */
using System;
using System.Data.SqlClient;

using QUALARA.Components.Database;
using DorraTor.EaLogin;

namespace DRASANEX.JXC.Lib.Cache
{
    public class DBConfig
    {
        /// <summary>
        /// An empty string means not yet loaded. The setter stores "1" or "0".
        /// </summary>
        private static string _IsOpenAccount = string.Empty;

        public static bool IsAccountOpen
        {
            get
            {
                // If the database returns an empty value, the cache stays empty and the next read
                // queries again.
                if (string.IsNullOrEmpty(_IsOpenAccount))
                {
                    _IsOpenAccount = GetValue("JXC_IsAccountOpen");
                }
                // Any stored value other than "1" reads as false.
                return _IsOpenAccount == "1";
            }
            set
            {
                // The cache is updated before the write, so it holds the new value even if
                // SetValue returns false.
                _IsOpenAccount = value ? "1" : "0";
                SetValue("JXC_IsAccountOpen", _IsOpenAccount);
            }
        }

        public static string GetValue(string key)
        {
            // Single quotes are doubled so that the key stays inside the SQL string literal.
            string sql = string.Format("SELECT Value FROM CO_Config WHERE Name='{0}'", (key ?? string.Empty).Replace("'", "''"));
            return StaticSqlDbOperator.ExecuteScalarForNotNull(sql);
        }

        public static bool SetValue(string key, string value)
        {
            string sql = "";
            bool result = true;

            DbOperator objDB = DbBridge.GetDbOperator();

            //存在则更新，不存在则插入 数据库
            if (objDB.CheckExistRecord("CO_Config", "Name='" + (key ?? string.Empty).Replace("'", "''") + "'"))
            {
                sql = "UPDATE CO_Config SET [Value]=@Value WHERE [Name]=@Name";
                SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@Name",key), 
                    new SqlParameter("@Value",value)};
                result = objDB.ExecSqlCommandForAffectRow(sql, parameters) > 0;
            }
            else
            {
                // New rows get Type 2, subs 'JXC', IsShow 0 and the current user's CorpID.
                sql = "INSERT INTO CO_Config([Name],[Value],CorpID,Type,subs,IsShow)VALUES(@Name,@Value,@CorpID,2,'JXC',0)";
                SqlParameter[] parameters = new SqlParameter[]{new SqlParameter("@Name",key),
                    new SqlParameter("@Value",value),
                    new SqlParameter("@CorpID",EaUser.Instance.CorpID)};
                result = objDB.ExecSqlCommandForAffectRow(sql, parameters) > 0;
            }

            objDB.Dispose();
            return result;
        }

        public static bool RemoveValue(string key)
        {
            string sql = string.Format("DELETE FROM CO_Config WHERE Name='{0}'", (key ?? string.Empty).Replace("'", "''"));
            return StaticSqlDbOperator.ExecSqlCommand(sql);
        }
    }
}
