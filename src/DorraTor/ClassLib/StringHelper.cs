namespace DorraTor.ClassLib
{
    /// <summary>
    /// 字符串的检查与过滤
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// 去掉拼进 SQL 会改变语句的字符：单引号、分号与注释符（-- 、/* */）
        /// </summary>
        public static string FilterSql(string input)
        {
            if (string.IsNullOrEmpty(input)) return input;
            return input.Replace("'", "").Replace(";", "").Replace("--", "").Replace("/*", "").Replace("*/", "");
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
