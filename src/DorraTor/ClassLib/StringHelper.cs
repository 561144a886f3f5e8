using System.Text.RegularExpressions;

namespace DorraTor.ClassLib
{
    /// <summary>
    /// 字符串检查与过滤
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// 是否为整数（可带负号）
        /// </summary>
        public static bool IsInteger(string str)
        {
            return !string.IsNullOrEmpty(str) && Regex.IsMatch(str, @"^-?\d{1,9}$");
        }

        /// <summary>
        /// 过滤拼 SQL 时危险的字符：单引号、分号与注释符号（null 返回空串）
        /// </summary>
        public static string FilterSql(string str)
        {
            if (string.IsNullOrEmpty(str)) return "";
            return str.Replace("'", "").Replace(";", "").Replace("--", "").Replace("/*", "").Replace("*/", "");
        }
    }
}
