using System;
using System.Security.Cryptography;
using System.Text;

namespace SELNERIO.Common
{
    /// <summary>
    /// Triple DES (ECB, PKCS7) over UTF-8 text with a Base64 result. With useHashing the key is
    /// the MD5 hash of the key text, otherwise its UTF-8 bytes.
    /// </summary>
    public class SimpleEncryption
    {
        public static string Encrypt(string toEncrypt, string key, bool useHashing)
        {
            byte[] data = Encoding.UTF8.GetBytes(toEncrypt);
            using (var des = createProvider(key, useHashing))
            {
                byte[] result = des.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
                return Convert.ToBase64String(result);
            }
        }

        public static string Decrypt(string cipherString, string key, bool useHashing)
        {
            // Non-Base64 input throws FormatException; a wrong key usually fails the padding check
            // and throws CryptographicException.
            byte[] data = Convert.FromBase64String(cipherString);
            using (var des = createProvider(key, useHashing))
            {
                byte[] result = des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
                return Encoding.UTF8.GetString(result);
            }
        }

        private static TripleDESCryptoServiceProvider createProvider(string key, bool useHashing)
        {
            byte[] keyBytes;
            if (useHashing)
            {
                using (var md5 = new MD5CryptoServiceProvider())
                {
                    // MD5 gives 16 bytes, which Triple DES takes as a two-key key.
                    keyBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                }
            }
            else
            {
                // Without hashing the key text must come to 16 or 24 UTF-8 bytes, or setting Key
                // throws.
                keyBytes = Encoding.UTF8.GetBytes(key);
            }
            return new TripleDESCryptoServiceProvider() { Key = keyBytes, Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 };
        }
    }
}
