using System;

using SELNERIO.HA.DeviceController.Common.Device;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    /// <summary>
    /// An extension interface for controllers which control irrigation type timed
    /// devices, much like a sprinkler system.  This device type is unique to its
    /// device classification, and to the Common library.  
    /// </summary>
    public interface IHaIrrigationController
    {
        /// <summary>
        /// All irrigation calls name the device by its Guid, whereas the thermostat and door-code
        /// contracts take provider ids.
        /// </summary>
        IrrigationData getIrrigationData(Guid deviceId);

        /// <summary>
        /// The duration is given in whole seconds, so a value of 600 runs the zone for ten minutes.
        /// </summary>
        bool startZone(Guid deviceId, int zoneNumber, int durationSeconds);

        bool stopZone(Guid deviceId, int zoneNumber);

        /// <summary>
        /// The remaining time is a long number of seconds, reported back for whichever zone is
        /// currently running.
        /// </summary>
        void updateCurrentZone(Guid deviceId, int zoneNumber, long secondsRemaining);
    }
}
