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
        /// 去掉小数末尾的 0（及随之多余的小数点）：“80.00”得“80”，“12.50”得“12.5”；不含小数点的原样返回
        /// </summary>
        public static string TrimEnd0(string value)
        {
            if (string.IsNullOrEmpty(value) || value.IndexOf('.') < 0) return value ?? "";
            return value.TrimEnd('0').TrimEnd('.');
        }
    }
}
