/*
 * Tracks when a level last changed; timeSinceLastChange is local now minus lastLevelChange, and
 * counts from a fixed past date until lastLevelChange is set.
 */
using System;

namespace SELNERIO.HA.DeviceController.Common
{
    public class StateTracker
    {
        public StateTracker()
        {
            this.lastLevelChange = new DateTime(2010, 1, 1);
        }

        public DateTime lastLevelChange { get; set; }

        public TimeSpan timeSinceLastChange
        {
            get
            {
                return new TimeSpan(DateTime.Now.Ticks - this.lastLevelChange.Ticks);
            }
        }
    }
}
