/*
 * Wraps a Z-Wave USB stick controller that is reached through the shared ControllerManager
 * instance and its document model, and exposes nodes, topology, connection state and events to the
 * rest of the program. The constructor only stores the stick URI, creates the high- and
 * low-priority send queues and starts a background thread running processQueuedCommands; connect
 * later starts the manager, connects and rebuilds the topology map. The devices property lazily
 * builds and caches ZNode wrappers under a lock. Auto-configuration sends Z-Wave commands and
 * blocks on EventWaitHandles carried in CommandQueueItems until a matching report arrives or a
 * timeout passes, then runs manufacturer- and product-specific setup and returns a text report.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Collections.Concurrent;

#region iHomePridevex
//iHomePridevex
using Pridevex.PCController.Controllers;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave;
using Pridevex.Framework;

//HALs
using Pridevex.ZWave.ZWaveHAL.Actions;

using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;

//CC Reports

#endregion
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Pridevex.PCController;
using System.Diagnostics;

namespace InControlZWaveController
{
    public partial class Controller
    {
        public CommandClassViewActions CommandClassHAL;
        NodesViewActions NodesHAL;

        public event NodeDelayedEventHandler onNodeDelayed;

        public event NodeCommsFailed nodeCommunicationFailed;

        public event ControllerErrorEventHandler onControllerError;

        /// <summary>
        /// Read by the devices getter: once more than three minutes have passed since this time and
        /// the device list is still empty, each further read of devices raises onControllerError.
        /// </summary>
        private DateTime controllerConnectionStarted;

        public event DeviceEventHandler onDeviceEvent;

        /// <summary>
        /// Saved by connect before it tries to connect, so the devices getter can hand it to
        /// SetUpController even when connecting threw.
        /// </summary>
        private string networkKey = null;
        /// <summary>
        /// Cached device list; it is rebuilt from the document model whenever it is null or has no
        /// entries, so an empty stick is queried again on every read.
        /// </summary>
        private List<ZNode> _devices = null;
        private DateTime lastSecurityCommunication;
        /// <summary>
        /// Created on first use by addAuditNode; the same node id can be added more than once.
        /// </summary>
        private List<byte> auditNodes = null;
        private byte firmwareUpdatingNodeId = 0;
        private bool didPriorPollTimeOut = false;
        private bool isWaitingForNodeInfoResponse = false;
        private DateTime nodeInfoResponseStarted;
        /// <summary>
        /// Guards only the rebuild of _devices; the getter hands back the cached list itself, not a
        /// copy, so callers use it outside this lock.
        /// </summary>
        private object devicesLocked = new object();
        /// <summary>
        /// Compared against the caption of the port found for controllerUri: an empty string turns
        /// off the caption check in isConnected and makes isComAvailable false.
        /// </summary>
        private string originalComPortDeviceName { get; set; }

        public string controllerUri { get; set; }

        public List<ZNode> devices
        {
            // Example: the document model holds 5 devices, so the first read builds 5 ZNodes and
            // later reads return that same list; with 0 devices SetUpController is called on each
            // read and the empty list is returned.
            get
            {
                try
                {
                    lock (devicesLocked)
                    {
                        if (_devices == null || _devices.Count == 0)
                        {
                            // Each document-model device is wrapped by ZNode.createZNode in the
                            // model's order.
                            _devices = ControllerManager.DocumentModel.Devices.Select(n => ZNode.createZNode(n)).ToList();

                            // Normally, the controller will have been populated with documentModel.Devices.
                            if (_devices.Count == 0)
                            {
                                ControllerManager.Actions.CommonActions.SetUpController(networkKey);

                                // 3 minutes should be fair to give it another chance to try to load.
                                if ((DateTime.Now - controllerConnectionStarted).TotalMinutes > 3 && onControllerError != null)
                                    onControllerError("USB stick did not load devices.");
                            }
                        }
                    }   
                }
                catch(Exception ex)
                {
                    // Any exception during the rebuild yields a fresh empty list that is not
                    // cached, so the next read tries again.
                    return new List<ZNode>();
                }
                
                return _devices;
            }
        }

        /// <summary>
        /// Resolved through the manager on every access; nothing is cached in this class.
        /// </summary>
        private XmlDataManager xmlDataManager
        {
            get
            {
                return ControllerManager.XmlDataManager;
            }
        }

        /// <summary>
        /// Reads the singleton on every access, so the other properties always follow whatever
        /// instance the manager currently holds.
        /// </summary>
        private ControllerManager ControllerManager
        {
            get
            {
                return Pridevex.PCController.Controllers.ControllerManager.Instance;
            }
        }

        /// <summary>
        /// The stick's controller object from the document model; id, autoConfigureDevice and the
        /// association calls read through it.
        /// </summary>
        private IController controller
        {
            get
            {
                return ControllerManager.DocumentModel.Controller;
            }
        }

        public IDataAccessor dataAccessor { get; set; }

        /// <summary>
        /// True only for the two controller library kinds; every other library value gives false.
        /// </summary>
        public bool IsControllerLibrary(Pridevex.ZWave.Enums.Libraries library)
        {
            return (library == Pridevex.ZWave.Enums.Libraries.ControllerStaticLib || library == Pridevex.ZWave.Enums.Libraries.ControllerLib);
        }

        /// <summary>
        /// Node id of the USB stick itself; autoConfigureDevice compares nodes against it and uses
        /// it as the association target.
        /// </summary>
        public byte id
        {
            get
            {
                return controller.Id;
            }
        }

        #region events

        public event DeviceLevelChangedEventHandler onDeviceLevelChanged;
        public event SceneActivatedEventHandler onSceneActivated;
        public event DeviceLogEventHandler onDeviceLog;
        public event DeviceErrorEventHandler onDeviceError;
        public event DeviceOkEventHandler onDeviceRecovered;
        public event NodeCCReportChangedEventHandler onDeviceCCReportChanged;
        public event FirmwareStatusChange onFirmwareStatusChange;
        public event DeviceInclusionStatusChange onDeviceIncludeStatusChange;
        #endregion

        /**
         * This works like an event queue. When the main DLL is sending a command that requires a reply,
         * it will create an EventWaitHandle with a CommandQueueItem and add it to this queue. The command
         * will be sent with a reference to key to the queue item. Upon receiving a response, the library
         * will be able to locate the event handle and set it if the wait trigger command is the same as
         * the received command. 
         * 
         * To unblock the calling method, all we really need to do is use different threads for each new
         * even wait handle, build a queue, and call WaitOne on the event wait handle. In order to get
         * back an event, we also need to create a new instance of the queue item for each new order in 
         * the commands wanting to set the response wait handle.
         * 
         */
        private Dictionary<byte, CommandQueueItem> queueWaitHandles = new Dictionary<byte, CommandQueueItem>();

      

        #region Constructor
        /// <summary>
        /// Only records the URI and starts the queue thread; no connection to the stick is made
        /// until connect is called.
        /// </summary>
        public Controller(string usbStickUri)
        {
            this.controllerUri = usbStickUri;

            // The queues are created before startQueueProcessor so the processor thread never sees
            // them as null.
            sendDataHighPriorityQueue = new ConcurrentQueue<SendCommandData>();
            sendDataLowPriorityQueue = new ConcurrentQueue<SendCommandData>();

            startQueueProcessor();            
        }

        Thread queueProcessor = null;
        private void startQueueProcessor()
        {
            // shouldProcessCommands is set inside the thread, right before processQueuedCommands
            // runs; an exception escaping it ends the thread and nothing here restarts it.
            queueProcessor = new Thread(() =>
            {
                try
                {
                    shouldProcessCommands = true;
                    processQueuedCommands();
                }
                catch { }
            });
            // A background thread does not keep the process alive at shutdown.
            queueProcessor.IsBackground = true;
            queueProcessor.Start();
        }

        /// <summary>
        /// Only clears the flag; it does not wait for the thread, so stopping relies on
        /// processQueuedCommands reading shouldProcessCommands.
        /// </summary>
        private void stopQueueProcessor()
        {
            shouldProcessCommands = false;
        }
        #endregion

        /// <summary>
        /// Checks run in order: a missing manager, model or controller gives false; a connected
        /// stick whose port caption no longer matches originalComPortDeviceName also gives false;
        /// otherwise the result is whether the status is Connected.
        /// </summary>
        public bool isConnected
        {
            get
            {
                if (ControllerManager == null || ControllerManager.DocumentModel == null || ControllerManager.DocumentModel.Controller == null)
                    return false;

                // Example: the stick reports Connected but the port for controllerUri now has a
                // different caption (or none, giving an empty string), so this returns false.
                if(originalComPortDeviceName != "" && ControllerManager.DocumentModel.Controller.ConnectionStatus == ConnectionStatuses.Connected && originalComPortDeviceName != getComName())
                    return false;

                return (ControllerManager.DocumentModel.Controller.ConnectionStatus == ConnectionStatuses.Connected);
            }
        }

        /// <summary>
        /// True only when a caption was recorded and the port for controllerUri still shows that
        /// same caption.
        /// </summary>
        public Boolean isComAvailable
        {
            get
            {
                return (originalComPortDeviceName != "" && originalComPortDeviceName == getComName());
            }
        }

        /// <summary>
        /// Looks up the serial-port PnP entities, picks the one whose DeviceID equals controllerUri
        /// and returns its Caption; an empty string is returned when the lookup gives null, no
        /// entries or no match.
        /// </summary>
        private string getComName()
        {
            string comName = this.controllerUri;

            List<Win32PnPEntityClass> results = ComputerSystemHardwareHelper.GetWin32PnPEntityClassSerialPortDevices();

            if (results != null && results.Count > 0)
            {
                Win32PnPEntityClass match = results.Where(d => d.DeviceID == comName).FirstOrDefault();

                return (match != null) ? match.Caption : "";
            }

            return "";
        }

        /// <summary>
        /// Locks on the instance itself while creating the list on first use and appending.
        /// </summary>
        public void addAuditNode(byte nodeId)
        {
            lock (this)
            {
                if (auditNodes == null)
                    auditNodes = new List<byte>();

                auditNodes.Add(nodeId);
            }
        }

        #region Device Autoconfig
        /**
              * While some controllers have multiple endpoints with manufacturer information, currently the only
              * nodes to request this info are Aeon Labs nodes. To get manufacturer id and product #, we will need to attempt
              * to open a secure communication tunnel with the node in hopes that it will give us a manufacturer report.
              * This report only comes for basic and nif type devices. Other device are out of scope for now...
              * */
        public void populateManufactureDetails(ZNode node)
        {
            if (node == null)
                return;

            // sendManufacturerGet runs on its own thread so this caller can block on the handle
            // for up to 35 seconds; nothing is returned, and autoConfigureDevice checks
            // node.productId afterwards to see whether details arrived.
            using (EventWaitHandle mfcEvent = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                // The trigger name tells the response side which report should signal this handle.
                CommandQueueItem qItem = new CommandQueueItem()
                {
                    eventWaitHandle = mfcEvent,
                    waitTriggerCommandName = "MANUFACTURER_SPECIFIC_REPORT"
                };

                Thread t = new Thread(() =>
                {
                    sendManufacturerGet(node.nodeId, qItem);
                });

                t.IsBackground = true;
                t.Start();

                mfcEvent.WaitOne(35000);
            }            
        }

        /// <summary>
        /// Same blocking pattern as populateManufactureDetails, waiting up to 35 seconds for the
        /// firmware report; both the signalled and timed-out paths simply return.
        /// </summary>
        public void populateFirmwareDetails(ZNode node)
        {
            using (EventWaitHandle firmwareEvent = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                CommandQueueItem qItem = new CommandQueueItem()
                {
                    eventWaitHandle = firmwareEvent,
                    waitTriggerCommandName = "FIRMWARE_MD_REPORT"
                };

                Thread t = new Thread(() =>
                {
                    sendFirmwareGet(node.nodeId, qItem);
                });

                t.IsBackground = true;
                t.Start();

                if (firmwareEvent.WaitOne(35000))
                    return;
            }
        }

        /// <summary>
        /// Defaults associateOnly to false.
        /// </summary>
        public CommandResult autoConfigureDevice(byte nodeId)
        {
            return autoConfigureDevice(nodeId,false);
        }

        /// <summary>
        /// Order of work: refresh command-class data, return early for the stick itself, associate
        /// the node with the stick unless a pair is excluded, fetch manufacturer details if
        /// unknown, set a wake-up interval for non-listening nodes, run the manufacturer/product
        /// branch, then subscribe entry-control devices to notifications.
        /// </summary>
        public CommandResult autoConfigureDevice(byte nodeId, bool associateOnly)
        {
            ZNode node = getNode(nodeId);
            ZNode mainController = getNode(controller.Id);
            bool shouldConfigureController = true;
            bool manufacturerRetrieved = false;
            // Each step appends to this text, which becomes the message of the returned result.
            StringBuilder sb = new StringBuilder(string.Format("Auto-configuration node {0}\r\n", node.nodeId));

            // These run for every node, including the stick itself, before the early return below.
            getNodeSupportedCommandClasses(node.deviceInfo);
            getSupportedCommands(node.deviceInfo);

            // The stick needs no association to itself, so it returns success right after the
            // command-class refresh.
            if(mainController.nodeId == node.nodeId) {
                return new CommandResult()
                {
                    success = true,
                    message = "USB stick has been configured."
                };
            }

            // Example: manufacturer 0x86 with product 0x03 skips the generic association here; its
            // own branch below associates each of 8 buttons instead. 0x011A with 0x0B03 likewise
            // gets groups 1 to 7 in its own branch.
            if (node.manufacturerId == 0x86 && node.productId == 0x03)
                shouldConfigureController = false;
            else if (node.manufacturerId == 0x011A && node.productId == 0x0B03)
                shouldConfigureController = false;

            // Captured before populateManufactureDetails runs, so it reflects whether ids were
            // known when configuration began; the product 0x03 branch uses it to mark the run
            // incomplete.
            if (node.manufacturerId != 0 && node.productId != 0)
                manufacturerRetrieved = true;

            if (shouldConfigureController)
            {
                // Sends the association, then asks for group 1's report and waits up to 10
                // seconds; success is judged from node.associatedNodeIds containing the stick's
                // id, not from whether the wait was signalled.
                using (EventWaitHandle associationEvent = new EventWaitHandle(false, EventResetMode.ManualReset))
                {   
                    sb.AppendLine("Associating device with main controller...");

                    sendAssociation(node.nodeId,controller.Id);

                    CommandQueueItem qItem = new CommandQueueItem()
                    {
                        waitTriggerCommandName = "association_report",
                        eventWaitHandle = associationEvent
                    };

                    requestAssociations(node.nodeId, 1, qItem);

                    associationEvent.WaitOne(10000);
                    
                    if (node.associatedNodeIds.Contains(controller.Id))
                    {
                        sb.AppendLine(".... Success!");
                    }
                    else sb.AppendLine(".... Fail!");
                }
            }

            // A product id of 0 means the details are still unknown; after the request, a
            // remaining 0 is reported and configuration continues with only the generic steps.
            if (node.productId == 0)
            {
                populateManufactureDetails(node);

                if (node.productId == 0)
                    sb.AppendFormat("Unable to retrieve manufacturer info from device. Performing basic configuration. NOTE: Please attempt a second auto-configure.");
            }

            if (node.productId != 0)
            {
                sb.AppendFormat("Manufacturer Id is {0}. ", node.manufacturerId);
                sb.AppendFormat("Product Id is {0}.\r\n", node.productId);
            }

            // Nodes that do not listen continuously get a wake-up interval of 43200 seconds, which
            // is 12 hours, pointed at the stick.
            if (!node.IsListening) 
                setWakeUpInterval(node.nodeId, 43200, controller.Id);

            // Branches on manufacturer then product id; any pair without a case gets no extra
            // steps.
            switch (node.manufacturerId)
            {
                case 0x5254: //ilumi switch

                    switch (node.productId)
                    {
                        // Associates the stick with groups 1 through 8, then sets up the 8 scene
                        // buttons with a 400 ms pause after each call.
                        case 0x8500:
                            sb.AppendFormat("Associating controller to button groups... \r\n");

                            sendAssociation(node.nodeId, controller.Id, 1);
                            sendAssociation(node.nodeId, controller.Id, 2);
                            sendAssociation(node.nodeId, controller.Id, 3);
                            sendAssociation(node.nodeId, controller.Id, 4);
                            sendAssociation(node.nodeId, controller.Id, 5);
                            sendAssociation(node.nodeId, controller.Id, 6);
                            sendAssociation(node.nodeId, controller.Id, 7);
                            sendAssociation(node.nodeId, controller.Id, 8);

                            sb.AppendFormat("Setting up scene buttons... \r\n");

                            // Each call passes the same number for both values, so entry n is set
                            // to n for 1 to 8.
                            setSceneControllerConfSet(node.nodeId, 1, 1);
                            Thread.Sleep(400);
                            setSceneControllerConfSet(node.nodeId, 2, 2);
                            Thread.Sleep(400);
                            setSceneControllerConfSet(node.nodeId, 3, 3);
                            Thread.Sleep(400);
                            setSceneControllerConfSet(node.nodeId, 4, 4);
                            Thread.Sleep(400);
                            setSceneControllerConfSet(node.nodeId, 5, 5);
                            Thread.Sleep(400);
                            setSceneControllerConfSet(node.nodeId, 6, 6);
                            Thread.Sleep(400);
                            setSceneControllerConfSet(node.nodeId, 7, 7);
                            Thread.Sleep(400);
                            setSceneControllerConfSet(node.nodeId, 8, 8);
                            Thread.Sleep(400);

                            break;
                    }
                    break;
                case 0x010F: //Fibaro

                    switch (node.productId)
                    {
                        case 0x1001: //single or double button
                            // The first element only gives the list its anonymous element type;
                            // Clear removes it, so only parameters 30, 32 and 33 are sent.
                            var configVar = new { paramNumber = (byte)0x01, size = 1, value = 1 };
                            var configurationArray = new[] { configVar }.ToList();
                            configurationArray.Clear();
                            configurationArray.Add(new { paramNumber = (byte)30, size = 1, value = 0 });
                            configurationArray.Add(new { paramNumber = (byte)32, size = 1, value = 1 });
                            configurationArray.Add(new { paramNumber = (byte)33, size = 1, value = 0 });

                            // Each parameter is written with a 100 ms gap and no read-back, so
                            // failures are not reported.
                            foreach (var configuration in configurationArray)
                            {
                                setConfigurationValue(node.nodeId, configuration.paramNumber, configuration.size, configuration.value);
                                Thread.Sleep(100);
                            }
                            break;

                        // Only association group 3 is pointed at the stick for this product.
                        case 0x2001: //shutter
                            sendAssociation(node.nodeId, controller.Id, 3);
                            break;
                    }

                    break;

                case 0x011A: //Enerwave

                    switch (node.productId)
                    {
                        case 0x0B03:
                            // Same pattern as the 0x8500 branch but for groups and scene entries 1
                            // through 7.
                            sb.AppendFormat("Associating controller to button groups... \r\n");

                            sendAssociation(node.nodeId, controller.Id, 1);
                            sendAssociation(node.nodeId, controller.Id, 2);
                            sendAssociation(node.nodeId, controller.Id, 3);
                            sendAssociation(node.nodeId, controller.Id, 4);
                            sendAssociation(node.nodeId, controller.Id, 5);
                            sendAssociation(node.nodeId, controller.Id, 6);
                            sendAssociation(node.nodeId, controller.Id, 7);

                            sb.AppendFormat("Setting up scene buttons... \r\n");

                            setSceneControllerConfSet(node.nodeId, 1, 1);
                            Thread.Sleep(400);
                            setSceneControllerConfSet(node.nodeId, 2, 2);
                            Thread.Sleep(400);
                            setSceneControllerConfSet(node.nodeId, 3, 3);
                            Thread.Sleep(400);
                            setSceneControllerConfSet(node.nodeId, 4, 4);
                            Thread.Sleep(400);
                            setSceneControllerConfSet(node.nodeId, 5, 5);
                            Thread.Sleep(400);
                            setSceneControllerConfSet(node.nodeId, 6, 6);
                            Thread.Sleep(400);
                            setSceneControllerConfSet(node.nodeId, 7, 7);
                            Thread.Sleep(400);
                            break;
                    }

                    break;

                case 0x0002:

                    switch (node.productId)
                    {
                        case 0x0002: // 2ND GEN 7in1, POWERSWITCH, and
                        case 0x0003: // 500 series

                            sb.AppendFormat("Wake up interval set to 15 minutes", node.manufacturerId);
                            // 900 seconds is 15 minutes; this is sent after the generic
                            // 43200-second call, so non-listening nodes of these products receive
                            // two wake-up settings in that order.
                            setWakeUpInterval(node.nodeId, 900, controller.Id);

                            shouldConfigureController = false; //Enough config at this point.
                            break;
                    }

                    break;

                case 0x0090:
                    switch (node.productId)
                    {
                        case 0x01: // KwikSet SmartCode 914 Z-Wave

                            sb.AppendLine("Configuring Lock (Kwikset)");

                            //Try refreshing node info to get supported device list since alarm event are not being sent
                            IDeviceInfo deviceInfo = controller.RequestNodeInfo(node.nodeId);
                            // Capability, Security and Reserved are copied from the node's
                            // existing deviceInfo onto the freshly returned object.
                            deviceInfo.Capability = node.deviceInfo.Capability;
                            deviceInfo.Security = node.deviceInfo.Security;
                            deviceInfo.Reserved = node.deviceInfo.Reserved;

                            // When the refreshed info reports no command classes nothing is
                            // stored.
                            if (deviceInfo.SupportedCommandClasses != null)
                                foreach (byte b in deviceInfo.SupportedCommandClasses)
                                    controller.CommandClassesStore.Store(deviceInfo.Id, b);


                            break;
                    }

                    break;

                case 0x0086: //Aeon Labs
                    switch (node.productId)
                    {
                        // Each step writes a parameter, waits for the send, reads it back and
                        // reports success only when the read value equals what was written;
                        // products 0x06, 0x11, 0x12 and 0x13 share this path.
                        case 0x06: //Smart Energy Micro Switch
                        case 0x11:
                        case 0x12:
                        case 0x13:
                            
                            ConfigurationCommandResult configurationCommandResult;
                            int configValue;

                            sb.AppendLine("Configuring Smart Energy Micro Switch (Aeon Labs)");

                            sb.AppendLine("Auto-report status changes...");
                            setConfigurationValueAndWaitForSend(node.nodeId, 80, 1, 2);
                            configurationCommandResult = getConfigurationValue(node.nodeId, 80);
                            if (configurationCommandResult.success && configurationCommandResult.paramIntValue == 2)
                                sb.AppendLine(".... success! (you can safely increase POLL TIME)");
                            else sb.AppendLine(".... Fail!");

                            sb.AppendLine("Enable reporting for energy changes...");
                            setConfigurationValueAndWaitForSend(node.nodeId, 90, 1, 1);
                            configurationCommandResult = getConfigurationValue(node.nodeId, 90);
                            if (configurationCommandResult.success && configurationCommandResult.paramIntValue == 1)
                                sb.AppendLine(".... success!");
                            else sb.AppendLine(".... Fail!");

                            sb.AppendLine("Set WATT trigger to 10...");
                            // Example: parameter 91 is written as a 2-byte value of 10, and the
                            // step passes only if getConfigurationValue succeeds and returns
                            // paramIntValue 10.
                            setConfigurationValueAndWaitForSend(node.nodeId, 91, 2, 10);
                            configurationCommandResult = getConfigurationValue(node.nodeId, 91);
                            if (configurationCommandResult.success && configurationCommandResult.paramIntValue == 10)
                                sb.AppendLine(".... success!");
                            else sb.AppendLine(".... Fail! Unable to configure watt report trigger.");

                            // Parameter 101 is written as a 4-byte value, and success requires the
                            // read-back to equal configValue exactly.
                            configValue = BitHelper.getBitValueOfBinaryString("00001110"); //AC meter (Watt value)
                            sb.AppendLine("Set report types...");
                            setConfigurationValueAndWaitForSend(node.nodeId, 101, 4, configValue);
                            configurationCommandResult = getConfigurationValue(node.nodeId, 101);
                            if (configurationCommandResult.success && configurationCommandResult.paramIntValue == configValue)
                                sb.AppendLine(".... success!");
                            else sb.AppendLine(".... Fail!");

                            sb.AppendLine("Set report interval to 30 seconds...");
                            setConfigurationValueAndWaitForSend(node.nodeId, 111, 4, 30);
                            configurationCommandResult = getConfigurationValue(node.nodeId, 111);
                            if (configurationCommandResult.success && configurationCommandResult.paramIntValue == 30)
                                sb.AppendLine(".... success!");
                            else sb.AppendLine(".... Fail!");

                            break;
                        case 0x1B: //Micro Switch

                            sb.AppendLine("Configuring Micro Switch (Aeon Labs)");

                            sb.AppendLine("Auto-report status changes...");
                            setConfigurationValueAndWaitForSend(node.nodeId, 80, 1, 2);
                            configurationCommandResult = getConfigurationValue(node.nodeId, 80);
                            if (configurationCommandResult.success && configurationCommandResult.paramIntValue == 2)
                                sb.AppendLine(".... success! (you can safely increase POLL TIME)");
                            else sb.AppendLine(".... Fail!");

                            
                            break;
                        case 0x1D: //G2 Window Door Sensor

                            sb.AppendLine("Configuring G2 Door/Windows Sensor (Aeon Labs)");
                            sb.AppendLine("Setting wake up timer to 12 minutes...");
                            setWakeUpInterval(12, controller, node.deviceInfo);

                            break;
                        case 0x05: //MultiSensor

                            sb.AppendLine("Configuring Multi-Sensor (Aeon Labs)");

                            sb.AppendLine("Auto-report sensor readings...");
                            configValue = BitHelper.getBitValueOfBinaryString("11100001");
                            setConfigurationValueAndWaitForSend(node.nodeId, 101, 4, configValue);
                            configurationCommandResult = getConfigurationValue(node.nodeId, 101);
                            if (configurationCommandResult.success && configurationCommandResult.paramIntValue == configValue)
                                sb.AppendLine(".... success! (Receiving Humidity, Luminosity and Temp)");
                            else sb.AppendLine(".... Fail!");

                            break;

                        // These writes are not confirmed: each is followed only by a 100 ms pause.
                        case 0x60:
                            setConfigurationValue(node.nodeId, 101, size:4, value:14); //temp only
                            Thread.Sleep(100);
                            setConfigurationValue(node.nodeId, 90, size: 1, value: 1); //energy and power enable
                            Thread.Sleep(100);
                            setConfigurationValue(node.nodeId, 111, size: 4, value: 90); //report interval
                            Thread.Sleep(100);
                            break;

                        case 0x03: //Minimote
                            // Set when manufacturer ids were unknown at the start or when any
                            // button's association configuration fails.
                            bool minimoteIncomplete = false;

                            sb.AppendLine("Configuring Minimote (Aeon Labs)");

                            if (!manufacturerRetrieved)
                                minimoteIncomplete = true;
                            else sb.AppendLine("Enable scene functionality...");

                            // Writes 1 to parameters 241 through 248, one per button; the byte
                            // counter stops at 249, well below its 255 limit.
                            for (byte buttonParam = 241; buttonParam <= 248; buttonParam++)
                            {
                                setConfigurationValue(node.nodeId, buttonParam, 1, 1);
                                Thread.Sleep(100);
                            }

                            for (byte button = 1; button <= 8; button++)
                            {
                                // The second value is (button - 1) * 20, so button 1 gives 0 and
                                // button 8 gives 140; the stick is the target and the button
                                // number is passed last.
                                if (!setAssociationCommandConfiguration(node.nodeId, (byte)((button - 1) * 20), controller.Id, 3, 43, 1, button))
                                    minimoteIncomplete = true;
                                Thread.Sleep(100);
                            }

                            // Parameter 250 is written with the stick's node id as its value.
                            setConfigurationValue(node.nodeId, 250, 1, controller.Id);

                            if (minimoteIncomplete)
                            {
                                sb.AppendLine("");
                                sb.AppendLine("NOTE! Minimote went back to sleep prior to completion. Please wake the device and AUTO-CONFIGURE again to continue the process.");
                            }
                            else sb.AppendLine("Configuration appears successful! Test using 'Remote control button' feature in scene setup.");

                            break;

                        case 0x16: //Keyfob

                            sb.AppendLine("Configuring Keyfob (Aeon Labs)");

                            sb.AppendLine("Enable scene functionality...");
                            // Written with a wait for the send, then read back; success requires
                            // parameter 250 to read as 1.
                            setConfigurationValueAndWaitForSend(node.nodeId, 250, 1, 1);
                            configurationCommandResult = getConfigurationValue(node.nodeId, 250);
                            if (configurationCommandResult.success && configurationCommandResult.paramIntValue == 1)
                                sb.AppendLine(".... success!");
                            else sb.AppendLine(".... Fail!");

                            break;

                        case 0x1A:
                            // Parameter 80 is set to 2 without a read-back, so nothing is appended
                            // to the report.
                            setConfigurationValueAndWaitForSend(node.nodeId, 80, 1, 2);
                            break;
                    }

                    break;
            }

            // Matches the device type text case-insensitively, so any type containing "entry
            // control" gets notification type 6 switched on.
            if (node.deviceInfo.Type.ToLower().Contains("entry control")) //ensure that alarm notifications are set for this node type
            {
                sb.AppendLine("Auto-configuring Access Control event notifications...");

                using (EventWaitHandle cmdEvent = new EventWaitHandle(false, EventResetMode.ManualReset))
                {
                    // Unlike the other waits, this item sets no waitTriggerCommandName; the send
                    // runs on a task while this thread waits up to 20 seconds.
                    CommandQueueItem qItem = new CommandQueueItem()
                    {
                        eventWaitHandle = cmdEvent
                    };

                    Task.Factory.StartNew(() =>
                        {
                            sendNotificationSet(node.nodeId, 6, true, qItem); //Access Control
                        });

                    if (cmdEvent.WaitOne(20000))
                        sb.AppendLine("Successfully subscribed to event notifications.");
                    else
                        sb.AppendLine("Event notification configuration failed. Node did not respond or is asleep.");
                }
            }

            // Success is always true once this point is reached; failed steps show only in the
            // message text.
            return new CommandResult()
            {
                success = true,
                message = sb.ToString()
            };
        }

        /// <summary>
        /// Clears and rebuilds the topology map between BeginUpdate and EndUpdate, adding one item
        /// per included node with its routing bytes from GetRoutingInfo; nothing happens when the
        /// controller is null.
        /// </summary>
        private void reloadTopology()
        {
            if (ControllerManager.DocumentModel.Controller != null)
            {
                ConnectionStatuses connectStatus = ControllerManager.DocumentModel.Controller.ConnectionStatus;

                ControllerManager.DocumentModel.TopologyMapItemCollection.BeginUpdate();
                ControllerManager.DocumentModel.TopologyMapItemCollection.Clear();

                foreach (IDeviceInfo deviceInfo in ControllerManager.DocumentModel.Controller.IncludedNodes)
                {
                    byte[] tmi = ControllerManager.DocumentModel.Controller.GetRoutingInfo(deviceInfo.Id, 0, 0);
                    ControllerManager.DocumentModel.TopologyMapItemCollection.Add(
                        new Pridevex.PCController.Models.TopologyMapItem(deviceInfo,tmi,ControllerManager.XmlDataManager));
                }

                ControllerManager.DocumentModel.TopologyMapItemCollection.EndUpdate();
            }
        }

        /// <summary>
        /// Copies each topology item's device id and routing bytes into the common type; the result
        /// reflects the last reloadTopology and is empty if the map is empty.
        /// </summary>
        public List<SELNERIO.HA.DeviceController.Common.TopologyMapItem> getTopology() {
            List<SELNERIO.HA.DeviceController.Common.TopologyMapItem> topology = new List<SELNERIO.HA.DeviceController.Common.TopologyMapItem>();

            foreach(Pridevex.PCController.Models.TopologyMapItem item in ControllerManager.DocumentModel.TopologyMapItemCollection)
            {
                topology.Add(new SELNERIO.HA.DeviceController.Common.TopologyMapItem(item.Device.Id, item.DeviceRoutingInfo));
            }

            return topology;
        }
        #endregion

        #region Connection Operations
        /// <summary>
        /// Starts the manager, connects, then loads the topology, in that order so routing info is
        /// read from a connected stick; any failure stops the manager and rethrows.
        /// </summary>
        public void connect(bool enableTracking,string networkKey) {
            this.networkKey = networkKey;

            try
            {
                Pridevex.PCController.Controllers.ControllerManager.Start(null);
                connect(); 
                reloadTopology();
            }catch(Exception ex)
            {
                ControllerManager.stop();
                throw ex;
            }       
        }

        public bool isConnecting { get; set; } = false;
        #endregion

        private byte currentZWaveCommand = 0;

        private const short POLY = 0x1021; // CRC-16-CCITT

        /// <summary>
        /// Set true by the queue thread as it starts and false by stopQueueProcessor.
        /// </summary>
        private bool shouldProcessCommands = false;
        private bool isFinishedProcessingCommands = false;

        /// <summary>
        /// Both queues are created by the constructor before the processor thread starts.
        /// </summary>
        ConcurrentQueue<SendCommandData> sendDataHighPriorityQueue = null;
        ConcurrentQueue<SendCommandData> sendDataLowPriorityQueue = null;
    }
}
