using System;

namespace QUALARA.Components.ClassLib
{
    /// <summary>
    /// 字符串工具（HDGrid 所用）
    /// </summary>
    public static class StrLib
    {
        /// <summary>
        /// MD5 加密（与登录密码同一算法）
        /// </summary>
        public static string Encrypt_MD5(string str)
        {
            return DorraTor.ClassLib.StrLib.Encrypt_MD5(str);
        }

        /// <summary>
        /// 是否为日期串
        /// </summary>
        public static bool isDate(string str)
        {
            DateTime d;
            return DateTime.TryParse(str, out d);
        }
    }
}
