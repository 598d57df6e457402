/*
 * Runs controller-side operations against the nodes of a Z-Wave network and answers application
 * commands that arrive from those nodes. The operations cover inclusion, exclusion, failed-node
 * handling, learn mode, controller reset and shift, wake-up intervals, switching and Basic
 * commands. Nearly every public action first reopens the controller's serial port when its
 * connection status is Failed, then calls the controller, and hands any exception to
 * mExceptionManager instead of throwing. The inclusion actions share one sequence: a virtual
 * pre-hook that can cancel, the controller request, protocol info copied onto the returned device,
 * its command classes recorded in the controller's store, a virtual post-hook, then the NodeAdded
 * event. ProcessApplicationCommandHandler shares the mBasicValue field with the Basic Set/Get
 * handling, and AddNodeGetRoleType leads into ZWavePlusSetup, which creates the lifeline
 * association and sets a wake-up interval on sleeping sensors.
 */
namespace Pridevex.ZWave.ZWaveHAL.Actions
{
    using System;
    using System.Text;
    using System.Threading;
    using System.Collections.Generic;
    using Pridevex.ZWave.Enums;
    using Pridevex.ZWave.Events;
    using Pridevex.ZWave.Actions;
    using Pridevex.ZWave.Devices;
    using Pridevex.ZWave.Exceptions;
    using Pridevex.ZWave.ZWaveXml.Generated;

    using COMMAND_CLASS_BASIC = Pridevex.ZWave.ZWaveXml.Generated.COMMAND_CLASS_BASIC;
    using COMMAND_CLASS_BATTERY = Pridevex.ZWave.ZWaveXml.Generated.COMMAND_CLASS_BATTERY;
    using COMMAND_CLASS_CENTRAL_SCENE = Pridevex.ZWave.ZWaveXml.Generated.COMMAND_CLASS_CENTRAL_SCENE;
    using COMMAND_CLASS_CONFIGURATION = Pridevex.ZWave.ZWaveXml.Generated.COMMAND_CLASS_CONFIGURATION;
    using COMMAND_CLASS_VERSION = Pridevex.ZWave.ZWaveXml.Generated.COMMAND_CLASS_VERSION;
    using COMMAND_CLASS_WAKE_UP = Pridevex.ZWave.ZWaveXml.Generated.COMMAND_CLASS_WAKE_UP;
    using COMMAND_CLASS_SWITCH_ALL = Pridevex.ZWave.ZWaveXml.Generated.COMMAND_CLASS_SWITCH_ALL;
    using COMMAND_CLASS_ASSOCIATION = Pridevex.ZWave.ZWaveXml.Generated.COMMAND_CLASS_ASSOCIATION;
    using COMMAND_CLASS_ZWAVEPLUS_INFO = Pridevex.ZWave.ZWaveXml.Generated.COMMAND_CLASS_ZWAVEPLUS_INFO;

    /// <summary>
    /// Actions executed on the nodes of the Z-Wave network
    /// </summary>
    public class NodesViewActions : ActionsHAL
    {
        #region internal class declaration

        /// <summary>
        /// Delegate called when a wake up notification is received
        /// </summary>
        public delegate void ExecuteQueueCommandDelegate(byte sourceNodeId, bool isWakeUpNoMoreInformationFrameNeeded);
        #endregion
        #region event delegates
        /// <summary>
        /// Event fired when an existent node is edited and all the changes are accepted.
        /// </summary>
        public event EventHandler ItemChanged;
        /// <summary>
        /// Event fired when a new node is added into the network and the UI list items must be refreshed.
        /// </summary>
        public event EventHandler<NodeEventArgs> NodeAdded;
        #endregion
        #region Members
        /// <summary>
        /// Handler for incoming Wake Up Notification frames; it stays null until a caller assigns
        /// the property, and while it is null those notifications are ignored.
        /// </summary>
        private ExecuteQueueCommandDelegate mExecuteQueueCommandCallback = null;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the callback to be executed when the controller receives
        /// a "Wake Up Notification" report Frame
        /// </summary>
        public ExecuteQueueCommandDelegate ExecuteQueueCommandCallback
        {
            get { return mExecuteQueueCommandCallback; }
            set 
            {
                // No validation is done, so assigning null is allowed and simply turns off
                // forwarding of wake-up notifications in ProcessApplicationCommandHandler.
                mExecuteQueueCommandCallback = value;
            }
        }
        #endregion
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="entryPoint">EntryPointHAL</param>
        public NodesViewActions(BaseEntryPointHAL entryPoint)
            : base(entryPoint)
        {

        }

