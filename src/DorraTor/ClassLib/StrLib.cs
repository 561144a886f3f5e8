using System;
using System.Security.Cryptography;
using System.Text;

namespace DorraTor.ClassLib
{
    /// <summary>
    /// 字符串工具
    /// </summary>
    public static class StrLib
    {
        /// <summary>
        /// MD5 加密，返回 32 位大写十六进制串
        /// </summary>
        public static string Encrypt_MD5(string str)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str ?? ""));
                StringBuilder sb = new StringBuilder(32);
                foreach (byte b in hash) sb.Append(b.ToString("X2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// HTML 编码
        /// </summary>
        public static string HtmlEncode(string str)
        {
            return System.Web.HttpUtility.HtmlEncode(str);
        }

        /// <summary>
        /// HTML 解码
        /// </summary>
        public static string HtmlDecode(string str)
        {
            return System.Web.HttpUtility.HtmlDecode(str);
        }

        /// <summary>
        /// 取左边 length 个字符宽度的部分（汉字等非 ASCII 字符算 2 个宽度）；截断且 addDots 时后接 "..."
        /// </summary>
        public static string LeftStr(string str, int length, bool addDots)
        {
            if (string.IsNullOrEmpty(str)) return string.Empty;
            int width = 0;
            for (int i = 0; i < str.Length; i++)
            {
                width += str[i] > 255 ? 2 : 1;
                if (width > length)
                    return str.Substring(0, i) + (addDots ? "..." : "");
            }
            return str;
        }
    }
}
