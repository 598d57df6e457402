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
        /// <summary>
        /// The mask of a field bits wide that starts at bit shift, e.g. (3, 0) gives 0x07.
        /// </summary>
        public static byte GetMaskFromBits(byte bits, int shift)
        {
            return (byte)(((1 << bits) - 1) << shift);
        }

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

        /// <summary>
        /// The message, after the time and the calling method when asked for.
        /// </summary>
        public static void _writeDebugDiagnosticMessage(string message, bool withTime, bool withCaller)
        {
            string prefix = withTime ? CurrentDateTime.ToString("HH:mm:ss.fff ") : "";
            if (withCaller)
                prefix += new StackFrame(1).GetMethod().Name + ": ";
            Debug.WriteLine(prefix + message);
        }

        public static void _writeDebugDiagnosticExceptionMessage(Exception exception)
        {
            _writeDebugDiagnosticExceptionMessage(exception.ToString());
        }

        /// <summary>
        /// Reads hex text leniently: spaces, dashes and a "0x" prefix are skipped, an odd last
        /// digit is dropped, and text that is no hex gives no bytes.
        /// </summary>
        public static byte[] GetBytes(string hex)
        {
            if (hex == null)
                return new byte[0];
            hex = hex.Replace("0x", "").Replace(" ", "").Replace("-", "");
            try
            {
                return FromHexString(hex.Substring(0, hex.Length - hex.Length % 2));
            }
            catch (FormatException)
            {
                return new byte[0];
            }
        }

        /// <summary>
        /// One byte from hex text such as "1A" or "0x1A".
        /// </summary>
        public static byte GetByte(string hex)
        {
            return byte.Parse(hex.Replace("0x", "").Trim(), NumberStyles.HexNumber);
        }
    }
}
