namespace DorraTor.ClassLib
{
    /// <summary>
    /// 字符串的检查与过滤
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// 过滤拼入 SQL 的值：单引号成对，去掉语句分隔符与注释符
        /// </summary>
        public static string FilterSql(string input)
        {
            if (string.IsNullOrEmpty(input)) return "";
            return input.Replace("'", "''").Replace(";", "").Replace("--", "").Replace("/*", "").Replace("*/", "");
        }

        /// <summary>
        /// 是否是整数（可带负号）
        /// </summary>
        public static bool IsInteger(string input)
        {
            long value;
            return !string.IsNullOrEmpty(input) && long.TryParse(input, out value);
        }
    }
}
