/*
 * Holds parsed device report data and turns raw sensor readings into display values.
 * SensorMultiLevelReport keeps its reading in a PrecisionScaleValue: calculatedValue applies the
 * decimal precision, and scale combined with the sensorType text picks the unit that label
 * returns. The static key helpers build the string keys under which reports are stored, so a later
 * report for the same class and type (and scale, where given) overwrites an earlier one.
 */
using System;
using Pridevex.ZWave.CommandClasses.GenericTypeClasses;
using Pridevex.ZWave.CommandClasses;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave;

namespace SELNERIO.HA.PridevexController.CommandClassReports
{
    public class BatteryReport : CommandClassReport
    {
        public int batteryLevelPercent { get; set; }
        public DateTime dateReported { get; set; }
        public BatteryReport() : base()
        {
            // Stamped with local time when the object is created, not when the device sent the
            // reading.
            this.dateReported = DateTime.Now;
        }
        /// <summary>
        /// Returns the class name unchanged, so only one battery report per class name can be kept
        /// under this key.
        /// </summary>
        public static string createKey(String commandClassName)
        {
            return commandClassName;
        }
    }
    public class PrecisionScaleValue
    {
        public int precision { get; set; }
        public int scale { get; set; }
        public int value { get; set; }
        public double calculatedValue 
        { 
            get 
            {
                // Precision counts implied decimal places: value 725 with precision 2 gives 725 /
                // 10^2 = 7.25. Zero or negative precision returns value unscaled.
                if (precision > 0)
                {
                    return value / System.Math.Pow(10, precision);
                }
                else
                {
                    return value;
                }
            } 
        }
    }
    public class SensorMultiLevelReport : CommandClassReport
    {
        public string sensorType { get; set; }
        public PrecisionScaleValue precisionScaleValue { get; set; }
        public SensorMultiLevelReport() : base()
        {
            // Created here so label and calculatedValue can be read without a null check on
            // precisionScaleValue. sensorType has no default and must be set before label is read.
            this.precisionScaleValue = new PrecisionScaleValue();
        }

        public string label
        {
            get
            {
                // Matches by substring and checks in this order, so the first matching word wins.
                // A type containing both "Electric" and "Power" gets the Electric units.
                if (this.sensorType.Contains("Temperature"))
                {
                    // Any nonzero scale reads as Fahrenheit, not only scale 1.
                    if (this.precisionScaleValue.scale != 0)
                    {
                        return "F";
                    }
                    else
                    {
                        return "C";
                    }
                }
                else if (this.sensorType.Contains("Electric"))
                {
                    if (this.precisionScaleValue.scale == 0)
                    {
                        return "kWh";
                    }
                    else if (this.precisionScaleValue.scale == 1)
                    {
                        return "kVAh";
                    }
                    else if (this.precisionScaleValue.scale == 2)
                    {
                        return "W";
                    }
                    else if (this.precisionScaleValue.scale == 3)
                    {
                        return "Pulse";
                    }
                }
                else if (this.sensorType.Contains("Gas"))
                {
                    if (this.precisionScaleValue.scale == 0)
                    {
                        return "Cubic meters";
                    }
                    else if (this.precisionScaleValue.scale == 1)
                    {
                        return "Cubic feet";
                    }
                    else 
                    {
                        // Every Gas scale other than 0 or 1 gives this text instead of falling
                        // through to the empty string.
                        return "Reserved";
                    }
                }
                else if (this.sensorType.Contains("Water"))
                {
                    if (this.precisionScaleValue.scale == 0)
                    {
                        return "Cubic meters";
                    }
                    else if (this.precisionScaleValue.scale == 1)
                    {
                        return "Cubic feet";
                    }
                    else if (this.precisionScaleValue.scale == 2)
                    {
                        return "US Gallons";
                    }
                }
                else if (this.sensorType.Contains("Power"))
                {
                    if (this.precisionScaleValue.scale == 0)
                    {
                        return "W";
                    }
                    else if (this.precisionScaleValue.scale == 1)
                    {
                        return "Btu/h";
                    }
                }
                // Reached for unrecognised types, and for Electric, Water or Power scales outside
                // the listed values.
                return "";
            }
        }
        /// <summary>
        /// Joins the parts with underscores: class "A", type "B" and scale 2 give "A_B_2". The
        /// two-argument overload gives "A_B", so readings at different scales get separate keys
        /// only through this overload.
        /// </summary>
        public static string getKey(string className, string sensorType, int scale)
        {
            return string.Format("{0}_{1}_{2}", className, sensorType, scale);
        }
        public static string getKey(string className, string sensorType)
        {
            return string.Format("{0}_{1}", className, sensorType);
        }
    }
}
