/*
 * Builds outgoing irrigation command frames from the command definitions held by an
 * XmlDataManager. Each method looks up a COMMAND_CLASS_IRRIGATION command and creates one
 * ParamValue per defined parameter, in definition order. It writes the caller's values into the
 * parameters it recognises, then passes the list through FillParameters and FillCommand to get the
 * frame bytes. Parameters it does not recognise keep whatever CreateParamValue gave them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Pridevex.ZWave;
using Pridevex.ZWave.Application;
using Pridevex.ZWave.Devices;

namespace InControlZWaveController
{
    public class CcIrrigation
    {
        /// <summary>
        /// Builds a valve run frame for the given valve and durationSeconds, with the master valve
        /// flag written as 0.
        /// </summary>
        public static byte[] prepareValveRun(XmlDataManager xmlDataManager, IDeviceInfo device, byte valveNumber, int durationSeconds)
        {
            const string _command_from_xml = "IRRIGATION_VALVE_RUN";
            const string _class_name_from_xml = "COMMAND_CLASS_IRRIGATION";

            Command command = xmlDataManager.FindCommand(_class_name_from_xml, 1, _command_from_xml);

            List<ParamValue> pv_list = new List<ParamValue>();

            foreach (Param param in command.Param)
            {
                ParamValue aParamValue = ParamValue.CreateParamValue(param);
                pv_list.Add(aParamValue);

                switch (param.Name.ToLower())
                {
                    case "valve_id":
                        // The created value may come back empty or with a default byte, so the
                        // first byte is either added or overwritten; the same pattern recurs
                        // below.
                        if (aParamValue.ByteValueList.Count == 0)
                        {
                            aParamValue.ByteValueList.Add(valveNumber);
                        }
                        else
                            aParamValue.ByteValueList[0] = valveNumber;
                        break;
                    case "master_valve":
                        if (aParamValue.ByteValueList.Count == 0)
                        {
                            aParamValue.ByteValueList.Add(0x00);
                        }
                        else
                            aParamValue.ByteValueList[0] = 0x00;
                        break;
                    case "duration":
                        // The duration is cast to a 16-bit value, so anything above 32767 wraps.
                        // On a little-endian machine ba[1] is the high byte and ba[0] the low
                        // byte, so 300 seconds (0x012C) gives 0x01 then 0x2C. Unlike the other
                        // cases, this one expects the list to already hold one byte.
                        byte[] ba = BitConverter.GetBytes((Int16)durationSeconds);  //no support for greater than 2 byte, but also no spec
                        aParamValue.ByteValueList[0] = ba[1];       //most
                        aParamValue.ByteValueList.Add(ba[0]);       //least
                        break;
                    default:
                        break;
                }
            }
            // Serialises the values in the order they were added, which is the definition order,
            // and combines them with the class and command names into the frame.
            byte[] _parameterList = xmlDataManager.FillParameters(pv_list);
            return xmlDataManager.FillCommand(_class_name_from_xml, _command_from_xml, _parameterList);
        }

        /// <summary>
        /// Requests the system info report; an empty value list is serialised here.
        /// </summary>
        public static byte[] prepareIrrigationGet(XmlDataManager xmlDataManager, IDeviceInfo device)
        {
            const string _command_from_xml = "IRRIGATION_SYSTEM_INFO_GET";
            const string _class_name_from_xml = "COMMAND_CLASS_IRRIGATION";

            Command command = xmlDataManager.FindCommand(_class_name_from_xml, 1, _command_from_xml);

            List<ParamValue> pv_list = new List<ParamValue>();

            byte[] _parameterList = xmlDataManager.FillParameters(pv_list);
            return xmlDataManager.FillCommand(_class_name_from_xml, _command_from_xml, _parameterList);
        }

        /// <summary>
        /// Requests info on one valve; only valve_id is set, and scale keeps the value
        /// CreateParamValue gave it.
        /// </summary>
        public static byte[] prepareIrrigationValveGet(XmlDataManager xmlDataManager, IDeviceInfo device, byte valveNumber)
        {
            const string _command_from_xml = "IRRIGATION_VALVE_INFO_GET";
            const string _class_name_from_xml = "COMMAND_CLASS_IRRIGATION";

            Command command = xmlDataManager.FindCommand(_class_name_from_xml, 1, _command_from_xml);

            List<ParamValue> pv_list = new List<ParamValue>();

            foreach (Param param in command.Param)
            {
                ParamValue aParamValue = ParamValue.CreateParamValue(param);
                pv_list.Add(aParamValue);
                switch (param.Name.ToLower())
                {
                    case "valve_id":
                        if (aParamValue.ByteValueList.Count == 0)
                        {
                            aParamValue.ByteValueList.Add(valveNumber);
                        }
                        else
                            aParamValue.ByteValueList[0] = valveNumber;
                        break;
                    case "scale":
                        //do nothing
                        break;
                    default:
                        break;
                }
            }

            byte[] _parameterList = xmlDataManager.FillParameters(pv_list);
            return xmlDataManager.FillCommand(_class_name_from_xml, _command_from_xml, _parameterList);
        }

    }
}
