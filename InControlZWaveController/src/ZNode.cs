/*
 * Holds the controller's view of one Z-Wave node: identity read through the wrapped device info,
 * cached command class reports, configuration parameters, pending commands, and error counters and
 * flags. Reports and pending commands live in dictionaries that callers reach both through
 * lock-taking methods and through public properties. createZNode picks a subclass from the device
 * type string, and the error flag methods treat errorFlags as a bit set of ErrorType values.
 */
namespace InControlZWaveController
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Pridevex.ZWave.Devices;
    using SELNERIO.HA.DeviceController.Common;

    public class ZNode
    {
        /// <summary>
        /// Bit set of ErrorType values; change it through setErrorFlag and clearErrorFlag so a bit
        /// is never added or removed twice.
        /// </summary>
        public int errorFlags = 0;
        /// <summary>
        /// Set by the constructor; nodeId, type, isSecuredDevice and IsListening read through it
        /// with no null check.
        /// </summary>
        internal IDeviceInfo deviceInfo { get; set; }

        public bool isSecuredDevice
        {
            get
            {
                return deviceInfo.isSecuredDevice;
            }
            set
            {
                deviceInfo.isSecuredDevice = value;
            }
        }

        public List<byte> associatedNodeIds { get; set; }

        public byte nodeId 
        { 
            get
            {
                return deviceInfo.Id;
            }
        }

        public string type 
        {   
            get
            {
                    
                return deviceInfo.Type; 
            }
        }

        public int manufacturerId { get; set; }

        public int productId { get; set; }

        public Dictionary<byte, ConfigParam> configParameters { get; set; }

        public Dictionary<string, CommandClassReport> ccReports { get; set; }

        /// <summary>
        /// Pending commands, keyed so that each command class and command pair keeps only its
        /// latest request.
        /// </summary>
        public Dictionary<string, ZWaveCommandQueueItem> queuedCommands { get; set; }

        /// <summary>
        /// Upsert under the dictionary's lock: a report stored under an existing key replaces the
        /// old one.
        /// </summary>
        public void addCCReport(CommandClassReport ccReport, string key)
        {
            lock(ccReports)
            {
                if(ccReports.ContainsKey(key))
                {
                    ccReports[key] = ccReport;
                }
                else
                {
                    ccReports.Add(key, ccReport);
                }
            }
        }

        public CommandClassReport getCCReport(string key)
        {
            lock(ccReports)
            {
                if(ccReports.ContainsKey(key))
                {
                    return ccReports[key];
                }
            }

            return null;
        }

        /// <summary>
        /// The key joins the first two command bytes in decimal, e.g. {0x25, 0x01} gives "37_1"; a
        /// newer command with the same key replaces the queued one, and data shorter than two bytes
        /// is dropped without notice.
        /// </summary>
        public void enqueueCommand(ZWaveCommandQueueItem command)
        {
            if (command.commandData.Length >= 2)
            {
                string commandKey = command.commandData[0] + "_" + command.commandData[1];

                lock (queuedCommands)
                {
                    if (queuedCommands.ContainsKey(commandKey))
                    {
                        queuedCommands[commandKey] = command;
                    }
                    else
                    {
                        queuedCommands.Add(commandKey, command);
                    }
                }
            }
        }

        /// <summary>
        /// Dictionary does not promise any key order, so First() is not a guaranteed oldest-first
        /// pick; returns null when nothing is queued.
        /// </summary>
        public ZWaveCommandQueueItem deQueueCommand()
        {
            lock (queuedCommands)
            {
                if (queuedCommands.Count > 0)
                {
                    string key = queuedCommands.Keys.First();
                    ZWaveCommandQueueItem cmdReq = queuedCommands[key];
                    queuedCommands.Remove(key);
                    return cmdReq;
                }
            }

            return null;
        }

        public byte level { get; set; }

        public ZNode(IDeviceInfo deviceInfo)
        {
            this.deviceInfo = deviceInfo;
            this.ccReports = new Dictionary<string, CommandClassReport>();
            this.configParameters = new Dictionary<byte, ConfigParam>();
            this.associatedNodeIds = new List<byte>();
            this.queuedCommands = new Dictionary<string, ZWaveCommandQueueItem>();
        }

        /// <summary>
        /// Chooses the subclass by exact match on the device type string; any other type, including
        /// other switch types, gets a plain ZNode.
        /// </summary>
        public static ZNode createZNode(IDeviceInfo deviceInfo)
        {
            switch(deviceInfo.Type)
            {
                case "Entry Control":
                  return new EntryControlZNode(deviceInfo);
                case "Thermostat":
                  return new ThermostatZNode(deviceInfo);
                case "Switch ON/OFF (Z-Wave+, Role Type: AOS)":
                  return new IrrigationZNode(deviceInfo);
                default:
                  return new ZNode(deviceInfo);
            }
        }

        public DateTime lastCommunication { get; set; }

        public int errorCount { get; set; }

        public int consequtiveErrorCount { get; set; }
        public int abortedErrorCount { get; set; }
        public int appBusyError { get; set; }

        public int pollsToResponseRatio { get; set; }
        public DateTime lastAppBusyError { get; set; }

        public bool queueCommandUntilWake { get; set; }
        public DateTime lastQueueCommandUntilWakeCheck { get; set; }

        public bool hasPollError { get; set; }

        /// <summary>
        /// Adding only when the flag is absent makes += act as a bitwise OR for single-bit values:
        /// flags 1 plus DelayError (2) gives 3, and setting it again leaves 3.
        /// </summary>
        public void setErrorFlag(ErrorType error)
        {
            if (!hasErrorFlag(error))
            {
                this.errorFlags += (int)error;
            }
        }

        public void clearErrorFlag(ErrorType error)
        {
            if (hasErrorFlag(error))
            {
                this.errorFlags -= (int)error;
            }
        }

        /// <summary>
        /// True only when every bit of error is set; with flags 3, NoAckError (4) gives 3 &amp; 4 =
        /// 0, so false.
        /// </summary>
        public bool hasErrorFlag(ErrorType error)
        {
            return (this.errorFlags & (int)error) == (int)error;
        }

        public bool IsListening
        {
            get
            {
                return this.deviceInfo.IsListening;
            }
        }

        public byte genericType { get; set; }
        public byte specificType { get; set; }

        /// <summary>
        /// Creates the report under "user_code_entry" once, then overwrites its time, name and
        /// value in place after addCCReport has released the lock.
        /// </summary>
        public void setUserCodeDisengagedReport(byte alarmLevel)
        {
            string key = "user_code_entry";
            CommandClassReport report = getCCReport(key);
            if (report == null)
            {
                report = new CommandClassReport();
                report.commandClassName = "ALARM_REPORT";

                addCCReport(report, key);
            }

            // The "s" format gives the sortable pattern yyyy-MM-ddTHH:mm:ss, in local time.
            report.displayValue = String.Format("{0:s}", DateTime.Now);
            report.displayName = "User code entry";
            report.val = alarmLevel;
        }

        /// <summary>
        /// Works like setUserCodeDisengagedReport, but under "user_lock_entry" and with a command
        /// class name ending in "_lock_entry".
        /// </summary>
        public void setUserCodeEnagedReport(byte alarmLevel)
        {
            string key = "user_lock_entry";
            CommandClassReport report = getCCReport(key);
            if (report == null)
            {
                report = new CommandClassReport();
                report.commandClassName = "ALARM_REPORT" + "_lock_entry";

                addCCReport(report, key);
            }

            report.displayValue = String.Format("{0:s}", DateTime.Now);
            report.displayName = "User Lock Entry";
            report.val = alarmLevel;
        }

        public string productTypeId { get; set; }
        public int checksum { get; set; }
        public string firmwareId { get; set; }
        public string manufacturerIdString { get; set; }
        public string productIdString { get; set; }
        public string checksumString { get; set; }
    }

    /// <summary>
    /// Powers of two, so each value is one bit and any combination fits in errorFlags.
    /// </summary>
    public enum ErrorType : int
    {
        PollError = 1,
        DelayError = 2,
        NoAckError = 4
    }
}
