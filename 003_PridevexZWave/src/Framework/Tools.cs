using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace Pridevex.Framework
{
    /// <summary>
    /// Hex formatting helpers shared by the Z-Wave library and its views.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// The time stamp put on logged frames.
        /// </summary>
        public static DateTime CurrentDateTime
        {
            get { return DateTime.Now; }
        }

        /// <summary>
        /// "0A"
        /// </summary>
        public static string GetHex(byte value)
        {
            return value.ToString("X2");
        }

        /// <summary>
        /// "01 0A FF"; null gives an empty string.
        /// </summary>
        public static string GetHex(IEnumerable<byte> data)
        {
            if (data == null)
                return "";
            StringBuilder sb = new StringBuilder();
            foreach (byte b in data)
            {
                if (sb.Length > 0)
                    sb.Append(' ');
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// "010AFF", without separators.
        /// </summary>
        public static string ToHexString(byte[] data)
        {
            return GetHex(data).Replace(" ", "");
        }

        /// <summary>
        /// Reads "010AFF" or "01 0A FF" back into bytes.
        /// </summary>
        public static byte[] FromHexString(string hex)
        {
            if (hex == null)
                return new byte[0];
            hex = hex.Replace(" ", "").Replace("-", "");
            byte[] result = new byte[hex.Length / 2];
            for (int i = 0; i < result.Length; i++)
                result[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber);
            return result;
        }

        public static void _writeDebugDiagnosticMessage(string message)
        {
            Debug.WriteLine(message);
        }

        public static void _writeDebugDiagnosticExceptionMessage(string message)
        {
            Debug.WriteLine("Exception: " + message);
        }
    }
}
