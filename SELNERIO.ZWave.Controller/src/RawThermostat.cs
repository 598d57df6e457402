#region Using Directives

using System.Collections.Generic;
using ControlThink.ZWave;
using ControlThink.ZWave.Devices;
using ControlThink.ZWave.Devices.Specific;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device.ZWave;

#endregion

namespace SELNERIO.ZWave.Controller
{
    /// <summary>
    /// Thermostat snapshot. Apart from the set point list, fields are filled only when values were
    /// polled, and any of them can stay at its default when a read failed (isError is then true).
    /// </summary>
    public class RawThermostat : RawZWaveDevice
    {
        public RawThermostat()
        {
            // Starts empty so that set points can be added; it stays empty when values were not
            // polled.
            thermostatSetPoints = new List<ThermoSetPoint>();
        }

        /// <summary>
        /// The Thermostat Fan Mode
        /// </summary>
        public ThermoFanMode thermostatFanMode { get; set; }
        /// <summary>
        /// The Thermostat Operational (System) Mode
        /// </summary>
        public ThermoSystemMode thermostatSystemMode { get; set; }
        /// <summary>
        /// The Current Temperature Reading on a Celsius Scale
        /// </summary>
        public decimal currentThermTempC { get; set; }
        /// <summary>
        /// The Current Temperature Reading on a Fahrenheit Scale
        /// </summary>
        public decimal currentThermTempF { get; set; }
        /// <summary>
        /// The Current State of the Heating or Cooling Unit
        /// </summary>
        public ThermoSystemMode thermostatSystemState { get; set; }
        /// <summary>
        /// Indicates the current state of the Fan
        /// </summary>
        public ThermoFanState thermostatFanState { get; set; }

        /// <summary>
        /// Each temperature is in the device's own scale.
        /// </summary>
        public List<ThermoSetPoint> thermostatSetPoints { get; set; }
    }
}
