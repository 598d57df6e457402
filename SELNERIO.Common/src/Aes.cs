using System;
using System.Text;
using System.Security.Cryptography;

namespace SELNERIO.Common
{
    public class Aes
    {

        /// <summary>
        /// Decrypts a hex-encoded ciphertext with a key derived from the password; any failure is
        /// printed to the console and yields an empty string.
        /// </summary>
        public static string decryptStringAES(string content, string key)
        {
            return decrypt(content, key);
        }

        static private string decrypt(string encryptedText, string _password)
        {
            try
            {
                // Generate the key from the shared secret and the salt
                string _salt = "solrorensalt";
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("ascii");
                byte[] st = enc.GetBytes(_salt);
                int iterations = 1000;
                int numBytes = 16;
                byte[] IV = null;
                byte[] Key = null;

                if (_password != null)
                {

                    // The key and the IV are read in order from one PBKDF2 stream, so the first 16
                    // bytes are the key and the next 16 the IV; swapping the calls changes both.
                    Rfc2898DeriveBytes deriverFirst = new Rfc2898DeriveBytes(_password, st, iterations);
                    Key = deriverFirst.GetBytes(numBytes);
                    IV = deriverFirst.GetBytes(16);
                }

                var propertyWrappedObject = new RijndaelManaged()
                {
                    BlockSize = 128,
                    KeySize = numBytes * 8,
                    IV = IV,
                    Padding = PaddingMode.PKCS7,
                    Mode = CipherMode.CBC,
                    Key = Key
                };



                var decryptor = propertyWrappedObject.CreateDecryptor();
                byte[] data = HexStringToByteArray(encryptedText);
                byte[] retData = decryptor.TransformFinalBlock(data, 0, data.Length);

                // The plaintext is decoded as ASCII, so any byte above 127 comes back as '?'.
                return enc.GetString(retData);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e.Message);
                Console.WriteLine("{0}", e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Writes two lowercase hex digits per byte, e.g. { 0x0A, 0xFF } gives "0aff".
        /// </summary>
        internal static string ByteArrayToHexString(byte[] b)
        {
            StringBuilder hex = new StringBuilder();

            for (int i = 0; i < b.Length; ++i)
            {
                hex.Append(String.Format("{0:X2}", b[i]));
            }

            return hex.ToString().ToLower();
        }

        /// <summary>
        /// Needs an even-length hex string. An odd length makes the last Substring throw, and
        /// non-hex characters throw FormatException.
        /// </summary>
        internal static byte[] HexStringToByteArray(string s)
        {
            byte[] data = new byte[s.Length / 2];

            for (int i = 0; i < s.Length; i += 2)
            {
                data[i / 2] = (byte)Convert.ToInt32(s.Substring(i, 2), 16);
            }

            return data;
        }
    }
}
