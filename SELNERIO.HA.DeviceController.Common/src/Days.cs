/*
 * Days of the week as bit flags that combine with bitwise OR.
 */
using System;

namespace SELNERIO.HA.DeviceController.Common
{
    [Flags]
    public enum Days
    {
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64,
        /// <summary>
        /// 1+2+4+8+16 covers Monday through Friday; All adds Saturday and Sunday (32+64) to make
        /// 127.
        /// </summary>
        Weekdays = 31,
        All = 127,
        None = 0
    }
}