        /// <summary>
        /// A new application command has been received by a device
        /// </summary>
        /// <param name="controller">The controller device on which you have registered the event handler</param>
        /// <param name="args">Argument sent by the event</param>
        public override void ProcessApplicationCommandHandler(IController controller, DeviceAppCommandHandlerEventArgs args)
        {
            // Replies built below use Undefined unless the incoming frame was substituted, in
            // which case they use Required, so each answer goes back in the same substitution mode
            // as its request.
            SubstituteModes substituteMode = SubstituteModes.Undefined;
            if (args.IsSubstituted)
            {
                substituteMode = SubstituteModes.Required;
            }
            // Dispatch goes first on the command class key and then on the command key; any class
            // or command not matched below is dropped without a reply.
            if (args.CommandClassKey == COMMAND_CLASS_WAKE_UP.ID)
            {
                if (args.CommandKey == COMMAND_CLASS_WAKE_UP.WAKE_UP_NOTIFICATION.ID)
                {
                    if (ExecuteQueueCommandCallback != null)
                    {
                        // A broadcast notification passes false and a singlecast one passes true
                        // as the isWakeUpNoMoreInformationFrameNeeded argument, so the callback
                        // can tell the two cases apart.
                        if (args.IsBroadcast)
                        {
                            ExecuteQueueCommandCallback(args.SourceNodeId, false);
                        }
                        else
                        {
                            ExecuteQueueCommandCallback(args.SourceNodeId, true);
                        }
                    }
                }
                else if (args.CommandKey == COMMAND_CLASS_WAKE_UP.WAKE_UP_INTERVAL_REPORT.ID)
                {
                    // Every Wake Up Interval Report is answered at once with Wake Up No More
                    // Information to the reporting node, always with NotRequired substitution,
                    // whatever the mode of the incoming frame.
                    this.SendCommand(controller, args.SourceNodeId, new COMMAND_CLASS_WAKE_UP.WAKE_UP_NO_MORE_INFORMATION(), SubstituteModes.NotRequired);
                }
            }
            else if (args.CommandClassKey == COMMAND_CLASS_BASIC.ID)
            {
                if (args.CommandKey == COMMAND_CLASS_BASIC.BASIC_SET.ID)
                {
                    // An empty payload leaves the stored value unchanged; otherwise only the first
                    // byte is kept, and a later Basic Get returns it, e.g. Set 0xFF followed by
                    // Get yields a report with value 0xFF.
                    if (args.CommandBuffer.Length > 0)
                    {
                        mBasicValue = args.CommandBuffer[0];
                    }
                }
                else if (args.CommandKey == COMMAND_CLASS_BASIC.BASIC_GET.ID)
                {
                    // The report carries the last value stored by a Basic Set; before any Set
                    // arrives, mBasicValue holds the byte default of 0.
                    COMMAND_CLASS_BASIC.BASIC_REPORT report = new COMMAND_CLASS_BASIC.BASIC_REPORT();
                    report.value = mBasicValue;
                    this.SendCommand(controller, args.SourceNodeId, report, substituteMode);
                }
            }
            else if (args.CommandClassKey == COMMAND_CLASS_CONTROLLER_REPLICATION.ID)
            {
                // Replication frames are handled asynchronously through BeginInvoke so this
                // handler returns immediately; the delegate itself is passed as state so
                // SendReplicationReceiveCompleteCallback can call EndInvoke on it.
                SendReplicationReceiveCompleteDelegate del = new SendReplicationReceiveCompleteDelegate(this.SendReplicationReceiveComplete);
                del.BeginInvoke(controller, this.SendReplicationReceiveCompleteCallback, del);
            }
            else if (args.CommandClassKey == COMMAND_CLASS_VERSION.ID)
            {
                if (args.CommandKey == COMMAND_CLASS_VERSION.VERSION_GET.ID)
                {
                    COMMAND_CLASS_VERSION.VERSION_REPORT report = new COMMAND_CLASS_VERSION.VERSION_REPORT();
                    // The report is filled entirely from controller.Version; the library type is
                    // narrowed to a byte for the frame field.
                    report.zWaveLibraryType = (byte)controller.Version.Library;
                    report.zWaveProtocolVersion = controller.Version.ZWaveProtocolVersion;
                    report.zWaveProtocolSubVersion = controller.Version.ZWaveProtocolSubVersion;
                    report.applicationVersion = controller.Version.ZWaveApplicationVersion;
                    report.applicationSubVersion = controller.Version.ZWaveApplicationSubVersion;
                    SendCommand(controller, args.SourceNodeId, report, substituteMode);
                    // The early return keeps the Version Command Class Get check below from being
                    // evaluated for this frame.
                    return;
                }

                if (args.CommandKey == COMMAND_CLASS_VERSION.VERSION_COMMAND_CLASS_GET.ID)
                {
                    // A request without a payload byte gets no report at all.
                    if (args.CommandBuffer.Length > 0)
                    {
                        byte requestedCommandClass = args.CommandBuffer[0];
                        COMMAND_CLASS_VERSION.VERSION_COMMAND_CLASS_REPORT report = new COMMAND_CLASS_VERSION.VERSION_COMMAND_CLASS_REPORT();
                        report.requestedCommandClass = requestedCommandClass;
                        // Any command class found in the controller's store for its own id is
                        // reported as version 1; an unsupported class leaves commandClassVersion
                        // at whatever the new report holds by default.
                        if (controller.CommandClassesStore.IsSupported(controller.Id, requestedCommandClass))
                        {
                            report.commandClassVersion = 1;
                        }
                        SendCommand(controller, args.SourceNodeId, report, substituteMode);
                    }
                }
            }
        }
        /// <summary>
        /// Completes the asynchronous replication call started in ProcessApplicationCommandHandler,
        /// recovering the delegate from AsyncState.
        /// </summary>
        private void SendReplicationReceiveCompleteCallback(IAsyncResult asyncResult)
        {
            SendReplicationReceiveCompleteDelegate del = (SendReplicationReceiveCompleteDelegate)asyncResult.AsyncState;

            try
            {
                // Only RequestTimeoutException is caught; any other exception from
                // SendReplicationReceiveComplete is rethrown by EndInvoke out of this callback.
                del.EndInvoke(asyncResult);
            }
            catch (RequestTimeoutException)
            {
            }
        }
        /// <summary>
        /// Shift controller action
        /// </summary>
        /// <param name="controller">Z-Wave controller</param>
        /// <returns>Shifted controller device information</returns>
        public IDeviceInfo ShiftControllerAction(IController controller)
        {
            // Stays null when the pre-hook cancels, when the controller returns no device, or when
            // an exception is registered; the caller receives null in each case.
            IDeviceInfo nodeAdded = null;
            try
            {
                // The port stored in controller.SerialPort is reopened only when the status is
                // Failed; any other status is used as it is. The same guard opens most actions
                // below.
                if (controller.ConnectionStatus == ConnectionStatuses.Failed)
                {
                    controller.Open(controller.SerialPort);
                }

                // A derived class can veto the operation by returning false; the return happens
                // before any controller request, so nothing is logged or stopped.
                if (!this.AddNodeCustomActionBefore(controller))
                {
                    return null;
                }

                mLogManager.LogMessage("Shift Controller started...");
                // Node ids present before the change are captured so AddNodeCustomActionAfter can
                // compare them with the network afterwards.
                List<byte> previouslyIncludedNodeIds = controller.GetNodeIds();
                // ControllerChange is called in Stop mode, and whatever device it returns is
                // handled as the newly added node.
                nodeAdded = controller.ControllerChange(ControllerChangeMode.Stop);
                controller.StopRequest((byte)CommandTypes.CmdZWaveCreateNewPrimary);
                if (nodeAdded != null)
                {
                    // Only Capability, Security and Reserved are copied from the protocol info;
                    // Basic, Generic, Specific and the class list stay as the controller request
                    // returned them.
                    IDeviceInfo nodeInfo = controller.GetProtocolInfo(nodeAdded.Id, false);
                    nodeAdded.Capability = nodeInfo.Capability;
                    nodeAdded.Security = nodeInfo.Security;
                    nodeAdded.Reserved = nodeInfo.Reserved;
                    if (nodeAdded.SupportedCommandClasses != null)
                    {
                        // Each class is recorded under the new node id so later IsSupported
                        // checks, such as the Z-Wave Plus Info and Switch All lookups, find it.
                        foreach (byte cmdClassKey in nodeAdded.SupportedCommandClasses)
                        {
                            controller.CommandClassesStore.Store(nodeAdded.Id, cmdClassKey);
                        }
                    }
                    // The controller change request is stopped in both branches, after the node
                    // data has been stored here.
                    controller.StopRequest((byte)CommandTypes.CmdZWaveControllerChange);
                    // The post-hook's boolean result is ignored.
                    AddNodeCustomActionAfter(nodeAdded, previouslyIncludedNodeIds);
                    if (NodeAdded != null)
                    {
                        // Raised only for a non-null result; handlers run synchronously before the
                        // method returns.
                        NodeAdded(this, new NodeEventArgs(nodeAdded));
                    }
                }
                else
                {
                    controller.StopRequest((byte)CommandTypes.CmdZWaveControllerChange);
                }
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
            return nodeAdded;
        }

        /// <summary>
        /// Reset controller action
        /// </summary>
        /// <param name="controller">Z-Wave controller</param>
        public void ResetControllerAction(IController controller)
        {
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Failed)
                {
                    controller.Open(controller.SerialPort);
                }
                // After the controller is set to default, the local command class and role type
                // stores are cleared so records for old node ids do not outlive the reset; an
                // exception at any step skips the steps after it.
                controller.SetDefault();
                controller.CommandClassesStore.ClearEEPROMData();
                controller.RoleTypesStore.ClearEEPROMData();
                mEntryPointHAL.CustomReset();
                // The controller's version is queried again as the final reset step.
                controller.GetVersion();
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
        }

