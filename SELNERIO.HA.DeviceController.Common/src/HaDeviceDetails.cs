/*
 * Holds per-device runtime and settings state: the last communication time, the queued command
 * count, the poll interval, the sleep status and Boolean options for polling, reporting,
 * visibility, wake queuing and secure communication.
 */
using System;

namespace SELNERIO.HA.DeviceController.Common
{
    public class HaDeviceDetails
    {
        public HaDeviceDetails()
        {
            // Starts lastCommunication at a fixed past date, so a new record shows that time
            // rather than DateTime.MinValue.
            lastCommunication = new DateTime(2000, 1, 1);
        }

        public DateTime lastCommunication { get; set; }
        public int queuedCommandCount { get; set; }
        public int pollTimeSeconds { get; set; }
        public bool isSleeping { get; set; }

        public bool pollDevice { get; set; }
        public bool smartRoutePolling { get; set; }
        public bool enableReporting { get; set; }
        public bool mobileHidden { get; set; }

        public int shortId { get; set; }
        public bool auditNode { get; set; }
        public bool pushUpdates { get; set; }
        public bool allowRoomManagerUse { get; set; }
        public bool queueCommandsUntilWake { get; set; }
        public bool neverUseSecureComms { get; set; }
        public bool markOfflineNoComms { get; set; }
    }
}
