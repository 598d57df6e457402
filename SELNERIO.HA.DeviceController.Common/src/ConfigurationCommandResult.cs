/*
 * Holds a configuration command's outcome, with the raw parameter bytes and a size, and reads
 * those bytes as one integer.
 */
using System;

namespace SELNERIO.HA.DeviceController.Common
{
    public class ConfigurationCommandResult
    {
        public Boolean success;
        public String message;
        public Byte[] paramValue;
        public int size;

        public int paramIntValue
        {
            get
            {
                int i = 0;

                if (paramValue != null)
                {
                    try
                    {
                        // The bytes become a big-endian hex string that is then parsed, e.g.
                        // {0x01, 0x2C} gives "012C" and 300; four bytes with the top bit set come
                        // out negative, and null, empty or input that doesn't fit an Int32 leaves
                        // 0.
                        String rawValue = BitConverter.ToString(paramValue).Replace("-", "");
                        Int32.TryParse(rawValue, System.Globalization.NumberStyles.HexNumber, null, out i);
                    }
                    catch
                    {
                    }
                }

                return i;
            }
        }
    }
}
