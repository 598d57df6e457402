using System;

namespace SELNERIO.Common
{
    public static class BitHelper
    {
        /// <summary>
        /// Returns the decimal value of a binary string, such as "1000100101010001". Only works for binary values,
        /// while other strings like hex, etc. will have incorrect results. 
        /// </summary>
        /// <param name="binary">The binary string, in the form of 1s and 0s.</param>
        /// <returns>The decimal equivalent of the binary string.</returns>
        public static int getBitValueOfBinaryString(string binary)
        {
            // Parses as a 32-bit value, e.g. "1000000000000000" gives 32768.
            return Convert.ToInt32(binary, 2);
        }
    }
}
