using System;
using System.Text;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace SELNERIO.Common
{
    public class MD5
    {
        /// <summary>
        /// Returns 32 lowercase hex digits. The input bytes come from Encoding.Default, so
        /// non-ASCII text can hash differently across platforms.
        /// </summary>
        public static string doHash(string stringToHash)
        {
            var md5Obj = new MD5CryptoServiceProvider();
            var bytesToHash = System.Text.Encoding.Default.GetBytes(stringToHash);
            return Regex.Replace(BitConverter.ToString(md5Obj.ComputeHash(bytesToHash)), "-", "").ToLower();
        }
    }
}
