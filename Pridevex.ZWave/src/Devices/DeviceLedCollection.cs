using System.Collections.Generic;
using Pridevex.ZWave.Enums;

namespace Pridevex.ZWave.Devices
{
    /// <summary>
    /// A <see cref="DeviceLed"/> collector
    /// </summary>
    public class DeviceLedCollection : List<IDeviceLed>
    {
        /// <summary>
        /// Get a led in the collection based on its type.
        /// </summary>
        /// <param name="type">Led type to return</param>
        /// <returns>Device led</returns>
        public IDeviceLed GetByType(LedTypes type)
        {
            // Returns the first LED of the given type, or null when there is none. Later LEDs of
            // the same type are never returned.
            IDeviceLed led = null;

            foreach(IDeviceLed l in this)
            {
                if(l.Type == type)
                {
                    led = l;
                    break;
                }
            }
            return led;
        }
    }
}
