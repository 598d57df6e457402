/*
 * Wraps a Days value as a set of bit flags that can be built from several days, then tested, added
 * to and removed from.
 */
namespace SELNERIO.HA.DeviceController.Common
{
    public class Weekdays 
    {
        public Days days { get; set; }

        public Weekdays(params Days[] daysInput)
        {
            days = Days.None;
            foreach (Days day in daysInput)
            {
                days |= day;
            }
        }

        public bool contains(Days daysMask)
        {
            // True only when every bit of daysMask is also set in days, e.g. a mask of two days
            // needs both of them.
            return ((days & daysMask) == daysMask);
        }

        /// <summary>
        /// Combines all the masks first, then applies the same all-bits test.
        /// </summary>
        public bool contains(params Days[] daysMasks)
        {
            Days checkMask = Days.None;
            foreach(Days day in daysMasks)
            {
                checkMask |= day;
            }

            return ((days & checkMask) == checkMask);
        }

        public void remove(Days day)
        {
            this.days &= ~day;
        }
        public void add(Days days)
        {
            this.days |= days;
        }
    }
}
