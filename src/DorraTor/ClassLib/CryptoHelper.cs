using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DorraTor.ClassLib
{
    /// <summary>
    /// 加解密工具（DES，密钥取前 8 个字符，向量同密钥，密文为 Base64）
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

        /// <summary>
        /// DES 解密
        /// </summary>
        public static string DES_Decrypt(string text, string key)
        {
            using (DESCryptoServiceProvider des = CreateDes(key))
            using (ICryptoTransform transform = des.CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(text);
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
                return Convert.ToBase64String(transform.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
