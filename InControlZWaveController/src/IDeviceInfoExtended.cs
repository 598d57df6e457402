/*
 * Adds an extension method that reports whether a device lists command class 0x25; a null device
 * or a null class list gives false.
 */
namespace InControlZWaveController
{
    using System.Security.Cryptography;
    using Pridevex.ZWave.Devices;
    
    public static class IDeviceInfoExtended
    {
        public static bool supportsBinarySwitchCC(this IDeviceInfo deviceInfo)
        {
            if(deviceInfo != null && deviceInfo.SupportedCommandClasses != null)
            {
                // Linear scan that stops at the first match.
                foreach (byte cc in deviceInfo.SupportedCommandClasses)
                {
                    if (cc == 0x25)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
