/*
 * Builds a time parameters set frame that carries a DateTime converted to UTC. The method looks up
 * TIME_PARAMETERS_SET in the XmlDataManager's definitions and creates a ParamValue for each
 * defined parameter. It fills year, month, day, hour, minute and second by parameter name, then
 * serialises the list through FillParameters and FillCommand. The year is split over two one-byte
 * parameters, high byte first; every other field is a single byte.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Pridevex.ZWave;
using Pridevex.ZWave.Application;
using Pridevex.ZWave.Devices;

namespace InControlZWaveController
{
    /// <summary>
    /// Builds a Time Parameters Set frame.
    /// </summary>
    public class CcTimeParameters
    {
        /// <summary>
        /// time may be of any Kind: Local and Unspecified values are shifted to UTC before any
        /// field is read, and a Utc value passes through unchanged.
        /// </summary>
        public static byte[] prepareTimeParametersSet(XmlDataManager xmlDataManager, IDeviceInfo device, DateTime time)
        {
            const string _command_from_xml = "TIME_PARAMETERS_SET";
            const string _class_name_from_xml = "COMMAND_CLASS_TIME_PARAMETERS";

            Command command = xmlDataManager.FindCommand(_class_name_from_xml, 1, _command_from_xml);

            List<ParamValue> pv_list = new List<ParamValue>();

            //Pridevex auto sends a utc date as the date seems to be the official clock
            //      but nothing corrects it to be any local time
            time = time.ToUniversalTime();

            //there is no description of what to send the year as - it is assumed 2 bytes
            foreach (Param param in command.Param)
            {
                ParamValue aParamValue = ParamValue.CreateParamValue(param);
                pv_list.Add(aParamValue);

                // Parameter names are matched lower-cased, so the casing in the XML definition
                // does not matter.
                switch (param.Name.ToLower())
                {
                    case "year_1":
                        // The year is sent high byte first, so 2024 (0x07E8) is sent as 0x07 in
                        // year_1 and 0xE8 in year_2. This assumes the list already holds a byte.
                        byte[] ba = BitConverter.GetBytes((Int16)time.Year);
                        aParamValue.ByteValueList[0] = ba[1]; //most
                        break;
                    case "year_2":
                        // Takes the low byte of the same 16-bit year; unlike year_1, this case
                        // also copes with an empty list.
                        byte yearLow = BitConverter.GetBytes((Int16)time.Year)[0]; //least

                        if (aParamValue.ByteValueList.Count == 0)
                        {
                            aParamValue.ByteValueList.Add(yearLow);
                        }
                        else
                            aParamValue.ByteValueList[0] = yearLow;

                        break;
                    case "month":
                        // Month is at most 12, so on a little-endian machine the first byte of the
                        // 32-bit value holds it whole: December gives 0x0C. Day, hour, minute and
                        // second below follow the same route.
                        byte month = BitConverter.GetBytes(time.Month)[0];

                        if (aParamValue.ByteValueList.Count == 0)
                        {
                            aParamValue.ByteValueList.Add(month);
                        }
                        else
                            aParamValue.ByteValueList[0] = month;
                        break;
                    case "day":
                        byte day = BitConverter.GetBytes(time.Day)[0];

                        if (aParamValue.ByteValueList.Count == 0)
                        {
                            aParamValue.ByteValueList.Add(day);
                        }
                        else
                            aParamValue.ByteValueList[0] = day;
                        break;
                    case "hour_utc":
                        // Hour is already in UTC because of the conversion above, so a local 09:00
                        // at UTC+2 is sent as 7.
                        byte hour = BitConverter.GetBytes(time.Hour)[0];

                        if (aParamValue.ByteValueList.Count == 0)
                        {
                            aParamValue.ByteValueList.Add(hour);
                        }
                        else
                            aParamValue.ByteValueList[0] = hour;
                        break;
                    case "minute_utc":
                        byte minute = BitConverter.GetBytes(time.Minute)[0];
                        if (aParamValue.ByteValueList.Count == 0)
                        {
                            aParamValue.ByteValueList.Add(minute);
                        }
                        else
                            aParamValue.ByteValueList[0] = minute;
                        break;
                    case "second_utc":
                        byte second = BitConverter.GetBytes(time.Second)[0];

                        if (aParamValue.ByteValueList.Count == 0)
                        {
                            aParamValue.ByteValueList.Add(second);
                        }
                        else
                            aParamValue.ByteValueList[0] = second;
                        break;
                    default:
                        break;
                }
            }

            // Any defined fields not matched above are serialised with the values CreateParamValue
            // gave them.
            byte[] _parameterList = xmlDataManager.FillParameters(pv_list);
            return xmlDataManager.FillCommand(_class_name_from_xml, _command_from_xml, _parameterList);
        }
    }
}
