using System;

namespace QUALARA.Components.Utility
{
    /// <summary>
    /// 公用函数
    /// </summary>
    public static class CommonAPI
    {
        private static readonly Random m_Random = new Random();
        private const string Letters = "abcdefghijklmnopqrstuvwxyz";
        private const string LettersAndDigits = Letters + "0123456789";

        /// <summary>
        /// 生成随机变量名：首字符为小写字母，其余为小写字母或数字（用作临时的 SQL 参数名等）
        /// </summary>
        /// <param name="length">变量名长度（小于 1 时按 1）</param>
        public static string GetVariableName(int length)
        {
            if (length < 1) length = 1;
            char[] name = new char[length];
            lock (m_Random)
            {
                name[0] = Letters[m_Random.Next(Letters.Length)];
                for (int i = 1; i < length; i++)
                    name[i] = LettersAndDigits[m_Random.Next(LettersAndDigits.Length)];
            }
            return new string(name);
        }
        /// <summary>
        /// 检查字符串是否为指定类型的值：'T' 日期时间，'I' 整数，'N' 数值
        /// </summary>
        public static bool CheckValueType(string value, char type)
        {
            if (string.IsNullOrEmpty(value)) return false;
            switch (char.ToUpperInvariant(type))
            {
                case 'T':
                    DateTime t;
                    return DateTime.TryParse(value, out t);
                case 'I':
                    long i;
                    return long.TryParse(value, out i);
                case 'N':
                    decimal n;
                    return decimal.TryParse(value, out n);
                default:
                    throw new ArgumentException("未知的值类型：" + type, "type");
            }
        }

        /// <summary>
        /// 通过给定的 SMTP 帐户发送一封 HTML 邮件，发送失败（含连接失败）时返回 false
        /// </summary>
        public static bool SendEmail(string toAddr, string showName, string title, string body, string fromAddr, string user, string pwd, string server, int port)
        {
            try
            {
                return InformTool.Common._SendEmail(toAddr, title, body, fromAddr, showName, user, pwd, server, port);
            }
            catch (System.Net.Mail.SmtpException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;    // 收件人或发件人地址不合格式
            }
            catch (ArgumentException)
            {
                return false;    // 收件人为空
            }
        }

        /// <summary>
        /// 应用根路径，以“/”结尾
        /// </summary>
        public static string GetAppPath()
        {
            string path = System.Web.HttpContext.Current.Request.ApplicationPath;
            return path.EndsWith("/") ? path : path + "/";
        }

        /// <summary>
        /// 去掉小数末尾的 0（及随之多余的小数点）：“80.00”得“80”，“12.50”得“12.5”；不含小数点的原样返回（也作 string 的扩展方法，029 gdrevisit 如此调用）
        /// </summary>
        public static string TrimEnd0(this string value)
        {
            if (string.IsNullOrEmpty(value) || value.IndexOf('.') < 0) return value ?? "";
            return value.TrimEnd('0').TrimEnd('.');
        }

        /// <summary>
        /// 数字前补 0 到指定长度（如 123、长度 6 得“000123”）；数字本身已够长时原样返回
        /// </summary>
        public static string FillZeroToString(long value, int length)
        {
            return value.ToString().PadLeft(length, '0');
        }

        /// <summary>
        /// 数值去掉小数末尾的 0：80.00 得“80”，0.125 得“0.125”
        /// </summary>
        public static string TrimEnd0(decimal value)
        {
            return TrimEnd0(value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 某日期所在月份的最后一天（28～31）
        /// </summary>
        public static int GetLastDayOfMonth(DateTime date)
        {
            return DateTime.DaysInMonth(date.Year, date.Month);
        }
    }
}
