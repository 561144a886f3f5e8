using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DorraTor.ClassLib
{
    /// <summary>
    /// 加解密工具（DES，密钥取前 8 个字符，向量同密钥，密文为大写十六进制，可直接用于网址与脚本标识符；解密也接受 Base64）
    /// </summary>
    public static class CryptoHelper
    {
        private static DESCryptoServiceProvider CreateDes(string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes((key ?? "").PadRight(8, '0').Substring(0, 8));
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            des.Key = keyBytes;
            des.IV = keyBytes;
            return des;
        }

        private static bool IsHex(string text)
        {
            if (string.IsNullOrEmpty(text) || text.Length % 16 != 0) return false;
            foreach (char c in text)
                if (!Uri.IsHexDigit(c)) return false;
            return true;
        }

        private static byte[] FromHex(string text)
        {
            byte[] data = new byte[text.Length / 2];
            for (int i = 0; i < data.Length; i++)
                data[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
            return data;
        }

        /// <summary>
        /// DES 解密
        /// </summary>
        public static string DES_Decrypt(string text, string key)
        {
            using (DESCryptoServiceProvider des = CreateDes(key))
            using (ICryptoTransform transform = des.CreateDecryptor())
            {
                byte[] data = IsHex(text) ? FromHex(text) : Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// DES 加密
        /// </summary>
        public static string DES_Encrypt(string text, string key)
        {
            using (DESCryptoServiceProvider des = CreateDes(key))
            using (ICryptoTransform transform = des.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(text ?? "");
                return BitConverter.ToString(transform.TransformFinalBlock(data, 0, data.Length)).Replace("-", "");
            }
        }

    }
}
