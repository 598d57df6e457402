using System;

namespace SELNERIO.Common
{
    /// <summary>
    /// Pairs a node id with a room id; neither value is checked here.
    /// </summary>
    public class RoomDeviceDTO
    {
        public Int32 nodeId { get; set; }
        public Guid roomId { get; set; }
    }
}
