using System;
using DorraTor.ClassLib;

namespace QUALARA.Components.Encryption
{
    /// <summary>
    /// DES 加解密（表格配置的注册码、试用码）
    /// </summary>
    public static class EncryptDecrypt
    {
        /// <summary>
        /// DES 加密，密文为 Base64
        /// </summary>
        public static string EncryptDES(string text, string key)
        {
            return CryptoHelper.DES_Encrypt(text, key);
        }

        /// <summary>
        /// DES 解密；不是本密钥加密的密文时返回原串
        /// </summary>
        public static string DecryptDES(string text, string key)
        {
            try
            {
                return CryptoHelper.DES_Decrypt(text, key);
            }
            catch (FormatException)
            {
                return text;
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return text;
            }
        }
    }
}
