/*
 * Defines the report objects that keep the latest value received for a command class.
 * CommandClassReport stamps lastUpdate whenever displayValue or val is set, and BatteryReport and
 * SensorMultiLevelReport extend it. A sensor report holds a PrecisionScaleValue: its raw integer,
 * scaled by precision, gives the reading, and its val setter raises an event that refreshes the
 * report's lastUpdate. The static key methods build the key strings that identify reports.
 */
using System;
using System.Linq;
using Pridevex.ZWave.Application;
using Pridevex.ZWave;
using Pridevex.ZWave.Devices;

namespace InControlZWaveController
{
    public class BatteryReport : CommandClassReport
    {
        public Int32 batteryLevelPercent { get; set; }
        public DateTime dateReported { get; set; }

        /// <summary>
        /// dateReported is fixed to local time at construction and does not move when values
        /// change; lastUpdate does.
        /// </summary>
        public BatteryReport()
        {
            dateReported = DateTime.Now;
        }

        /// <summary>
        /// The key is the class name itself, so each class name yields one battery key.
        /// </summary>
        public static string createKey(string commandClassName)
        {
            return commandClassName;
        }
    }

    public class CommandClassReport
    {
        public string keyName { get; set; }
        public string commandClassName { get; set; }


        public DateTime lastUpdate { get; set; }
        
        private String _displayValue;
        /// <summary>
        /// Setting either displayValue or val refreshes lastUpdate to local time, even when the
        /// value is unchanged; setting the other properties does not.
        /// </summary>
        public String displayValue 
        { 
            get { return _displayValue; }
            set { _displayValue = value; lastUpdate = DateTime.Now; }
        }
        private Double _val;
        public double val 
        {
            get { return _val; }
            set { _val = value; lastUpdate = DateTime.Now; }
        }
        public String displayName { get; set; }
    }

    public class PrecisionScaleValue
    {
        public delegate void ValueChangedEventHandler();
        public event ValueChangedEventHandler onValueChanged;

        public Int32 precision { get; set; }
        public Int32 scale { get; set; }
        private Int32 _value;
        public Int32 val
        {
            get { return _value; }
            // Only val raises onValueChanged; changing precision or scale alone fires nothing.
            set { _value = value; if (onValueChanged != null) { onValueChanged(); } }
        }

        public Double calculatedValue
        {
            // Divides the raw integer by ten to the power of precision, so val 215 with precision
            // 2 gives 2.15. A precision of 0 or below returns val unchanged.
            get { if (precision > 0) { return val / Math.Pow(10, precision); } return val; }
        }
    }

    public class SensorMultiLevelReport : CommandClassReport
    {
        public String sensorType { get; set; }
        public PrecisionScaleValue precisionScaleValue { get; set; }

        public SensorMultiLevelReport(string keyName)
        {
            this.keyName = keyName;
            precisionScaleValue = new PrecisionScaleValue();
            // Subscribing here makes every write to precisionScaleValue.val refresh this report's
            // lastUpdate; a PrecisionScaleValue assigned later through the setter has no such
            // handler.
            precisionScaleValue.onValueChanged += new PrecisionScaleValue.ValueChangedEventHandler(precisionScaleValue_onValueChanged);
        }

        void precisionScaleValue_onValueChanged()
        {
            lastUpdate = DateTime.Now;
        }

        public String label
        {
            get
            {
                // sensorType is tested with case-sensitive substring checks in this order, and the
                // first match wins, so a type containing both Electric and Power is labelled as
                // Electric.
                if (sensorType == null)
                {
                    return "";
                }
                if (sensorType.Contains("Temperature"))
                {
                    // 0 = C, 1 = F
                    if ((precisionScaleValue.scale != 0))
                    {
                        return "F";
                    }
                    else { return "C"; }
                }
                else if (sensorType.Contains("Electric"))
                {
                    switch (precisionScaleValue.scale)
                    {
                        case (0x00):
                            return "kWh";
                        case (0x01):
                            return "kVAh";
                        case (0x02):
                            return "W";
                        case (0x03):
                            return "Pulse Count";
                        case (0x04):
                            return "V";
                        case (0x05):
                            return "A";
                        case (0x06):
                            return "Power Factor";
                        default:
                            return "?";
                    }
                }
                else if (sensorType.Contains("Gas"))
                {
                    if (precisionScaleValue.scale == 0)
                    {
                        return "Cubic meters";
                    }
                    if (precisionScaleValue.scale == 1)
                    {
                        return "Cubic feet";
                    }
                    return "Reserved";

                }
                else if (sensorType.Contains("Water"))
                {
                    if (precisionScaleValue.scale == 0)
                    {
                        return "Cubic meters";
                    }
                    if (precisionScaleValue.scale == 1)
                    {
                        return "Cubic feet";
                    }
                    if (precisionScaleValue.scale == 2)
                    {
                        return "US Gallons";
                    }

                }
                else if (sensorType.Contains("Power"))
                {
                    if (precisionScaleValue.scale == 0)
                    {
                        return "W";
                    }
                    else if (precisionScaleValue.scale == 1)
                    {
                        return "Btu/h";
                    }
                }
                else if (sensorType.Contains("Barrier"))
                {
                    //stealing command class id 
                    switch (precisionScaleValue.val)
                    {
                        case 0:
                            return "Open";
                        case 255:
                            return "Closed";
                        default:
                            return "Unknown";
                    }
                }
                // Reached when no type matches, and also for Water scales above 2 and Power scales
                // other than 0 and 1.
                return "";
            }
        } 

        public static string getKey(string className, string sensorType, int scale)
        {
            // Joins the parts with underscores: class "Meter", type "Electric" and scale 2 give
            // "Meter_Electric_2".
            return String.Format("{0}_{1}_{2}", className, sensorType, scale);
        }

        public static string getKey(string className, string sensorType)
        {
            // Omits the scale, so one key covers every scale of that class and type.
            return String.Format("{0}_{1}", className, sensorType);
        }
    }
}
