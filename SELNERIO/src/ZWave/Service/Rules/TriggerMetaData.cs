using SELNERIO.HA.DeviceController.Common.Device;

namespace SELNERIO.ZWave.Service.Rules
{
    /// <summary>
    /// Carries the device that caused a rule to fire; the device may be unset when none applies.
    /// </summary>
    public class TriggerMetaData
    {
        /// <summary>
        /// Gets or sets trigdev object for the attribute triggingDevice that stores the value of responsible device for the event.
        /// </summary>
        public HaDevice triggeringDevice { get; set; }
    }
}
