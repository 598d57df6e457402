using System;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    /// <summary>
    /// An extension interface for controllers which control devices with
    /// configurable wake up interval (e.g. z-wave sleepy devices such as
    /// the Schlage door lock, and nested backlight controller).  
    /// </summary>
    public interface IHaWakeInterval
    {
        /// <summary>
        /// The interval is given in seconds, and the bool result tells the caller whether the
        /// device accepted the new value.
        /// </summary>
        bool setWakeupInterval(Guid deviceId, int intervalSeconds);

        /// <summary>
        /// The interval is returned in the same seconds unit that setWakeupInterval takes.
        /// </summary>
        int getWakeupInterval(Guid deviceId);
    }
}
