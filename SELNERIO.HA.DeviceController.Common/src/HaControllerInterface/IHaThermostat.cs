using SELNERIO.HA.DeviceController.Common.Device;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    /// <summary>
    /// An extension interface for controllers which control Thermostat devices,
    /// with or without network control.
    /// </summary>
    public interface IHaThermostat
    {
        /// <summary>
        /// The same temperature value means different things depending on isCelcius, so 20 is a
        /// Celsius setting when the flag is true and a Fahrenheit one when it is false.
        /// </summary>
        void setThermostatSetPoint(object deviceProviderId, string setPointName, decimal temperatureValue, bool isCelcius);

        /// <summary>
        /// The device is addressed by provider id, not by Guid, and this applies to every
        /// thermostat member.
        /// </summary>
        void setThermostatFanMode(object deviceProviderId, ThermoFanMode fanMode);

        void setThermostatSystemState(object deviceProviderId, ThermoSystemMode mode);
    }
}