        /// <summary>
        /// Request network update action
        /// </summary>
        /// <param name="controller">Z-Wave controller</param>
        public void RequestNetworkUpdateAction(IController controller)
        {
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Failed)
                {
                    controller.Open(controller.SerialPort);
                }
                // Any failure is only registered with mExceptionManager; the caller gets no
                // result.
                controller.RequestNetworkUpdate();
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
        }

        /// <summary>
        /// Set learn mode custom action that will be executed before the mode is set to the controller
        /// </summary>
        /// <param name="lmode"></param>
        protected virtual void SetLearnModeCustomActionBefore(LearnMode lmode, byte nodeId)
        {
        }

        /// <summary>
        /// Set learn mode custom action that will be executed after the mode is set on the controller
        /// </summary>
        /// <param name="lmode"></param>
        protected virtual void SetLearnModeCustomActionAfter(LearnMode lmode, byte newNodeId)
        {
        }

        //NodeId reused in learnmode
        byte newId;

        /// <summary>
        /// Set Learn Mode action
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public LearnMode SetLearnModeAction(IController controller)
        {
            // Defaults to Disable, which is returned when anything throws before SetLearnMode
            // completes; the Before hook also receives this Disable value together with the
            // controller's current Id.
            LearnMode lmode = LearnMode.Disable;
            try
            {
                SetLearnModeCustomActionBefore(lmode, controller.Id);
                // Cleared so an id from an earlier run is not reused; if no status event fires
                // during SetLearnMode, the After hook receives 0.
                newId = 0;
                // Subscribed before SetLearnMode so a status event raised during that call can
                // record the new node id in newId.
                controller.LearnModeStatusChanged += new LearnModeStatusChangedEventHandler(controller_LearnModeStatusChanged);
                if (controller.ConnectionStatus == ConnectionStatuses.Failed)
                {
                    controller.Open(controller.SerialPort);
                }
                // SetLearnMode(true) enables learn mode, and its result is both handed to the
                // After hook and returned.
                lmode = controller.SetLearnMode(true);
                SetLearnModeCustomActionAfter(lmode, newId);                
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
            finally
            {
                // Removing a fresh delegate instance works because delegates compare by target and
                // method; this runs in finally, and if the subscription never happened the removal
                // has no effect.
                controller.LearnModeStatusChanged -= new LearnModeStatusChangedEventHandler(controller_LearnModeStatusChanged);
            }
            return lmode;
        }

        /// <summary>
        /// Keeps only the source node id from the latest event, so several events in one run
        /// overwrite each other.
        /// </summary>
        void controller_LearnModeStatusChanged(LearnModeStatusChangedEventArgs args)
        {
            newId = args.SourceNodeId;
        }

        /// <summary>
        /// Add Node to the network, using network wide inclusion.
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public IDeviceInfo NetworkWideInclusionAction(IController controller)
        {
            IDeviceInfo nodeAdded = null;
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Failed)
                {
                    controller.Open(controller.SerialPort);
                }
                if (!this.AddNodeCustomActionBefore(controller))
                {
                    return null;
                }

                List<byte> previouslyIncludedNodeIds = controller.GetNodeIds();

                nodeAdded = controller.AddNodeToNetworkWide();

                // A returned device whose Id is 0 is treated here the same as no device.
                if (nodeAdded != null && nodeAdded.Id != 0)
                {
                    IDeviceInfo nodeInfo = controller.GetProtocolInfo(nodeAdded.Id, false);
                    nodeAdded.Capability = nodeInfo.Capability;
                    nodeAdded.Security = nodeInfo.Security;
                    nodeAdded.Reserved = nodeInfo.Reserved;
                    if (nodeAdded.SupportedCommandClasses != null)
                    {
                        foreach (byte cmdClassKey in nodeAdded.SupportedCommandClasses)
                        {
                            controller.CommandClassesStore.Store(nodeAdded.Id, cmdClassKey);
                        }
                    }
                    // The add procedure is finished in both branches; on success this happens
                    // after the classes are stored but before the post-hook and the role type
                    // query.
                    controller.NodeAddedProtocolDone();
                    AddNodeCustomActionAfter(nodeAdded, previouslyIncludedNodeIds);
                    // Runs after the controller's add procedure has finished, since it may send
                    // Z-Wave Plus Info Get, association and wake-up frames to the new node.
                    AddNodeGetRoleType(controller, nodeAdded);
                    if (NodeAdded != null)
                    {
                        NodeAdded(this, new NodeEventArgs(nodeAdded));
                    }
                }
                else
                {
                    controller.NodeAddedProtocolDone();
                }
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
            return nodeAdded;
        }

        /// <summary>
        /// Creates a new primary device.
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        public IDeviceInfo CreateNewPrimaryAction(IController controller)
        {
            IDeviceInfo nodeAdded = null;
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Failed)
                {
                    controller.Open(controller.SerialPort);
                }
                if (!this.AddNodeCustomActionBefore(controller))
                {
                    return null;
                }

