/*
 * Models a thermostat node on top of ZNode: it stores setpoints by type alongside settable
 * operating state, mode and fan values. It also derives the current temperature from a temperature
 * sensor multilevel report held in the inherited ccReports dictionary. Both temperature properties
 * read that report through one private lookup.
 */
using System.Collections.Generic;

namespace SELNERIO.HA.PridevexController
{
    public class ThermostatZNode : ZNode
    {
        public Dictionary<ThermostatZNodeSetPointTypes, ThermostatZNodeSetPoint> setpoints { get; set; }
        public ThermostatZNodeOperatingStates operatingState { get; set; }
        public ThermostatZNodeSystemMode operatingMode { get; set; }
        public ThermostatZNodeFanMode fanMode { get; set; }
        public TheremostatZNodeFanState fanState { get; set; }
        /// <summary>
        /// Scale 0 with a value of 21.5 returns 21.5 unchanged, while any other scale goes through
        /// toCelcius. With no report it returns 0.0, the same as a real 0 °C reading.
        /// </summary>
        public double currentTemperatureC 
        {
            get
            {
                CommandClassReports.SensorMultiLevelReport sensorReport = getSensorMultiLevelReport();
                if (sensorReport != null)
                {
                    if (sensorReport.precisionScaleValue.scale != 0)
                    {
                        return Common.Temperature.toCelcius(sensorReport.precisionScaleValue.calculatedValue);
                    }
                    else
                    {
                        return sensorReport.precisionScaleValue.calculatedValue;
                    }
                }
                else
                {
                    return 0.0;
                }
            }
        }
        /// <summary>
        /// Mirrors the Celsius property but keys on scale 1: only scale 1 passes the value through,
        /// and scale 0 or any other scale goes through toFahrenheit. No report gives 0.0.
        /// </summary>
        public double currentTemperatureF
        {
            get
            {
                CommandClassReports.SensorMultiLevelReport sensorReport = getSensorMultiLevelReport();
                if (sensorReport != null)
                {
                    if (sensorReport.precisionScaleValue.scale != 1)
                    {
                        return Common.Temperature.toFahrenheit(sensorReport.precisionScaleValue.calculatedValue);
                    }
                    else
                    {
                        return sensorReport.precisionScaleValue.calculatedValue;
                    }
                }
                else
                {
                    return 0.0;
                }
            }
        }

        public ThermostatZNode(Pridevex.ZWave.Devices.IDeviceInfo deviceInfo)
            :base(deviceInfo)
        {
            this.setpoints = new Dictionary<ThermostatZNodeSetPointTypes, ThermostatZNodeSetPoint>();
        }

        /// <summary>
        /// Inserts or replaces by setpointType, so a later setpoint of the same type overwrites the
        /// earlier one. The lock on the dictionary keeps concurrent calls from interleaving.
        /// </summary>
        public void addSetpoint(ThermostatZNodeSetPoint setPoint)
        {
            lock (this.setpoints)
            {
                if(!this.setpoints.ContainsKey(setPoint.setpointType))
                {
                    this.setpoints.Add(setPoint.setpointType, setPoint);
                }
                else
                {
                    this.setpoints[setPoint.setpointType] = setPoint;
                }
            }
        }

        /// <summary>
        /// Reads only the entry whose key is built from SENSOR_MULTILEVEL_REPORT and the version 1
        /// temperature label. It returns null when that key is missing or its report is not a
        /// SensorMultiLevelReport.
        /// </summary>
        private CommandClassReports.SensorMultiLevelReport getSensorMultiLevelReport()
        {
            string key = CommandClassReports.SensorMultiLevelReport.getKey("SENSOR_MULTILEVEL_REPORT", "Temperature (version 1)");
            // This read takes the ccReports lock that addCCReport uses.
            lock (this.ccReports)
            {
                if (this.ccReports.ContainsKey(key))
                {
                    CommandClassReports.SensorMultiLevelReport sensorReport = this.ccReports[key] as CommandClassReports.SensorMultiLevelReport;
                    if (sensorReport != null)
                    {
                        return sensorReport;
                    }
                }
            }
            return null;
        }
    }
}
