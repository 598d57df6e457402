/*
 * Wraps a serial Z-Wave controller: it opens the controller connection and keeps it alive, builds
 * command frames from an XML command-class definition, and sends them through one background queue
 * thread. Public request methods encode their parameters and call sendCommand, which either puts
 * the frame on the shared priority queue or parks it on the node's own queue until the node wakes.
 * Incoming frames arrive through controller events and are parsed on worker threads.
 * processApplicationCommand dispatches them by command name, updates ZNode state, raises events
 * and signals the wait handles held in queueWaitHandles. Blocking helpers pair a request with such
 * a handle and a timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Pridevex.ZWave.ZWaveHAL;
using SELNERIO.Common;
using Pridevex.ZWave.Devices;
using Pridevex.Framework;
using System.IO;
using SELNERIO.HA.PridevexController.CommandClassReports;
using Pridevex.ZWave.Application;
using SELNERIO.HA.DeviceController.Common;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave;
using Pridevex.ZWave.Events;
using Pridevex.ZWave.SecurityCustomHAL;
using Pridevex.ZWave.Exceptions;

namespace SELNERIO.HA.PridevexController
{
    public partial class ZController
    {

        
        /// <summary>
        /// Maps a node id to the CommandQueueItem most recently sent to that node by the queue
        /// thread, when the caller supplied one. processApplicationCommand looks up a reply's
        /// source node here and sets that item's wait handle. Only one item per node is kept: a
        /// newer send replaces the older entry, so an earlier waiter on the same node is no longer
        /// reachable from replies. Entries stay until they are replaced, so a later reply from the
        /// node can set the same handle again.
        /// </summary>
        private Dictionary<byte, CommandQueueItem> queueWaitHandles = new Dictionary<byte,CommandQueueItem>();
        /// <summary>
        /// Created in connect() from the live controller, the network key bytes and the XML
        /// definitions.
        /// </summary>
        private SecurityHandler securityHandler;

        /// <summary>
        /// Serial port number. The parameterless connect overloads turn it into a port name, for
        /// example 3 becomes "COM3".
        /// </summary>
        private int comPort;

        /// <summary>
        /// Relative path of an optional XML file of command-class definitions. The constructor
        /// loads it only if the file exists in the current working directory; otherwise the
        /// XmlDataManager is used as constructed.
        /// </summary>
        string mXmlZWaveDefinitionFile = "ZWave_custom_cmd_classes.xml";

        /// <summary>
        /// Source of every frame built or parsed in this class. FillCommand, FindCommand and
        /// FillParameters encode outgoing commands; FindCommandClass, ParseApplicationObject and
        /// FindDefineSet decode incoming ones. All lookups go by command-class and command names
        /// from the loaded definition.
        /// </summary>
        private Pridevex.ZWave.XmlDataManager xmlDataManager;
        private CommandFactory cf;

        /// <summary>
        /// The queue thread stores a new Guid here each time it starts a secure send.
        /// </summary>
        private Guid securityComKey;
        /// <summary>
        /// Throttles the "queue is filling up" diagnostic to one line per 15 minutes. It starts at
        /// DateTime.MinValue, so the first warning is logged at once.
        /// </summary>
        private DateTime lastLogDump;
        /// <summary>
        /// Throttles logging of exceptions in the queue loop to one entry per 15 minutes; the
        /// console still gets every error.
        /// </summary>
        private DateTime lastZWaveSendError;

        

        /// <summary>
        /// No port is opened here. An explicit connect(), or the first read of the controller
        /// property (which reconnects whenever there is no controller), opens it. Queued commands
        /// are sent only after processQueuedCommands has started the worker thread.
        /// </summary>
        public ZController(int comPort)
        {
            // Node ids whose commands get extra audit lines in the log when they are queued,
            // dequeued and completed. The list starts empty.
            this.auditNodes = new List<byte>();
            this.comPort = comPort;
            // Both the message callback and the error callback of the library LogManager go to
            // writeMessage, which copies the text to Logger and to the console.
            this.logManager = new Pridevex.ZWave.ZWaveHAL.LogManager(new LogManager.WriteMessageCallback(writeMessage), new LogManager.WriteMessageCallback(writeMessage));
            this.zwaveManager = new Pridevex.ZWave.ZWaveManager();
            // connect() later asks this manager's ApplicationLayer for a controller object, so the
            // manager is initialised before anything else in the class.
            this.zwaveManager.Init(LibraryModes.SessionApplication, true);
            xmlDataManager = new XmlDataManager();
            // The definition file is optional. When it exists, it is upgraded in memory and
            // installed as the definition the XmlDataManager uses; when it is absent, every later
            // FillCommand and FindCommand relies on whatever definition the manager already has.
            if (!string.IsNullOrEmpty(this.mXmlZWaveDefinitionFile) && System.IO.File.Exists(this.mXmlZWaveDefinitionFile))
            {
                DefinitionConverter converter = new DefinitionConverter(this.mXmlZWaveDefinitionFile, null);
                converter.UpgradeConvert(false);
                this.xmlDataManager.ZWaveDefinition = converter.ZWaveDefinition;
            }
            this.cf = new CommandFactory(this.xmlDataManager);
        }


        /// <summary>
        /// Guards _controller and the whole reconnect sequence. Both the controller getter and
        /// connect(string,bool) lock this object. Monitor locks are re-entrant, so the getter's
        /// call into connect() on the same thread does not block on its own lock.
        /// </summary>
        object controllerSync = new object();
        /// <summary>
        /// When the current controller object was created. The controller getter recycles the
        /// connection once this is 360 minutes old and the security manager is not busy.
        /// </summary>
        DateTime controllerOnlineTime;
        /// <summary>
        /// Backing field for the controller property. It is null after a failed connect, which
        /// makes the next read of controller try to connect again.
        /// </summary>
        private IController _controller;
        private ZWaveManager zwaveManager;
        /// <summary>
        /// Lazily built list of ZNode wrappers, one per node the controller reports. getNode
        /// appends nodes that the controller knows but the list does not.
        /// </summary>
        private List<ZNode> _devices;
        /// <summary>
        /// The single worker thread that drains priorityQueue. processQueuedCommands replaces it,
        /// and stopCommandQueueProcessor aborts it and clears this field.
        /// </summary>
        private Thread commandProcessThread;
        /// <summary>
        /// Created in connect() and disposed and cleared by the controller getter before a
        /// reconnect. canDequeueItem keeps the queue from sending while its IsBusy flag is true,
        /// and the security cases in processApplicationCommand drive its state machine.
        /// </summary>
        private SecurityManager securityManager;
        private LogManager logManager;

        /// <summary>
        /// Created at the end of each successful connect(). It first fires after 3 minutes and then
        /// every 30 minutes, calling commandWatchDog.
        /// </summary>
        private System.Threading.Timer tmrCommandWatchDog;
        /// <summary>
        /// Whether the queue thread is meant to be running. processQueuedCommands sets it and
        /// stopCommandQueueProcessor clears it; the watchdog restarts the thread only while it is
        /// true.
        /// </summary>
        private bool queueRunning;
        List<byte> auditNodes;
        /// <summary>
        /// Turns on audit logging for a node: its commands are logged when they enter the queue,
        /// when they are sent, and when they complete with timing. Adding the same id twice stores
        /// it twice, and removeAuditNode then removes only one copy.
        /// </summary>
        public void addAuditNode(byte nodeId)
        {
            lock (this)
            {
                if (this.auditNodes == null)
                {
                    this.auditNodes = new List<byte>();
                }
                this.auditNodes.Add(nodeId);
            }
        }

        /// <summary>
        /// List.Remove drops the first matching id; an id that was never added is ignored.
        /// </summary>
        public void removeAuditNode(byte nodeId)
        {
            this.auditNodes.Remove(nodeId);
        }
        
        /// <summary>
        /// Timer callback. It logs the queue state and, if the queue should be running but its
        /// thread has stopped, calls processQueuedCommands to start a fresh thread. The argument is
        /// the timer state and is not used. The log line and the restart check each have their own
        /// try, so a failure while logging does not skip the restart check.
        /// </summary>
        private void commandWatchDog(object ignored)
        {
            try
            {
                // priorityQueue.count and securityManager.IsBusy are read without taking the queue
                // lock, so the logged numbers are a snapshot.
                Logger.writeLog(string.Format("Checking Command queue processor. Should be Running: {0}. Queued commands: {1}. Security Manager Busy: {2}", this.queueRunning, this.priorityQueue.count, this.securityManager.IsBusy), true);
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error in commandWatch 0", ex);
            }
            if (this.queueRunning)
            {
                try
                {
                    ThreadState state = this.commandProcessThread.ThreadState;
                    // Only a thread whose state is exactly Stopped triggers a restart. Running,
                    // sleeping and other flag combinations are left alone until the next tick 30
                    // minutes later.
                    if ((this.commandProcessThread == null) || (state == System.Threading.ThreadState.Stopped))
                    {
                        Logger.writeLog("Command queue processor should be running but it's not. Starting up...", true);
                        this.processQueuedCommands();
                    }
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Error in commandWatch", ex);
                }
            }
        }

        /// <summary>
        /// Returns the live controller and reconnects first when any of these holds: there is no
        /// controller, there is no security manager, the connection is not Up, or the connection is
        /// at least 360 minutes old while the security manager is idle. The reconnect waits 10 s
        /// before and 2 s after Close, disposes the controller and the security manager, then calls
        /// connect(). Each step logs and swallows its own exceptions, so the getter can return null
        /// when connect fails. Every reader of this property, including the queue thread, can
        /// therefore block for the whole reconnect.
        /// </summary>
        private IController controller
        {
            get
            {
                lock (controllerSync)
                {
                    // Example: a connection created at 08:00 is recycled on the first read at or
                    // after 14:00. If a secure exchange is then in progress (IsBusy), it is kept
                    // until a read finds the security manager idle.
                    if (_controller == null || securityManager == null || _controller.ConnectionStatus != ConnectionStatuses.Up
                        || (new TimeSpan(DateTime.Now.Ticks - this.controllerOnlineTime.Ticks).TotalMinutes >= 360 && !securityManager.IsBusy))
                    {
                        Logger.writeLog("Time to dribble the controller", true);
                        try
                        {
                            if (_controller != null)
                            {
                                // These pauses happen while controllerSync is held, so any other
                                // thread reading controller waits at least 12 seconds.
                                System.Threading.Thread.Sleep(10000);
                                _controller.Close();
                                System.Threading.Thread.Sleep(2000);
                            }
                        }
                        catch(Exception ex)
                        {
                            Logger.writeLog("Unable to close controller", ex);
                        }

                        try
                        {
                            if (_controller != null)
                            {
                                _controller.Dispose();
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.writeLog("Unable to Dispose controller", ex);
                        }

                        try
                        {
                            if (securityManager != null)
                            {

                                // Clearing securityManager makes the reconnect condition true
                                // again on the next read if connect() fails before it creates a
                                // new one.
                                securityManager.Dispose();
                                securityManager = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.writeLog("Unable to Dispose securityManager", ex);
                        }

                        try
                        {
                            // Cleared before connecting so a throwing connect() leaves no old
                            // controller in place. The catch clears it again because connect may
                            // have assigned a new controller before it failed.
                            _controller = null;
                            connect();
                        }
                        catch (Exception ex)
                        {
                            Logger.writeLog("Error during controller connect()", ex);
                            _controller = null;
                        }
                        Logger.writeLog("Done dribbling!", true);
                        // Resets the 360-minute age clock even when connect failed. With
                        // _controller null the next read still reconnects immediately.
                        controllerOnlineTime = DateTime.Now;
                    }
                    return _controller;
                }
            }
        }

        /// <summary>
        /// Per-node string store. This class saves and loads supported command classes under
        /// "supportedClasses" and thermostat setpoint names under "setpoints". Every call site
        /// wraps it in a try, so an unassigned accessor only causes logged or swallowed errors.
        /// </summary>
        public IDataAccessor dataAccessor { get; set; }

        /// <summary>
        /// Raised after a node's cached state (level, stored reports, thermostat fields) changes.
        /// It is raised from the queue thread or from the background thread that parsed the
        /// incoming frame, so handlers may run on several threads at once.
        /// </summary>
        public delegate void DeviceLevelChangedEventHandler(ZNode device);
        public event DeviceLevelChangedEventHandler onDeviceLevelChanged;
        /// <summary>
        /// Raised for SCENE_ACTIVATION_SET with the scene id taken from the frame.
        /// </summary>
        public delegate void SceneActivatedEventHandler(ZNode device, byte sceneId);
        public event SceneActivatedEventHandler onSceneActivated;

        /// <summary>
        /// Per-node log of commands sent and received. Every call in this class passes false for
        /// incomingMessage, including the lines for commands the device sent.
        /// </summary>
        public delegate void DeviceLogEventHandler(ZNode device, bool incomingMessage, string logMessage);
        public event DeviceLogEventHandler onDeviceLog;


        /// <summary>
        /// Raised for missing acknowledgements, controller timeouts, sends that failed after 10
        /// seconds or more, and polls left unanswered more than 10 times in a row.
        /// </summary>
        public delegate void DeviceErrorEventHandler(ZNode device, string message);
        public event DeviceErrorEventHandler onDeviceError;

        /// <summary>
        /// Raised when a node that had a poll error, a no-ack error or a delay error flag succeeds
        /// again. The flag is cleared before the event fires.
        /// </summary>
        public delegate void DeviceOkEventHandler(ZNode device);
        public event DeviceOkEventHandler onDeviceRecovered;

        /// <summary>
        /// Opens the port derived from comPort and keeps retrying on failure.
        /// </summary>
        public void connect()
        {
            connect("COM" + this.comPort, true);
        }

        public void connect(bool retryConnections)
        {
            connect("COM" + this.comPort, retryConnections);
        }

        /// <summary>
        /// Creates a controller, opens portName and runs the start-up queries: stored command
        /// classes, node list, capabilities, memory id and SUC node id. With retryConnections true,
        /// every failure is retried: 10 s after an open failure, 15 s after a start-up failure.
        /// After more than 5000 rounds it gives up and leaves _controller null. With
        /// retryConnections false, an open failure is rethrown, but a start-up failure still sets
        /// keepTrying and loops. On success it fills in missing device types, attaches event
        /// handlers, creates the security objects and starts the watchdog timer, all while holding
        /// controllerSync.
        /// </summary>
        public void connect(string portName, bool retryConnections)
        {
            lock (controllerSync)
            {
                int cnt = 0;
                bool keepTrying = true;
                while (keepTrying)
                {
                    keepTrying = retryConnections;
                    Console.WriteLine("CreatingController...");
                    // A new controller object is created on every pass. The failure paths below
                    // close and dispose the previous one before the next pass.
                    this._controller = zwaveManager.ApplicationLayer.CreateController();

                    // Stamped before Open so the controller getter's 360-minute age counts from
                    // this attempt.
                    this.controllerOnlineTime = DateTime.Now; 
                    try
                    {
                        _controller.Open(portName);
                        try
                        {
                            // A failed version query is logged and ignored; the connection still
                            // counts as open.
                            _controller.GetVersion();
                        }
                        catch (Exception ex)
                        {
                            Logger.writeLog("Non-critical error: Unable to query USB stick version. Continuing.", ex);
                        }
                    }
                    catch (UnauthorizedAccessException x)
                    {
                        // Access-denied errors on the port are never retried and escape to the
                        // caller even when retryConnections is true.
                        throw x;
                    }
                    catch (Exception ex)
                    {
                        Logger.writeLog("Error connecting to z-wave controller", ex);
                        try
                        {
                            _controller.Close();
                            _controller.Dispose();
                            _controller = null;
                            System.Threading.Thread.Sleep(10000);
                        }
                        catch { }
                        // After cleanup and the pause, a caller that asked for no retries gets the
                        // original exception.
                        if (!retryConnections) throw ex;
                        
                    }
                    // The start-up queries run only when the open step left a controller in place.
                    // After a failed open with successful cleanup, the loop goes straight to the
                    // retry decision.
                    if (_controller != null)
                    {
                        try
                        {
                            _controller.CommandClassesStore.Load();
                            _controller.GetNodes();
                            _controller.GetCapabilities();
                            _controller.GetControllerCapabilities();
                            _controller.Memory.GetId();
                            _controller.GetSUCNodeID();
                            // Only a complete start-up sequence ends the loop with a usable
                            // controller.
                            keepTrying = false;
                        }
                        catch (Exception ex)
                        {
                            Logger.writeLog("Error during controller start up process", ex);
                            // A start-up failure forces another pass regardless of
                            // retryConnections.
                            keepTrying = true;
                            try
                            {
                                _controller.Close();
                                _controller.Dispose();
                                _controller = null;
                                System.Threading.Thread.Sleep(15000);
                                
                            }
                            catch { }
                        }

                    }
                    cnt++;
                    // The counter is incremented before the test, so giving up happens after the
                    // 5001st failed pass. Example: a port that never opens costs at least 10 s per
                    // pass, which is roughly 14 hours before giving up.
                    if (keepTrying && cnt > 5000)
                    {
                        keepTrying = false;
                        Logger.writeLog("Giving up on connection to controller after 5000 tries.");
                        this._controller = null;
                    }
                }
                // After giving up or failing, the method returns without attaching events or
                // creating the watchdog timer. The next read of controller starts another connect.
                if (_controller == null)
                {
                    return;
                }
                Logger.writeLog(string.Format("Controller knows about {0} nodes", _controller.IncludedNodes.Count));
                // Gives each node the controller knows but has no type for a readable type, so
                // later tests on Type (pollDevice's switch and the "entry control" checks) have
                // text to compare. A failure on one node is logged, and the other nodes are still
                // processed.
                foreach (IDeviceInfo dev_info in _controller.IncludedNodes)
                {
                    try
                    {
                        if (dev_info.Type == null)
                            dev_info.Type = this.getDeviceType(dev_info);
                    }
                    catch (Exception ex)
                    {
                        Logger.writeLog(string.Format("Error setting device type during controller setup for nodeId {0}", dev_info.Id), ex);
                    }
                }
                // Handlers are attached to the new controller object created in this call; a
                // reconnect creates another object and attaches them there.
                _controller.ApplicationCommandHandlerEvent += new DeviceAppCommandHandlerEventHandler(controller_ApplicationCommandHandlerEvent);
                _controller.ConnectionStatusChanged += new StatusChangedEventHandler(controller_ConnectionStatusChanged);
                _controller.ControllerUpdated += new ControllerUpdatedEventHandler(controller_ControllerUpdated);
                _controller.FailedNodeStatusChanged += new FailedNodeStatusChangedEventHandler(controller_FailedNodeStatusChanged);
                _controller.LearnModeStatusChanged += new LearnModeStatusChangedEventHandler(controller_LearnModeStatusChanged);
                _controller.NodeStatusChanged += new NodeStatusChangedEventHandler(controller_NodeStatusChanged);
                _controller.UnsolititedFrameReceived += new UnsolititedFrameReceivedEventHandler(controller_UnsolititedFrameReceived);
                // Parsed from a fixed hex string with the spaces removed. The same array goes to
                // the SecurityHandler and, by ref, to SecurityManager.Init.
                byte[] g_networkKey = Tools.FromHexString("00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00".Replace(" ", ""));
                securityHandler = new SecurityHandler(this._controller, g_networkKey, this.xmlDataManager);
                // Any failure while creating or initialising the security manager is swallowed.
                // securityManager may then hold an object that is not initialised, and
                // addNodeSecurity checks IsInitialized before it attempts secure inclusion.
                try
                {
                    Console.WriteLine("SecurityManager.Init...");
                    this.securityManager = new SecurityManager();
                    this.securityManager.Init(_controller, ref g_networkKey, logManager, xmlDataManager);
                }
                catch (Exception)
                {

                }
                tmrCommandWatchDog = new System.Threading.Timer(new TimerCallback(this.commandWatchDog), null, new TimeSpan(0, 3, 0), new TimeSpan(0, 30, 0));
            }
        }

        /// <summary>
        /// Forwards to onDeviceLog only when a handler is attached. Every call site wraps this in a
        /// try, so a throwing handler does not stop sending or parsing.
        /// </summary>
        private void deviceLog(ZNode device, bool incomingMessage, string logMessage)
        {
            if (onDeviceLog != null)
                onDeviceLog.Invoke(device, incomingMessage, logMessage);
        }

        /// <summary>
        /// Reads through the controller property, so asking can trigger the full reconnect sequence
        /// and block for its duration.
        /// </summary>
        public bool isConnected
        {
            get
            {
                return controller.ConnectionStatus == ConnectionStatuses.Up;
            }
        }

        /// <summary>
        /// Built once, from the controller's IncludedNodes, on first read and then cached. Nodes
        /// added to the network later reach the list only through getNode. If building fails, an
        /// empty list is returned and nothing is cached, so the next read tries again.
        /// </summary>
        public List<ZNode> devices
        {
            get
            {
                if (_devices == null)
                {
                    try
                    {
                        // Wrappers here come from ZNode.createZNode, while getNode adds plain
                        // ZNode objects with the constructor. Handlers that need ThermostatZNode
                        // or EntryControlZNode test the cached object's type.
                        _devices = controller.IncludedNodes.Select(n => ZNode.createZNode(n)).ToList();
                    }
                    catch (Exception ex)
                    {
                        Logger.writeLog("Ex in devices", ex);
                        return new List<ZNode>();
                    }
                }
                return _devices;
            }
        }
        /// <summary>
        /// Computes device.Type once and caches it on the device. The generic device class byte is
        /// looked up in the XML definition, and its Text is used, or its Name when Text is empty. A
        /// class not in the definition falls back to the hex text of the byte. A type that is
        /// already set is returned unchanged.
        /// </summary>
        public string getDeviceType(IDeviceInfo device)
        {
            if (device.Type == null)
            {
                GenericDevice dev = this.xmlDataManager.FindGenericDevice(device.Generic);
                if (dev != null)
                    device.Type = string.IsNullOrEmpty(dev.Text) ? dev.Name : dev.Text;
                else
                    device.Type = Tools.ToHexString(device.Generic);
            }
            return device.Type;
        }

        /// <summary>
        /// The controller's own node id, read through the reconnecting controller property.
        /// </summary>
        public byte id
        {
            get
            {
                return controller.Id;
            }
        }

        /// <summary>
        /// Sink for the library LogManager. Each message is prefixed before it goes to Logger, and
        /// is also echoed to the console.
        /// </summary>
        private void writeMessage(string message)
        {
            Logger.writeLog("LogManager: " + message);
            Console.WriteLine("Log Manager Message: {0}", message);
        }



        /// <summary>
        /// Searches the controller's current IncludedNodes rather than the cached devices list, so
        /// it sees nodes added after the cache was built. It returns null for an unknown id.
        /// </summary>
        private IDeviceInfo getNativeDevice(byte nodeId)
        {
            return this.controller.IncludedNodes.Where(n => n.Id == nodeId).FirstOrDefault();
        }

        /// <summary>
        /// Returns the cached ZNode for the id. If the cache lacks it but the controller knows the
        /// node, a plain ZNode is created, appended to devices and returned. It returns null when
        /// neither source knows the id.
        /// </summary>
        private ZNode getNode(byte nodeId)
        {
            ZNode node = this.devices.Where(n => n.nodeId == nodeId).FirstOrDefault();
            if (node == null)
            {

                IDeviceInfo nd = this.getNativeDevice(nodeId);
                if (nd != null)
                {
                    node = new ZNode(nd);
                    this.devices.Add(node);
                }
            }
            return node;
        }


        /// <summary>
        /// Closes the port through the controller property, which may reconnect first if the link
        /// is old or down, and then stops the queue thread. All exceptions are swallowed; if Close
        /// throws, the stop step is skipped.
        /// </summary>
        public void disconnect()
        {
            try
            {
                controller.Close();

                this.stopCommandQueueProcessor();
            }
            catch { }
        }

        /// <summary>
        /// Queues a BASIC_GET. The reply arrives as BASIC_REPORT, which sets the node's level and
        /// signals a waiting item. Returns sendCommand's result: true when the frame went onto the
        /// shared queue, false when it was parked for a sleeping node or dropped for an unknown
        /// one.
        /// </summary>
        public bool requestLevelUpdate(IDeviceInfo device, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_BASIC", "BASIC_GET", null);
            return sendCommand(device, commandData, commandQueueItem, priority);
        }

        /// <summary>
        /// ASSOCIATION_GET for one group. The ASSOCIATION_REPORT handler replaces the node's
        /// associatedNodeIds and signals the item registered for the node.
        /// </summary>
        public void requestAssociations(IDeviceInfo device, byte groupId, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_ASSOCIATION", "ASSOCIATION_GET", new byte[] { groupId });
            sendCommand(device, commandData, commandQueueItem, priority);
        }

        public void sendAssociation(IDeviceInfo device, byte associatedNodeId, byte groupId)
        {
            this.sendAssociation(device, associatedNodeId, groupId, null);
        }


        /// <summary>
        /// Queues ASSOCIATION_SET with the group id followed by the associated node id. It then
        /// asks the controller to assign a return route from the device to that node. The route
        /// request runs right away on the caller's thread, usually before the queued set has been
        /// sent. Errors go only to the console.
        /// </summary>
        public void sendAssociation(IDeviceInfo device, byte associatedNodeId, byte groupId, CommandQueueItem commandQueueItem)
        {

            try
            {
                byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_ASSOCIATION", "ASSOCIATION_SET", new byte[] { groupId, associatedNodeId }); 
                sendCommand(device, commandData, commandQueueItem, QueuePriority.Primary);
                controller.AssignReturnRoute(device.Id, associatedNodeId);

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error during association for node id {1}: {0}", ex.Message, device.Id);
            }
        }





        /// <summary>
        /// The reply is handled as MANUFACTURER_SPECIFIC_REPORT, which stores the manufacturer and
        /// product ids on the cached ZNode. autoConfigureDevice relies on these ids.
        /// </summary>
        public void sendManufacturerGet(IDeviceInfo device, CommandQueueItem commandQueueItem)
        {
            //(Command Class 0x72) Data: 0x72 0x04
            try
            {
                byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_MANUFACTURER_SPECIFIC", "MANUFACTURER_SPECIFIC_GET", new byte[] { });
                sendCommand(device, commandData, commandQueueItem, QueuePriority.Primary);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error during sendManufacturerGet for {1}", ex.Message, device.Id);
            }
        }
        /// <summary>
        /// With Primary priority, sendCommand always puts the frame on the shared queue, even for a
        /// node that does not listen. The queue thread parks it on the node's queue only if the
        /// send gets NoAck.
        /// </summary>
        public void sendAssociationRemove(IDeviceInfo device, byte removedNodeId, byte groupId)
        {
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_ASSOCIATION", "ASSOCIATION_REMOVE", new byte[] { groupId, removedNodeId });
            sendCommand(device, commandData, null, QueuePriority.Primary);
        }




        /// <summary>
        /// Queued as Primary with no wait item. The reply's sensor_value becomes the node's level.
        /// </summary>
        public void sendBinarySensorGet(IDeviceInfo device)
        {
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_SENSOR_BINARY", "SENSOR_BINARY_GET", new byte[] { });
            sendCommand(device, commandData, null, QueuePriority.Primary);
        }

        /// <summary>
        /// BASIC_SET with the new level byte. Nothing waits for a reply, and the cached level
        /// changes only when the device later reports.
        /// </summary>
        public void setLevel(IDeviceInfo device, byte newLevel, QueuePriority priority)
        {
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_BASIC", "BASIC_SET", new byte[] { newLevel });
            sendCommand(device, commandData, null, priority);
        }

        
        /// <summary>
        /// The reply is handled as BATTERY_REPORT and stored as a BatteryReport keyed by command
        /// name. WAKE_UP_NOTIFICATION uses that report's age to decide whether to ask again.
        /// </summary>
        public void requestBatteryUpdate(IDeviceInfo device, QueuePriority priority)
        {
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_BATTERY", "BATTERY_GET", new byte[] { });
            sendCommand(device, commandData, null, priority);
        }

        /// <summary>
        /// The frame is built from the class and command names with an empty parameter array.
        /// </summary>
        public void sendMultiChannelEndPointGet(IDeviceInfo device, QueuePriority priority)
        {
            string commandClassName = "COMMAND_CLASS_MULTI_CHANNEL";
            string commandName = "MULTI_CHANNEL_END_POINT_GET";
            Command command = xmlDataManager.FindCommand(commandClassName, (byte)3, commandName);
            List<ParamValue> paramValues = new List<ParamValue>();
                       

            byte[] data = this.xmlDataManager.FillCommand(commandClassName, commandName , new byte[]{ });
            sendCommand(device, data, null, priority);
        }

        /// <summary>
        /// Builds WAKE_UP_INTERVAL_SET from the parameter list in the definition: "Seconds" gets
        /// three bytes of the value, and "NodeID" gets the node that should receive wake-up
        /// notifications. The frame is queued as Primary together with the caller's wait item.
        /// </summary>
        public void setWakeUpInterval(IDeviceInfo device, int seconds, byte nodeId, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            Command command = xmlDataManager.FindCommand("COMMAND_CLASS_WAKE_UP", (byte)1, "WAKE_UP_INTERVAL_SET");
            List<ParamValue> paramValues = new List<ParamValue>();
            byte[] parameterData = null;

            Byte[] bytes = System.BitConverter.GetBytes((Int16)seconds);
            foreach (Pridevex.ZWave.Application.Param param in command.Param)
            {
                ParamValue paramValue = ParamValue.CreateParamValue(param);
                paramValues.Add(paramValue);
                switch (param.Name)
                {
                    case "Seconds":
                        // Takes bytes 1 to 3 of the uint after a hex round trip, which drops the
                        // leading byte. The loop needs at least four bytes back from
                        // FromHexString.
                        byte[] bTmp = Tools.FromHexString(Tools.ToHexString((uint)seconds));
                        byte[] bSeconds = new byte[3];
                        for (int i = 1; i < 4; i++)
                        {
                            bSeconds[i - 1] = bTmp[i];

                        }
                        int j = 0;
                        foreach (byte b in bSeconds)
                        {
                            // Default bytes from CreateParamValue are overwritten in place and
                            // missing positions are appended, so the list ends up at least three
                            // bytes long.
                            if (paramValue.ByteValueList.Count <= j)
                            {
                                paramValue.ByteValueList.Add(b);
                            }
                            else
                            {
                                paramValue.ByteValueList[j] = b;
                            }
                            j++;
                        }
                        break;
                    case "NodeID":
                        if (paramValue.ByteValueList.Count == 0)
                        {
                            paramValue.ByteValueList.Add(nodeId);
                        }
                        else
                            paramValue.ByteValueList[0] = nodeId;
                        break;

                }

            }
            // The filled values are serialised in definition order; FillCommand then prefixes the
            // class and command bytes.
            parameterData = xmlDataManager.FillParameters(paramValues);
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_WAKE_UP", "WAKE_UP_INTERVAL_SET", parameterData.ToArray());
            sendCommand(device, commandData, commandQueueItem, QueuePriority.Primary);
        }


        /// <summary>
        /// CONFIGURATION_GET for one parameter number. The CONFIGURATION_REPORT handler stores the
        /// result in the node's configParameters and signals the item registered for the node.
        /// </summary>
        public void requestConfiguration(IDeviceInfo device, byte parameterNumber, CommandQueueItem qItem, QueuePriority priority)
        {
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_CONFIGURATION", "CONFIGURATION_GET", new byte[] { parameterNumber });
            sendCommand(device, commandData, qItem, priority);
        }

        // where the size is either: 1, 2, or 4 bytes
        public CommandResult setConfiguration(IDeviceInfo device, byte parameterNumber, int size, int parameterValue, QueuePriority priority)
        {
            return this.setConfiguration(device, parameterNumber, size, parameterValue, null, priority);
        }

        /// <summary>
        /// Builds CONFIGURATION_SET from the parameter list in the definition. It fills the
        /// parameter number and the size, plus a Scale of 1 and a Default of 0 where the definition
        /// has those fields, and then the value bytes. The frame is queued as Primary whatever
        /// priority is passed. The returned CommandResult asks the user to wake the device when
        /// sendCommand reports that the frame was not put on the shared queue.
        /// </summary>
        public CommandResult setConfiguration(IDeviceInfo device, byte parameterNumber, int size, int parameterValue, CommandQueueItem qItem, QueuePriority priority)
        {
            Command command = xmlDataManager.FindCommand("COMMAND_CLASS_CONFIGURATION", (byte)1, "CONFIGURATION_SET");
            List<ParamValue> paramValues = new List<ParamValue>();
            byte[] parameterData = null;

            // Two little-endian bytes of the value truncated to 16 bits. They are used only for
            // zero and negative values: -1 gives FF FF and 0 gives 00 00, whatever size was
            // requested.
            Byte[] bytes = System.BitConverter.GetBytes((Int16)parameterValue);
            foreach (Pridevex.ZWave.Application.Param param in command.Param)
            {
                ParamValue paramValue = ParamValue.CreateParamValue(param);
                paramValues.Add(paramValue);
                switch (param.Name)
                {
                    case "Parameter_Number":
                        if (paramValue.ByteValueList.Count == 0)
                        {
                            paramValue.ByteValueList.Add(parameterNumber);
                        }
                        else
                            paramValue.ByteValueList[0] = parameterNumber;
                        break;
                    case "Size":
                        if (paramValue.ByteValueList.Count == 0)
                        {
                            paramValue.ByteValueList.Add((byte)size);
                        }
                        else
                            paramValue.ByteValueList[0] = (byte)size;
                        break;
                    case "Scale":
                        if (paramValue.ByteValueList.Count == 0)
                        {
                            paramValue.ByteValueList.Add(1);
                        }
                        else
                            paramValue.ByteValueList[0] = (byte)1;
                        break;
                    case "Default":
                        if (paramValue.ByteValueList.Count == 0)
                        {
                            paramValue.ByteValueList.Add(0);
                        }
                        else
                            paramValue.ByteValueList[0] = (byte)0;
                        break;
                    case "Configuration_Value":
                        // Positive values are cast to the requested width before the hex round
                        // trip, so size 1 with value 300 keeps only 300 mod 256 = 44. A size other
                        // than 1, 2 or 4 leaves the hex text empty.
                        if (parameterValue > 0)
                        {
                            string tmp = "";
                            if (size == 1)
                            {


                                tmp = Tools.ToHexString((byte)parameterValue);
                            }
                            else if (size == 2)
                            {
                                tmp = Tools.ToHexString((UInt16)parameterValue);
                            }
                            else if (size == 4)
                            {
                                tmp = Tools.ToHexString((uint)parameterValue);
                            }
                            // The bytes from the hex text overwrite the parameter's defaults
                            // position by position and are appended where the defaults run out.
                            byte[] valueBytes = Tools.FromHexString(tmp);
                            int j = 0;
                            foreach (byte b in valueBytes)
                            {
                                if (paramValue.ByteValueList.Count <= j)
                                {
                                    paramValue.ByteValueList.Add(b);
                                }
                                else
                                {
                                    paramValue.ByteValueList[j] = b;
                                }
                                j++;
                            }
                        }
                        else
                        {
                            int j = 0;
                            foreach (byte b in bytes)
                            {
                                if (paramValue.ByteValueList.Count <= j)
                                {
                                    paramValue.ByteValueList.Add(b);
                                }
                                else
                                {
                                    paramValue.ByteValueList[j] = b;
                                }
                                j++;
                            }

                        }
                        break;

                }

            }
            parameterData = xmlDataManager.FillParameters(paramValues);
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_CONFIGURATION", "CONFIGURATION_SET", parameterData.ToArray());
            // Queued as Primary with the caller's item, which lets
            // setConfigurationValueAndWaitForSend wait on the send.
            Boolean success = sendCommand(device, commandData, qItem, QueuePriority.Primary);
            CommandResult cr = new CommandResult()
            {
                success = success,
                message = success == false ? "Device may be asleep or offline. Please wake device and try again." : ""
            };
            return cr;
        }

        /// <summary>
        /// The reply, THERMOSTAT_SETPOINT_SUPPORTED_REPORT, fills the thermostat's setpoint list
        /// and saves it under "setpoints".
        /// </summary>
        public void getThermostatSetpointSupported(IDeviceInfo device, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_THERMOSTAT_SETPOINT", "THERMOSTAT_SETPOINT_SUPPORTED_GET", new byte[] { 1 });
            sendCommand(device, commandData, commandQueueItem, priority);
        }

        /// <summary>
        /// Asks for one setpoint type. THERMOSTAT_SETPOINT_REPORT stores the value on a
        /// ThermostatZNode under that type.
        /// </summary>
        public void getThermostatSetpoint(IDeviceInfo device, byte setpointType, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_THERMOSTAT_SETPOINT", "THERMOSTAT_SETPOINT_GET", new byte[] { setpointType });
            sendCommand(device, commandData, commandQueueItem, priority);
        }

        /// <summary>
        /// The reply sets operatingState on a ThermostatZNode.
        /// </summary>
        public void getThermostatOpState(IDeviceInfo device, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_THERMOSTAT_OPERATING_STATE", "THERMOSTAT_OPERATING_STATE_GET", new byte[0]);
            sendCommand(device, commandData, commandQueueItem, priority);
        }

        /// <summary>
        /// The reply's fan_operating_state sets fanState on a ThermostatZNode.
        /// </summary>
        public void getThermostatFanState(IDeviceInfo device, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_THERMOSTAT_FAN_STATE", "THERMOSTAT_FAN_STATE_GET", new byte[0]);
            sendCommand(device, commandData, commandQueueItem, priority);
        }
        /// <summary>
        /// Builds THERMOSTAT_SETPOINT_SET with a one-byte value: precision 0, scale 0 for Celsius
        /// and 1 otherwise. Example: type 1, value 72, isCelcius false gives Setpoint_Type 1, Size
        /// 1, Scale 1, Precision 0, Value 72. Queued as Primary with no wait item.
        /// </summary>
        public void setThermostatSetpoint(IDeviceInfo device, byte setpointType, byte newTemperature, bool isCelcius)
        {
            Command command = xmlDataManager.FindCommand("COMMAND_CLASS_THERMOSTAT_SETPOINT", (byte)1, "THERMOSTAT_SETPOINT_SET");
            List<ParamValue> paramValues = new List<ParamValue>();
            byte[] parameterData = null;

            
            foreach (Pridevex.ZWave.Application.Param param in command.Param)
            {
                ParamValue paramValue = ParamValue.CreateParamValue(param);
                paramValues.Add(paramValue);
                switch (param.Name)
                {
                    case "Setpoint_Type":
                        byte spType = (byte)setpointType;
                        if (paramValue.ByteValueList.Count == 0)
                        {
                            paramValue.ByteValueList.Add(spType);
                        }
                        else
                            paramValue.ByteValueList[0] = spType;
                        break;
                    case "Size":
                        // The size is the length of the hex text halved, which is 1 for the two
                        // hex digits of a single byte.
                        int newSize = (Tools.ToHexString(newTemperature).Length / 2);
                        if (paramValue.ByteValueList.Count == 0)
                        {
                            paramValue.ByteValueList.Add((byte)newSize);
                        }
                        else
                            paramValue.ByteValueList[0] = (byte)newSize;
                        break;
                    case "Scale":
                        byte scale = (byte)(isCelcius ? 0 : 1);
                        if (paramValue.ByteValueList.Count == 0)
                        {
                            paramValue.ByteValueList.Add(scale);
                        }
                        else
                            paramValue.ByteValueList[0] = scale;
                        break;
                    case "Precision":
                        if (paramValue.ByteValueList.Count == 0)
                        {
                            paramValue.ByteValueList.Add((byte)0);
                        }
                        else
                            paramValue.ByteValueList[0] = (byte)0;
                        break;
                    case "Value":
                        if (paramValue.ByteValueList.Count == 0)
                        {
                            paramValue.ByteValueList.Add(newTemperature);
                        }
                        else
                            paramValue.ByteValueList[0] = newTemperature;
                        break;

                }

            }
            parameterData = xmlDataManager.FillParameters(paramValues);
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_THERMOSTAT_SETPOINT", "THERMOSTAT_SETPOINT_SET", parameterData.ToArray());
            sendCommand(device, commandData, null, QueuePriority.Primary);
            // Logged after queueing, so the line does not mean the thermostat has received the
            // value yet.
            Logger.writeLog(string.Format("Sending THERMOSTAT_SETPOINT_SET command for {0}. Type: {1}, New Temp: {2}", device.Id, setpointType, newTemperature), true);
        }

        /// <summary>
        /// Field names are matched case-insensitively. Auto is sent as 0 and every other fan mode
        /// as 1; an "off" field, if the definition has one, is always 0.
        /// </summary>
        public void setThermostatFanMode(IDeviceInfo device, ThermoFanMode fanMode)
        {
            Command command = xmlDataManager.FindCommand("COMMAND_CLASS_THERMOSTAT_FAN_MODE", (byte)1, "THERMOSTAT_FAN_MODE_SET");
            List<ParamValue> paramValues = new List<ParamValue>();
            byte[] parameterData = null;


            foreach (Pridevex.ZWave.Application.Param param in command.Param)
            {
                ParamValue paramValue = ParamValue.CreateParamValue(param);
                paramValues.Add(paramValue);
                switch (param.Name.ToLower())
                {
                    case "fan_mode":
                        byte fanModeByte = (byte)(fanMode == ThermoFanMode.Auto ? 0 : 1);
                        if (paramValue.ByteValueList.Count == 0)
                        {
                            paramValue.ByteValueList.Add(fanModeByte);
                        }
                        else
                            paramValue.ByteValueList[0] = fanModeByte;
                        break;
                    case "off":
                        if (paramValue.ByteValueList.Count == 0)
                        {
                            paramValue.ByteValueList.Add((byte)0);
                        }
                        else
                            paramValue.ByteValueList[0] = (byte)0;
                        break;
                }

            }
            parameterData = xmlDataManager.FillParameters(paramValues);
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_THERMOSTAT_FAN_MODE", "THERMOSTAT_FAN_MODE_SET", parameterData.ToArray());
            sendCommand(device, commandData, null, QueuePriority.Primary);

        }

        /// <summary>
        /// aux and aux_only are sent as 1 and 2. Every other mode is sent as its enum value cast to
        /// a byte. Queued as Primary.
        /// </summary>
        public void setThermostatSystemMode(IDeviceInfo device, ThermoSystemMode mode)
        {
            Command command = xmlDataManager.FindCommand("COMMAND_CLASS_THERMOSTAT_MODE", (byte)1, "THERMOSTAT_MODE_SET");
            List<ParamValue> paramValues = new List<ParamValue>();
            byte[] parameterData = null;

            foreach (Pridevex.ZWave.Application.Param param in command.Param)
            {
                ParamValue paramValue = ParamValue.CreateParamValue(param);
                paramValues.Add(paramValue);
                switch (param.Name.ToLower())
                {
                    case "mode":
                        byte opModeByte = 0;
                        if (mode == ThermoSystemMode.aux)
                        {
                            opModeByte = (byte)1;
                        }
                        else if (mode == ThermoSystemMode.aux_only)
                        {
                            opModeByte = (byte)2;
                        }
                        else
                            opModeByte = (byte)mode;
                        if (paramValue.ByteValueList.Count == 0)
                        {
                            paramValue.ByteValueList.Add(opModeByte);
                        }
                        else
                            paramValue.ByteValueList[0] = opModeByte;
                        break;
                }

            }
            parameterData = xmlDataManager.FillParameters(paramValues);
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_THERMOSTAT_MODE", "THERMOSTAT_MODE_SET", parameterData.ToArray());
            sendCommand(device, commandData, null, QueuePriority.Primary);

        }

        /// <summary>
        /// Empty parameter list, queued as Primary. The reply's fan_mode byte is cast to
        /// ThermostatZNodeFanMode.
        /// </summary>
        public void getThermostatFanMode(IDeviceInfo device)
        {
            string commandClassName = "COMMAND_CLASS_THERMOSTAT_FAN_MODE";
            string commandName = "THERMOSTAT_FAN_MODE_GET";
            Command command = xmlDataManager.FindCommand(commandClassName, (byte)1, commandName);
            List<ParamValue> paramValues = new List<ParamValue>();
            byte[] parameterData = xmlDataManager.FillParameters(paramValues);

            byte[] data = this.xmlDataManager.FillCommand(commandClassName, commandName , parameterData.ToArray());
            sendCommand(device, data, null, QueuePriority.Primary);
        }

        /// <summary>
        /// Empty parameter list, queued as Primary. The reply's mode byte is cast to
        /// ThermostatZNodeSystemMode.
        /// </summary>
        public void getThermostatSysMode(IDeviceInfo device)
        {
            string commandClassName = "COMMAND_CLASS_THERMOSTAT_MODE";
            string commandName = "THERMOSTAT_MODE_GET";
            Command command = xmlDataManager.FindCommand(commandClassName, (byte)1, commandName);
            List<ParamValue> paramValues = new List<ParamValue>();
            byte[] parameterData = xmlDataManager.FillParameters(paramValues);

            byte[] data = this.xmlDataManager.FillCommand(commandClassName, commandName, parameterData.ToArray());
            sendCommand(device, data, null, QueuePriority.Primary);
        }

        /// <summary>
        /// Bypasses the queue and executes session request 0x60 with the node id directly. This
        /// happens only when the controller is the serial-port Device type; otherwise, or on any
        /// error, nothing happens.
        /// </summary>
        public void sendNodeInfoRequest(IDeviceInfo device)
        {
            try
            {
                Pridevex.ZWave.SerialPortApplication.Devices.Device d = this.controller as Pridevex.ZWave.SerialPortApplication.Devices.Device;
                if (d != null)
                    d.SessionLayer.ExecuteRequest(0x60, new byte[] { device.Id  });
            }
            catch
            { }
        }

        /// <summary>
        /// Stops the same 0x60 request. The queue thread calls this from a helper thread when
        /// RequestNodeInfo is still waiting after 10 seconds.
        /// </summary>
        public void abortNodeInfoRequest()
        {
            this.controller.StopRequest(0x60);
        }

        /// <summary>
        /// Asks the node for its node information and waits for it on the caller's thread. On a
        /// reply with a class list, it copies the basic, generic and specific classes onto device,
        /// stores every class in the controller's store and replaces the device's class list. If
        /// the list contains the security class, it also queues SECURITY_COMMANDS_SUPPORTED_GET. A
        /// null reply or a missing list leaves device unchanged.
        /// </summary>
        public void getNodeSupportedCommandClasses(IDeviceInfo device)
        {
            IDeviceInfo devInfoTmp = null;

            devInfoTmp = controller.RequestNodeInfo(device.Id);
            if (devInfoTmp != null && devInfoTmp.SupportedCommandClasses != null)
            {
                device.Basic = devInfoTmp.Basic;
                device.Generic = devInfoTmp.Generic;
                device.Specific = devInfoTmp.Specific;

                foreach (byte kid in devInfoTmp.SupportedCommandClasses)
                {
                    this.controller.CommandClassesStore.Store(devInfoTmp.Id, kid);
                }
                device.SupportedCommandClasses = devInfoTmp.SupportedCommandClasses;
                if (Array.IndexOf<byte>(device.SupportedCommandClasses, this.xmlDataManager.GetCommandClassKey("COMMAND_CLASS_SECURITY")) > -1)
                {
                    this.getSecurityCommandClasses(device, null, QueuePriority.Primary);
                }
            }
           
        }

        /// <summary>
        /// The reply is handled as SECURITY_COMMANDS_SUPPORTED_REPORT, which stores the node's
        /// secure classes and releases the security manager's wait.
        /// </summary>
        public void getSecurityCommandClasses(IDeviceInfo device, CommandQueueItem qItem, QueuePriority priority)
        {
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_SECURITY", "SECURITY_COMMANDS_SUPPORTED_GET", null);
            sendCommand(device, commandData, qItem, priority);
        }
        


        /// <summary>
        /// Secured sends 0xFF and unsecured sends 0x00 as the single DOOR_LOCK_OPERATION_SET
        /// parameter. The queue thread sends it through the security manager when the node has
        /// class 0x98 or an "entry control" type.
        /// </summary>
        public void sendDoorLockOperationCommand(IDeviceInfo device, bool isSecured, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_DOOR_LOCK", "DOOR_LOCK_OPERATION_SET", new byte[] { (isSecured ? (byte)0xFF : (byte)0x00) });
            sendCommand(device, commandData, commandQueueItem, priority);
        }
        
        /// <summary>
        /// USER_CODE_SET with the given slot, status fixed at 1, and the code string encoded with
        /// Encoding.Default into user_code, replacing any defaults. Example: "1234" becomes the
        /// four bytes 0x31 0x32 0x33 0x34 under an ASCII-compatible default encoding. When the
        /// definition lists no parameters, an empty list is serialised. Always queued as Primary.
        /// </summary>
        public void sendSetDoorCode(IDeviceInfo device, byte userId, string userCode, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            string commandClassName = "COMMAND_CLASS_USER_CODE";
            string commandName = "USER_CODE_SET";
            Command command = xmlDataManager.FindCommand(commandClassName, (byte)1, commandName);
            List<ParamValue> paramValues = new List<ParamValue>();
            byte[] parameterData = null;
            if (command.Param != null)
            {
                foreach (Pridevex.ZWave.Application.Param param in command.Param)
                {
                    ParamValue paramValue = ParamValue.CreateParamValue(param);
                    paramValues.Add(paramValue);
                    switch (param.Name.ToLower())
                    {
                        case "user_identifier":
                            byte id = (byte)userId;
                            if (paramValue.ByteValueList.Count == 0)
                            {
                                paramValue.ByteValueList.Add(id);
                            }
                            else
                                paramValue.ByteValueList[0] = id;
                            break;
                        case "user_id_status":
                            byte status = 1;
                            if (paramValue.ByteValueList.Count == 0)
                            {
                                paramValue.ByteValueList.Add((byte)status);
                            }
                            else
                                paramValue.ByteValueList[0] = status;
                            break;
                        case "user_code":
                            byte[] bTmp = Encoding.Default.GetBytes(userCode);
                            paramValue.ByteValueList = bTmp.ToList();
                            break;

                    }

                }
            }
            
            parameterData = xmlDataManager.FillParameters(paramValues);
            byte[] commandData = xmlDataManager.FillCommand(commandClassName, commandName, parameterData.ToArray());
            sendCommand(device, commandData, commandQueueItem, QueuePriority.Primary);
        }

        /// <summary>
        /// Fills the same fields as sendSetDoorCode except the code. A user_id_status field, if the
        /// definition lists one for the GET, is set to 1. Queued as Primary.
        /// </summary>
        public void sendGetUserCode(IDeviceInfo device, byte userId, CommandQueueItem commandQueueItem, QueuePriority priority)
        {

            string commandClassName = "COMMAND_CLASS_USER_CODE";
            string commandName = "USER_CODE_GET";
            Command command = xmlDataManager.FindCommand(commandClassName, (byte)1, commandName);
            List<ParamValue> paramValues = new List<ParamValue>();
            byte[] parameterData = null;
            if (command.Param != null)
            {
                foreach (Pridevex.ZWave.Application.Param param in command.Param)
                {
                    ParamValue paramValue = ParamValue.CreateParamValue(param);
                    paramValues.Add(paramValue);
                    switch (param.Name.ToLower())
                    {
                        case "user_identifier":
                            byte id = (byte)userId;
                            if (paramValue.ByteValueList.Count == 0)
                            {
                                paramValue.ByteValueList.Add(id);
                            }
                            else
                                paramValue.ByteValueList[0] = id;
                            break;
                        case "user_id_status":
                            byte status = 1;
                            if (paramValue.ByteValueList.Count == 0)
                            {
                                paramValue.ByteValueList.Add((byte)status);
                            }
                            else
                                paramValue.ByteValueList[0] = status;
                            break;
                    }

                }
            }

            parameterData = xmlDataManager.FillParameters(paramValues);
            byte[] commandData = xmlDataManager.FillCommand(commandClassName, commandName, parameterData.ToArray());
            sendCommand(device, commandData, commandQueueItem, QueuePriority.Primary);
        }

        /// <summary>
        /// Reuses USER_CODE_SET with status 0. No user_code bytes are supplied, so that field keeps
        /// whatever CreateParamValue put there.
        /// </summary>
        public void sendClearUserCode(IDeviceInfo device, byte userId, CommandQueueItem commandQueueItem, QueuePriority priority)
        {

            string commandClassName = "COMMAND_CLASS_USER_CODE";
            string commandName = "USER_CODE_SET";
            Command command = xmlDataManager.FindCommand(commandClassName, (byte)1, commandName);
            List<ParamValue> paramValues = new List<ParamValue>();
            byte[] parameterData = null;
            if (command.Param != null)
            {
                foreach (Pridevex.ZWave.Application.Param param in command.Param)
                {
                    ParamValue paramValue = ParamValue.CreateParamValue(param);
                    paramValues.Add(paramValue);
                    switch (param.Name.ToLower())
                    {
                        case "user_identifier":
                            byte id = (byte)userId;
                            if (paramValue.ByteValueList.Count == 0)
                            {
                                paramValue.ByteValueList.Add(id);
                            }
                            else
                                paramValue.ByteValueList[0] = id;
                            break;
                        case "user_id_status":
                            byte status = 0;
                            if (paramValue.ByteValueList.Count == 0)
                            {
                                paramValue.ByteValueList.Add((byte)status);
                            }
                            else
                                paramValue.ByteValueList[0] = status;
                            break;
                    }

                }
            }

            parameterData = xmlDataManager.FillParameters(paramValues);
            byte[] commandData = xmlDataManager.FillCommand(commandClassName, commandName, parameterData.ToArray());
            sendCommand(device, commandData, commandQueueItem, QueuePriority.Primary);
        }

        /// <summary>
        /// Empty parameter list. The reply, USERS_NUMBER_REPORT, sets maxEntryCodes on an
        /// EntryControlZNode.
        /// </summary>
        public void sendGetUserNumber(IDeviceInfo device, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            string commandClassName = "COMMAND_CLASS_USER_CODE";
            string commandName = "USERS_NUMBER_GET";
            Command command = xmlDataManager.FindCommand(commandClassName, (byte)1, commandName);
            List<ParamValue> paramValues = new List<ParamValue>();
            

            byte[] parameterData = xmlDataManager.FillParameters(paramValues);
            byte[] commandData = xmlDataManager.FillCommand(commandClassName, commandName, parameterData.ToArray());
            sendCommand(device, commandData, commandQueueItem, QueuePriority.Primary);
        }

        /// <summary>
        /// Looks up version 2 of ALARM_SET and accepts both the zwave_alarm_* and the
        /// notification_* field names, so whichever naming the definition uses gets filled.
        /// activated sends 0xFF, otherwise 0x00. Returns whether the frame went onto the shared
        /// queue.
        /// </summary>
        public Boolean sendNotificationSet(IDeviceInfo device, byte notificationType, bool activated, CommandQueueItem commandQueueItem, QueuePriority priority)
        {

            string commandClassName = "COMMAND_CLASS_ALARM";
            string commandName = "ALARM_SET";
            Command command = xmlDataManager.FindCommand(commandClassName, (byte)2, commandName);
            List<ParamValue> paramValues = new List<ParamValue>();
            byte[] parameterData = null;
            if (command.Param != null)
            {
                foreach (Pridevex.ZWave.Application.Param param in command.Param)
                {
                    ParamValue paramValue = ParamValue.CreateParamValue(param);
                    paramValues.Add(paramValue);
                    switch (param.Name.ToLower())
                    {
                        // This empty case falls through, so both type field names share one
                        // branch.
                        case "zwave_alarm_type":

                        case "notification_type":
                            byte id = (byte)notificationType;
                            if (paramValue.ByteValueList.Count == 0)
                            {
                                paramValue.ByteValueList.Add(id);
                            }
                            else
                                paramValue.ByteValueList[0] = id;
                            break;
                        case "zwave_alarm_status":
                        case "notification_status":
                            byte status = (byte)(activated == true ? 0xFF : 0x00);
                            if (paramValue.ByteValueList.Count == 0)
                            {
                                paramValue.ByteValueList.Add((byte)status);
                            }
                            else
                                paramValue.ByteValueList[0] = status;
                            break;
                    }

                }
            }

            parameterData = xmlDataManager.FillParameters(paramValues);
            byte[] commandData = xmlDataManager.FillCommand(commandClassName, commandName, parameterData.ToArray());
            return sendCommand(device, commandData, commandQueueItem, QueuePriority.Primary);
        }

        /// <summary>
        /// SENSOR_MULTILEVEL_GET looked up as version 5 with sensor_type filled and scale left at
        /// its default. The frame is built from the command's key ids rather than its names. It is
        /// queued as Primary without a wait item, whatever item and priority are passed.
        /// </summary>
        public void requestSensorMultiLevel(IDeviceInfo device, byte sensorType, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            Command command = xmlDataManager.FindCommand("COMMAND_CLASS_SENSOR_MULTILEVEL", (byte)5, "SENSOR_MULTILEVEL_GET");
            List<ParamValue> paramValues = new List<ParamValue>();
            byte[] parameterData = null;
            foreach (Pridevex.ZWave.Application.Param param in command.Param)
            {
                ParamValue paramValue = ParamValue.CreateParamValue(param);
                paramValues.Add(paramValue);
                switch (param.Name.ToLower())
                {
                    case "sensor_type":
                        if (paramValue.ByteValueList.Count == 0)
                        {
                            paramValue.ByteValueList.Add(sensorType);
                        }
                        else
                            paramValue.ByteValueList[0] = sensorType;
                        break;
                    case "scale":
                        
                        break;

                }

            }

            parameterData = xmlDataManager.FillParameters(paramValues);
            byte[] commandData = xmlDataManager.FillCommand(command.Parent.KeyId, command.KeyId, parameterData);
            sendCommand(device, commandData, null, QueuePriority.Primary);
        }
        /// <summary>
        /// Plain SENSOR_MULTILEVEL_GET with the caller's wait item and priority. For node id 48 it
        /// also queues a MULTI_INSTANCE_CMD_ENCAP as Primary, with instance 2, command class 31 and
        /// command 4.
        /// </summary>
        public void requestSensorMultiLevel(IDeviceInfo device, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_SENSOR_MULTILEVEL", "SENSOR_MULTILEVEL_GET", null);
            sendCommand(device, commandData, commandQueueItem, priority);

            if (device.Id == 48)
            {
                Command command = xmlDataManager.FindCommand("COMMAND_CLASS_MULTI_INSTANCE", (byte)1, "MULTI_INSTANCE_CMD_ENCAP");
                List<ParamValue> paramValues = new List<ParamValue>();
                byte[] parameterData = null;

                foreach (Pridevex.ZWave.Application.Param param in command.Param)
                {
                    ParamValue paramValue = ParamValue.CreateParamValue(param);
                    paramValues.Add(paramValue);
                    switch (param.Name.ToLower())
                    {
                        case "instance":
                            byte instance = 0;
                            instance = 2;
                            if (paramValue.ByteValueList.Count == 0)
                            {
                                paramValue.ByteValueList.Add(instance);
                            }
                            else
                                paramValue.ByteValueList[0] = instance;
                            break;
                        case "command_class":
                            byte commandClass = 31;
                            if (paramValue.ByteValueList.Count == 0)
                            {
                                paramValue.ByteValueList.Add(commandClass);
                            }
                            else
                                paramValue.ByteValueList[0] = commandClass;
                            break;
                        case "command":
                            byte c = 4;
                            if (paramValue.ByteValueList.Count == 0)
                            {
                                paramValue.ByteValueList.Add(c);
                            }
                            else
                                paramValue.ByteValueList[0] = c;
                            break;
                    }

                }

                parameterData = xmlDataManager.FillParameters(paramValues);
                byte[] cd = xmlDataManager.FillCommand(command.Parent.KeyId, command.KeyId, parameterData);
                sendCommand(device, cd, null, QueuePriority.Primary);
            }
        }

        /// <summary>
        /// Version 1 ALARM_SET, using only the zwave_alarm_type and zwave_alarm_status names;
        /// active sends 0xFF, inactive 0x00. Queued as Primary.
        /// </summary>
        public void sendAlarmSet(IDeviceInfo device, byte alarmType, Boolean alarmActive, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            string commandClassName = "COMMAND_CLASS_ALARM";
            string commandName = "ALARM_SET";
            Command command = xmlDataManager.FindCommand(commandClassName, (byte)1, commandName);
            List<ParamValue> paramValues = new List<ParamValue>();
            byte[] parameterData = null;
            if (command.Param != null)
            {
                foreach (Pridevex.ZWave.Application.Param param in command.Param)
                {
                    ParamValue paramValue = ParamValue.CreateParamValue(param);
                    paramValues.Add(paramValue);
                    switch (param.Name.ToLower())
                    {
                        case "zwave_alarm_type":
                            byte id = (byte)alarmType;
                            if (paramValue.ByteValueList.Count == 0)
                            {
                                paramValue.ByteValueList.Add(id);
                            }
                            else
                                paramValue.ByteValueList[0] = id;
                            break;
                        case "zwave_alarm_status":
                            byte status = (byte)(alarmActive ? 0xFF : 0x00);
                            if (paramValue.ByteValueList.Count == 0)
                            {
                                paramValue.ByteValueList.Add((byte)status);
                            }
                            else
                                paramValue.ByteValueList[0] = status;
                            break;
                        
                    }

                }
            }

            parameterData = xmlDataManager.FillParameters(paramValues);
            byte[] commandData = xmlDataManager.FillCommand(commandClassName, commandName, parameterData.ToArray());
            sendCommand(device, commandData, commandQueueItem, QueuePriority.Primary);

        }

        /// <summary>
        /// Takes minutes, converts them to seconds, and packs the low 24 bits in big-endian order,
        /// followed by the node id of the controller argument (not the property). Example: 12
        /// minutes is 720 s = 0x0002D0, so the parameters are 00 02 D0 and then the controller id.
        /// Seconds above 0xFFFFFF lose their high bits.
        /// </summary>
        public void setWakeUpInterval(int wakeUpInterval, IController controller, IDeviceInfo device)
        {
            wakeUpInterval *= 60; //we are getting minutes, but the send command needs seconds
            uint b1 = (uint)(wakeUpInterval >> 16) & 0xFF;
            uint b2 = (uint)(wakeUpInterval >> 8) & 0xFF;
            int b3 = wakeUpInterval & 0xFF;

            byte high = Convert.ToByte(b1);
            byte middle = Convert.ToByte(b2);
            byte low = Convert.ToByte(b3);
            byte id = controller.Id;

            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_WAKE_UP", "WAKE_UP_INTERVAL_SET", new byte[] { high, middle, low, id });
            sendCommand(device, commandData, null, QueuePriority.Primary);
        }

        /// <summary>
        /// The reply, DOOR_LOCK_OPERATION_REPORT, puts the lock mode byte into the node's level.
        /// </summary>
        public void requestDoorLockStatus(IDeviceInfo device, CommandQueueItem commandQueueItem, QueuePriority queuePriority)
        {
            byte[] commandData = xmlDataManager.FillCommand("COMMAND_CLASS_DOOR_LOCK", "DOOR_LOCK_OPERATION_GET", null);
            sendCommand(device, commandData, commandQueueItem, queuePriority);
        }


        

        /// <summary>
        /// Resets the controller to its defaults, clears the stored command-class data and re-reads
        /// the version. The cached devices list and the per-node queues are left as they were.
        /// </summary>
        public void hardReset()
        {
            controller.SetDefault();
            controller.CommandClassesStore.ClearEEPROMData();
            controller.GetVersion();
        }

        /// <summary>
        /// Name of the command that the first two frame bytes (class, command) identify in the
        /// definition. Returns "" on any lookup failure, including a frame shorter than two bytes;
        /// the BASIC_GET poll counting in the queue thread compares against this name.
        /// </summary>
        private string getCommandName(byte[] commandData)
        {
            string cmdName = "";
            try
            {
                Pridevex.ZWave.Application.CommandClass commandClass = this.xmlDataManager.FindCommandClass(commandData[0]);
                Pridevex.ZWave.Application.Command command = this.xmlDataManager.FindCommand(commandClass, commandData[1]);
                cmdName = command.Name;
            }
            catch
            {

            }
            return cmdName;
        }
        /// <summary>
        /// Decides where a frame goes. It goes onto the shared priority queue, and true is
        /// returned, when any of these holds: the node listens, its command queue is overridden, it
        /// has the OVERRIDE or ROUTING security bit, or the priority is Primary. Otherwise it is
        /// parked on the node's own queue, to be replayed on WAKE_UP_NOTIFICATION, and false is
        /// returned. If the node is unknown in that branch, the frame is dropped and false is still
        /// returned.
        /// </summary>
        private bool sendCommand(IDeviceInfo device, byte[] commandData, CommandQueueItem commandQueueItem, QueuePriority priority)
        {
            
            Boolean retVal = false;
            ZWaveCommandQueueItem cqi = new ZWaveCommandQueueItem();
            cqi.device = device;
            cqi.commandData = commandData;
            cqi.commandQueueItem = commandQueueItem;
            cqi.priority = priority;
            // Example: a non-listening battery sensor polled with Secondary priority takes the
            // else branch. The same request with Primary goes onto the shared queue, and the queue
            // thread parks it on the node only if the send gets NoAck.
            if (device.IsListening || device.IsCommandQueueOverrided || (device.Security & (byte)(SecurityCapabilities.OVERRIDE)) != 0 || (device.Security & (byte)(SecurityCapabilities.ROUTING)) != 0 || priority == QueuePriority.Primary) //outgoing queue
            {
                if (auditNodes != null && auditNodes.Contains(device.Id))
                {
                    string cmdName = getCommandName(commandData);
                    string valueList = "";
                    try
                    {
                        List<int> tmplst = new List<int>();
                        foreach (byte b in commandData)
                        {
                            tmplst.Add((int)b);
                        }
                        // Drops the class and command bytes so only the parameters are logged. A
                        // frame shorter than two bytes throws here and is logged with an empty
                        // value list.
                        tmplst.RemoveRange(0, 2);
                        valueList = string.Join(",", tmplst);
                    }
                    catch
                    {

                    }
                    try
                    {
                        Logger.writeLog(string.Format("Audit: Command {0} entered queue at {1} with data: [{3}]. Queue contained {2} commands already.", cmdName, DateTime.Now, priorityQueue.count, valueList), true);
                    }
                    catch
                    {

                    }
                }

                // The worker thread started by processQueuedCommands consumes this queue, one item
                // per loop pass.
                priorityQueue.enque(cqi, priority);
                retVal = true;

            }
            else //inqueue
            {
                ZNode node = this.getNode(device.Id);
                if (node != null)
                {
                    node.enqueueCommand(cqi);
                }
                retVal = false;

            }
            
            return retVal;
        }
        

        /// <summary>
        /// Shared outgoing queue. The worker holds a lock on this object while it dequeues and
        /// sends one item, including any node-information request and the send itself.
        /// </summary>
        private PriorityQueue<ZWaveCommandQueueItem> priorityQueue = new PriorityQueue<ZWaveCommandQueueItem>();

        /// <summary>
        /// Stops any existing worker and starts a background thread that loops forever. On each
        /// pass, if canDequeueItem allows, it takes one frame and sends it either through the
        /// security manager or plainly, depending on the node's classes and type. It then updates
        /// the node's error flags and counters from the transmit status, parks frames for sleeping
        /// nodes that got NoAck, releases send-only waiters and registers reply waiters in
        /// queueWaitHandles. Exceptions in a pass are caught and the loop continues 100 ms later.
        /// </summary>
        public void processQueuedCommands()
        {
            Logger.writeLog("Starting commandQueueProcessor", true);
            // Aborting the old worker first keeps a single thread sending through the controller.
            this.stopCommandQueueProcessor();
            queueRunning = true;
            commandProcessThread = new Thread(new ThreadStart(() =>
            {
                while (true)
                {
                    try
                    {
                        lock (this.priorityQueue)
                        {
                            if (priorityQueue != null)
                            {
                                // Above 200 waiting frames, a diagnostic line is logged, at most
                                // once every 15 minutes.
                                if (priorityQueue.count > 200)
                                {
                                    if ((DateTime.Now - this.lastLogDump).TotalMinutes > 15)
                                    {
                                        this.lastLogDump = DateTime.Now;
                                        try
                                        {
                                            Logger.writeLog(string.Format("Queue is filling up! Count: {0}; Controller null: {1}; Controller Status: {2}; security manager busy: {3}", priorityQueue.count, this.controller == null, this.controller == null ? ConnectionStatuses.Down : this.controller.ConnectionStatus, this.securityManager.IsBusy), true);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                            // Nothing is dequeued while the controller is missing or down, while a
                            // secure exchange is busy, or for 5 seconds after the last security
                            // frame. Frames simply wait on the queue.
                            if (this.canDequeueItem())
                            {
                                ZWaveCommandQueueItem cqi = priorityQueue.dequeue();
                                
                                if (cqi != null)
                                {

                                    IDeviceInfo device = cqi.device;
                                    byte[] commandData = cqi.commandData;
                                    CommandQueueItem commandQueueItem = cqi.commandQueueItem;
                                    ZNode node = this.getNode(device.Id);
                                    QueuePriority priority = cqi.priority;
                                    // sendCommandStarted covers the whole handling of the item,
                                    // including node-information lookups, and the audit line uses
                                    // it. sendDataStarted below is reset just before the send, and
                                    // the 10-second delay rule uses that one.
                                    DateTime sendCommandStarted = DateTime.Now;
                                    string cmdName = getCommandName(commandData);
                                    
                                    if (this.auditNodes != null && auditNodes.Contains(device.Id))
                                    {
                                        try
                                        {
                                            Logger.writeLog(string.Format("Audit for node {2}: Command {0} being sent. Time in Queue: {1} ", cmdName, cqi.secondsInQueue, device.Id), true);
                                        }
                                        catch
                                        {
                                        }
                                    }

                                    // Counts BASIC_GET polls since the last BASIC_REPORT, which
                                    // resets the counter. On the 11th poll without a report the
                                    // counter goes back to 0 and onDeviceError fires (hasPollError
                                    // is set only when a handler is attached). The level is then
                                    // forced to 0 and a level-changed event is raised, and the
                                    // poll is still sent.
                                    if (cmdName == "BASIC_GET")
                                    {
                                        node.pollsToResponseRatio++;
                                        if (node.pollsToResponseRatio > 10)
                                        {
                                            node.pollsToResponseRatio = 0;
                                            if (this.onDeviceError != null)
                                            {
                                                this.onDeviceError.Invoke(node, "Device did not respond to 10 consecutive poll attempts.");
                                                node.hasPollError = true;
                                            }

                                            node.level = 0;
                                            if (this.onDeviceLevelChanged != null)
                                            {
                                                this.onDeviceLevelChanged.Invoke(node);
                                            }

                                        }
                                    }

                                    TransmitStatuses SendDataResult;
                                    DateTime sendDataStarted = DateTime.Now;
                                    Pridevex.ZWave.Application.CommandClass commandClass = null;
                                    try
                                    {
                                       bool isSecurityAware = false;
                                       try
                                       {

                                           // The class lookup also feeds the logging below. Any
                                           // failure in this block is only logged and leaves
                                           // isSecurityAware false, so the frame is sent plainly.
                                           commandClass = this.xmlDataManager.FindCommandClass(commandData[0]);


                                           // The supported classes come from the device object
                                           // first, then from dataAccessor, and then from a live
                                           // node-information request. The result decides between
                                           // secure and plain sending.
                                           if (device.SupportedCommandClasses == null || device.SupportedCommandClasses.Length == 0)
                                               this.loadDeviceSupportedClasses(device);
                                           if (device.SupportedCommandClasses == null || device.SupportedCommandClasses.Length == 0)
                                           {
                                               // Helper thread: if RequestNodeInfo is still waiting
                                               // after 10 seconds, it sends the abort request so
                                               // the queue thread does not stay blocked.
                                               Thread t = new Thread(new ThreadStart(() =>
                                               {
                                                   try
                                                   {
                                                       Thread.Sleep(10000);
                                                       if (this.isWaitingForNodeInfoResponse)
                                                       {
                                                           this.abortNodeInfoRequest();
                                                       }
                                                   }
                                                   catch (Exception)
                                                   {
                                                   }
                                               }));
                                               t.IsBackground = true;
                                               t.Start();
                                               IDeviceInfo devInfoTmp = null;
                                               try
                                               {

                                                   this.isWaitingForNodeInfoResponse = true;
                                                   devInfoTmp = controller.RequestNodeInfo(device.Id);
                                                   isWaitingForNodeInfoResponse = false;
                                                   t.Abort();
                                               }
                                               catch (Exception)
                                               {
                                                   devInfoTmp = null;

                                               }
                                               if (devInfoTmp != null)
                                               {
                                                   device.SupportedCommandClasses = devInfoTmp.SupportedCommandClasses;
                                                   this.saveDeviceSupportedClasses(device);
                                               }
                                               else
                                               {
                                                   Logger.writeLog(string.Format("No nodeInfo available for node id {0}. This device may not communicate via Secure channels.", device.Id));
                                                   // A one-byte list containing 0 makes the emptiness
                                                   // checks above false on later sends, so the node is
                                                   // not asked again during this run. This list is not
                                                   // saved to dataAccessor.
                                                   device.SupportedCommandClasses = new byte[1];
                                                   device.SupportedCommandClasses[0] = 0;
                                               }
                                           }

                                           foreach (byte b in device.SupportedCommandClasses)
                                           {
                                               // Class byte 0x98 in the node's list marks it for
                                               // the security manager path.
                                               if (b == 0x98)
                                               {
                                                   isSecurityAware = true;
                                               }
                                           }
                                       }
                                       catch (Exception ex)
                                       {
                                           Logger.writeLog("Error during logging operation", ex);
                                       }
                                       // Reset here so time spent on the node-information request
                                       // is not counted toward the 10-second delay rule.
                                       sendDataStarted = DateTime.Now;
                                       try
                                       {
                                           // Nodes whose type text contains "entry control" are
                                           // sent securely even when their class list lacks 0x98.
                                           // A null Type is caught and ignored.
                                           if (device.Type.ToLower().Contains("entry control"))
                                           {
                                               isSecurityAware = true;
                                           }
                                       }
                                       catch { }
                                       if (isSecurityAware)
                                       {
                                           try
                                           {
                                               deviceLog(node, false, string.Format("Sending secure command", new object[0]));
                                           }
                                           catch (Exception ex)
                                           {
                                               Logger.writeLog("Error during logging operation", ex);
                                           }
                                           Logger.writeLog("SEC: SendDataSecure for " + device.Id, true);
                                           // Secure sends do not wait for a result. The security
                                           // manager gets the frame, and lastSecurityCommunication
                                           // is stamped, which pauses the queue for 5 seconds.
                                           securityManager.CurrentState = States.CommandInProcess;
                                           this.securityManagerSendDataSecure(device.Id, commandData);
                                           this.securityComKey = Guid.NewGuid();
                                           Guid cn = this.securityComKey;
                                           // If IsBusy is still set 90 seconds after this send,
                                           // this thread clears it. That bounds how long
                                           // canDequeueItem can hold the queue after a secure
                                           // exchange that never completes.
                                           Thread th = new Thread(new ThreadStart(() =>
                                           {
                                               Thread.Sleep(90000);
                                               if (this.securityManager != null)
                                                   this.securityManager.IsBusy = false;
                                           }));
                                           th.IsBackground = true;
                                           th.Start();
                                           // Recorded as Ok without waiting for the actual
                                           // transmit outcome. The no-ack, delay and sleeping-node
                                           // handling below therefore never fires for secure
                                           // frames.
                                           SendDataResult = TransmitStatuses.Ok;
                                           try
                                           {
                                               Command command = this.xmlDataManager.FindCommand(commandClass, commandData[1]);
                                               deviceLog(node, false, string.Format("Sending command {1} result: assumed {0}", SendDataResult, command.Name));
                                           }
                                           catch (Exception ex)
                                           {
                                               Logger.writeLog("Error during logging operation", ex);
                                           }
                                       }


                                       else
                                       {

                                           // Secondary frames are sent with Options6, and their
                                           // result is not checked for no-ack errors. Other
                                           // priorities use Options1, Options2 and Options5, and
                                           // their result drives the no-ack flag and events.
                                           if (priority == QueuePriority.Secondary)
                                           {
                                               SendDataResult = this.controller.SendData(device.Id, commandData, TransmitOptions.Options6);
                                           }
                                           else
                                           {
                                               SendDataResult = this.controller.SendData(device.Id, commandData, TransmitOptions.Options2 | TransmitOptions.Options5 | TransmitOptions.Options1);

                                               if (SendDataResult != TransmitStatuses.Ok)
                                               {
                                                   try
                                                   {
                                                       
                                                       Pridevex.ZWave.Application.Command command = this.xmlDataManager.FindCommand(commandClass,commandData[1]);
                                                       switch (SendDataResult)
                                                       {
                                                           // NoAck, Fail and NotIdle share this branch: the
                                                           // no-ack flag is set and onDeviceError is raised
                                                           // with the command name. NotReady is ignored.
                                                           case Pridevex.ZWave.Enums.TransmitStatuses.NoAck:

                                                           case Pridevex.ZWave.Enums.TransmitStatuses.Fail:

                                                           case Pridevex.ZWave.Enums.TransmitStatuses.NotIdle:
                                                               node.setErrorFlag(ErrorType.NoAckError);
                                                               if (this.onDeviceError != null)
                                                               {
                                                                   this.onDeviceError.Invoke(node, string.Format("Device did not acknowledge command {0}. Status from device: {1}", command.Name, SendDataResult));
                                                               }
                                                               break;
                                                           case Pridevex.ZWave.Enums.TransmitStatuses.NotReady:
                                                               break;

                                                       }
                                                   }
                                                   catch (Exception ex)
                                                   {
                                                       Logger.writeLog("Error during logging operation", ex);
                                                   }
                                               }
                                               else
                                               {
                                                   // A successful send clears an earlier no-ack flag
                                                   // and raises onDeviceRecovered once.
                                                   if (node.hasErrorFlag(ErrorType.NoAckError))
                                                   {
                                                       node.clearErrorFlag(ErrorType.NoAckError);
                                                       if (this.onDeviceRecovered != null)
                                                       {
                                                           this.onDeviceRecovered.Invoke(node);
                                                       }
                                                   }
                                               }
                                           }
                                           try
                                           {
                                               // Looked up again because the earlier lookup sits in
                                               // a try that may have failed before assigning
                                               // commandClass.
                                               commandClass = this.xmlDataManager.FindCommandClass(commandData[0]);
                                               Command command = this.xmlDataManager.FindCommand(commandClass, commandData[1]);
                                               deviceLog(node, false, string.Format("Sending command {1} result: {0}", SendDataResult, command.Name));
                                               if (command.Name == "THERMOSTAT_SETPOINT_SET")
                                               {
                                                   // Logs the fifth byte of the frame as the setpoint
                                                   // being sent.
                                                   Logger.writeLog(string.Format("Thermostat: Setpoint to {0}", commandData[4]));
                                               }


                                           }
                                           catch (Exception ex)
                                           {
                                               Logger.writeLog("Error during logging operation", ex);
                                           }
                                       }
                                    }
                                    catch (RequestTimeoutException)
                                    {
                                        // A controller timeout is treated as NoAck, so the
                                        // sleeping-node parking below also applies to it.
                                        SendDataResult = TransmitStatuses.NoAck;
                                        try
                                        {
                                            commandClass = this.xmlDataManager.FindCommandClass(commandData[0]);
                                            Command command = this.xmlDataManager.FindCommand(commandClass, commandData[1]);
                                            deviceLog(node, false, string.Format("Sending command failed with a timeout: {0}", command.Name));
                                            if (this.onDeviceError != null)
                                            {
                                                this.onDeviceError.Invoke(node, string.Format("Sending command {0} failed. USB controller timed out.", command.Name));
                                            }

                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.writeLog("Error during logging operation", ex);
                                        }
                                       
                                    }

                                    DateTime sendDataFinished = DateTime.Now;
                                    // Only a failed send that took 10 seconds or more counts as a
                                    // delay error. Example: a NoAck after 12 s increments both
                                    // error counters, sets DelayError and raises onDeviceError. A
                                    // NoAck after 3 s does none of that and, like any fast result,
                                    // clears an existing DelayError with a recovered event.
                                    double totalSeconds = new TimeSpan(sendDataFinished.Ticks - sendDataStarted.Ticks).TotalSeconds;
                                    if (totalSeconds >= 10 && SendDataResult != TransmitStatuses.Ok)
                                    {
                                        node.consequtiveErrorCount++;
                                        node.errorCount++;
                                        node.setErrorFlag(ErrorType.DelayError);

                                        string logDelayMessage = string.Format("Device {0} delayed for {1}. Logging error.", device.Id, totalSeconds);
                                        Logger.writeLog(logDelayMessage);
                                        Console.WriteLine(logDelayMessage);

                                        try
                                        {
                                            if (this.onDeviceError != null)
                                            {
                                                commandClass = this.xmlDataManager.FindCommandClass(commandData[0]);
                                                Command command = this.xmlDataManager.FindCommand(commandClass, commandData[1]);
                                                this.onDeviceError.Invoke(node, string.Format("The device delayed for {1} seconds while sending command {0}.", command.Name, totalSeconds));
                                            }
                                        }
                                        catch { }
                                    }
                                    else if (node.hasErrorFlag(ErrorType.DelayError))
                                    {
                                        node.clearErrorFlag(ErrorType.DelayError);
                                        if (this.onDeviceRecovered != null)
                                        {
                                            this.onDeviceRecovered.Invoke(node);
                                        }
                                    }

                                    if (auditNodes != null && auditNodes.Contains(device.Id))
                                    {
                                        double secondsToSend = (sendDataFinished - sendCommandStarted).TotalSeconds;
                                        try
                                        {
                                            Logger.writeLog(string.Format("Audit: Command {0} completed with result {2}. Time to send: {1} seconds", cmdName, secondsToSend, SendDataResult), true);
                                        }
                                        catch
                                        {
                                        }
                                    }


                                    // A non-listening node that did not acknowledge gets the frame
                                    // parked on its own queue, to be replayed when it sends
                                    // WAKE_UP_NOTIFICATION. Failed frames for listening nodes are
                                    // not kept.
                                    if (!device.IsListening && SendDataResult == TransmitStatuses.NoAck)
                                    {
                                        if (node != null)
                                        {
                                            node.enqueueCommand(cqi);
                                            if (onDeviceLevelChanged != null)
                                            {
                                                onDeviceLevelChanged.Invoke(node);
                                            }
                                            Console.WriteLine("Command has been queued up for sleeping device {0}", device.Id);
                                            Logger.writeLog(string.Format("Command has been queued up for sleeping device {0}", device.Id));
                                        }
                                    }
                                    // Only a successful send resets the consecutive error count; a
                                    // failure under 10 seconds leaves it unchanged.
                                    if (SendDataResult == TransmitStatuses.Ok)
                                    {
                                        node.consequtiveErrorCount = 0;
                                    }

                                    if (SendDataResult != TransmitStatuses.Ok)
                                    {
                                        Console.WriteLine("Attempt to SendData to Device {0} resulted in {1}", device.Id, SendDataResult);

                                    }
                                    // Callers that wait only for the send (waitForSendOnly) are
                                    // released here, whatever the transmit result was.
                                    if (commandQueueItem != null)
                                    {
                                        if (commandQueueItem.waitForSendOnly && commandQueueItem.eventWaitHandle != null)
                                        {
                                            commandQueueItem.eventWaitHandle.Set();
                                        }
                                    }
                                    // The item is registered for the node so that
                                    // processApplicationCommand can set its handle when a reply
                                    // arrives; NotReady sends are not registered. A send-only item
                                    // is registered as well, and it replaces any earlier item for
                                    // the same node.
                                    if (SendDataResult != TransmitStatuses.NotReady && commandQueueItem != null)
                                    {
                                        lock (queueWaitHandles)
                                        {
                                            if (queueWaitHandles.ContainsKey(device.Id))
                                            {
                                                queueWaitHandles.Remove(device.Id);
                                            }
                                            queueWaitHandles.Add(device.Id, commandQueueItem);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are logged at most once per 15 minutes so a failing
                        // controller does not flood the log; each one still reaches the console.
                        if ((DateTime.Now - this.lastZWaveSendError).TotalMinutes > 15)
                        {
                            Logger.writeLog("Error during sendData", ex);
                            this.lastZWaveSendError = DateTime.Now;
                        }
                        Console.WriteLine("Error during SendData: {0}", ex.Message);
                    }
                    // The 100 ms pause between passes also limits sending to at most about ten
                    // frames a second.
                    Thread.Sleep(100);
                }
            }));
            commandProcessThread.IsBackground = true;
            commandProcessThread.Start();
        }

        private const bool useInternalSecurityHandler = false;
        /// <summary>
        /// Set around the queue thread's blocking RequestNodeInfo call, so the 10-second abort
        /// thread acts only while that call is still waiting.
        /// </summary>
        bool isWaitingForNodeInfoResponse;
        DateTime nodeInfoResponseStarted;
        /// <summary>
        /// Time of the last security frame sent or received. canDequeueItem keeps the queue idle
        /// for 5 seconds after it.
        /// </summary>
        private DateTime lastSecurityCommunication;

        /// <summary>
        /// Each check reads the controller property, so this can trigger a reconnect while the
        /// worker holds the queue lock. It returns false until every condition clears; frames are
        /// not dropped.
        /// </summary>
        private bool canDequeueItem()
        {
            if (this.controller == null)
                return false;

            if (controller.ConnectionStatus != ConnectionStatuses.Up)
                return false;

            if (securityManager.IsBusy)
                return false;
            if ((DateTime.Now - lastSecurityCommunication).TotalSeconds < 5)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stores the class bytes as text, converted with Encoding.Default, under the node id and
        /// the key "supportedClasses". loadDeviceSupportedClasses converts them back with the same
        /// encoding. Errors are only logged.
        /// </summary>
        private void saveDeviceSupportedClasses(IDeviceInfo device)
        {
            try
            {
                string strSupportedClasses = System.Text.Encoding.Default.GetString(device.SupportedCommandClasses);
                this.dataAccessor.saveData(device.Id, "supportedClasses", strSupportedClasses);
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error saving device supported classe", ex);
            }
        }
        /// <summary>
        /// A missing entry leaves the device's list as it was, and the queue thread then asks the
        /// node directly. Errors are only logged.
        /// </summary>
        private void loadDeviceSupportedClasses(IDeviceInfo device)
        {
            try
            {
                string strSupportedClasses = this.dataAccessor.getData(device.Id, "supportedClasses");
                if (strSupportedClasses == null) { return; }

                byte[] bArray = System.Text.Encoding.Default.GetBytes(strSupportedClasses);
                if (bArray != null)
                    device.SupportedCommandClasses = bArray;
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error saving device supported classe", ex);
            }

        }

        /// <summary>
        /// Clears queueRunning first so the watchdog will not restart the thread, then aborts it. A
        /// frame the aborted thread had already dequeued is not put back.
        /// </summary>
        private void stopCommandQueueProcessor()
        {

            try
            {
                queueRunning = false;
                if (commandProcessThread != null)
                {
                    this.commandProcessThread.Abort();
                    this.commandProcessThread = null;
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error during stopCommandQueue", ex);
            }
        }


        /// <summary>
        /// Unsolicited frames are received and dropped.
        /// </summary>
        void controller_UnsolititedFrameReceived(UnsolititedFrameReceivedArgs args)
        {

        }

        /// <summary>
        /// Node, learn-mode, failed-node and controller-updated events are only logged.
        /// </summary>
        void controller_NodeStatusChanged(NodeStatusChangedEventArgs args)
        {
            Logger.writeLog("Received unprocessed controller_NodeStatusChanged", true);
        }

        void controller_LearnModeStatusChanged(LearnModeStatusChangedEventArgs args)
        {
            Logger.writeLog("Received unprocessed controller_LearnModeStatusChanged", true);
        }

        void controller_FailedNodeStatusChanged(FailedNodeStatusChangedEventArgs args)
        {
            Logger.writeLog("Received unprocessed controller_FailedNodeStatusChanged", true);
        }

        void controller_ControllerUpdated(ControllerUpdatedEventArgs args)
        {
            Logger.writeLog("Received unprocessed controller_ControllerUpdated", true);
        }

        /// <summary>
        /// Status changes are only logged. Reconnection happens in the controller property, which
        /// checks the status on its next read.
        /// </summary>
        void controller_ConnectionStatusChanged(StatusChangedArgs args)
        {
            try
            {
                Logger.writeLog(string.Format("Received controller_ConnectionStatusChanged. Prev State: {0}. New State: {1}", args.PrevStatusValue, args.NewStatusValue), true);

            }
            catch { }
        }

        /// <summary>
        /// Dispatches each parsed incoming command from one node by its definition name. It updates
        /// the cached ZNode (level, stored reports, thermostat and lock state, configuration
        /// parameters), answers and advances the security handshake, decrypts encapsulated frames
        /// and dispatches their contents recursively, and raises onDeviceLevelChanged. After each
        /// command, the item registered for the node is signalled if its trigger name is empty or
        /// matches. Source node 0 is ignored.
        /// </summary>
        private void processApplicationCommand(byte sourceNodeId, CommandClassValue[] values)
        {
            if (sourceNodeId == 0)
                return;

            foreach (CommandClassValue ccv in values)
            {
                ZNode node = this.getNode(sourceNodeId);
                // Node 97 gets its console line printed twice, and node 73 gets its line on a
                // yellow background.
                if (sourceNodeId == 97)
                {
                    Console.WriteLine("Received update from node {0}. Command: {2}. ", sourceNodeId, "", ccv.CommandValue.CommandDefinition.Name);
                }
                if (sourceNodeId != 73)
                    Console.WriteLine("Received update from node {0}. Command: {2}. ", sourceNodeId, "", ccv.CommandValue.CommandDefinition.Name);
                else
                {
                    ConsoleColor backColor = Console.BackgroundColor;
                    Console.BackgroundColor = ConsoleColor.Yellow;
                    Console.WriteLine("Received update from node {0}. Command: {2}. ", sourceNodeId, "", ccv.CommandValue.CommandDefinition.Name);
                    Console.BackgroundColor = backColor;
                }
                try
                {
                    deviceLog(node, false, string.Format("Device sent command {0}", ccv.CommandValue.CommandDefinition.Name));
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Error during logging operation", ex);
                }
                try
                {
                    // Every incoming command marks the node as seen, including commands handled
                    // only by the default branch. A null node is ignored here.
                    node.lastCommunication = DateTime.Now;
                }
                catch
                {

                }

                switch (ccv.CommandValue.CommandDefinition.Name)
                {
                    // Counts a busy answer as an error in all three counters; nothing is retried.
                    case "APPLICATION_BUSY":
                        {
                            ZNode tmpNode = this.getNode(sourceNodeId);
                            tmpNode.errorCount++;
                            tmpNode.consequtiveErrorCount++;
                            tmpNode.appBusyError++;
                            Logger.writeLog(string.Format("Device {0} reports APPLICATION_BUSY", sourceNodeId));
                            break;
                        }
                    // Each set bit in the first parameter's bitmask names one setpoint type: bit j
                    // of byte i is number i*8+j. Example: a first byte of 0x06 has bits 1 and 2
                    // set, giving Heating1 and Cooling1. Numbers without a case, such as bit 0 or
                    // 3, fall back to Heating1. If the cached node is not a ThermostatZNode, a new
                    // one is built from its device info for this handler.
                    case "THERMOSTAT_SETPOINT_SUPPORTED_REPORT":
                        ZNode dev = this.getNode(sourceNodeId);
                        ThermostatZNode thermostat = dev as ThermostatZNode;
                        if (thermostat == null)
                        {
                            thermostat = new ThermostatZNode(dev.deviceInfo);
                            dev = thermostat;
                        }
                        for (int i = 0; i < ccv.CommandValue.ParamValues[0].ByteValueList.Count; i++) //iterate through bytes
                        {
                            for (int j = 0; j < 8; j++) //iterate through bits in byte
                            {
                                if ((ccv.CommandValue.ParamValues[0].ByteValueList[i] & 1 << j) != 0)
                                {
                                    int currentBit = (i << 3) + j;
                                    ThermostatZNodeSetPointTypes setpointType = ThermostatZNodeSetPointTypes.Heating1;
                                    switch (currentBit)
                                    {
                                        case 0x01:
                                            setpointType = ThermostatZNodeSetPointTypes.Heating1;
                                            break;
                                        case 0x02:
                                            setpointType = ThermostatZNodeSetPointTypes.Cooling1;
                                            break;
                                        case 0x07:
                                            setpointType = ThermostatZNodeSetPointTypes.Furnace;
                                            break;
                                        case 0x08:
                                            setpointType = ThermostatZNodeSetPointTypes.DryAir;
                                            break;
                                        case 0x09:
                                            setpointType = ThermostatZNodeSetPointTypes.MoistAir;
                                            break;
                                        case 0x0A:
                                            setpointType = ThermostatZNodeSetPointTypes.AutoChangeOver;
                                            break;
                                        case 0x0B:
                                            setpointType = ThermostatZNodeSetPointTypes.EnergyHeat;
                                            break;
                                        case 0x0C:
                                            setpointType = ThermostatZNodeSetPointTypes.EnergyCool;
                                            break;
                                        case 0x0D:
                                            setpointType = ThermostatZNodeSetPointTypes.AwayHeating;
                                            break;



                                    }
                                    ThermostatZNodeSetPoint znode = new ThermostatZNodeSetPoint();
                                    znode.setpointType = setpointType;
                                    // addSetpoint is called once per set bit, and
                                    // onDeviceLevelChanged fires once per bit.
                                    thermostat.addSetpoint(znode);
                                    if (onDeviceLevelChanged != null)
                                    {
                                        onDeviceLevelChanged.Invoke(thermostat);
                                    }
                                }

                            }
                        }

                        try
                        {
                            StringBuilder sb = new System.Text.StringBuilder();
                            if (thermostat.setpoints != null)
                            {
                                foreach (ThermostatZNodeSetPoint sp in thermostat.setpoints.Values)  
                                {
                                    sb.AppendFormat("|{0}", sp.setpointType);
                                }
                            }
                            // Saved as text such as "|Heating1|Cooling1". pollDevice splits on |
                            // and parses each name back when the thermostat has no setpoints
                            // cached.
                            this.dataAccessor.saveData(thermostat.nodeId, "setpoints", sb.ToString());
                        }
                        catch { }
                        break;
                    // Applies only to a node already cached as a ThermostatZNode. The value is
                    // parsed from the parameter's hex text with spaces removed; for example "00
                    // 48" gives 72, and text that does not parse gives 0. The setpoint entry is
                    // created if missing and its precision, scale and value are set. A
                    // SensorMultiLevelReport keyed by command and setpoint type is stored as well.
                    case "THERMOSTAT_SETPOINT_REPORT":
                        ThermostatZNode tstat = this.getNode(sourceNodeId) as ThermostatZNode;
                        if (tstat != null)
                        {
                            int scale = 0;
                            int precision = 0;
                            int setpointType = 0;
                            int value = 0;
                            foreach (ParamValue pv in ccv.CommandValue.ParamValues)
                            {
                                switch (pv.ParamDefinition.Name.ToLower())
                                {
                                    case "size":
                                        byte size = pv.ByteValueList[0];
                                        break;
                                    case "precision":
                                        precision = pv.ByteValueList[0];
                                        break;
                                    case "scale":
                                        scale = pv.ByteValueList[0];
                                        break;
                                    case "setpoint_type":
                                        setpointType = pv.ByteValueList[0];
                                        break;
                                    case "value":
                                        try
                                        {
                                            int.TryParse(pv.TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out value);
                                        }
                                        catch(Exception ex)
                                        {
                                            Logger.writeLog("Unable to convert thermostat value.", ex);
                                        }
                                        break;
                                }
                            }
                            // The raw byte is cast to the enum, so a type number outside
                            // ThermostatZNodeSetPointTypes still becomes a dictionary key.
                            ThermostatZNodeSetPointTypes tpMetric = (ThermostatZNodeSetPointTypes)setpointType;
                            
                            ThermostatZNodeSetPoint znode = null;
                            if (tstat.setpoints.ContainsKey(tpMetric))
                            {
                                znode = tstat.setpoints[tpMetric];
                            }
                            else
                            {
                                znode = new ThermostatZNodeSetPoint();
                                znode.setpointType = tpMetric;
                                tstat.addSetpoint(znode);
                            }
                            if (znode != null)
                            {
                                tstat.setpoints[tpMetric].precisionScaleValue.precision = precision;
                                tstat.setpoints[tpMetric].precisionScaleValue.scale = scale;
                                tstat.setpoints[tpMetric].precisionScaleValue.value = value;

                                SensorMultiLevelReport report = new SensorMultiLevelReport();
                                report.commandClassName = ccv.CommandValue.CommandDefinition.Name;
                                report.sensorType = tpMetric.ToString();
                                report.precisionScaleValue.precision = precision;
                                report.precisionScaleValue.scale = scale;
                                report.precisionScaleValue.value = value;
                                tstat.addCCReport(report, SensorMultiLevelReport.getKey(report.commandClassName, report.sensorType));
                            }
                            if (onDeviceLevelChanged != null)
                            {
                                onDeviceLevelChanged.Invoke(tstat);
                            }
                        }
                        break;

                    // Parses the first parameter's text as hex and casts it to the operating-state
                    // enum. A parse failure is logged and raises no event.
                    case "THERMOSTAT_OPERATING_STATE_REPORT":
                        ZNode thermoNode = this.getNode(sourceNodeId);
                        ThermostatZNode thermostatz = thermoNode as ThermostatZNode;
                        if (thermostatz != null)
                        {
                            try
                            {
                                int opState = int.Parse(ccv.CommandValue.ParamValues[0].TextValue,System.Globalization.NumberStyles.HexNumber);
                                thermostatz.operatingState = (ThermostatZNodeOperatingStates)opState;
                                if (onDeviceLevelChanged != null)
                                {
                                    onDeviceLevelChanged.Invoke(thermoNode);
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.writeLog("Unable to get thermostat state", ex);
                            }
                        }
                        break;

                    // Only the fan_mode byte is stored, cast to ThermostatZNodeFanMode. Errors are
                    // swallowed and then no event is raised.
                    case "THERMOSTAT_FAN_MODE_REPORT":
                        ZNode fanNode = this.getNode(sourceNodeId);
                        ThermostatZNode tz = fanNode as ThermostatZNode;
                        if (tz != null)
                        {
                            try
                            {
                                foreach (ParamValue fanPv in ccv.CommandValue.ParamValues)
                                {
                                    switch (fanPv.ParamDefinition.Name.ToLower())
                                    {
                                        case "fan_mode":
                                            tz.fanMode = (ThermostatZNodeFanMode)fanPv.ByteValueList[0];
                                            break;

                                    }
                                }
                                if (onDeviceLevelChanged != null)
                                {
                                    onDeviceLevelChanged.Invoke(fanNode);
                                }
                            }
                            catch { }
                        }

                        break;
                    // Only fan_operating_state is stored, cast to TheremostatZNodeFanState.
                    case "THERMOSTAT_FAN_STATE_REPORT":
                        ZNode fsNode = this.getNode(sourceNodeId);
                        ThermostatZNode ts = fsNode as ThermostatZNode;
                        if (ts != null)
                        {
                            try
                            {
                                foreach (ParamValue fanStatePv in ccv.CommandValue.ParamValues)
                                {
                                    switch (fanStatePv.ParamDefinition.Name.ToLower())
                                    {
                                        case "fan_operating_state":
                                            ts.fanState = (TheremostatZNodeFanState)fanStatePv.ByteValueList[0];
                                            break;

                                    }
                                }
                                if (onDeviceLevelChanged != null)
                                {
                                    onDeviceLevelChanged.Invoke(fsNode);
                                }
                            }
                            catch { }
                        }

                        break;
                    // Each parameter is only logged (name, text, text list and bytes). The
                    // commands inside are not dispatched.
                    case "MULTI_CMD_ENCAP":
                        Logger.writeLog(string.Format("MULTI_CMD_ENCAP received"));
                        foreach (ParamValue mmPv in ccv.CommandValue.ParamValues)
                        {
                            try
                            {
                                Logger.writeLog(string.Format("MULTI_CMD_ENCAP: {0}", mmPv.ParamDefinition.Name));
                                Logger.writeLog(string.Format("MULTI_CMD_ENCAP: TextValue: {0}", mmPv.TextValue));
                                if (mmPv.TextValueList != null)
                                    Logger.writeLog(string.Format("MULTI_CMD_ENCAP: TextValueList: {0}", string.Join(",", mmPv.TextValueList)));
                                if (mmPv.ByteValueList != null)
                                    Logger.writeLog(string.Format("MULTI_CMD_ENCAP: ByteValueList: {0}", string.Join(",", mmPv.ByteValueList)));

                            }
                            catch (Exception mmEx)
                            {
                                Logger.writeLog("Exception in multi_cmd_encap dump", mmEx);

                            }
                            switch (mmPv.ParamDefinition.Name.ToLower())
                            {
                                case "number_of_commands":
                                    break;

                            }
                        }
                        break;
                    // Only the mode byte is stored, cast to ThermostatZNodeSystemMode.
                    case "THERMOSTAT_MODE_REPORT":
                        ZNode modeNode = this.getNode(sourceNodeId);
                        ThermostatZNode ttz = modeNode as ThermostatZNode;
                        if (ttz != null)
                        {
                            try
                            {
                                foreach (ParamValue modePv in ccv.CommandValue.ParamValues)
                                {
                                    switch (modePv.ParamDefinition.Name.ToLower())
                                    {
                                        case "mode":
                                            ttz.operatingMode = (ThermostatZNodeSystemMode)modePv.ByteValueList[0];
                                            break;

                                    }
                                }
                                if (onDeviceLevelChanged != null)
                                {
                                    onDeviceLevelChanged.Invoke(modeNode);
                                }
                            }
                            catch { }
                        }

                        break;

                    // Collects the meter fields. Type byte 33 is treated as 1 ("Electric"), other
                    // unknown types keep their number as the label, and Electric with scale 2 is
                    // relabelled "Instant Watts". Values are parsed from hex text, so "00 00 01
                    // F4" becomes 500, with the precision stored separately. The report key
                    // includes the scale, so each scale of a meter keeps its own entry.
                    case "METER_REPORT":

                        int meterType = 0;
                        string meterTypeString = "";
                        int meterPrecision = 0;
                        int meterScale = 0;
                        int meterValue = 0;
                        int meterDelta = 0;
                        int meterPreviousValue = 0;

                        foreach (ParamValue pv in ccv.CommandValue.ParamValues)
                        {
                            switch (pv.ParamDefinition.Name.ToLower())
                            {
                                case "meter_type":
                                    meterType = pv.ByteValueList[0];
                                    if (meterType == 33) meterType = 1;
                                    switch (meterType)
                                    {
                                        case 1:
                                            meterTypeString = "Electric";
                                            break;
                                        case 2:
                                            meterTypeString = "Gas";
                                            break;
                                        case 3:
                                            meterTypeString = "Water";
                                            break;
                                        default:
                                            meterTypeString = meterType.ToString();
                                            break;

                                    }
                                    break;
                                case "delta_time":
                                    int.TryParse(pv.TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out meterDelta);
                                    break;
                                case "precision":
                                    meterPrecision = pv.ByteValueList[0];
                                    break;
                                case "scale":
                                    meterScale = pv.ByteValueList[0];
                                    break;
                                case "size":
                                    byte sz = pv.ByteValueList[0];
                                    break;
                                case "meter_value":
                                    int.TryParse(pv.TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out meterValue);
                                    break;
                                case "previous_meter_value":
                                    int.TryParse(pv.TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out meterPreviousValue);
                                    break;
                            }

                        }

                        if (meterType == 1 && meterScale == 2) // instant watts
                        {
                            meterTypeString = "Instant Watts";
                        }

                        SensorMultiLevelReport ssr = new SensorMultiLevelReport();
                        ssr.commandClassName = ccv.CommandValue.CommandDefinition.Name;
                        ssr.sensorType = meterTypeString;
                        ssr.precisionScaleValue.precision = meterPrecision;
                        ssr.precisionScaleValue.scale = meterScale;
                        ssr.precisionScaleValue.value = meterValue;
                        ZNode meterNode = this.getNode(sourceNodeId);
                        meterNode.addCCReport(ssr, SensorMultiLevelReport.getKey(ssr.commandClassName, ssr.sensorType, ssr.precisionScaleValue.scale));
                        if (onDeviceLevelChanged != null)
                        {
                            onDeviceLevelChanged.Invoke(meterNode);
                        }
                        break;

                    // Reads the five parameters by position (type text, size, scale, precision,
                    // value). The report key is the command and the type text only, so a later
                    // report with another scale for the same type replaces the earlier entry.
                    case "SENSOR_MULTILEVEL_REPORT":
                        string sensorType = ccv.CommandValue.ParamValues[0].TextValue;
                        int sensorSize;
                        int sensorScale;
                        int sensorPrecision;
                        int sensorValue;
                        // Each field is parsed as hex from its text with spaces removed; text that
                        // does not parse gives 0 instead of an error.
                        int.TryParse(ccv.CommandValue.ParamValues[1].TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out sensorSize);
                        int.TryParse(ccv.CommandValue.ParamValues[2].TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out sensorScale);
                        int.TryParse(ccv.CommandValue.ParamValues[3].TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out sensorPrecision);
                        int.TryParse(ccv.CommandValue.ParamValues[4].TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out sensorValue);

                        ZNode sensorNode = this.getNode(sourceNodeId);
                        SensorMultiLevelReport ss = new SensorMultiLevelReport();
                        ss.commandClassName = ccv.CommandValue.CommandDefinition.Name;
                        ss.sensorType = sensorType;
                        ss.precisionScaleValue.precision = sensorPrecision;
                        ss.precisionScaleValue.scale = sensorScale;
                        ss.precisionScaleValue.value = sensorValue;
                        int testdata = ccv.Data[3];
                        sensorNode.addCCReport(ss, SensorMultiLevelReport.getKey(ss.commandClassName, ss.sensorType));

                        if (onDeviceLevelChanged != null)
                        {
                            onDeviceLevelChanged.Invoke(sensorNode);
                        }
                        break;

                    // The value byte becomes the node's level directly.
                    case "SWITCH_BINARY_REPORT":
                    case "SWITCH_TOGGLE_BINARY_REPORT":
                        ZNode binarySwitchNode = this.getNode(sourceNodeId);

                        foreach(ParamValue p in ccv.CommandValue.ParamValues)
                        {
                            switch (p.ParamDefinition.Name.ToLower())
                            {
                                case "value":
                                    binarySwitchNode.level = p.ByteValueList[0];
                                    break;
                            }
                        }
                        if (onDeviceLevelChanged != null)
                        {
                            onDeviceLevelChanged.Invoke(binarySwitchNode);
                        }
                        break;
                    // A device that sends BASIC_SET or SWITCH_MULTILEVEL_SET to the controller has
                    // its own level set from the first parameter's hex text; for example "FF"
                    // gives 255. Text that is not hex throws out of this method.
                    case "SWITCH_MULTILEVEL_SET":
                    case "BASIC_SET":
                        ZNode basicSetNode = this.getNode(sourceNodeId);

                        int basicLevel = int.Parse(ccv.CommandValue.ParamValues[0].TextValue, System.Globalization.NumberStyles.HexNumber);
                        basicSetNode.level = (byte)basicLevel;
                        if (onDeviceLevelChanged != null)
                        {
                            onDeviceLevelChanged.Invoke(basicSetNode);
                        }
                        break;

                    // Maps the sensor type number to a label: 0 and 255 both give "General
                    // Purpose", and unknown numbers give "Unknown Alarm". The state is stored as a
                    // report with precision 1, keyed by command, label and scale.
                    case "SENSOR_ALARM_REPORT":
                        ZNode sensorAlarmNode = this.getNode(sourceNodeId);
                        int sensorAlarmType = 0;
                        int zwaveAlarmLevel = 0;
                        foreach (Pridevex.ZWave.Application.ParamValue pv in ccv.CommandValue.ParamValues)
                        {
                            switch (pv.ParamDefinition.Name.ToLower())
                            {
                                case "sensor_type":
                                    sensorAlarmType = pv.ByteValueList[0];
                                    break;
                                case "sensor_state":
                                    zwaveAlarmLevel = pv.ByteValueList[0];
                                    break;
                            }
                        }
                        string s = "Unknown Alarm";
                        switch (sensorAlarmType)
                        {
                            case 0:
                            case (int)byte.MaxValue:
                                s = "General Purpose";
                                break;
                            case 1:
                                s = "Smoke Alarm";
                                break;
                            case 2:
                                s = "CO Alarm";
                                break;
                            case 3:
                                s = "CO2 Alarm";
                                break;
                            case 4:
                                s = "Heat Alarm";
                                break;
                            case 5:
                                s = "Water Leak Alarm";
                                break;
                        }
                        SensorMultiLevelReport smlr = new SensorMultiLevelReport();
                        smlr.commandClassName = ccv.CommandValue.CommandDefinition.Name;
                        smlr.sensorType = s;
                        smlr.precisionScaleValue.precision = 1;
                        smlr.precisionScaleValue.value = zwaveAlarmLevel;
                        ZNode alarmReportNode = this.getNode(sourceNodeId);
                        alarmReportNode.addCCReport(smlr, SensorMultiLevelReport.getKey(smlr.commandClassName, smlr.sensorType, smlr.precisionScaleValue.scale));
                        if (this.onDeviceLevelChanged != null)
                            this.onDeviceLevelChanged.Invoke(alarmReportNode);
                        Logger.writeLog(string.Format("unprocessed sensor_alarm_report received from {0}. Type: {1}, State: {2}", sourceNodeId, sensorAlarmType, zwaveAlarmLevel), true);
                        break;

                    // The sensor_value byte becomes the level. A report without that field sets
                    // the level to 0.
                    case "SENSOR_BINARY_REPORT":
                        if (sourceNodeId == 73)
                        {
                            ConsoleColor backColor = Console.BackgroundColor;
                            Console.BackgroundColor = ConsoleColor.Yellow;
                            Console.WriteLine("BINARY REPORT");
                            Console.BackgroundColor = backColor;
                        }
                        ZNode binarySensorNode = this.getNode(sourceNodeId);
                        if (binarySensorNode != null)
                        {
                            byte zwaveSensorState = 0;
                            foreach (ParamValue pv in ccv.CommandValue.ParamValues)
                            {
                                Console.WriteLine("ParamDefinition.Name:" + pv.ParamDefinition.Name);
                                switch (pv.ParamDefinition.Name.ToLower())
                                {
                                    case "sensor_value":
                                        zwaveSensorState = pv.ByteValueList[0];
                                        break;
                                }
                            }
                            binarySensorNode.level = zwaveSensorState;
                            if (this.onDeviceLevelChanged != null)
                                this.onDeviceLevelChanged.Invoke(binarySensorNode);
                        }
                        break;

                    // Resets the poll counter that the queue thread raises on every BASIC_GET and,
                    // if a poll error was flagged, raises onDeviceRecovered. The level is the
                    // third raw byte, after the class and command bytes. A frame shorter than
                    // three bytes only resets the counters.
                    case "BASIC_REPORT":
                        ZNode basicReportNode = this.getNode(sourceNodeId);
                        basicReportNode.pollsToResponseRatio = 0;
                        if (basicReportNode.hasPollError)
                        {
                            basicReportNode.hasPollError = false;
                            if (this.onDeviceRecovered != null)
                                this.onDeviceRecovered.Invoke(basicReportNode);
                        }

                        if (ccv.Data.Length < 3)
                            break;
                        int tmpint = int.Parse(ccv.Data[2].ToString());
                        basicReportNode.level = (byte)tmpint;
                        if (this.onDeviceLevelChanged != null)
                        {

                            this.onDeviceLevelChanged.Invoke(basicReportNode);
                        }
                        // Items waiting for basic_report, or with an empty trigger, are signalled
                        // here. The general check after the switch may signal them again.
                        if (queueWaitHandles.ContainsKey(sourceNodeId))
                        {
                            try
                            {
                                CommandQueueItem q = queueWaitHandles[sourceNodeId];

                                if (q.waitTriggerCommandName.ToLower() == "basic_report" || q.waitTriggerCommandName == "")
                                    q.eventWaitHandle.Set();
                            }
                            catch
                            {

                            }
                        }
                        break;

                    // A hail gets a Primary BASIC_GET queued, so the node's current level arrives
                    // later as a BASIC_REPORT.
                    case "HAIL":
                        Console.WriteLine("HAIL received from node {0}", sourceNodeId);
                        IDeviceInfo deviceInfo = this.getNativeDevice(sourceNodeId);
                        if (deviceInfo != null)
                        {

                            this.requestLevelUpdate(deviceInfo, null, QueuePriority.Primary);
                        }
                        break;
                    // The first parameter is parsed as hex, so "64" gives 100 percent; text that
                    // does not parse stores 0.
                    case "BATTERY_REPORT":
                        int batlevel = 0;
                        int.TryParse(ccv.CommandValue.ParamValues[0].TextValue, System.Globalization.NumberStyles.HexNumber, null, out batlevel);
                        ZNode batteryNode = this.getNode(sourceNodeId);
                        BatteryReport br = new BatteryReport();
                        br.commandClassName = ccv.CommandValue.CommandDefinition.Name;
                        br.batteryLevelPercent = batlevel;
                        batteryNode.addCCReport(br, BatteryReport.createKey(br.commandClassName));
                        if (this.onDeviceLevelChanged != null)
                        {
                            this.onDeviceLevelChanged.Invoke(batteryNode);
                        }
                        break;

                    // While the node is awake, this queues a battery request when the last
                    // BatteryReport is missing or at least a day old, and a binary sensor get for
                    // "Sensor Binary" nodes. It then resends every frame parked on the node's
                    // queue, followed by a multilevel sensor get. Parked frames keep their
                    // original wait items.
                    case "WAKE_UP_NOTIFICATION":
                        Logger.writeLog("Device " + sourceNodeId + " woke up", true);

                        if (sourceNodeId == 73)
                        {

                            ConsoleColor backColor = Console.BackgroundColor;
                            Console.BackgroundColor = ConsoleColor.Yellow;
                            Console.WriteLine("WAKE UP REPORT");
                            Console.BackgroundColor = backColor;
                        }
                        ZNode wakeUpNode = this.getNode(sourceNodeId);
                        try
                        {
                            BatteryReport batteryReport = null;
                            if (wakeUpNode.ccReports.ContainsKey(BatteryReport.createKey("BATTERY_REPORT")))
                            {
                                batteryReport = wakeUpNode.ccReports[BatteryReport.createKey("BATTERY_REPORT")] as BatteryReport;
                            }
                            if (batteryReport == null || (new TimeSpan(DateTime.Now.Ticks - batteryReport.dateReported.Ticks)).TotalDays >= 1) //don't get battery every time, once a day is more than enough.
                            {
                                this.requestBatteryUpdate(wakeUpNode.deviceInfo, QueuePriority.Primary);
                            }
                            if (wakeUpNode.type == "Sensor Binary")
                            {
                                this.sendBinarySensorGet(wakeUpNode.deviceInfo);
                            }
                        }
                        catch(Exception)
                        {

                        }

                        // Draining stops at the first null. Each replayed frame goes through
                        // sendCommand as Primary, so it is always put on the shared queue.
                        ZWaveCommandQueueItem cqItem = wakeUpNode.deQueueCommand();
                        while (cqItem != null)
                        {
                            this.sendCommand(cqItem.device, cqItem.commandData, cqItem.commandQueueItem, QueuePriority.Primary);                               
                            cqItem = wakeUpNode.deQueueCommand();
                        }

                        this.requestSensorMultiLevel(wakeUpNode.deviceInfo, null, QueuePriority.Primary);
                        break;

                    // Replaces associatedNodeIds with the node ids in the fourth parameter. The
                    // list is not kept per group, so it holds whichever group reported last.
                    case "ASSOCIATION_REPORT":
                        ZNode assocNode = this.getNode(sourceNodeId);
                        if (ccv.CommandValue.ParamValues != null && ccv.CommandValue.ParamValues.Count > 0)
                        {
                            byte grpId = ccv.CommandValue.ParamValues[0].ByteValueList[0];
                            assocNode.associatedNodeIds.Clear();
                            if (ccv.CommandValue.ParamValues[3].ByteValueList != null)
                            {
                                foreach (byte b in ccv.CommandValue.ParamValues[3].ByteValueList)
                                {
                                    assocNode.associatedNodeIds.Add(b);
                                }
                            }
                        }
                        // Any item registered for the node is signalled here, without checking its
                        // trigger name.
                        if (queueWaitHandles.ContainsKey(sourceNodeId))
                        {
                            try
                            {
                                queueWaitHandles[sourceNodeId].eventWaitHandle.Set();
                            }
                            catch
                            {

                            }
                        }
                        break;

                    // The raw mode byte of the first parameter becomes the node's level, which
                    // pollDevice and getDeviceLevel read back.
                    case "DOOR_LOCK_OPERATION_REPORT":
                        ZNode doorLockNode = this.getNode(sourceNodeId);
                        bool isLocked = ccv.CommandValue.ParamValues[0].TextValue == "Door Secured";
                        doorLockNode.level = ccv.CommandValue.ParamValues[0].ByteValueList[0];
                        byte btHandle = ccv.CommandValue.ParamValues[3].ByteValueList[0];
                        if (this.onDeviceLevelChanged != null)
                        {
                            this.onDeviceLevelChanged.Invoke(doorLockNode);
                        }
                        break;
                    case "DOOR_LOCK_OPERATION_SET":
                        Logger.writeLog("DOOR_LOCK_OPERATION_SET unprocessed!");
                        break;
                    // Handled only for nodes cached as EntryControlZNode. An alarm_type in one of
                    // the two listed groups of three values sets the level to 0xFF or 0x00. A
                    // zwave_alarm_type of 6 with an event from the listed sets does the same based
                    // on the event byte. Other combinations only log and leave the level
                    // unchanged, and onDeviceLevelChanged fires for every alarm from an
                    // entry-control node.
                    case "ALARM_REPORT":
                        try
                        {
                            ZNode alarmNode = this.getNode(sourceNodeId);
                            
                            if (alarmNode is EntryControlZNode)
                            {
                                EntryControlZNode entryControlNode = alarmNode as EntryControlZNode;
                                byte zwaveAlarmType = 0;
                                byte zwaveAlarmEvent = 0; //used with alarm_type 6 only

                                foreach (Pridevex.ZWave.Application.ParamValue pv in ccv.CommandValue.ParamValues)
                                {
                                    Logger.writeLog("top zwaveAlarmType=" + zwaveAlarmType);
                                    switch (pv.ParamDefinition.Name.ToLower())
                                    {
                                        case "alarm_type":
                                            if (pv.ByteValueList[0] == 0x15 || pv.ByteValueList[0] == 0x18 || pv.ByteValueList[0] == 0x12)
                                            {
                                                entryControlNode.level = 0xFF;
                                            }
                                            else if (pv.ByteValueList[0] == 0x16 || pv.ByteValueList[0] == 0x19 || pv.ByteValueList[0] == 0x13)
                                            {
                                                entryControlNode.level = 0x00;
                                            }
                                            else
                                            {
                                                Logger.writeLog(string.Format("Unknown alarm_type of {0} found for node {1}.", pv.ByteValueList[0], sourceNodeId), true);
                                            }
                                            break;
                                        case "alarm_level":
                                            Logger.writeLog(string.Format("Alarm_level {0} received from node {1}", pv.ByteValueList[0], sourceNodeId), true);
                                            break;
                                        case "zwave_alarm_type":
                                            Logger.writeLog(string.Format("parameter {0}, value={1} from node {2} alarm_report", pv.ParamDefinition.Name, pv.ByteValueList[0], sourceNodeId));
                                            zwaveAlarmType = pv.ByteValueList[0];
                                            Logger.writeLog("zwave_alarm_type set with value of " + zwaveAlarmType + " from value " + pv.ByteValueList[0]);
                                            break;
                                        case "zwave_alarm_event":
                                            Logger.writeLog(string.Format("parameter {0}, value={1} from node {2} alarm_report", pv.ParamDefinition.Name, pv.ByteValueList[0], sourceNodeId));
                                            zwaveAlarmEvent = pv.ByteValueList[0];
                                            break;
                                        default:
                                            try
                                            {
                                                Logger.writeLog(string.Format("Unprocessed parameter {0}, value={1} from node {2} alarm_report", pv.ParamDefinition.Name, pv.ByteValueList[0], sourceNodeId));
                                            }
                                            catch (Exception){ }
                                            break;
                                    }
                                    Logger.writeLog("bottom zwaveAlarmType=" + zwaveAlarmType);
                                }
                                Logger.writeLog("Found zwaveAlarmType of `" + zwaveAlarmType + "` with event of `" + zwaveAlarmEvent + "`");
                                // The type-6 event check runs after all parameters are read, so it
                                // can override a level set from alarm_type in the same frame.
                                if (zwaveAlarmType == 6)
                                {
                                    Logger.writeLog("Processing ENTRY EVENT");
                                    switch (zwaveAlarmEvent)
                                    {
                                        //bolt engaged
                                        case 0x01:
                                        case 0x03:
                                        case 0x05:
                                        case 0x09:
                                        case 0x0f:
                                            entryControlNode.level = 0xFF;
                                            Logger.writeLog("The lock is engaged (locked)!");
                                            break;

                                        //bolt disengaged
                                        case 0x02:
                                        case 0x04:
                                        case 0x06:
                                        case 0x0e:
                                            entryControlNode.level = 0x00;
                                            Logger.writeLog("The lock is disengaged (unlocked)!");
                                            break;
                                    }
                                }
                                else
                                {
                                    Logger.writeLog("Unrecognized alarmType " + zwaveAlarmType + " with event " + zwaveAlarmEvent);
                                }

                                if (this.onDeviceLevelChanged != null)
                                    this.onDeviceLevelChanged.Invoke(entryControlNode);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.writeLog("Error during ALARM_REPORT processing", ex);
                        }
                        break;

                    // Stores supported_users as maxEntryCodes, which getMaxUserCodes returns after
                    // its wait ends.
                    case "USERS_NUMBER_REPORT":
                        EntryControlZNode usersNumberNode = this.getNode(sourceNodeId) as EntryControlZNode;
                        if (usersNumberNode == null)
                            break;
                        foreach (ParamValue pv in ccv.CommandValue.ParamValues)
                        {
                            switch (pv.ParamDefinition.Name.ToLower())
                            {
                                case "supported_users":
                                    usersNumberNode.maxEntryCodes = pv.ByteValueList[0];
                                    break;
                            }
                        }
                        break;
                    // The user_code text is stored under the id read from user_identifier. This
                    // relies on user_identifier coming before user_code in the parameter list;
                    // otherwise the code is stored under id 0.
                    case "USER_CODE_REPORT":
                        EntryControlZNode userCodeNode = this.getNode(sourceNodeId) as EntryControlZNode;
                        if (userCodeNode == null)
                            break;
                        byte userId = 0;
                        foreach (ParamValue pv in ccv.CommandValue.ParamValues)
                        {
                            switch (pv.ParamDefinition.Name.ToLower())
                            {
                                case "user_identifier":
                                    userId = pv.ByteValueList[0];
                                    break;
                                case "user_id_status":
                                    int x = pv.ByteValueList[0];
                                    break;
                                case "user_code":
                                    if (userCodeNode.entryCodes.ContainsKey(userId))
                                        userCodeNode.entryCodes[userId] = pv.TextValue;
                                    else
                                        userCodeNode.entryCodes.Add(userId, pv.TextValue);
                                    break;
                                
                                    
                            }
                        }
                        break;
                    // The parameter number and size are parsed from hex text, and the value from
                    // the fourth parameter's text with spaces removed. The entry is replaced while
                    // holding the configParameters lock. Example: parameter "65", size "04" and
                    // value "00 00 00 E1" give parameter 101, size 4 and intValue 225.
                    case "CONFIGURATION_REPORT":
                        ZNode configurationNode = this.getNode(sourceNodeId);
                        int targetConfigParameter = 0;
                        
                        int.TryParse(ccv.CommandValue.ParamValues[0].TextValue, System.Globalization.NumberStyles.HexNumber, null, out targetConfigParameter);

                        int configSize;
                        int.TryParse(ccv.CommandValue.ParamValues[1].TextValue, System.Globalization.NumberStyles.HexNumber, null, out configSize);

                        int configIntValue;
                        int.TryParse(ccv.CommandValue.ParamValues[3].TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out configIntValue);

                        lock (configurationNode.configParameters)
                        {
                            if (!configurationNode.configParameters.ContainsKey((byte)targetConfigParameter))
                                configurationNode.configParameters.Add((byte)targetConfigParameter, new ConfigParam()
                                {
                                    values = ccv.CommandValue.ParamValues[3].ByteValueList.ToArray(),
                                    intValue = configIntValue,
                                    size = configSize
                                    
                                });
                            else
                                configurationNode.configParameters[(byte)targetConfigParameter] = new ConfigParam()
                                {
                                    values = ccv.CommandValue.ParamValues[3].ByteValueList.ToArray(),
                                    intValue = configIntValue,
                                    size = configSize
                                };
                        }


                        // Any item registered for the node is signalled here, without checking its
                        // trigger name.
                        if (queueWaitHandles.ContainsKey(sourceNodeId))
                        {
                            try
                            {
                                queueWaitHandles[sourceNodeId].eventWaitHandle.Set();
                            }
                            catch
                            {

                            }
                        }
                        break;
                    // The ids are parsed into single bytes from hex text with spaces removed, so
                    // "00 86" parses as 0x86. Text above one byte, such as "01 0F", fails to parse
                    // and leaves the previous id unchanged. autoConfigureDevice then keeps
                    // treating the product id as unknown when that previous value is 0.
                    case "MANUFACTURER_SPECIFIC_REPORT":
                        ZNode manufacturerNode = this.getNode(sourceNodeId);
                        foreach (ParamValue pv in ccv.CommandValue.ParamValues)
                        {
                            switch (pv.ParamDefinition.Name.ToLower())
                            {
                                case "manufacturer_id":
                                    byte b1;
                                    if (!byte.TryParse(pv.TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out b1))
                                        break;
                                    manufacturerNode.manufacturerId = b1;
                                    break;
                                case "product_id":
                                    byte b2;
                                    if (byte.TryParse(pv.TextValue.Replace(" ", ""), System.Globalization.NumberStyles.HexNumber, null, out b2))
                                        manufacturerNode.productId = b2;
                                    break;

                                case "product_id_2":
                                    break;

                            }
                        }
                        break;
                    // A key of the same length as securityManager.networkKey is copied in, the
                    // keys are reloaded and NETWORK_KEY_VERIFY is sent back securely. A key of any
                    // other length is only logged.
                    case "NETWORK_KEY_SET":
                        Logger.writeLog("SEC: Network_key_set", true);
                        securityManager.inclusionTimer.Stop();
                        securityManager.CurrentState = States.PayloadWakeUpNotification;
                        if (ccv.CommandValue.ParamValues[0].ByteValueList.Count == securityManager.networkKey.Length)
                        {
                            Array.Copy(ccv.CommandValue.ParamValues[0].ByteValueList.ToArray(), securityManager.networkKey, securityManager.networkKey.Length);
                            securityManager.LoadKeys();
                            byte[] tmp = securityManager.networkKey;
                            this.logManager.LogMessage("SecurityManager.SetKey");
                            Tools._writeDebugDiagnosticMessage("Zw_NetworkKeyVerifyFrame", true, true, 1);
                            this.securityManagerSendDataSecure(sourceNodeId, xmlDataManager.FillCommand("COMMAND_CLASS_SECURITY", "NETWORK_KEY_VERIFY", null));
                        }
                        else
                        {
                            Logger.writeLog("Invalid network key set");
                            this.logManager.LogMessage("Invalid Network Key Set. Length: " + ccv.CommandValue.ParamValues[0].ByteValueList.Count);
                        }
                        break;
                    // For a current node that is not a slave-API node, SECURITY_SCHEME_INHERIT is
                    // sent; otherwise SECURITY_COMMANDS_SUPPORTED_GET is sent. Both go out
                    // securely.
                    case "NETWORK_KEY_VERIFY":
                        Logger.writeLog("SEC: network_key_verify", true);
                        securityManager.inclusionTimer.Stop();
                        securityManager.CurrentState = States.BatteryInfoSent;
                        if (securityManager.CurrentNode != null && !securityManager.CurrentNode.IsSlaveApi)
                        {
                            Tools._writeDebugDiagnosticMessage("Zw_SecuritySchemeInheritFrame", true, true, 1);
                            this.securityManagerSendDataSecure(sourceNodeId, xmlDataManager.FillCommand("COMMAND_CLASS_SECURITY", "SECURITY_SCHEME_INHERIT",
                                new byte[] { securityManager.supportedSchemeReport }));
                            break;
                        }
                        this.securityManagerSendDataSecure(sourceNodeId, xmlDataManager.FillCommand("COMMAND_CLASS_SECURITY", "SECURITY_COMMANDS_SUPPORTED_GET", null));
                        break;
                    // When the requested scheme equals supportedSchemeGet, SECURITY_SCHEME_REPORT
                    // is sent directly through the controller without encryption. Otherwise the
                    // node is marked DeviceDoesNotSupportS0 and the inclusion waiter is released.
                    case "SECURITY_SCHEME_GET":
                        lastSecurityCommunication = DateTime.Now;
                        Logger.writeLog("SEC: security_scheme_get", true);
                        securityManager.ProcessSecurityAfterLearnMode();
                        securityManager.inclusionTimer.Stop();
                        securityManager.CurrentState = States.NetworkKeyRequest;
                        Tools._writeDebugDiagnosticMessage("Zw_SecuritySchemeReportFrame", true, true, 1);
                        if (ccv.CommandValue.ParamValues[0].ByteValueList[0] == securityManager.supportedSchemeGet)
                        {
                            this.controller.SendData(sourceNodeId, xmlDataManager.FillCommand("COMMAND_CLASS_SECURITY", "SECURITY_SCHEME_REPORT",
                                new byte[] { securityManager.supportedSchemeReport }), TransmitOptions.Options1 | TransmitOptions.Options2 | TransmitOptions.Options5);
                        }
                        else
                        {
                            this.logManager.LogMessage(string.Format("Not supported Security Scheme Get received:{0}", ccv.CommandValue.ParamValues[0].TextValue));
                            securityManager.CurrentState = States.DeviceDoesNotSupportS0;
                            this.securityManager.WaitEventSet();
                        }
                        break;
                    // A scheme byte of 0 is answered with a secure SECURITY_SCHEME_REPORT. Any
                    // other value ends in DeviceDoesNotSupportS0 and releases the waiter. In both
                    // cases IsInclusion is cleared.
                    case "SECURITY_SCHEME_INHERIT":
                        lastSecurityCommunication = DateTime.Now;
                        Logger.writeLog("SEC: security_scheme_inherit", true);
                        securityManager.inclusionTimer.Stop();
                        securityManager.CurrentState = States.SetSecuritySchemeInherit;
                        if (ccv.CommandValue.ParamValues[0].ByteValueList[0] != 0)
                        {
                            this.logManager.LogMessage(string.Format("Not supported Security Scheme Inherit received:{0}", ccv.CommandValue.ParamValues[0].ByteValueList[0]));
                            securityManager.CurrentState = States.DeviceDoesNotSupportS0;
                            this.securityManager.WaitEventSet();
                        }
                        else
                        {
                            this.securityManagerSendDataSecure(sourceNodeId, xmlDataManager.FillCommand("COMMAND_CLASS_SECURITY", "SECURITY_SCHEME_REPORT",
                                new byte[] { securityManager.supportedSchemeReport }));
                        }
                        securityManager.IsInclusion = false;
                        break;
                    // During inclusion, a matching scheme leads to setting and loading temporary
                    // keys and sending NETWORK_KEY_SET with the network key; a mismatch fails the
                    // inclusion. Outside inclusion, a slave-API node is asked for its secure
                    // classes, and any other node just releases the waiter.
                    case "SECURITY_SCHEME_REPORT":
                        lastSecurityCommunication = DateTime.Now;
                        Logger.writeLog("SEC: security_scheme_report", true);
                        securityManager.inclusionTimer.Stop();
                        securityManager.CurrentState = States.SecuritySchemeReport;
                        if (securityManager.IsInclusion)
                        {
                            if (ccv.CommandValue.ParamValues[0].ByteValueList[0] != securityManager.supportedSchemeReport)
                            {
                                this.logManager.LogMessage(string.Format("not supported Security Scheme received:{0}", ccv.CommandValue.ParamValues[0].ByteValueList[0]));
                                securityManager.CurrentState = States.DeviceDoesNotSupportS0;
                                this.securityManager.WaitEventSet();
                            }
                            else
                            {
                                this.securityManager.NetworkKeyExchangeKeySet(false, new byte[2]);
                                this.securityManager.LoadTemporaryKeys();
                                this.securityManagerSendDataSecure(sourceNodeId, xmlDataManager.FillCommand("COMMAND_CLASS_SECURITY", "NETWORK_KEY_SET", this.securityManager.networkKey));
                            }
                        }
                        else
                        {
                            if (securityManager.CurrentNode != null && securityManager.CurrentNode.IsSlaveApi)
                            {
                                this.securityManagerSendDataSecure(sourceNodeId, xmlDataManager.FillCommand("COMMAND_CLASS_SECURITY", "SECURITY_COMMANDS_SUPPORTED_GET", null));
                            }
                            else
                            {
                                this.securityManager.WaitEventSet();
                                break;
                            }
                        }
                        break;
                    // Generates and registers a fresh internal nonce for the node and sends it
                    // unencrypted in SECURITY_NONCE_REPORT. With DisableAllTimers set, its
                    // lifetime is twelve times INTERNAL_NONCE_LIFE.
                    case "SECURITY_NONCE_GET":
                        lastSecurityCommunication = DateTime.Now;
                        Logger.writeLog(string.Format("SEC: security_nonce_get requested from {0}", sourceNodeId), true);
                        securityManager.CurrentNonceState = NonceStates.NonceInternal;
                        securityManager.internalNonce = securityManager.GenerateInternalNonce(sourceNodeId);
                        securityManager.InternalNonces.RegisterNonce(securityManager.internalNonce);
                        if (securityManager.DisableAllTimers)
                        {
                            securityManager.internalNonce.LifeLeft = (securityManager.INTERNAL_NONCE_LIFE * 12);
                        }
                        else
                        {
                            securityManager.internalNonce.LifeLeft = (long)securityManager.INTERNAL_NONCE_LIFE;
                        }
                        Tools._writeDebugDiagnosticMessage("Zw_SecurityNonceReportFrame", true, true, 1);
                        SendDataNonSecure(sourceNodeId, xmlDataManager.FillCommand("COMMAND_CLASS_SECURITY", "SECURITY_NONCE_REPORT", securityManager.internalNonce.Data), TransmitOptions.Options1 | TransmitOptions.Options2 | TransmitOptions.Options5);
                        break;
                    // Unless the nonce request has already timed out, this stores the node's nonce
                    // with its lifetime (twelve times longer when timers are disabled). If a frame
                    // is waiting to be sent securely, it is then encrypted and sent asynchronously
                    // using this nonce.
                    case "SECURITY_NONCE_REPORT":
                        lastSecurityCommunication = DateTime.Now;
                        Logger.writeLog("SEC: security_nonce_report", true);
                        if (securityManager.CurrentNonceState != NonceStates.TimeOut)
                        {
                            securityManager.nonceRequestTimer.Stop();
                            securityManager.CurrentNonceState = NonceStates.NonceReport;
                            ZWaveNonce externalNonce = null;
                            if (securityManager.DisableAllTimers)
                            {
                                externalNonce = new ZWaveNonce(ccv.CommandValue.ParamValues[0].ByteValueList.ToArray(), DateTime.Now, sourceNodeId, (long)(securityManager.EXTERNAL_NONCE_LIFE * 12));
                            }
                            else
                            {
                                externalNonce = new ZWaveNonce(ccv.CommandValue.ParamValues[0].ByteValueList.ToArray(), DateTime.Now, sourceNodeId, (long)securityManager.EXTERNAL_NONCE_LIFE);
                            }
                            securityManager.RegisterExternalNonce(externalNonce);
                            if (securityManager.FrameForSecureSend != null && securityManager.FrameForSecureSend.Length != 0)
                            {
                                this.SendDataSecureInternal(sourceNodeId, securityManager.FrameForSecureSend, securityManager.TxOptionsForSecureSend);
                            }
                        }
                        else
                        {
                            Logger.writeLog("Nonce Report timeout expired", true);
                        }
                        break;
                    // Replies securely with a leading 0x00 byte, the controller's supported
                    // classes and the MARK class key.
                    case "SECURITY_COMMANDS_SUPPORTED_GET":
                        lastSecurityCommunication = DateTime.Now;
                        List<byte> data = new List<byte>();
                        data.Add(0x00);
                        data.AddRange(securityManager.CurrentController.SupportedCommandClasses);
                        data.Add(this.xmlDataManager.GetCommandClassKey("COMMAND_CLASS_MARK"));
                        this.securityManagerSendDataSecure(sourceNodeId, this.xmlDataManager.FillCommand("COMMAND_CLASS_SECURITY", "SECURITY_COMMANDS_SUPPORTED_REPORT", data.ToArray()));
                        break;
                    // Ends a secure inclusion. The classes in the second parameter are stored for
                    // the current node, the security class is added if absent, the store's full
                    // list becomes the node's class list, and the inclusion waiter is released.
                    case "SECURITY_COMMANDS_SUPPORTED_REPORT":
                        lastSecurityCommunication = DateTime.Now;
                        Logger.writeLog("SEC: security_command_supported_report");
                        this.securityManager.inclusionTimer.Stop();
                        this.securityManager.CurrentState = States.TimedOut;
                        this.securityManager.CurrentNode.SupportedCommandClasses =
                            this.StoreSecureCommandClasses(this.securityManager.CurrentNode.Id,
                            ccv.CommandValue.ParamValues[1].ByteValueList.ToArray());
                        this.securityManager.WaitEventSet();
                        break;


                    // Decrypts the whole incoming frame. A decryption error or a result shorter
                    // than three bytes drops the frame.
                    case "SECURITY_MESSAGE_ENCAPSULATION":
                        lastSecurityCommunication = DateTime.Now;
                        Logger.writeLog("SEC: security_message_encapsulation", true);
                        byte[] decState = null;
                        try
                        {
                            decState = this.securityManager.DecryptPayload(ccv.Data, sourceNodeId);
                        }
                        catch(SecurityException ex)
                        {
                            Logger.writeLog(ex.Message);
                        }
                        if (decState == null || decState.Length < 3)
                        {
                            break;
                        }
                        else
                        {
                            CommandClassValue[] decodedValues = null;
                            List<byte> parseData = new List<byte>(decState);
                            // The first decrypted byte is removed; the rest (class, command,
                            // parameters) is parsed and dispatched recursively as if it had
                            // arrived unencrypted from the same node.
                            parseData.RemoveAt(0);
                            this.ParseApplicationObject(parseData.ToArray(), out decodedValues);
                            this.processApplicationCommand(sourceNodeId, decodedValues);
                        }
                        break;

                    // Raises onSceneActivated with scene_id. It also refreshes
                    // lastSecurityCommunication, which holds the queue for 5 seconds.
                    case "SCENE_ACTIVATION_SET":
                        lastSecurityCommunication = DateTime.Now;
                        ZNode sceneNode = this.getNode(sourceNodeId);
                        if (sceneNode == null)
                            break;
                        byte sceneId = 0;
                        foreach (ParamValue pv in ccv.CommandValue.ParamValues)
                        {
                            switch (pv.ParamDefinition.Name.ToLower())
                            {
                                case "scene_id":
                                    sceneId = pv.ByteValueList[0];
                                    break;

                                case "dimming_durationg":
                                    break;
                            }
                        }
                        if (this.onSceneActivated == null)
                            break;
                        this.onSceneActivated.Invoke(sceneNode, sceneId);
                        break;


                    case "ASSOCIATION_GROUPINGS_REPORT":
                        break;

                    // Unknown commands are logged and printed; they still mark the node as seen
                    // and can release a matching waiter below.
                    default:
                        Logger.writeLog(string.Format("{0} Sent unprocessed command {1} ",sourceNodeId, ccv.CommandValue.CommandDefinition.Name));
                        Console.WriteLine("Received unprocessed command {0}", ccv.CommandValue.CommandDefinition.Name);
                        break;
                }
                // General release: an item registered for this node is signalled when its trigger
                // name is empty or equals this command's name, ignoring case. Example:
                // getConfigurationValue's CONFIGURATION_REPORT trigger is not released here by a
                // BATTERY_REPORT that arrives in between.
                if (queueWaitHandles.ContainsKey(sourceNodeId))
                {
                    try
                    {
                        CommandQueueItem q = queueWaitHandles[sourceNodeId];
                        if (string.IsNullOrEmpty(q.waitTriggerCommandName) || q.waitTriggerCommandName.ToLower() == ccv.CommandValue.CommandDefinition.Name.ToLower())
                            q.eventWaitHandle.Set();
                    }
                    catch
                    {

                    }
                }
            }
        }

        private void securityManagerSendDataSecure(byte sourceNodeId, List<byte> data)
        {
            this.securityManagerSendDataSecure(sourceNodeId, data.ToArray());
        }

        /// <summary>
        /// Stamps lastSecurityCommunication before handing the frame to the security manager, so
        /// the queue pauses for 5 seconds after every secure send.
        /// </summary>
        private void securityManagerSendDataSecure(byte sourceNodeId, byte[] data)
        {
            lastSecurityCommunication = DateTime.Now;
            this.securityManager.SendDataSecure(sourceNodeId, data, TransmitOptions.Options1 | TransmitOptions.Options2 | TransmitOptions.Options5);
        }


        /// <summary>
        /// Rebuilds the frame (class key, command key, buffer) and parses and dispatches it on a
        /// new background thread per frame, so the library's event thread returns at once. Frames
        /// may be processed at the same time and in any order, and every exception is dropped.
        /// </summary>
        void controller_ApplicationCommandHandlerEvent(DeviceAppCommandHandlerEventArgs args)
        {
            Thread th = new Thread(new ThreadStart(() =>
            {
                try
                {
                    CommandClassValue[] values = null;
                    List<byte> data = new List<byte>();
                    data.Add(args.CommandClassKey);
                    data.Add(args.CommandKey);
                    if (args.CommandBuffer != null && args.CommandBuffer.Length > 0)
                        data.AddRange(args.CommandBuffer);
                    // The library parser is used here; the decrypted path in
                    // processApplicationCommand uses this class's ParseApplicationObject.
                    this.xmlDataManager.ParseApplicationObject(data.ToArray(), out values);
                    this.processApplicationCommand(args.SourceNodeId, values);
                }
                catch (Exception)
                {

                }
            }));
            th.IsBackground = true;
            th.Start();
        }

        public void setAssociation(IDeviceInfo targetDevice, byte associatedDevice, byte groupId)
        {
            sendAssociation(targetDevice, associatedDevice, groupId);
        }
        public void removeAssociation(IDeviceInfo iDeviceInfo, byte removedNodeId, byte groupId)
        {
            sendAssociationRemove(iDeviceInfo, removedNodeId, groupId);
        }

        /// <summary>
        /// Queues ASSOCIATION_GET and waits up to 15 seconds for ASSOCIATION_REPORT. It then
        /// returns the node's live associatedNodeIds list whether or not a reply came, so after a
        /// timeout it returns the previous contents.
        /// </summary>
        public List<byte> getGroupAssociations(byte nodeId, byte groupId)
        {
            ZNode node = this.getNode(nodeId);
            using (EventWaitHandle ew = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                CommandQueueItem q = new CommandQueueItem();
                q.eventWaitHandle = ew;
                q.waitTriggerCommandName = "ASSOCIATION_REPORT";
                this.requestAssociations(node.deviceInfo, groupId, q, QueuePriority.Primary);
                ew.WaitOne(15000);
                return node.associatedNodeIds;
            }
        }

        /// <summary>
        /// Waits up to 10 s for CONFIGURATION_REPORT. success is true only when the wait ended in
        /// time and the parameter is cached. After a timeout, a value cached by an earlier report
        /// is still returned, but with success false.
        /// </summary>
        public ConfigurationCommandResult getConfigurationValue(byte nodeId, byte parameter)
        {
            ZNode node = this.getNode(nodeId);

            using (EventWaitHandle ew = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                CommandQueueItem q = new CommandQueueItem();
                q.waitTriggerCommandName = "CONFIGURATION_REPORT";
                q.eventWaitHandle = ew;
                this.requestConfiguration(node.deviceInfo, parameter, q, QueuePriority.Primary);
                ConfigurationCommandResult retVal = new ConfigurationCommandResult();

                if (ew.WaitOne(10000))
                    retVal.success = true;
                else
                    retVal.success = false;
                if (node.configParameters.ContainsKey(parameter))
                {
                    retVal.size = node.configParameters[parameter].size;
                    retVal.paramValue = node.configParameters[parameter].values;
                }
                else
                {
                    retVal.success = false;
                    retVal.message = "No configuration parameter could be found. Unable to communicate with the device or the device does not support that configuration parameter.";
                }

                return retVal;
            }
        }

        /// <summary>
        /// Queues the set without waiting for the send or a reply.
        /// </summary>
        public CommandResult setConfigurationValue(byte nodeId, byte parameter, int size, int value)
        {
            ZNode node = this.getNode(nodeId);
            return this.setConfiguration(node.deviceInfo, parameter, size, value, QueuePriority.Primary);
        }


        /// <summary>
        /// Waits up to 10 seconds for the queue thread to attempt the send (waitForSendOnly), not
        /// for a reply from the device. The outcome is not reported to the caller.
        /// </summary>
        public void setConfigurationValueAndWaitForSend(byte nodeId, byte parameter, int size, int value)
        {
            ZNode node = this.getNode(nodeId);
            CommandQueueItem q = new CommandQueueItem();
            using (EventWaitHandle ew = new EventWaitHandle(false, EventResetMode.AutoReset))
            {
                q.eventWaitHandle = ew;
                q.waitForSendOnly = true;
                this.setConfiguration(node.deviceInfo, parameter, size, value, q, QueuePriority.Primary);
                if (q.eventWaitHandle.WaitOne(10000))
                {
                    return;
                }
            }
        }


        /// <summary>
        /// Queues BASIC_GET and waits up to 10 s. No trigger name is set, so any command from that
        /// node releases the wait. Throws when the frame was parked for a sleeping node or when
        /// nothing arrived in time.
        /// </summary>
        public byte getDeviceLevel(IDeviceInfo deviceInfo, QueuePriority priority)
        {
            CommandQueueItem q = new CommandQueueItem();
            using (EventWaitHandle ew = new EventWaitHandle(false, EventResetMode.AutoReset))
            {
                q.eventWaitHandle = ew;
                if (this.requestLevelUpdate(deviceInfo, q, priority))
                {
                    if (q.eventWaitHandle.WaitOne(10000))
                    {
                        ZNode zNode = this.getNode(deviceInfo.Id);
                        return zNode.level;
                    }
                    else
                        throw new Exception("Device did not respond.");
                }
                else
                    throw new Exception("The device is unavailable (is it sleeping?)");


            }
        }

        /// <summary>
        /// Sends the requests that fit the node's type. For Primary polls only, it waits up to 10 s
        /// and returns the cached level; Secondary polls return null at once. Node 97 gets only a
        /// multi-channel end point request and returns 0. Several requests share one wait item, so
        /// the first reply that releases it ends the wait.
        /// </summary>
        public byte? pollDevice(IDeviceInfo deviceInfo, QueuePriority queuePriority)
        {
            EventWaitHandle ew = null;
            CommandQueueItem q = null;
            if (queuePriority == QueuePriority.Primary)
            {
                ew = new EventWaitHandle(false, EventResetMode.ManualReset);
                q = new CommandQueueItem();
                q.eventWaitHandle = ew;
            }
            if (deviceInfo.Id == 97)
            {
                sendMultiChannelEndPointGet(deviceInfo, QueuePriority.Primary);
                return 0;
            }
            switch(deviceInfo.Type)
            {
                case "Sensor Multilevel":
                    requestSensorMultiLevel(deviceInfo, q, queuePriority); 
                    break;
                case "Entry Control":
                    requestDoorLockStatus(deviceInfo, q, queuePriority);
                    requestBatteryUpdate(deviceInfo, queuePriority);
                    break;
                // Reads the level first with its own wait. It then restores setpoint types from
                // dataAccessor, or asks for the supported setpoints if none are known, and queries
                // every known setpoint plus temperature, operating state, fan state, fan mode and
                // system mode.
                case "Thermostat":
                    try
                    {
                        getDeviceLevel(deviceInfo, queuePriority);
                    }
                    catch(Exception ex)
                    {
                        Logger.writeLog("Error reading level from thermostat", ex);
                    }
                    ThermostatZNode thermostat_ = this.getNode(deviceInfo.Id) as ThermostatZNode;
                    if (thermostat_ != null)
                    {
                        if (thermostat_.setpoints.Count == 0)
                        {
                            try
                            {
                                // Restores the "|Heating1|Cooling1" text written by the
                                // supported-report handler; names that do not parse as the enum
                                // are skipped.
                                string setpoints = this.dataAccessor.getData(deviceInfo.Id, "setpoints");
                                if (setpoints != null)
                                {
                                    foreach (string sp in setpoints.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries))
                                    {
                                        ThermostatZNodeSetPointTypes t;
                                        if (Enum.TryParse<ThermostatZNodeSetPointTypes>(sp, out t))
                                        {
                                            ThermostatZNodeSetPoint tzn = new ThermostatZNodeSetPoint();
                                            tzn.setpointType = t;
                                            thermostat_.addSetpoint(tzn);
                                        }
                                    }
                                }
                            }
                            catch { }
                            if (thermostat_.setpoints.Count == 0)
                            {
                                // Only when nothing was restored is the node asked for its
                                // supported setpoints, as Secondary and without waiting.
                                this.getThermostatSetpointSupported(deviceInfo, null, QueuePriority.Secondary);
                            }
                        }
                        else
                        {
                            foreach (KeyValuePair<ThermostatZNodeSetPointTypes, ThermostatZNodeSetPoint> setpoint in thermostat_.setpoints)
                            {
                                byte sp = (byte)setpoint.Value.setpointType;
                                // Each known setpoint type is queried with the shared wait item.
                                getThermostatSetpoint(deviceInfo, sp, q, QueuePriority.Secondary);
                            }
                        }
                    }
                    // These follow-up queries are Secondary; the fan mode and system mode getters
                    // always queue as Primary.
                    this.requestSensorMultiLevel(deviceInfo, q, QueuePriority.Secondary);
                    this.getThermostatOpState(deviceInfo, q, QueuePriority.Secondary);
                    this.getThermostatFanState(deviceInfo, q, QueuePriority.Secondary);
                    this.getThermostatFanMode(deviceInfo);
                    this.getThermostatSysMode(deviceInfo);
                    break;
                case "Sensor Binary":
                    // The typed overload is used for each of the three sensor types.
                    this.requestSensorMultiLevel(deviceInfo, 0x01, q, queuePriority); //0x01 = temperature
                    this.requestSensorMultiLevel(deviceInfo, 0x03, q, queuePriority); // 0x03 = luminosity
                    this.requestSensorMultiLevel(deviceInfo, 0x05, q, queuePriority); // 0x05 = humidity
                    break;
                case "Switch Remote":
                case "Switch Binary":
                case "Switch Multilevel":
                // Every other type, including unknown ones, polls with BASIC_GET and waits
                // specifically for BASIC_REPORT.
                default:
                    if (q != null)
                        q.waitTriggerCommandName = "BASIC_REPORT";
                    requestLevelUpdate(deviceInfo, q, queuePriority);
                    break;
            }


            // Only Primary polls created a handle. The value returned is whatever level the cache
            // holds when the wait ends.
            if (ew != null)
            {
                if (ew.WaitOne(10000))
                {
                    ZNode node = this.getNode(deviceInfo.Id);
                    if (node != null)
                        return node.level;
                }
            }
            return null;
        }



        /// <summary>
        /// Decodes a raw frame (class byte, command byte, parameters) into one CommandClassValue
        /// for each definition that matches the class byte, each with parsed parameters and their
        /// text. Commands with Bits 0 or 8 take parameters from byte 2 onward. Frames under two
        /// bytes give an empty array, and a definition that fails to parse is skipped.
        /// </summary>
        public void ParseApplicationObject(byte[] data, out CommandClassValue[] commandClasses)
        {
            List<CommandClassValue> list = new List<CommandClassValue>();
            if ((data != null) && (data.Length > 1))
            {
                foreach (CommandClass commandClass in this.xmlDataManager.FindCommandClasses(data[0]))
                {
                    if (commandClass.Command != null)
                    {
                        Command command = this.xmlDataManager.FindCommand(commandClass, data[1]);
                        try
                        {
                            CommandValue value = new CommandValue();
                            value.CommandDefinition = command;
                            if ((command.Bits == 8) || (command.Bits == 0))
                            {
                                if (data.Length > 2)
                                {
                                    byte[] buffer = new byte[data.Length - 2];
                                    Array.Copy(data, 2, buffer, 0, buffer.Length);
                                    value.ProcessParameters(buffer);
                                }
                            }
                            else
                            {
                                // The command byte's low bits carry data, so it is shifted left by
                                // Bits and passed as the first parameter byte. Example: Bits 5 and
                                // command byte 0x2B give 0x560, which truncates to 0x60.
                                byte bits = command.Bits;
                                byte[] buffer = new byte[(data.Length - 1)];
                                buffer[0] = (byte)(data[1] << bits);
                                if (data.Length > 2)
                                {
                                    Array.Copy(data, 2, buffer, 1, buffer.Length - 1);
                                }
                                value.ProcessParameters(buffer, bits);
                            }
                            this.ProcessParametersTextValue(value.ParamValues, commandClass);
                            list.Add(new CommandClassValue { CommandClassDefinition = commandClass, CommandValue = value, Data = data });
                        }
                        catch
                        { }
                    }
                }
            }
            commandClasses = list.ToArray();
        }

        /// <summary>
        /// Fills TextValueList for every parameter. When the parameter names a define set that
        /// exists, each byte becomes the matching define's text (the last match wins) or its plain
        /// string form. Otherwise the whole byte list is converted according to the parameter type.
        /// </summary>
        public void ProcessParametersTextValue(System.Collections.Generic.List<Pridevex.ZWave.Application.ParamValue> paramValues, Pridevex.ZWave.Application.CommandClass cmdClass)
        {
            foreach (Pridevex.ZWave.Application.ParamValue paramValue in paramValues)
            {
                if (paramValue.ParamDefinition.Defines != null)
                {
                    Pridevex.ZWave.Application.DefineSet defineSet = this.xmlDataManager.FindDefineSet(cmdClass, paramValue.ParamDefinition.Defines);
                    if (defineSet != null)
                    {
                        using (System.Collections.Generic.List<byte>.Enumerator enumerator = paramValue.ByteValueList.GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                byte value = enumerator.Current;
                                string text = null;
                                foreach (Pridevex.ZWave.Application.Define define in defineSet.Define)
                                {
                                    if ((byte)define.KeyId == value)
                                    {
                                        text = define.Text;
                                    }
                                }
                                if (text != null)
                                {
                                    paramValue.TextValueList.Add(text);
                                }
                                else
                                {
                                    paramValue.TextValueList.AddRange(this.xmlDataManager.ParameterToString(new System.Collections.Generic.List<byte>(new byte[]
                                {
                                    value
                                }), paramValue.ParamDefinition.Type));
                                }
                            }
                            // Skips the plain conversion below so that parameters mapped through a
                            // define set are not converted twice.
                            continue;
                        }
                    }
                    paramValue.TextValueList.AddRange(this.xmlDataManager.ParameterToString(paramValue.ByteValueList, paramValue.ParamDefinition.Type));
                }
                else
                {
                    paramValue.TextValueList.AddRange(this.xmlDataManager.ParameterToString(paramValue.ByteValueList, paramValue.ParamDefinition.Type));
                }
            }
        }

        /// <summary>
        /// Starts inclusion and blocks the caller until the library returns. A null result within 3
        /// seconds is retried once. On success it copies protocol info onto the new node, stores
        /// its classes, completes the protocol step, runs secure inclusion if supported,
        /// auto-configures the device and sleeps 3 seconds. Failures in that phase are swallowed,
        /// and true is still returned.
        /// </summary>
        public bool addNode()
        {
            try
            {
                Logger.writeLog("Starting to addNode...");
                DateTime dt = DateTime.Now;
                IDeviceInfo addedNode = controller.AddNodeToNetwork(Mode.Start);
                if (addedNode == null)
                {
                    if (new TimeSpan(DateTime.Now.Ticks - dt.Ticks).TotalSeconds <= 3) //this is probably the result of a double request
                    {
                        Logger.writeLog("First attempt to addnode failed, trying again...");
                        addedNode = controller.AddNodeToNetwork(Mode.Start);
                    }
                }
                if (addedNode != null)
                {
                    try
                    {
                        Logger.writeLog("Node added! Checking security information");
                        // Capability, security and reserved bits from the protocol info decide
                        // later whether sendCommand treats the node as listening or routing.
                        IDeviceInfo protocolInfo = controller.GetProtocolInfo(addedNode.Id, false);
                        addedNode.Capability = protocolInfo.Capability;
                        addedNode.Security = protocolInfo.Security;
                        addedNode.Reserved = protocolInfo.Reserved;
                        if (addedNode.SupportedCommandClasses != null)
                        {
                            foreach (byte kid in addedNode.SupportedCommandClasses)
                            {
                                this.controller.CommandClassesStore.Store(addedNode.Id, kid);
                            }
                        }
                        // Called before secure inclusion and auto-configuration, which then talk
                        // to the node through the normal paths.
                        controller.NodeAddedProtocolDone();
                        Logger.writeLog("Adding node security");
                        bool isSecure = addNodeSecurity(addedNode);
                        Logger.writeLog("Node Securely added: " + isSecure.ToString());
                        this.autoConfigureDevice(addedNode.Id);
                        Thread.Sleep(3000); //Allow node time to find neighbors
                    }
                    catch(Exception)
                    {

                    }
                }
                else
                {
                    Logger.writeLog("Node NOT added!");
                }
                return (addedNode != null);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Same single quick retry as addNode; returns true when the library reported a removed
        /// node.
        /// </summary>
        public bool removeNode()
        {
            try
            {
                DateTime dt = DateTime.Now;
                IDeviceInfo tmpDevInfo = controller.RemoveNodeFromNetwork();
                if (tmpDevInfo == null)
                {
                    if (new TimeSpan(DateTime.Now.Ticks - dt.Ticks).TotalSeconds <= 3) //this is probably the result of a double request
                    {
                        tmpDevInfo = controller.RemoveNodeFromNetwork();
                    }
                }
                return (tmpDevInfo != null);
                
            }
            catch (Exception)
            {

                return false;
            }
        }


        /// <summary>
        /// Stops the pending request identified by 0x4A; returns true unless StopRequest throws.
        /// </summary>
        public bool cancelAddOperation()
        {
            try
            {
                controller.StopRequest(0x4A);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Stops the pending request identified by 0x4B; returns true unless StopRequest throws.
        /// </summary>
        public bool cancelRemoveOperation()
        {
            try
            {
                controller.StopRequest(0x4B);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }





        /// <summary>
        /// Returns false when the node's class list lacks the security class. Otherwise, if the
        /// security manager is initialised, it runs the blocking secure inclusion. It then reports
        /// success unless the state or nonce state shows a failure, so an uninitialised manager
        /// with no failure state also yields true.
        /// </summary>
        protected bool addNodeSecurity(IDeviceInfo addedNode)
        {
            if (Array.IndexOf<byte>(addedNode.SupportedCommandClasses, this.xmlDataManager.GetCommandClassKey("COMMAND_CLASS_SECURITY")) >= 0)
            {
                try
                {
                    if (this.securityManager.IsInitialized)
                    {
                        this.addNodeToSecureNetwork(addedNode);
                    }
                    this.logManager.LogMessage(string.Format("SecurityManager.SecurityManager.CurrentState = {0}", this.securityManager.CurrentState));
                    this.logManager.LogMessage(string.Format("SecurityManager.SecurityManager.CurrentNonceState = {0}", this.securityManager.CurrentNonceState));
                    if (this.securityManager.CurrentState == States.DeviceDoesNotSupportS0 ||
                        this.securityManager.CurrentState == States.NoAckMsgFromNode ||
                        this.securityManager.CurrentState == States.SecureInclusionFailed ||
                        this.securityManager.CurrentNonceState == NonceStates.TimeOut)
                    {
                        this.logManager.LogMessage(string.Format("Add Node to the secured network failed... State:{0}, NonceState{1}", this.securityManager.CurrentState, this.securityManager.CurrentNonceState));
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    this.logManager.LogOperationFailure(ex.Message);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Starts secure inclusion for a new node. It resets the manager's inclusion state, sets
        /// and loads temporary keys, and sends SECURITY_SCHEME_GET unencrypted. It then starts the
        /// inclusion timer and blocks in WaitEventStart until a handler in
        /// processApplicationCommand calls WaitEventSet or the timeout elapses. The replies are
        /// processed on the per-frame threads started by controller_ApplicationCommandHandlerEvent.
        /// </summary>
        public void addNodeToSecureNetwork(IDeviceInfo node)
        {
            this.securityManager.inclusionFailedNodeId = 0;
            this.securityManager.CurrentNode = node;
            this.securityManager.IsInclusion = true;
            this.securityManager.NetworkKeyExchangeKeySet(false, new byte[2]);
            this.securityManager.LoadTemporaryKeys();
            this.securityManager.WaitEventReset();
            this.SendDataNonSecure(this.securityManager.CurrentNode.Id,
                this.xmlDataManager.FillCommand("COMMAND_CLASS_SECURITY", "SECURITY_SCHEME_GET", new byte[] { this.securityManager.supportedSchemeGet }), TransmitOptions.Options1 | TransmitOptions.Options2 | TransmitOptions.Options5);
            this.securityManager.CurrentState = States.SendDataSecurityInitiation;
            this.securityManager.StartInclusionTimer();
            this.securityManager.WaitEventStart(securityManager.WAIT_EVENT_TIMEOUT, true);
        }

        /// <summary>
        /// Completion of the asynchronous secure send started by SendDataSecureInternal. It ends
        /// whichever delegate type started the send and clears IsBusy. On Ok it advances the
        /// inclusion state machine one step from the current state. A timeout leaves the result
        /// NotReady, so the state does not change.
        /// </summary>
        private void SendDataCallback(IAsyncResult asyncResult)
        {
            Console.WriteLine("SecurityManager.SendDataCallback");
            TransmitStatuses retVal = TransmitStatuses.NotReady;
            if ((asyncResult.AsyncState is SendDataDelegate))
            {
                SendDataDelegate dlgCallZway = (SendDataDelegate)asyncResult.AsyncState;
                try
                {
                    retVal = dlgCallZway.EndInvoke(asyncResult);
                }
                catch (RequestTimeoutException)
                {
                }
            }
            else if ((asyncResult.AsyncState is SendDataExDelegate))
            {
                SendDataExDelegate dlgCallZway = (SendDataExDelegate)asyncResult.AsyncState;
                try
                {

                    retVal = dlgCallZway.EndInvoke(asyncResult);
                }
                catch (RequestTimeoutException)
                {
                }
            }
            if (this.securityManager.IsBusy)
            {
                this.securityManager.IsBusy = false;
            }
            if (retVal == TransmitStatuses.Ok)
            {
                Console.WriteLine("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!" + this.securityManager.CurrentState);
                // Example: an Ok result in state SecuritySchemeReport with IsInclusion set moves
                // to NetworkKeySetSent, loads the real keys and restarts the inclusion timer.
                // Without IsInclusion the state becomes SchemeInherited.
                switch (securityManager.CurrentState)
                {
                    case States.NetworkKeyRequest:
                        securityManager.CurrentState = States.InclusionRequestSent;
                        securityManager.StartInclusionTimer();
                        break;
                    case States.SetSecuritySchemeInherit:
                        securityManager.CurrentState = States.InclusionRequestSent;
                        securityManager.WaitEventSet();
                        break;
                    case States.SecuritySchemeReport:
                        if (securityManager.IsInclusion)
                        {
                            securityManager.IsInclusion = false;
                            securityManager.CurrentState = States.NetworkKeySetSent;
                            securityManager.LoadKeys();
                            securityManager.StartInclusionTimer();
                        }
                        else
                        {
                            securityManager.CurrentState = States.SchemeInherited;
                        }
                        break;
                    case States.PayloadWakeUpNotification:
                        securityManager.CurrentState = States.NetworkKeyVerifySent;
                        securityManager.StartInclusionTimer();
                        break;
                    case States.BatteryInfoSent:
                        if ((securityManager.CurrentNode != null) && !securityManager.CurrentNode.IsSlaveApi)
                        {
                            securityManager.CurrentState = States.SetSchemeInheritSent;
                            securityManager.StartInclusionTimer();
                            break;
                        }
                        securityManager.CurrentState = States.SchemeInherited;
                        break;
                }
            }
        }

        /// <summary>
        /// Runs SendSecureData on a thread-pool thread through the delegate's BeginInvoke. The
        /// delegate is passed as the state object so the callback can call EndInvoke on it.
        /// </summary>
        private void SendDataSecureInternal(byte nodeId, byte[] data, Pridevex.ZWave.Enums.TransmitOptions txOptions)
        {
            Console.WriteLine("SecurityManager.SendDataSecureInternal");
            SendDataDelegate dlgCallZway = SendSecureData;
            dlgCallZway.BeginInvoke(nodeId, data, txOptions, new AsyncCallback(this.SendDataCallback), dlgCallZway);
        }

        /// <summary>
        /// Builds the encapsulated frame in this order: security class key, header byte 0x81, a
        /// fresh internal nonce, the payload encrypted with a leading 0 byte, the first byte of the
        /// receiver's nonce, and the auth tag. The IV is the internal nonce followed by the
        /// receiver's nonce. Without a receiver nonce the node is marked DeviceDoesNotSupportS0 and
        /// Fail is returned.
        /// </summary>
        private Pridevex.ZWave.Enums.TransmitStatuses SendSecureData(byte nodeId, byte[] data, Pridevex.ZWave.Enums.TransmitOptions txOptions)
        {
            Console.WriteLine("SecurityManager.SendData");
            if (this.securityManager.ExternalNonce != null)
            {
                List<byte> list = new List<byte>();
                List<byte> encPayload = new List<byte> { 0 };
                encPayload.AddRange(data);
                Console.WriteLine("ZS AuthData.IV start: {0}", BitConverter.ToString(securityManager.AuthData.IV.ToArray()));
                this.securityManager.AuthData.SH = 0x81;
                list.Add(xmlDataManager.GetCommandClassKey("COMMAND_CLASS_SECURITY"));
                list.Add(this.securityManager.AuthData.SH);

                ZWaveNonce internalNonce = this.securityManager.GenerateInternalNonce(nodeId);
                Console.WriteLine("ZS internalNonce: {0}", BitConverter.ToString(internalNonce.Data.ToArray()));
                this.securityManager.InternalNonces.RegisterNonce(internalNonce);
                try
                {
                    // IV bytes 8 to 15 take the receiver's nonce before encryption; an error here
                    // is only written as a diagnostic.
                    for (int i = 8; i < 16; i++)
                    {
                        securityManager.AuthData.IV[i] = this.securityManager.ExternalNonce.Data[i - 8];
                    }
                }
                catch (Exception ex)
                {
                    Tools._writeDebugDiagnosticExceptionMessage(ex.Message);
                }

                Console.WriteLine("ZS AuthData.IV: {0}", BitConverter.ToString(securityManager.AuthData.IV.ToArray()));
                list.AddRange(internalNonce.Data);

                byte[] encryptedPayload = securityManager.EncryptPayload(encPayload);
                list.AddRange(encryptedPayload);
                Console.WriteLine("ZS encryptedPayload: {0}", BitConverter.ToString(encryptedPayload));
                if (this.securityManager.ExternalNonce == null)
                {
                    return TransmitStatuses.Fail;
                }
                list.Add(this.securityManager.ExternalNonce.Data[0]);
                securityManager.AuthData.SenderNodeId = securityManager.CurrentController.Id;
                securityManager.AuthData.ReceiverNodeId = nodeId;
                // PayloadLength counts the leading 0 byte plus the data, for example 3 for a
                // two-byte command.
                securityManager.AuthData.PayloadLength = (byte)(encPayload.Count);
                // The IV is rewritten with the internal nonce in front before the auth tag is
                // computed.
                for (int j = 0; j < internalNonce.Data.Length; j++)
                {
                    securityManager.AuthData.IV[j] = internalNonce.Data[j];
                }
                for (int i = 8; i < (this.securityManager.ExternalNonce.Data.Length + 8); i++)
                {
                    securityManager.AuthData.IV[i] = this.securityManager.ExternalNonce.Data[i - 8];
                }
                byte[] authTag = securityManager.MakeAuthTag(encryptedPayload);
                list.AddRange(authTag);
                // Cleared so a later nonce report does not send this frame again.
                securityManager.FrameForSecureSend = null;
                return this.securityManager.CurrentController.SendData(nodeId, list.ToArray(), txOptions);
            }
            logManager.LogMessage("External Nonce does not exists or expired.");
            this.securityManager.CurrentState = States.DeviceDoesNotSupportS0;
            return TransmitStatuses.Fail;
        }

        /// <summary>
        /// Stores every reported secure class for the node, adds the security class if it is
        /// absent, logs the list, and returns the store's full class list for the node.
        /// </summary>
        private byte[] StoreSecureCommandClasses(byte nodeId, byte[] supportedSecurityCommandClasses)
        {
            foreach (byte kid in supportedSecurityCommandClasses)
            {
                this.securityManager.CurrentController.CommandClassesStore.Store(nodeId, kid);
            }
            if (!this.securityManager.CurrentController.CommandClassesStore.IsSupported(nodeId, this.xmlDataManager.GetCommandClassKey("COMMAND_CLASS_SECURITY")))
            {
                this.securityManager.CurrentController.CommandClassesStore.Store(nodeId, this.xmlDataManager.GetCommandClassKey("COMMAND_CLASS_SECURITY"));
            }
            this.logManager.LogMessage(string.Format("Node {0} added to the secured network... Supported:{1}", nodeId, Tools.ToHexString(supportedSecurityCommandClasses, " ")));
            return this.securityManager.CurrentController.CommandClassesStore.CmdClasses(nodeId);
        }


        public void sendLockOperation(IDeviceInfo iDeviceInfo, bool secured)
        {
            sendDoorLockOperationCommand(iDeviceInfo, secured, null, QueuePriority.Primary);
        }
        /// <summary>
        /// Waits up to 20 seconds for any command from the lock, since no trigger name is set.
        /// </summary>
        public bool setDoorUserCode(byte nodeId, byte userId, string userCode)
        {
            ZNode node = this.getNode(nodeId);
            using (EventWaitHandle ew = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                CommandQueueItem q = new CommandQueueItem();
                q.eventWaitHandle = ew;
                Logger.writeLog("Sending setDoorUserCode");
                sendSetDoorCode(node.deviceInfo, userId, userCode, q, QueuePriority.Primary);
                if (ew.WaitOne(20000))
                {
                    Logger.writeLog("Got response after setDoorUserCode");
                    return true;
                }
                else
                {
                    Logger.writeLog("NO response after setDoorUserCode");
                    return true;
                }
            }
        }
        /// <summary>
        /// Returns -1 when no USERS_NUMBER_REPORT arrives within 20 s or when the node is not an
        /// EntryControlZNode.
        /// </summary>
        public int getMaxUserCodes(byte nodeId)
        {
            ZNode node = this.getNode(nodeId);
            using (EventWaitHandle ew = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                CommandQueueItem q = new CommandQueueItem();
                q.waitTriggerCommandName = "USERS_NUMBER_REPORT";
                q.eventWaitHandle = ew;
                sendGetUserNumber(node.deviceInfo, q, QueuePriority.Primary);
                if (ew.WaitOne(20000))
                {
                    EntryControlZNode ecNode = this.getNode(nodeId) as EntryControlZNode;
                    if (ecNode != null)
                        return ecNode.maxEntryCodes;
                }
                return -1;
            }
        }
        /// <summary>
        /// Success means some command came back from the node within 20 s (no trigger name) and the
        /// node is an EntryControlZNode. The slot is not read back.
        /// </summary>
        public CommandResult deleteUserCode(byte nodeId, byte codeNumber)
        {
            CommandResult cr = new CommandResult() { success = false };
            ZNode node = this.getNode(nodeId);
            using (EventWaitHandle ew = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                CommandQueueItem q = new CommandQueueItem();
                q.eventWaitHandle = ew;
                sendClearUserCode(node.deviceInfo, codeNumber, q, QueuePriority.Primary);
                if (ew.WaitOne(20000))
                {
                    if (this.getNode(nodeId) as EntryControlZNode != null)
                        cr.success = true;
                }
                else
                    cr.message = "No response received from door lock. Code might not have been cleared.";
            }
            return cr;
        }

        /// <summary>
        /// Waits up to 30 s for USER_CODE_REPORT and returns the cached code for that slot. Returns
        /// null on a timeout or when the node is not an EntryControlZNode.
        /// </summary>
        public string getUserCode(byte nodeId, byte codeNumber)
        {
            ZNode node = this.getNode(nodeId);
            using (EventWaitHandle ew = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                CommandQueueItem q = new CommandQueueItem();
                q.waitTriggerCommandName = "USER_CODE_REPORT";
                q.eventWaitHandle = ew;
                Logger.writeLog("Sending GET USER CODE command... waiting for reply");
                sendGetUserCode(node.deviceInfo, codeNumber, q, QueuePriority.Primary);
                if (ew.WaitOne(30000))
                {
                    Logger.writeLog("Reply received from GET USER CODE");
                    EntryControlZNode ecNode = this.getNode(nodeId) as EntryControlZNode;
                    if (ecNode != null)
                        return ecNode.entryCodes[codeNumber];
                }
                else
                {
                    Logger.writeLog("No reply to GET USER CODE");
                }

            }
            return null;
        }

        

        /// <summary>
        /// Applies per-product settings after inclusion and returns the steps as text. It fetches
        /// manufacturer details when the product id is unknown, then, depending on manufacturer and
        /// product id, sets wake-up intervals, re-reads node info, or writes and reads back
        /// configuration parameters. Entry-control types subscribe to notification type 6. Unless
        /// the first branch set a wake-up interval, the node is associated with the controller in
        /// group 1. success is always true, failures appear only in the message, and each step can
        /// block for 10 to 20 s.
        /// </summary>
        public CommandResult autoConfigureDevice(byte nodeId)
        {
            ZNode node = this.getNode(nodeId);
            ZNode nativeNode = this.getNode(this.controller.Id);

            bool setWakeUp = true;
            StringBuilder configLog = new StringBuilder(string.Format("Auto-configuration node {0}{1}", node.nodeId, Environment.NewLine));

            if (node.productId == 0)
            {
                this.populateManufactureDetails(node);
                if (node.productId == 0)
                {
                    configLog.AppendFormat("Unable to retrieve manufacturer info from device. Performing basic configuration.");
                }
            }
            if (node.productId != 0)
            {
                configLog.AppendFormat("Manufacturer Id is {0}. ", node.manufacturerId);
                configLog.AppendFormat("Product Id is {0}.{1}", node.productId, Environment.NewLine);
            }
                // The switch also runs when the product id stayed 0. No case matches product 0, so
                // only the generic steps below apply then.
                switch (node.manufacturerId)
                {
                    case 0x02:
                        switch (node.productId)
                        {
                            case 2:
                            case 3:
                                configLog.AppendFormat("Wake up interval set to 15 minutes");
                                // The seconds-based overload gets 900, the 15 minutes in the log
                                // line. Clearing setWakeUp also skips the controller association
                                // at the end.
                                this.setWakeUpInterval(node.deviceInfo, 900, this.controller.Id, null, QueuePriority.Primary);
                                setWakeUp = false;
                                break;
                        }
                        break;
                    case 0x90:
                        switch (node.productId)
                        {
                            case 0x01:
                                configLog.AppendLine("Configuring Lock (Kwikset)");
                                // Reads the node info again and stores its classes in the
                                // controller's store, carrying over the capability and security
                                // bits from the cached node.
                                IDeviceInfo devInfo = controller.RequestNodeInfo(node.nodeId);
                                devInfo.Capability = node.deviceInfo.Capability;
                                devInfo.Security = node.deviceInfo.Security;
                                devInfo.Reserved = node.deviceInfo.Reserved;
                                if (devInfo.SupportedCommandClasses != null)
                                {
                                    foreach (byte device in devInfo.SupportedCommandClasses)
                                    {
                                        this.controller.CommandClassesStore.Store(devInfo.Id, device);
                                    }
                                }
                                break;
                        }
                        break;
                    case 0x86:
                        switch (node.productId)
                        {
                            case 0x05:
                                configLog.AppendLine("Configuring Multi-Sensor (Aeon Labs)");
                                configLog.AppendLine("Auto-report sensor readings...");
                                // Binary 11100001 is 225. Every step in this switch writes with
                                // setConfigurationValueAndWaitForSend, which waits only for the
                                // send, then reads back with getConfigurationValue, and logs
                                // success only when the reported value equals what was written.
                                int configValue = BitHelper.getBitValueOfBinaryString("11100001");
                                this.setConfigurationValueAndWaitForSend(node.nodeId, 101, 4, configValue);
                                ConfigurationCommandResult result = this.getConfigurationValue(node.nodeId, 101);
                                if (result.success && result.paramIntValue == configValue)
                                {
                                    configLog.AppendLine(".... success! (Receiving Humidity, Luminosity and Temp)");
                                }
                                else
                                {
                                    configLog.AppendLine(".... Fail!");
                                }


                                break;
                            case 0x06:
                            case 0x12:
                            case 0x13:
                                configLog.AppendLine("Configuring Smart Energy Micro Switch (Aeon Labs)");
                                configLog.AppendLine("Auto-report status changes...");
                                this.setConfigurationValueAndWaitForSend(node.nodeId, 80, 1, 2);
                                ConfigurationCommandResult smartEnergyResult = this.getConfigurationValue(node.nodeId, 80);
                                if (smartEnergyResult.success && smartEnergyResult.paramIntValue == 2)
                                {
                                    configLog.AppendLine(".... success! (you can safely increase POLL TIME)");
                                }
                                else
                                {
                                    configLog.AppendLine(".... Fail!");
                                }
                                configLog.AppendLine("Enable reporting for energy changes...");
                                this.setConfigurationValueAndWaitForSend(node.nodeId, 90, 1, 1);
                                smartEnergyResult = this.getConfigurationValue(node.nodeId, 90);
                                if (smartEnergyResult.success && smartEnergyResult.paramIntValue == 1)
                                {
                                    configLog.AppendLine(".... success!");
                                }
                                else
                                {
                                    configLog.AppendLine(".... Fail!");
                                }
                                configLog.AppendLine("Set WATT trigger to 10...");
                                this.setConfigurationValueAndWaitForSend(node.nodeId, 91, 2, 10);
                                smartEnergyResult = this.getConfigurationValue(node.nodeId, 91);
                                if (smartEnergyResult.success && smartEnergyResult.paramIntValue == 10)
                                {
                                    configLog.AppendLine(".... success!");
                                }
                                else
                                {
                                    configLog.AppendLine(".... Fail! Unable to configure watt report trigger.");
                                }
                                // Binary 00001110 is 14.
                                int p = BitHelper.getBitValueOfBinaryString("00001110");
                                configLog.AppendLine("Set report types...");
                                this.setConfigurationValueAndWaitForSend(node.nodeId, 101, 4, p);
                                smartEnergyResult = this.getConfigurationValue(node.nodeId, 101);
                                if (smartEnergyResult.success && smartEnergyResult.paramIntValue == p)
                                {
                                    configLog.AppendLine(".... success!");
                                }
                                else
                                {
                                    configLog.AppendLine(".... Fail!");
                                }
                                configLog.AppendLine("Set report interval to 30 seconds...");
                                this.setConfigurationValueAndWaitForSend(node.nodeId, 111, 4, 30); //specified in seconds
                                smartEnergyResult = this.getConfigurationValue(node.nodeId, 111);
                                if (smartEnergyResult.success && smartEnergyResult.paramIntValue == 30)
                                {
                                    configLog.AppendLine(".... success!");
                                }
                                else
                                {
                                    configLog.AppendLine(".... Fail!");
                                }

                                break;
                            case 0x1d:
                                configLog.AppendLine("Configuring G2 Door/Windows Sensor (Aeon Labs)");
                                configLog.AppendLine("Setting wake up timer to 12 minutes...");
                                // Uses the minutes overload, so 12 becomes 720 seconds. setWakeUp
                                // stays true, so the association step still runs.
                                this.setWakeUpInterval(12, this.controller, node.deviceInfo);
                                break;
                            case 0x1b:
                                configLog.AppendLine("Configuring Micro Switch (Aeon Labs)");
                                configLog.AppendLine("Auto-report status changes...");

                                this.setConfigurationValueAndWaitForSend(node.nodeId, 80, 1, 2);
                                ConfigurationCommandResult microSwitchResult = this.getConfigurationValue(node.nodeId, 80);
                                if (microSwitchResult.success && microSwitchResult.paramIntValue == 2)
                                {
                                    configLog.AppendLine(".... success! (you can safely increase POLL TIME)");
                                }
                                else
                                {
                                    configLog.AppendLine(".... Fail!");
                                }
                                break;
                            case 0x64:
                                configLog.AppendLine("Configuring multi sensor 6 (Aeon Labs)");
                                configLog.AppendLine("Enable motion...");
                                this.setConfigurationValueAndWaitForSend(node.nodeId, 0x04, 1, 0x01);
                                ConfigurationCommandResult motionResult = this.getConfigurationValue(node.nodeId, 0x04);
                                if (motionResult.success && motionResult.paramIntValue == 1)
                                {
                                    configLog.AppendLine(".... success!");
                                } else
                                {
                                    configLog.AppendLine(".... Fail!");
                                }
                                break;
                            case 0x16:

                                configLog.AppendLine("Configuring Keyfob (Aeon Labs)");
                                configLog.AppendLine("Enable scene functionality...");
                                this.setConfigurationValueAndWaitForSend(node.nodeId, 0xFA, 1, 0x01);
                                // 0xFA and 250 are the same parameter number.
                                ConfigurationCommandResult keyfobResult = this.getConfigurationValue(node.nodeId, 250);
                                if (keyfobResult.success && keyfobResult.paramIntValue == 1)
                                {

                                    configLog.AppendLine(".... success!");
                                }
                                else
                                {
                                    configLog.AppendLine(".... Fail!");
                                }
                                break;
                        }
                        break;
                }

            // The type text comes from getDeviceType, and the check ignores case.
            if (node.deviceInfo.Type.ToLower().Contains("entry control"))
            {
                configLog.AppendLine("Auto-configuring Access Control event notifications...");
                using (EventWaitHandle ew = new EventWaitHandle(false, EventResetMode.ManualReset))
                {
                    CommandQueueItem q = new CommandQueueItem();
                    q.eventWaitHandle = ew;
                    // Enables notification type 0x06 with status 0xFF. Any command from the node
                    // within 20 s counts as success, because no trigger name is set.
                    this.sendNotificationSet(node.deviceInfo, 0x06, true, q, QueuePriority.Primary);
                    if (ew.WaitOne(20000))
                    {
                        configLog.AppendLine("Successfully subscribed to event notifications.");
                    }
                    else
                    {
                        configLog.AppendLine("Event notification configuration failed. Node did not respond or is asleep.");
                    }
                }
            }

            if (setWakeUp)
            {
                using (EventWaitHandle ew = new EventWaitHandle(false, EventResetMode.ManualReset))
                {
                    configLog.AppendLine("Associating device with main controller...");
                    // Sends a group 1 association, then an ASSOCIATION_GET whose report refreshes
                    // associatedNodeIds. The lower-case trigger still matches because names are
                    // compared ignoring case. The result is judged from that list after at most 10
                    // s.
                    this.sendAssociation(node.deviceInfo, this.controller.Id, 1); //group id=1
                    CommandQueueItem q = new CommandQueueItem();
                    q.waitTriggerCommandName = "association_report";
                    q.eventWaitHandle = ew;
                    this.requestAssociations(node.deviceInfo, 1, q, QueuePriority.Primary);
                    ew.WaitOne(10000);
                    if (node.associatedNodeIds.Contains(this.controller.Id))
                    {
                        configLog.AppendLine(".... Success!");
                    }
                    else
                    {
                        configLog.AppendLine(".... Fail!");
                    }
                }
            }
                return new CommandResult() { success = true, message = configLog.ToString() };            
            
            }

        

        /// <summary>
        /// Retrieves manufacturer information from a Z-Wave node.
        /// </summary>
        /// <param name="node">Node object to retrieve information from (if missing).</param>
        public void populateManufactureDetails(ZNode node)
        {
            // Waits up to 10 s for MANUFACTURER_SPECIFIC_REPORT, which stores the ids on the
            // cached ZNode. A timeout leaves them unchanged and is not reported to the caller.
            using (EventWaitHandle ew = new EventWaitHandle(false, EventResetMode.ManualReset))
            {
                CommandQueueItem q = new CommandQueueItem();
                q.eventWaitHandle = ew;
                q.waitTriggerCommandName = "MANUFACTURER_SPECIFIC_REPORT";
                sendManufacturerGet(node.deviceInfo, q);
                ew.WaitOne(10000);
            }
        }

        /// <summary>
        /// Asks the controller to update neighbours for every included node except itself, one node
        /// at a time, and reports progress as count/total percent. Example: the 3rd of 12 nodes
        /// reports 25. Errors on one node are logged and skipped. Returns false only when something
        /// outside the per-node step throws.
        /// </summary>
        public bool healNetwork(SELNERIO.ZWave.Common.IHealNetworkStatusUpdates callback)
        {
            try
            {
                if (callback != null)
                {
                    callback.statusUpdate("Starting heal process with " + controller.IncludedNodes.Count, 0);
                }
                int count = 0;
                int total = controller.IncludedNodes.Count;
                foreach (IDeviceInfo device in controller.IncludedNodes)
                {
                    count++;
                    if (callback != null)
                    {
                        callback.statusUpdate("Healing node " + device.Id, (int)(((double)count / (double)total) * 100.0));
                    }
                    try
                    {
                        if (device.Id != controller.Id)
                        {
                            this.controller.RequestNodeNeighborUpdate(device.Id);
                            Logger.writeLog("Node " + device.Id + " has been healed");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.writeLog("Unable to heal node " + device.Id, ex);
                    }

                }
                if (callback != null)
                {
                    callback.statusUpdate("Network heal complete.", 100);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error healNetwork", ex);
                return false;
            }
        }
    }
}