                mLogManager.LogMessage("Create New Primary started...");

                // Create New Primary runs in Stop mode; no list of earlier node ids is taken, so
                // the post-hook below gets null and overrides must handle that.
                nodeAdded = controller.CreateNewPrimaryCtrl(CreateNewPrimaryControllerMode.Stop);
                // StopRequest for Create New Primary is issued once right after the call and again
                // in each branch below.
                controller.StopRequest((byte)CommandTypes.CmdZWaveCreateNewPrimary);
                if (nodeAdded != null)
                {
                    IDeviceInfo nodeInfo = controller.GetProtocolInfo(nodeAdded.Id, false);
                    nodeAdded.Capability = nodeInfo.Capability;
                    nodeAdded.Security = nodeInfo.Security;
                    nodeAdded.Reserved = nodeInfo.Reserved;
                    if (nodeAdded.SupportedCommandClasses != null)
                    {
                        foreach (byte cmdClassKey in nodeAdded.SupportedCommandClasses)
                        {
                            controller.CommandClassesStore.Store(nodeAdded.Id, cmdClassKey);
                        }
                    }
                    controller.StopRequest((byte)CommandTypes.CmdZWaveCreateNewPrimary);
                    // Passes null for the earlier node list, unlike the inclusion actions that
                    // snapshot it.
                    AddNodeCustomActionAfter(nodeAdded, null);
                    if (NodeAdded != null)
                    {
                        NodeAdded(this, new NodeEventArgs(nodeAdded));
                    }
                }
                else
                {

                    controller.StopRequest((byte)CommandTypes.CmdZWaveCreateNewPrimary);
                }


            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
            return nodeAdded;
        }

        /// <summary>
        /// Add a node to the network
        /// </summary>
        /// <param name="controller">Z-Wave controller</param>
        public IDeviceInfo AddNodeAction(IController controller)
        {
            IDeviceInfo nodeAdded = null;
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Failed)
                {
                    controller.Open(controller.SerialPort);
                }
                if (!this.AddNodeCustomActionBefore(controller))
                {
                    return null;
                }

                mLogManager.LogMessage("Add Node to network started...");

                List<byte> previouslyIncludedNodeIds = controller.GetNodeIds();

                // Returns null when no node was added; unlike NetworkWideInclusionAction, an Id of
                // 0 is not filtered out here.
                nodeAdded = controller.AddNodeToNetwork();

                if (nodeAdded != null)
                {
                    IDeviceInfo nodeInfo = controller.GetProtocolInfo(nodeAdded.Id, false);
                    nodeAdded.Capability = nodeInfo.Capability;
                    nodeAdded.Security = nodeInfo.Security;
                    nodeAdded.Reserved = nodeInfo.Reserved;
                    if (nodeAdded.SupportedCommandClasses != null)
                    {
                        foreach (byte cmdClassKey in nodeAdded.SupportedCommandClasses)
                        {
                            controller.CommandClassesStore.Store(nodeAdded.Id, cmdClassKey);
                        }
                    }
                    // Finishes the add procedure before the post-hook and before role type queries
                    // reach the new node.
                    controller.NodeAddedProtocolDone();
                    AddNodeCustomActionAfter(nodeAdded, previouslyIncludedNodeIds);
                    AddNodeGetRoleType(controller, nodeAdded);
                    if (NodeAdded != null)
                    {
                        NodeAdded(this, new NodeEventArgs(nodeAdded));
                    }
                }
                else
                {
                    controller.NodeAddedProtocolDone();
                }
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
            return nodeAdded;
        }

        /// <summary>
        /// Add node get the Z-Wave+ RoleType.
        /// </summary>
        /// <param name="node"></param>
        public void AddNodeGetRoleType(IController controller, IDeviceInfo node)
        {
            // This line is ok, Listening devices and reserved values must be ignored.
            node.RoleType = RoleTypes.RoleTypeUnknown;

            // With no store, RoleType stays RoleTypeUnknown and nothing is sent.
            if (controller.CommandClassesStore != null)
            {
                // Only nodes whose recorded classes include Z-Wave Plus Info are queried, so a
                // caller must store the node's classes first, as the add actions do.
                if (controller.CommandClassesStore.IsSupported(node.Id, COMMAND_CLASS_ZWAVEPLUS_INFO.ID))
                {
                    // Sends Z-Wave Plus Info Get to the node and waits for a matching Report,
                    // routed with auto route, explore and acknowledgement.
                    Operations.RequestDataOperation operation = new Operations.RequestDataOperation(
                        mLogManager,
                        node.Id,
                        new COMMAND_CLASS_ZWAVEPLUS_INFO.ZWAVEPLUS_INFO_GET(),
                        TransmitOptions.AutoRoute | TransmitOptions.Explore | TransmitOptions.ACK,
                        new COMMAND_CLASS_ZWAVEPLUS_INFO.ZWAVEPLUS_INFO_REPORT()
                        );
                    // The operation waits at most 10000 ms, that is 10 seconds, for the report.
                    operation.TimeoutMs = 10000;
                    ActionResult result = mEntryPointHAL.Execute(operation);
                    // A failed state, null data or fewer than 5 response bytes leaves RoleType
                    // unknown and skips ZWavePlusSetup; the length check keeps index 3 in range.
                    if ((result.State == ActionStates.OK) && (result.ResponseData != null) && (result.ResponseData.Length >= 5))
                    {
                        // The byte at index 3 is cast straight to RoleTypes and also recorded in
                        // RoleTypesStore under the node id.
                        node.RoleType = (RoleTypes)result.ResponseData[3];
                        controller.RoleTypesStore.Store(node.Id, result.ResponseData[3]);

                        // We want to perform common setup
                        ZWavePlusSetup(controller, node);
                    }
                }
            }
        }

        /// <summary>
        /// Given in minutes; SetWakeUpInterval multiplies by 60, so 5 becomes 300 seconds.
        /// </summary>
        int ZWAVEPLUS_WAKE_UP_INTERVAL = 5; // in minutes
        /// <summary>
        /// Common setup of Z-Wave+ device
        /// </summary>
        /// <param name="node"></param>
        public void ZWavePlusSetup(IController controller, IDeviceInfo node)
        {
            // An unknown role type does nothing; AddNodeGetRoleType only calls this after reading
            // a role, but a direct caller might pass a node still set to unknown.
            if (node.RoleType != RoleTypes.RoleTypeUnknown)
            {
                // Setup management group
                AssociativeGroup grp = new AssociativeGroup(null);
                // The association actually sent uses group 1 with the controller id as its only
                // destination, and a return route is assigned.
                grp.DeviceIds.Add(controller.Id);
                grp.GroupId = 1;
                CreateAssociation(controller, node, grp.GroupId, new byte[] { controller.Id }, true);

                // Only sleeping reporting sensors get a wake-up interval, which is fixed at
                // ZWAVEPLUS_WAKE_UP_INTERVAL minutes.
                if (node.RoleType == RoleTypes.RoleTypeSleepingReportingSensor)
                {
                    SetWakeUpInterval(ZWAVEPLUS_WAKE_UP_INTERVAL, controller, node);
                }
            }
        }

        private void CreateAssociation(IController controller, IDeviceInfo selectedDevice, byte groupId, byte[] destDevices, bool assignReturnRoute)
        {
            // Return routes change only when requested and only for routing slaves: existing
            // routes are deleted first, then one route is assigned per destination, e.g.
            // destinations {1} yield one AssignReturnRoute(node, 1).
            if (assignReturnRoute && (selectedDevice.Basic == COMMAND_CLASS_BASIC.BASIC_TYPE_ROUTING_SLAVE))
            {
                controller.DeleteReturnRoute(selectedDevice.Id);
                foreach (byte destDevice in destDevices)
                {
                    controller.AssignReturnRoute(selectedDevice.Id, destDevice);
                }
            }

            // The association frame is built from the group id and a new list copied from
            // destDevices; the result of SendCommand is not checked.
            COMMAND_CLASS_ASSOCIATION.ASSOCIATION_SET setAssociation = new COMMAND_CLASS_ASSOCIATION.ASSOCIATION_SET();
            setAssociation.groupingIdentifier = groupId;
            setAssociation.nodeId = new List<byte>(destDevices);
            SendCommand(controller, selectedDevice.Id, setAssociation, SubstituteModes.Undefined);
        }

        /// <summary>
        /// Called before initiating an inclusion of a new device in the Z-Wave network.
        /// </summary>
        /// <param name="controller"></param>
        /// <returns></returns>
        protected virtual bool AddNodeCustomActionBefore(IController controller)
        {
            // The default always allows the operation; an override returning false stops the add,
            // network-wide, create-primary, shift and replace actions before any controller
            // request.
            return true;
        }

        /// <summary>
        /// Called after a successful inclusion of a new device in the Z-Wave network.
        /// </summary>
        protected virtual bool AddNodeCustomActionAfter(IDeviceInfo node, List<byte> includedNodes)
        {
            // The default returns false, and every caller ignores the returned value.
            return false;
        }

        /// <summary>
        /// Remove node action, removes a node from the network - be aware that this is a critical command
        /// </summary>
        /// <param name="controller">Z-Wave controller</param>
        public byte RemoveNodeAction(IController controller)
        {
            // The method returns the removed device's id, or 0 when removal failed or threw.
            IDeviceInfo nodeRemoved = null;
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Failed)
                {
                    controller.Open(controller.SerialPort);
                }
                // Returns the removed device, or null when nothing was removed.
                nodeRemoved = controller.RemoveNodeFromNetwork();
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
            // Logging sits outside the try, so a failure message is logged even after an exception
            // was registered.
            if (nodeRemoved != null)
            {
                mLogManager.LogMessage("Node removed from the network...");
                return nodeRemoved.Id;
            }
            mLogManager.LogMessage("Remove Node from the network failed...");
            return 0;
        }

        /// <summary>
        /// Node Info action
        /// </summary>
        /// <param name="controller">Z-Wave controller</param>
        /// <param name="nodeId">id of the requested node</param>
        /// <param name="device">device information to update</param>
        public IDeviceInfo NodeInfoAction(IController controller, byte nodeId, IDeviceInfo device)
        {
            //Handle result with node information
            IDeviceInfo requestedNode = null;

            //Try to request the node information
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Failed)
                {
                    controller.Open(controller.SerialPort);
                }
                // Asks the node for fresh node information; null means the request failed or
                // threw.
                requestedNode = controller.RequestNodeInfo(nodeId);
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }

            //If request was successful then process the received node information data
            if (requestedNode != null)
            {
                //Check if list of supported commands are found
                if (requestedNode.SupportedCommandClasses != null)
                {
                    // The passed device is updated only when the response includes supported
                    // classes; otherwise it is returned unchanged, even though the success message
                    // is still logged.
                    device.Basic = requestedNode.Basic;
                    device.Generic = requestedNode.Generic;
                    device.Specific = requestedNode.Specific;
                    foreach (byte cmdClassKey in requestedNode.SupportedCommandClasses)
                    {
                        // Classes are stored under the id from the response rather than the nodeId
                        // argument.
                        controller.CommandClassesStore.Store(requestedNode.Id, cmdClassKey);
                    }

                    // The device takes the same array object that the response holds.
                    device.SupportedCommandClasses = requestedNode.SupportedCommandClasses;
                    //check if device supports Security, if so query the options

                    if (Array.IndexOf(device.SupportedCommandClasses, COMMAND_CLASS_SECURITY.ID) > -1)
                    {
                        // The hook runs only when COMMAND_CLASS_SECURITY appears in the class
                        // list; the base hook does nothing.
                        NodeInfoCustomAction(controller, device);
                    }

                    //Register node changes
                    if (ItemChanged != null)
                    {
                        // The sender passed to ItemChanged is the device, not this actions object.
                        ItemChanged(device, EventArgs.Empty);
                    }
                }
                mLogManager.LogMessage("Request Node information from the network...");
            }
            else
            {
                mLogManager.LogMessage("Request Node information from the network failed...");
            }

            // The passed device is returned in every case, so callers cannot tell success from the
            // return value alone.
            return device;
        }

        /// <summary>
        /// Node Info Custom Action
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="device"></param>
        protected virtual void NodeInfoCustomAction(IController controller, IDeviceInfo device)
        {
        }

        /// <summary>
        /// Command used to set the wake up interval of a node
        /// </summary>
        /// <param name="wakeUpInterval">The wake up interval to be set</param>
        /// <param name="controller">The controller which will send the command</param>
        /// <param name="device">The destination node</param>
        private void SetWakeUpInterval(int wakeUpInterval, IController controller, IDeviceInfo device)
        {

            // Converts minutes to seconds, e.g. 5 becomes 300.
            wakeUpInterval *= 60;
            // The seconds are split into three bytes, most significant first: 300 is 0x00012C,
            // giving 0x00, 0x01 and 0x2C. The masks keep only the low 24 bits, so each value fits
            // a byte for Convert.ToByte.
            UInt32 result0 = (UInt32)(((wakeUpInterval >> 16) & 0xFF));
            UInt32 result1 = (UInt32)(((wakeUpInterval >> 8) & 0xFF));
            UInt32 result2 = (UInt32)(((wakeUpInterval) & 0xFF));

            Byte whole0 = Convert.ToByte(result0);
            Byte whole1 = Convert.ToByte(result1);
            Byte whole2 = Convert.ToByte(result2);

            COMMAND_CLASS_WAKE_UP.WAKE_UP_INTERVAL_SET wakeUpInterval_set = new COMMAND_CLASS_WAKE_UP.WAKE_UP_INTERVAL_SET();
            // The controller's id is placed in the frame's nodeid field, naming the controller as
            // the node to notify on wake-up.
            wakeUpInterval_set.nodeid = controller.Id;
            wakeUpInterval_set.seconds = new byte[] { whole0, whole1, whole2 };
            // The send result is not checked.
            SendCommand(controller, device.Id, wakeUpInterval_set, SubstituteModes.Undefined);

        }

        /// <summary>
        /// Action to set wake up interval for a node - a queued message is return, since this message needs to be queued
        /// </summary>
        /// <param name="controller">The controller which will send the command</param>
        /// <param name="selectedDevice">The destination node</param>
        /// <param name="msgSetWakeUpInterval">Wainting queued message information</param>
        /// <param name="wakeUpInterval">The wake up interval to be set</param>
        /// <returns>A queued message</returns>
        public QueueAction SetWakeUpIntervalAction(IController controller, IDeviceInfo selectedDevice, string msgSetWakeUpInterval, int wakeUpInterval)
        {
            // Stays null for listening devices, where nothing is sent, when the command is sent
            // immediately, and when an exception is registered; only the queued path returns an
            // object.
            QueueAction result = null;
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Failed)
                {
                    controller.Open(controller.SerialPort);
                }
                // Listening devices are skipped entirely.
                if (!selectedDevice.IsListening)
                {
                    if (!selectedDevice.IsCommandQueueOverrided)
                    {
                        // The arguments array must match SetWakeUpIntervalDelegate in order and
                        // type; the interval passed stays in minutes, since SetWakeUpInterval
                        // multiplies it by 60 when run.
                        result = new QueueAction(new SetWakeUpIntervalDelegate(this.SetWakeUpInterval),
                            new object[] { wakeUpInterval, controller, selectedDevice }, msgSetWakeUpInterval, true, (byte)CommandTypes.CmdZWaveSendData, 
                            "Set Wake Up Interval", 0);
                    }
                    else
                    {
                        // With the queue overridden, the frame is sent now and no QueueAction is
                        // returned.
                        SetWakeUpInterval(wakeUpInterval, controller, selectedDevice);
                    }
                }
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
            return result;
        }

        /// <summary>
        /// Delegate used for set wake up interval queued message only
        /// </summary>
        /// <param name="wakeUpInterval">Wake up interval to be set</param>
        /// <param name="controller">The controller which will send the command</param>
        /// <param name="device">The destination node</param>
        private delegate void SetWakeUpIntervalDelegate(int wakeUpInterval, IController controller, IDeviceInfo device);

        /// <summary>
        /// NOP action
        /// </summary>
        /// <param name="controller">Z-Wave controller</param>
        /// <param name="nodeId">destination node id</param>
        /// <param name="msgErrNopSendFail">no operation fail message</param>
        public void NopAction(IController controller, byte nodeId, string msgErrNopSendFail)
        {
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Failed)
                {
                    controller.Open(controller.SerialPort);
                }
                // Sends a single zero byte as the raw command; the send result is not checked.
                byte[] cmdData = new byte[1];
                cmdData[0] = 0x00;
                SendCommand(controller, nodeId, cmdData, SubstituteModes.Undefined);
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
        }

        /// <summary>
        /// Abort current command execution
        /// </summary>
        /// <param name="device">Z-Wave device</param>
        /// <param name="commandType">command type</param>
        /// <returns></returns>
        public virtual bool AbortAction(IController device, byte commandType)
        {
            // Unlike the other actions there is no try/catch, so exceptions from Open or
            // StopRequest reach the caller; when no exception occurs, the method returns true.
            if (device.ConnectionStatus == ConnectionStatuses.Failed)
            {
                device.Open(device.SerialPort);
            }
            device.StopRequest(commandType);
            return true;
        }

        /// <summary>
        /// Check if the selected node is failed.
        /// </summary>
        /// <param name="controller">Z-Wave controller</param>
        /// <param name="nodeId">node id to check</param>
        public bool IsFailedNodeAction(IController controller, byte nodeId)
        {
            // An exception leaves isFail false, so the method then logs the node as running and
            // returns false.
            bool isFail = false;
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Failed)
                {
                    controller.Open(controller.SerialPort);
                }
                isFail = controller.IsFailedNode(nodeId);
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
            if (isFail)
            {
                mLogManager.LogMessage("Selected Node is Failed...");
            }
            else
            {
                mLogManager.LogMessage("Selected Node is normally running...");
            }
            return isFail;
        }

        /// <summary>
        /// Replace a failed node.
        /// </summary>
        /// <param name="controller">Z-Wave controller</param>
        /// <param name="nodeId">node id to replace</param>
        /// <returns></returns>
        public IDeviceInfo ReplaceFailedNodeAction(IController controller, byte nodeId)
        {
            IDeviceInfo result = null;
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Failed)
                {
                    controller.Open(controller.SerialPort);
                }
                if (!this.AddNodeCustomActionBefore(controller))
                {
                    return null;
                }
                result = controller.ReplaceFailedNode(nodeId);
                // Pauses 100 ms before querying the replaced node.
                Thread.Sleep(100);//Give the device a chance to send nodeInfoFrame.
                if (result != null)
                {
                    // Copies more protocol fields than the add actions do, including IsSlaveApi,
                    // Basic, Generic and Specific.
                    IDeviceInfo nodeInfo = controller.GetProtocolInfo(result.Id, false);//For includeNonListening to be true
                    // The node info response is used only for its class list; when it is null,
                    // result keeps the classes returned by ReplaceFailedNode.
                    IDeviceInfo requestedNode = controller.RequestNodeInfo(result.Id);
                    result.Capability = nodeInfo.Capability;
                    result.Security = nodeInfo.Security;
                    result.Reserved = nodeInfo.Reserved;
                    result.IsSlaveApi = nodeInfo.IsSlaveApi;
                    result.Basic = nodeInfo.Basic;
                    result.Generic = nodeInfo.Generic;
                    result.Specific = nodeInfo.Specific;
                    if (requestedNode != null)
                    {
                        result.SupportedCommandClasses = requestedNode.SupportedCommandClasses;
                    }
                    if (result.SupportedCommandClasses != null)
                    {
                        foreach (byte cmdClassKey in result.SupportedCommandClasses)
                        {
                            controller.CommandClassesStore.Store(result.Id, cmdClassKey);
                        }
                    }
                    // No earlier node list is passed, and unlike the add actions no
                    // NodeAddedProtocolDone call is made.
                    AddNodeCustomActionAfter(result, null);
                    AddNodeGetRoleType(controller, result);
                    if (NodeAdded != null)
                    {
                        NodeAdded(this, new NodeEventArgs(result));
                    }
                }
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
            // Logging sits outside the try, so if an exception occurs after ReplaceFailedNode
            // returned a device, the success message is still logged.
            if (result != null)
            {
                mLogManager.LogMessage("Failed Node removed from the network...");
            }
            else
            {
                mLogManager.LogMessage("Remove Failed Node from the network failed...");
            }
            return result;
        }

        /// <summary>
        /// Remove a failed node.
        /// </summary>
        /// <param name="controller">Z-Wave controller</param>
        /// <param name="nodeId">node id to remove</param>
        public bool RemoveFailedNodeAction(IController controller, byte nodeId)
        {
            bool isRemoved = false;
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Failed)
                {
                    controller.Open(controller.SerialPort);
                }
                // Only FailedNodeStatus.Removed counts as success; every other status returns
                // false.
                FailedNodeStatus result = controller.RemoveFailedNodeID(nodeId);
                if (result == FailedNodeStatus.Removed)
                {
                    isRemoved = true;
                }
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
            if (isRemoved)
            {
                mLogManager.LogMessage("Failed Node removed from the network...");
            }
            else
            {
                mLogManager.LogMessage("Remove Failed Node from the network failed...");
            }
            return isRemoved;
        }

        #region SetSucNonId and internals
        /// <summary>
        /// Sets the SUC/SIS property in a device and resets() the device
        /// </summary>
        public void SetSucNodeId(IController controller, IDeviceInfo device, byte capability)
        {
            if (device != null)
            {
                // Only static controllers and plain controllers are accepted; any other basic type
                // is just logged.
                if ((device.Basic == COMMAND_CLASS_BASIC.BASIC_TYPE_CONTROLLER_STATIC) ||
                    (device.Basic == COMMAND_CLASS_BASIC.BASIC_TYPE_CONTROLLER))
                {
                    // This initial value is what gets logged if Open or SetSUCNodeID throws.
                    SetSucReturnValue returnValue = SetSucReturnValue.SetSuccessOperationDoneStaticUpdateNotSupported;//Non-SUC returns false
                    try
                    {
                        if (controller.ConnectionStatus == ConnectionStatuses.Failed)
                        {
                            controller.Open(controller.SerialPort);
                        }
                        // The SUC request is sent with auto route, explore and acknowledgement,
                        // passing the caller's capability byte.
                        returnValue = controller.SetSUCNodeID(device.Id, true, TransmitOptions.AutoRoute | TransmitOptions.Explore | TransmitOptions.ACK, capability);

                    }
                    catch (Exception ex)
                    {
                        mExceptionManager.RegisterException(ex);
                    }
                    // The return value is logged whether the operation succeeded or failed.
                    mLogManager.LogMessage(string.Format("SetSuc return value = {0}...", returnValue));
                }
                else
                {
                    mLogManager.LogMessage(string.Format("Node:{0} is not a controller...", device.Id));
                }
            }
            else
            {
                mLogManager.LogMessage("Please select a node...");
            }
        }

        #endregion
        #region Switch On/Off and its internals
        /// <summary>
        /// Send the switch on/off message to the selected nodes.
        /// After receiving a message you must use the Command Classes method GetFrame to get the serial api command data.
        /// </summary>
        public void SendSwitchOnOffAction(IController controller, IList<IDeviceInfo> selectedNodes, bool isOn)
        {
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Failed)
                {
                    controller.Open(controller.SerialPort);
                }

                // collect the selected switch nodes
                List<byte> nodeList = null;
                // A null selection sends nothing, while an empty one still sends the broadcast;
                // the list keeps only binary and multilevel switches.
                if (selectedNodes != null)
                {
                    nodeList = new List<byte>();
                    foreach (IDeviceInfo device in selectedNodes)
                    {
                        if ((device.Generic == COMMAND_CLASS_SWITCH_BINARY.GENERIC_TYPE_SWITCH_BINARY) ||
                                (device.Generic == COMMAND_CLASS_SWITCH_MULTILEVEL.GENERIC_TYPE_SWITCH_MULTILEVEL))
                        {
                            nodeList.Add(device.Id);
                        }
                    }
                }

                if (nodeList != null)
                {
                    bool continueAfterBroadcast = false;
                    // The generated command objects are assigned to byte arrays, so they are used
                    // here as raw frame bytes.
                    byte[] cmdDataOn = new COMMAND_CLASS_SWITCH_ALL.SWITCH_ALL_ON();
                    byte[] cmdDataOff = new COMMAND_CLASS_SWITCH_ALL.SWITCH_ALL_OFF();

                    // try broadcast
                    TransmitStatuses result = TransmitStatuses.Fail;
                    if (isOn)
                    {
                        // 0xFF is the Z-Wave broadcast node id; the broadcast is sent with
                        // NotRequired substitution.
                        result = this.SendCommand(controller, 0xFF, cmdDataOn, SubstituteModes.NotRequired);
                    }
                    else
                    {
                        result = this.SendCommand(controller, 0xFF, cmdDataOff, SubstituteModes.NotRequired);
                    }

                    // Check if broadcast is succesful, then set continueAfterBroadcast to true
                    if (result == TransmitStatuses.CompleteOk)
                    {
                        continueAfterBroadcast = true;
                    }
                    else
                    {
                        continueAfterBroadcast = false;
                    }
                    // Singlecast frames follow only when the broadcast completed with CompleteOk;
                    // otherwise no node gets a frame.
                    if (continueAfterBroadcast)
                    {
                        foreach (byte nodeId in nodeList)
                        {
                            // Nodes with no Switch All entry in the store are skipped.
                            if (controller.CommandClassesStore.IsSupported(nodeId, COMMAND_CLASS_SWITCH_ALL.ID))
                            {
                                if (isOn)
                                {
                                    TransmitStatuses sendResult = this.SendCommand(controller, nodeId, cmdDataOn, SubstituteModes.Undefined);
                                    if (sendResult != TransmitStatuses.CompleteOk)
                                    {
                                        // The first failed send ends the loop, so later nodes in
                                        // the list get nothing.
                                        break;
                                    }
                                }
                                else
                                {
                                    TransmitStatuses sendResult = this.SendCommand(controller, nodeId, cmdDataOff, SubstituteModes.Undefined);
                                    if (sendResult != TransmitStatuses.CompleteOk)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
        }
        #endregion

        #region BasicSetOnOff and its internals

        /// <summary>
        /// Send Basic Get Action for testing purpose
        /// </summary>
        public void BasicGetAction(IController controller, IList<IDeviceInfo> selectedNodes, bool isOn, int delay)
        {
            // true restarts the toggle test with the given nodes and delay, and false only stops
            // it; selectedNodes must be non-null when true, since it is enumerated without a check
            // and nothing here catches exceptions.
            if (isOn)
            {
                // If a toggle task is already running on the network stop it and create a new task.
                if (mEntryPointHAL.BasicGetToggleTestTask.IsOpen)
                {
                    // Stopped first, so the node list is replaced only while the task is not
                    // running.
                    mEntryPointHAL.BasicGetToggleTestTask.Stop();
                }
                mEntryPointHAL.BasicGetToggleTestTask.ClearNodes();
                foreach (IDeviceInfo device in selectedNodes)
                {
                    mEntryPointHAL.BasicGetToggleTestTask.AddNode(device);
                }
                mEntryPointHAL.BasicGetToggleTestTask.Start(delay);
            }
            else
            {
                mEntryPointHAL.BasicGetToggleTestTask.Stop();
            }
        }

        /// <summary>
        /// Lets SendReplicationReceiveComplete run through BeginInvoke on a thread-pool thread.
        /// </summary>
        private delegate void SendReplicationReceiveCompleteDelegate(IController controller);
        private void SendReplicationReceiveComplete(IController controller)
        {
            // Waits 300 ms before reporting replication receive complete to the controller.
            Thread.Sleep(300);
            controller.ReplicationReceiveComplete();
        }

        /// <summary>
        /// Send the command BasicSetOnOff to the selected nodes, switching targets on/off.
        /// After receiving a message you must use the Command Classes method GetFrame to get the serial api command data.
        /// </summary>
        public void SendBasicSetOnOffAction(IController controller, IList<IDeviceInfo> selectedNodes, bool isOn)
        {
            // Picks the Basic ON or OFF constant for the frame value.
            byte value = isOn ? (byte)COMMAND_CLASS_BASIC.BASIC_VALUE_ON : (byte)COMMAND_CLASS_BASIC.BASIC_VALUE_OFF;
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Failed)
                {
                    controller.Open(controller.SerialPort);
                }
                if (selectedNodes != null)
                {
                    COMMAND_CLASS_BASIC.BASIC_SET basicSet = new COMMAND_CLASS_BASIC.BASIC_SET();
                    basicSet.value = value;
                    // One node goes through SendDataWrapper; any other count, including zero, goes
                    // to SendDataMulti with that list.
                    if (selectedNodes.Count == 1)
                    {
                        SendDataWrapper(controller, selectedNodes[0], basicSet, SubstituteModes.Undefined);
                    }
                    else
                    {
                        SendDataMulti(controller, selectedNodes, basicSet);
                    }
                }
            }
            catch (Exception ex)
            {
                mExceptionManager.RegisterException(ex);
            }
        }

        /// <summary>
        /// Last value received in a Basic Set, returned by Basic Get; it starts at 0.
        /// </summary>
        byte mBasicValue;

        /// <summary>
        /// Send data multi frames for a list of destination nodes
        /// </summary>
        /// <param name="controller">The controller which sends the command</param>
        /// <param name="selectedNodes">List of selected device information</param>
        /// <param name="data">Send data command frame where its data is to be sent to multi destination nodes</param>
        /// <returns>Returns Transmit back status</returns>
        protected virtual TransmitStatuses SendDataMulti(IController controller, IList<IDeviceInfo> selectedNodes, byte[] data)
        {
            // Builds the id list for the multicast and a log string of three-digit ids, e.g. nodes
            // 2, 15 and 120 give "002, 015, 120".
            List<byte> nodeList = new List<byte>();
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (IDeviceInfo device in selectedNodes)
            {
                nodeList.Add(device.Id);
                if (!first)
                {
                    sb.Append(", ");
                }
                // The loop runs at most once, clearing first after the first id, so ", " comes
                // before every later id.
                while (first)
                {
                    first = false;
                }
                sb.Append(device.Id.ToString("000"));
            }

            // Multicast is sent with auto route, explore and acknowledgement.
            TransmitStatuses result = this.SendDataMultiInternal(controller, nodeList, data, TransmitOptions.AutoRoute | TransmitOptions.Explore | TransmitOptions.ACK);
            if (result != TransmitStatuses.CompleteOk)
            {
                // Failure and success are logged with the same layout, e.g. "Failed: 002, 015 - "
                // followed by the command name from GetCmdName.
                this.mLogManager.LogMessage(string.Format("Failed: {0} - {1}", sb.ToString(), this.GetCmdName(data)));
            }
            else
            {
                this.mLogManager.LogMessage(string.Format("Completed: {0} - {1}", sb.ToString(), this.GetCmdName(data)));
            }
            return result;
        }

        /// <summary>
        /// Called from SendDataMulti method. 
        /// </summary>
        /// <param name="controller">Controller</param>
        /// <param name="nodeList">node id list</param>
        /// <param name="data">the command in Z-Wave format to be sent.</param>
        /// <param name="txOptions">transmit options</param>
        protected virtual TransmitStatuses SendDataMultiInternal(IController controller, List<byte> nodeList, byte[] data, TransmitOptions txOptions)
        {
            // Virtual so a derived class can replace the actual send; the base passes everything
            // straight to controller.SendDataMulti.
            return controller.SendDataMulti(nodeList, data, txOptions);

        }
        #endregion

    }
}
