/*
 * Adds irrigation operations to the controller and declares its event delegate types.
 * getIrrigationData turns an asynchronous request into a blocking call: it puts a wait handle and
 * the expected report name on a queue item, issues the request on a background thread, waits, then
 * copies fields from the report cached on the node. irrigationValveRun builds a valve run command
 * and sends it at high priority.
 */
namespace InControlZWaveController
{
    using System.Threading;
    using Pridevex.ZWave;
    using Pridevex.ZWave.Devices;
    using SELNERIO.HA.DeviceController.Common;
    using SELNERIO.Common;
    using System.Security.Cryptography;

    public partial class Controller
    {
        private static object sendCommandSync = new object();

        private class SendCommandData
        {
            public IDeviceInfo device { get; set; }
            public byte[] commandData { get; set; }
            public CommandQueueItem commandQueueItem { get; set; }
            public QueuePriority priority { get; set; }
            public EventWaitHandle waitHandle { get; set; }
            public bool success { get; set; }
        }

        /// <summary>
        /// Returns null on timeout, when the node isn't an IrrigationZNode, or when the node has no
        /// cached report.
        /// </summary>
        public IrrigationData getIrrigationData(byte nodeId)
        {

            using (EventWaitHandle irrigationWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                CommandQueueItem waitTrigger = new CommandQueueItem();
                waitTrigger.eventWaitHandle = irrigationWaitHandle;
                waitTrigger.waitTriggerCommandName = "IRRIGATION_SYSTEM_INFO_REPORT";

                // A separate background thread issues the request so this thread can block on the
                // handle, and IsBackground keeps that thread from holding the process open.
                Thread t = new Thread(new ThreadStart(()=>requestIrrigationGet(nodeId, waitTrigger, QueuePriority.High)));
                t.IsBackground = true;
                t.Start();

                // Waits at most 35 * 1000 = 35000 ms; false means the handle was not signaled in
                // time.
                if (irrigationWaitHandle.WaitOne(35 * 1000))
                {
                    // Values come from the node's cached report, so a signal without a stored
                    // report still yields null.
                    IrrigationZNode irrigationNode = getNode(nodeId) as IrrigationZNode;
                    if (irrigationNode != null && irrigationNode.irrigationReport != null)
                    {
                        IrrigationData idata = new IrrigationData();
                        idata.supportedValveCount = irrigationNode.irrigationReport.supportedValveCount;
                        idata.supportsMasterValve = irrigationNode.irrigationReport.supportsMasterValve;
                        idata.tableMaxSize = irrigationNode.irrigationReport.tableMaxSize;
                        idata.valveTables = irrigationNode.irrigationReport.valveTables;
                        return idata;
                    }
                }
                else
                {
                    return null;
                }
                return null;
            }

        }

        /// <summary>
        /// Handler signatures for controller notifications; only the inclusion status handler takes
        /// a nullable node id.
        /// </summary>
        public delegate void ControllerErrorEventHandler(string errorMessage);
        public delegate void DeviceErrorEventHandler(ZNode device, string message);
        public delegate void FirmwareStatusChange(byte nodeId, FirmwareStatus status, double percentComplete, string message);
        public delegate void DeviceLevelChangedEventHandler(ZNode device);
        public delegate void NodeCCReportChangedEventHandler(ZNode device, CommandClassReport report, string keyName);
        public delegate void DeviceInclusionStatusChange(byte? nodeId, InclusionStatus status);
        public delegate void DeviceOkEventHandler(ZNode device);
        public delegate void DeviceLogEventHandler(ZNode device, bool incomingMessage, string logMessage);
        public delegate void SceneActivatedEventHandler(ZNode device, byte sceneId);
        public delegate void NodeDelayedEventHandler(byte nodeId, double delayMs, string commandName);
        public delegate void NodeCommsFailed(byte nodeId, string commandName);

        /// <summary>
        /// Looks up the device, has CcIrrigation build the run bytes for the valve and duration,
        /// and returns sendCommand's result; no queue item is passed, so nothing waits for a
        /// report.
        /// </summary>
        public bool irrigationValveRun(byte nodeId, int valveId, int durationSeconds)
        {
            IDeviceInfo deviceInfo = getNativeDevice(nodeId);

            byte[] commandData = CcIrrigation.prepareValveRun(xmlDataManager, deviceInfo, (byte)valveId, durationSeconds);

            return sendCommand(deviceInfo, commandData, null, QueuePriority.High);
        }
    }
}
