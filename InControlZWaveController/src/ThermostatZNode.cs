/*
 * Models a thermostat node: setpoints keyed by type, operating state, mode and fan settings, and a
 * current temperature derived from the node's cached temperature report. The temperature getters
 * look that report up in the shared ccReports dictionary under its lock and convert between scales
 * when needed. The enums give the numeric codes for states, modes, fan settings and setpoint
 * types.
 */
namespace InControlZWaveController
{
    using System.Collections.Generic;
    using Pridevex.ZWave.Devices;
    using SELNERIO.Common;


    public class ThermostatZNode : ZNode
    {
        /// <summary>
        /// Holds at most one setpoint per type; addSetpoint replaces an existing entry and locks
        /// this dictionary while it writes.
        /// </summary>
        public Dictionary<ThermostatZNodeSetPointTypes, ThermostatZNodeSetPoint> setpoints { get; set; }

        public ThermostatZNodeOperatingStates operatingState { get; set; }

        public ThermostatZNodeSystemMode operatingMode { get; set; }

        public ThermostatZNodeFanMode fanMode { get; set; }

        public TheremostatZNodeFanState fanState { get; set; }

        public bool hasQueriedSetpoints { get; set; }

        /// <summary>
        /// Scale 0 is returned as stored, and any other scale goes through Temperature.toCelcius;
        /// with no report the result is 0.0, the same as a real zero reading.
        /// </summary>
        public double currentTemperatureC
        {
            get
            {
                SensorMultiLevelReport tempReport = getSensorMultiLevelReport();
                if (tempReport != null)
                {
                    if (tempReport.precisionScaleValue.scale != 0)
                    {
                        return Temperature.toCelcius(tempReport.precisionScaleValue.calculatedValue);
                    }
                    else
                    {
                        return tempReport.precisionScaleValue.calculatedValue;
                    }
                }

                return 0.0;
            }
        }

        /// <summary>
        /// Mirrors currentTemperatureC, but only scale 1 is returned as stored, so a scale other
        /// than 0 or 1 is converted by both getters.
        /// </summary>
        public double currentTemperatureF
        {
            get
            {
                SensorMultiLevelReport tempReport = getSensorMultiLevelReport();
                if (tempReport != null)
                {
                    if (tempReport.precisionScaleValue.scale != 1)
                    {
                        return Temperature.toFahrenheit(tempReport.precisionScaleValue.calculatedValue);
                    }
                    else
                    {
                        return tempReport.precisionScaleValue.calculatedValue;
                    }
                }

                return 0.0;
            }
        }

        public ThermostatZNode(IDeviceInfo deviceInfo)
            : base(deviceInfo)
        {
            setpoints = new Dictionary<ThermostatZNodeSetPointTypes, ThermostatZNodeSetPoint>();
        }

        /// <summary>
        /// Locking setpoints makes the check and the write atomic against other callers that lock
        /// the same dictionary.
        /// </summary>
        public void addSetpoint(ThermostatZNodeSetPoint setPoint)
        {
            lock(setpoints)
            {
                if(!setpoints.ContainsKey(setPoint.setpointType))
                {
                    setpoints.Add(setPoint.setpointType, setPoint);
                }
                else
                {
                    setpoints[setPoint.setpointType] = setPoint;
                }
            }
        }

        /// <summary>
        /// The key is built from the report command name and the sensor label; a missing entry, or
        /// an entry of another report type, gives null.
        /// </summary>
        private SensorMultiLevelReport getSensorMultiLevelReport()
        {
            string key = SensorMultiLevelReport.getKey("SENSOR_MULTILEVEL_REPORT", "Temperature (version 1)");
            // This read takes the ccReports lock that addCCReport uses.
            lock (ccReports)
            {
                if (ccReports.ContainsKey(key))
                {
                    SensorMultiLevelReport report = ccReports[key] as SensorMultiLevelReport;
                    if (report != null)
                    {
                        return report;
                    }
                }
            }

            return null;
        }
    }

    public enum TheremostatZNodeFanState : int
    {
        Idle = 0,
        RunningLow = 1,
        RunningHigh = 2
    }

    public enum ThermostatZNodeFanMode : int
    {
        AutoLow = 0,
        OnLow = 1,
        AutoHigh = 2,
        OnHigh = 3,
        AutoMedium = 4,
        OnMedium = 5
    }

    /// <summary>
    /// Value 7 is not defined, so casting 7 to this enum yields an unnamed value.
    /// </summary>
    public enum ThermostatZNodeOperatingStates : int
    {
        Idle = 0,
        Heating = 1,
        Cooling = 2,
        FanOnly = 3,
        PendingHeat = 4,
        PendingCool = 5,
        Vent = 6,
        Heating2 = 8,
        Cooling2 = 9
    }

    /// <summary>
    /// Codes 3 through 6 are not defined; codes 7 to 13 share their numbers with the system modes
    /// of similar names.
    /// </summary>
    public enum ThermostatZNodeSetPointTypes : int
    {
        Heating1 = 1,
        Cooling1 = 2,
        Furnace = 7,
        DryAir = 8,
        MoistAir = 9,
        AutoChangeOver = 10,
        EnergyHeat = 11,
        EnergyCool = 12,
        AwayHeating = 13
    }

    public enum ThermostatZNodeSystemMode : int
    {
        Off = 0,
        Heat = 1,
        Cool = 2,
        Auto = 3,
        Aux = 4,
        Resume = 5,
        FanOnly = 6,
        Furnace = 7,
        DryAir = 8,
        MoistAir = 9,
        AutoChangover = 10,
        EnergyHeat = 11,
        EnergyCool = 12,
        Away = 13
    }
}
