// Stand-in for the ControlThink Z-Wave SDK's general thermostat classes (two versions), with
// only the members the project calls. The simulated thermostat heats while it is below its
// heating set point and cools while it is above its cooling set point, in a mode that allows it.
using System;
using System.Linq;

namespace ControlThink.ZWave.Devices.Specific
{
    public class GeneralThermostat : Thermostat
    {
        public GeneralThermostat()
        {
            ThermostatSetpoints = new ThermostatSetpointCollection(this);
        }

        public Temperature ThermostatTemperature
        {
            get { return send(n => n.temperature); }
        }

        public ThermostatSetpointType[] SupportedThermostatSetpoints
        {
            get { return send(n => n.setpoints.Keys.OrderBy(t => t).ToArray()); }
        }

        public ThermostatSetpointCollection ThermostatSetpoints { get; private set; }

        public ThermostatMode[] SupportedThermostatModes
        {
            get { return send(n => n.supportedModes.ToArray()); }
        }

        public ThermostatFanMode[] SupportedThermostatFanModes
        {
            get { return send(n => n.supportedFanModes.ToArray()); }
        }

        /// <summary>
        /// A mode the thermostat does not support is ignored, as the device does.
        /// </summary>
        public ThermostatMode ThermostatMode
        {
            get { return send(n => n.mode); }
            set
            {
                send(n =>
                {
                    if (n.supportedModes.Contains(value))
                    {
                        n.mode = value;
                    }
                    return true;
                });
            }
        }

        public ThermostatFanMode ThermostatFanMode
        {
            get { return send(n => n.fanMode); }
            set
            {
                send(n =>
                {
                    if (n.supportedFanModes.Contains(value))
                    {
                        n.fanMode = value;
                    }
                    return true;
                });
            }
        }

        public ThermostatOperatingState ThermostatOperatingState
        {
            get { return send(n => operatingState(n)); }
        }

        /// <summary>
        /// The fan runs while heating or cooling, or all the time in an On mode.
        /// </summary>
        public ThermostatFanState ThermostatFanState
        {
            get
            {
                return send(n => operatingState(n) != ThermostatOperatingState.Idle || n.fanMode == ThermostatFanMode.On || n.fanMode == ThermostatFanMode.LowOn
                    ? ThermostatFanState.Running : ThermostatFanState.Off);
            }
        }

        private static ThermostatOperatingState operatingState(SimNode n)
        {
            decimal current = n.temperature.ToCelsius();
            bool canHeat = n.mode == ThermostatMode.Heat || n.mode == ThermostatMode.AuxHeat || n.mode == ThermostatMode.Furnace
                || n.mode == ThermostatMode.EnergySavingsHeat || n.mode == ThermostatMode.Auto || n.mode == ThermostatMode.HeatCool;
            bool canCool = n.mode == ThermostatMode.Cool || n.mode == ThermostatMode.EnergySavingsCool || n.mode == ThermostatMode.Auto || n.mode == ThermostatMode.HeatCool;
            if (canHeat && n.setpoints.ContainsKey(ThermostatSetpointType.Heating1) && current < n.setpoints[ThermostatSetpointType.Heating1].ToCelsius())
            {
                return ThermostatOperatingState.Heating;
            }
            if (canCool && n.setpoints.ContainsKey(ThermostatSetpointType.Cooling1) && current > n.setpoints[ThermostatSetpointType.Cooling1].ToCelsius())
            {
                return ThermostatOperatingState.Cooling;
            }
            return ThermostatOperatingState.Idle;
        }
    }

    public class GeneralThermostatV2 : GeneralThermostat
    {
    }
}
