using System;
using System.Globalization;

namespace Partner.Util
{
    /// <summary>
    /// Partner.Util.TypeParse
    /// 字符串到基本类型的容错转换：无法转换时返回缺省值，不抛出异常
    /// </summary>
    public static class TypeParse
    {
        /// <summary>
        /// 判断字符串是否为Int64型整数（允许前后空白）
        /// </summary>
        /// <param name="expression">要判断的字符串</param>
        /// <returns>是否为Int64型整数</returns>
        public static bool IsInt64(string expression)
        {
            long result;
            return expression != null && long.TryParse(expression.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// 判断字符串是否为数字（可带符号与小数点，不允许空白、千分位与指数）
        /// </summary>
        /// <param name="expression">要判断的字符串</param>
        /// <returns>是否为数字</returns>
        public static bool IsNumeric(string expression)
        {
            decimal result;
            return !string.IsNullOrEmpty(expression)
                && decimal.TryParse(expression, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// 将字符串转换为Int32型，无法转换时返回0
        /// </summary>
        /// <param name="expression">要转换的字符串</param>
        /// <returns>转换后的值</returns>
        public static int ToInt32(string expression)
        {
            return ToInt32(expression, 0);
        }

        /// <summary>
        /// 将字符串转换为Int32型，无法转换时返回缺省值
        /// </summary>
        /// <param name="expression">要转换的字符串</param>
        /// <param name="defaultValue">缺省值</param>
        /// <returns>转换后的值</returns>
        public static int ToInt32(string expression, int defaultValue)
        {
            int result;
            if (expression != null && int.TryParse(expression.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return defaultValue;
        }

        /// <summary>
        /// 将字符串转换为Int64型，无法转换时返回0
        /// </summary>
        /// <param name="expression">要转换的字符串</param>
        /// <returns>转换后的值</returns>
        public static long ToInt64(string expression)
        {
            return ToInt64(expression, 0);
        }

        /// <summary>
        /// 将字符串转换为Int64型，无法转换时返回缺省值
        /// </summary>
        /// <param name="expression">要转换的字符串</param>
        /// <param name="defaultValue">缺省值</param>
        /// <returns>转换后的值</returns>
        public static long ToInt64(string expression, long defaultValue)
        {
            long result;
            if (expression != null && long.TryParse(expression.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return defaultValue;
        }

        /// <summary>
        /// 将字符串转换为DateTime型，无法转换时返回缺省值
        /// </summary>
        /// <param name="expression">要转换的字符串</param>
        /// <param name="defaultValue">缺省值</param>
        /// <returns>转换后的值</returns>
        public static DateTime ToDateTime(string expression, DateTime defaultValue)
        {
            DateTime result;
            if (expression != null && DateTime.TryParse(expression.Trim(), out result))
            {
                return result;
            }
            return defaultValue;
        }
    }
}
