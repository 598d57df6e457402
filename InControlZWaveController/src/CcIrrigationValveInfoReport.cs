/*
 * Holds the decoded fields of an irrigation valve info report, taking the first byte of each named
 * parameter value. Unknown names are skipped, and absent fields keep their defaults.
 */
using Pridevex.ZWave.Application;
using System;
using System.Collections.Generic;

namespace InControlZWaveController
{
    public class CcIrrigationValveInfoReport
    {
        public const string COMMAND = "IRRIGATION_VALVE_INFO_REPORT";

        public CcIrrigationValveInfoReport(List<ParamValue> values)
        {
            // 0 is not connected, 1 is connected
            foreach (ParamValue p in values)
            {
                switch (p.ParamDefinition.Name.ToLower())
                {
                    case "connected":
                        // Any value other than 1 is read as not connected.
                        connected = p.ByteValueList[0] == 1;
                        break;
                    case "master_valve":
                        // Kept as the raw byte rather than a flag, unlike supportsMasterValve in
                        // the system info report.
                        masterValve = p.ByteValueList[0];
                        break;
                    case "valve_id":
                        valveId = p.ByteValueList[0];
                        break;
                    case "nominal_current":
                        nominalCurrent = p.ByteValueList[0];
                        break;
                    case "valve_error_status":
                        valveErrorStatus = p.ByteValueList[0];
                        break;
                    default:
                        break;
                }
            }
        }

        public bool connected { get; set; }

        public byte masterValve { get; set; }

        public byte valveId { get; set; }

        public byte nominalCurrent { get; set; }

        public byte valveErrorStatus { get; set; }
    }
}
