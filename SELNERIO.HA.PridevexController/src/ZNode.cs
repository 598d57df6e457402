/*
 * Tracks one device's runtime state: error counters, a bit mask of ErrorType flags, stored report
 * objects keyed by string, configuration parameters and a per-node command queue. createZNode
 * chooses the subclass from the device's type text. The constructor creates the collections that
 * addCCReport, enqueueCommand and deQueueCommand lock on. Queued commands are keyed by their first
 * two bytes, so the queue holds at most one pending command per key and a newer command replaces
 * the older one.
 */
using System;
using System.Collections.Generic;
using Pridevex.ZWave.Devices;
using System.Linq;
using SELNERIO.Common;

namespace SELNERIO.HA.PridevexController
{
    public class ZNode
    {
        /// <summary>
        /// Bit mask of ErrorType values, maintained by the three methods below.
        /// </summary>
        public int errorFlags = 0;

        public DateTime lastCommunication { get; set; }
        /// <summary>
        /// Total number of errors received from the device through the life of the service.
        /// </summary>
        public int errorCount { get; set; }
        /// <summary>
        /// A count of errors that have occurred since the last success. If 1 error occurs after a success, this will be set to 1.
        /// A success ws defined as: 1) a Ping response was successful, 2) a poll response was successful, or 3) a user command executed
        /// successfully.
        /// </summary>
        public int consequtiveErrorCount { get; set; }


        public int appBusyError { get; set; }
        public int pollsToResponseRatio { get; set; }
        public DateTime lastAppBusyError { get; set; }

        public bool hasPollError { get; set; }

        public void setErrorFlag(ErrorType error)
        {
            // The check keeps the addition acting as a bitwise OR. Adding PollError (1) twice
            // would give 2 and falsely set DelayError.
            if (!hasErrorFlag(error))
            {
                errorFlags = errorFlags += (int)error;
            }
        }
        public void clearErrorFlag(ErrorType error)
        {
            // Subtracting only when the bit is present keeps the other bits intact. Clearing an
            // unset NoAckError (4) from 3 would otherwise give -1.
            if (hasErrorFlag(error))
            {
                errorFlags = errorFlags -= (int)error;
            }
        }
        public bool hasErrorFlag(ErrorType error)
        {
            // True only when every bit of the given value is set. ErrorType members are single
            // bits, so this tests one flag.
            return ((errorFlags & (int)error) == (int)error);
        }

        public IDeviceInfo deviceInfo { get; set; }

        public List<byte> associatedNodeIds { get; set; }

        /// <summary>
        /// Read through deviceInfo on each access, so the node needs a non-null deviceInfo before
        /// nodeId or type is used.
        /// </summary>
        public byte nodeId 
        { 
            get 
            {
                return this.deviceInfo.Id;
            }
        }
        public string type
        {
            get
            {
                return this.deviceInfo.Type;
            }
        }
        public byte manufacturerId { get; set; }
        public byte productId { get; set; }
        
        
        public Dictionary<byte, ConfigParam> configParameters { get; set; }
        public Dictionary<string, CommandClassReport> ccReports { get; set; }

        public Dictionary<string, ZWaveCommandQueueItem> queuedCommands { get; set; }

        public void addCCReport(CommandClassReport ccReport, string key)
        {
            // Replaces an existing report under the same key, so only the latest report per key is
            // kept.
            lock (ccReports)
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
        public void enqueueCommand(ZWaveCommandQueueItem command)
        {
            // Commands with fewer than two bytes are not queued, and no error is raised.
            if (command.commandData.Length >= 2)
            {
                // The bytes are joined as decimal numbers, so {37, 1, 255} gives the key "37_1".
                // Later bytes do not affect which command gets replaced.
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
        public ZWaveCommandQueueItem deQueueCommand()
        {
            lock (queuedCommands)
            {
                if (queuedCommands.Count > 0)
                {
                    // Takes whichever key the dictionary enumerates first. Dictionary does not
                    // promise insertion order, and priority is not consulted here.
                    string commandKey = queuedCommands.Keys.First();
                    ZWaveCommandQueueItem command = queuedCommands[commandKey];
                    queuedCommands.Remove(commandKey);

                    return command;
                }
                // Null tells the caller that the queue is empty.
                return null;
            }
        }
        public byte level { get; set; }
        public ZNode(IDeviceInfo deviceInfo)
        {
            this.deviceInfo = deviceInfo;
            this.ccReports = new Dictionary<string, CommandClassReport>();
            this.configParameters = new Dictionary<byte, ConfigParam>();
            associatedNodeIds = new List<byte>();

            // All collections are created here because the lock statements above would throw on a
            // null target.
            this.queuedCommands = new Dictionary<string, ZWaveCommandQueueItem>();
        }
        public static ZNode createZNode(IDeviceInfo deviceInfo)
        {
            // Uses an exact, case-sensitive match on the type text. Any other type gets a plain
            // ZNode.
            switch (deviceInfo.Type)
            {
                case "Entry Control":
                    return new EntryControlZNode(deviceInfo);
                case "Thermostat":
                    return new ThermostatZNode(deviceInfo);
                default:
                    return new ZNode(deviceInfo);
            }
        }
    }
    public class ConfigParam
    {
        public int size { get; set; }
        public byte[] values { get; set; }
        public int intValue { get; set; }
    }
    public enum ErrorType
    {
        PollError = 0x01,
        DelayError = 0x02,
        NoAckError = 0x04,
    }
    public class ZWaveCommandQueueItem
    {
        public ZWaveCommandQueueItem()
        {
            // Local creation time, which secondsInQueue subtracts from the current time on every
            // read.
            queuedTime = DateTime.Now;
        }
        public DateTime queuedTime { get; set; }
        public IDeviceInfo device { get; set; }
        public byte[] commandData { get; set; }
        public CommandQueueItem commandQueueItem { get; set; }
        public QueuePriority priority { get; set; }
        public double secondsInQueue
        {
            get
            {
                return (DateTime.Now - queuedTime).TotalSeconds;
            }
        }
    }
    public enum QueuePriority
    {
        Primary = 0x00,
        Secondary = 0x01,
    }
}
