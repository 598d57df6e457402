// Stand-in for the ControlThink Z-Wave SDK's thermostat types: the Thermostat device class, the
// temperature value, the set point collection and the thermostat enums, with only the members
// the project calls. The enums hold the names of two SDK versions (006 uses one, 017 the other);
// names of the same Z-Wave value share it.
using System;

namespace ControlThink.ZWave.Devices
{
    public class Thermostat : ZWaveDevice
    {
    }

    public enum TemperatureScale
    {
        Celsius = 0,
        Fahrenheit = 1
    }

    public enum ThermostatMode
    {
        Off = 0,
        Heat = 1,
        Cool = 2,
        Auto = 3,
        AuxHeat = 4,
        AuxiliaryHeat = 4,
        Fan = 6,
        Furnace = 7,
        HeatCool = 10,
        EnergySavingsHeat = 11,
        EnergySavingsCool = 12
    }

    public enum ThermostatFanMode
    {
        AutoLow = 0,
        AutoOrLow = 0,
        LowOn = 1,
        Auto = 2,
        AutoOrHigh = 2,
        On = 3,
        OnOrHigh = 3,
        CirculationOrOff = 6
    }

    public enum ThermostatFanState
    {
        Off = 0,
        Running = 1
    }

    public enum ThermostatOperatingState
    {
        Idle = 0,
        Heat = 1,
        Heating = 1,
        Cool = 2,
        Cooling = 2
    }

    public enum ThermostatSetpointType
    {
        Heating1 = 1,
        Cooling1 = 2,
        Furnace = 7,
        DryAir = 8,
        MoistAir = 9,
        AutoChangeover = 10,
        EnergySaveHeating = 11,
        EnergySaveCooling = 12,
        AwayHeating = 13
    }

    public class Temperature
    {
        public Temperature(decimal value, TemperatureScale scale)
        {
            Value = value;
            Scale = scale;
        }

        public decimal Value { get; private set; }
        public TemperatureScale Scale { get; private set; }

        public decimal ToCelsius()
        {
            return Scale == TemperatureScale.Celsius ? Value : Math.Round((Value - 32) * 5 / 9, 2);
        }

        public decimal ToFahrenheit()
        {
            return Scale == TemperatureScale.Fahrenheit ? Value : Math.Round(Value * 9 / 5 + 32, 2);
        }

        /// <summary>
        /// The same temperature on the given scale.
        /// </summary>
        internal Temperature toScale(TemperatureScale scale)
        {
            return new Temperature(scale == TemperatureScale.Celsius ? ToCelsius() : ToFahrenheit(), scale);
        }
    }

    public class ThermostatSetpoint
    {
        private readonly ZWaveDevice device;
        private readonly ThermostatSetpointType type;

        internal ThermostatSetpoint(ZWaveDevice device, ThermostatSetpointType type)
        {
            this.device = device;
            this.type = type;
        }

        /// <summary>
        /// A set point the thermostat lacks is never answered; one written is kept on the
        /// thermostat's own scale, and a set point it lacks ignores the write.
        /// </summary>
        public Temperature Temperature
        {
            get
            {
                return device.send(n =>
                {
                    if (!n.setpoints.ContainsKey(type))
                    {
                        throw new CommandTimeoutException(String.Format("Node {0} did not report set point {1}.", n.nodeId, type));
                    }
                    return n.setpoints[type];
                });
            }
            set
            {
                device.send(n =>
                {
                    if (n.setpoints.ContainsKey(type))
                    {
                        n.setpoints[type] = value.toScale(n.temperature.Scale);
                    }
                    return true;
                });
            }
        }
    }

    public class ThermostatSetpointCollection
    {
        private readonly ZWaveDevice device;

        internal ThermostatSetpointCollection(ZWaveDevice device)
        {
            this.device = device;
        }

        public ThermostatSetpoint this[ThermostatSetpointType type]
        {
            get { return new ThermostatSetpoint(device, type); }
        }
    }
}
