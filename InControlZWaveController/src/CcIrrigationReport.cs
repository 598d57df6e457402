/*
 * Holds the decoded fields of an irrigation system info report, read by parameter name from the
 * parameter values of a received frame. Names it does not know are ignored, and fields that are
 * not present stay 0 or false.
 */
using Pridevex.ZWave.Application;
using System;
using System.Collections.Generic;

namespace InControlZWaveController
{
    public class CcIrrigationReport
    {
        public const string COMMAND = "IRRIGATION_SYSTEM_INFO_REPORT";

        public CcIrrigationReport(List<ParamValue> values)
        {
            foreach (ParamValue p in values)
            {
                switch (p.ParamDefinition.Name.ToLower())
                {
                    case "master_valve":
                        // Only a first byte of exactly 1 counts as support; 0 or any other value
                        // gives false.
                        supportsMasterValve = p.ByteValueList[0] == 1;
                        break;
                    case "total_number_of_valves":
                        supportedValveCount = p.ByteValueList[0];
                        break;
                    case "total_number_of_valve_tables":
                        valveTables = p.ByteValueList[0];
                        break;
                    case "valve_table_max_size":
                        tableMaxSize = p.ByteValueList[0];
                        break;
                    default:
                        break;
                }
            }
        }

        public int supportedValveCount { get; set; }

        public int valveTables { get; set; }

        public int tableMaxSize { get; set; }

        public bool supportsMasterValve { get; set; }
    }
}
