using System;

namespace SELNERIO.Common
{
    public class RoomDTO
    {
        /// <summary>
        /// Guid.Empty until assigned.
        /// </summary>
        public Guid roomId { get; set; }
        public string roomName { get; set; }
        public bool enableRmOccupancy { get; set; }
        public bool enableRmAutoDim { get; set; }
        /// <summary>
        /// A plain count of minutes; no range or zero check is made here.
        /// </summary>
        public int rmOccupancyTimeoutMins { get; set; }
        public DateTime? rmAutoDimStartTime { get; set; }
        public bool enableRoBackOn { get; set; }

        /// <summary>
        /// Live occupancy state, filled from the room manager and not stored.
        /// </summary>
        public bool isOccupied { get; set; }
        public TimeSpan? occupancyTimer { get; set; }
        public TimeSpan occupanyTimeout { get; set; }
        public DateTime? occupancyStartTime { get; set; }
        public DateTime? occupanyTimerStartTime { get; set; }
    }
}
