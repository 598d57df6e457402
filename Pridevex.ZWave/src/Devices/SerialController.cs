using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Pridevex.ZWave.Actions;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.Events;
using Pridevex.ZWave.Exceptions;
using Pridevex.ZWave.Logging;
using Pridevex.ZWave.PortLayer;
using Pridevex.ZWave.RfPacket;
using Pridevex.ZWave.SerialPortFrame;
using Pridevex.ZWave.SerialPortTransport;

namespace Pridevex.ZWave.Devices
{
    /// <summary>
    /// Drives a Z-Wave stick through the Serial API over the frame layer: sends requests, matches
    /// their responses and callbacks, and raises the stick's unsolicited frames as events.
    /// </summary>
    public partial class SerialController : IController
    {
        private const string SOCKET_PREFIX = "socket:///";
        private const int RESPONSE_TIMEOUT = 2000;
        private const int CALLBACK_TIMEOUT = 65000;
        private const int NODE_INFO_TIMEOUT = 10000;
        private const int ADD_REMOVE_TIMEOUT = 60000;
        private const int STOP_TIMEOUT = 2000;

        private const byte RECEIVE_STATUS_TYPE_BROAD = 0x04;
        private const byte NODE_ANY = 0x01;
        private const byte NODE_STOP = 0x05;
        private const byte OPTION_HIGH_POWER = 0x80;
        private const byte OPTION_NETWORK_WIDE = 0x40;
        private const byte NODE_MASK_LENGTH = 29;

        /// <summary>
        /// Waits for the callbacks of one request: frames of its command whose first payload byte
        /// is its funcID (or any, when FuncId is negative).
        /// </summary>
        private class CallbackWaiter
        {
            public byte Command;
            /// <summary>
            /// An int so that -1 can mean any funcID. Values 0 to 255 are compared with the first
            /// payload byte.
            /// </summary>
            public int FuncId;
            public bool Cancelled;
            public Queue<byte[]> Payloads = new Queue<byte[]>();
            public AutoResetEvent Signal = new AutoResetEvent(false);

            /// <summary>
            /// Checks the queue before every wait, so payloads that arrived earlier are not lost,
            /// and a single Set may stand for several payloads. The timeout restarts with each
            /// payload, so it bounds the gap between callbacks, not the total time. After
            /// cancelling, payloads already queued are still returned before null.
            /// </summary>
            public byte[] Next(int timeoutMs)
            {
                while (true)
                {
                    lock (Payloads)
                    {
                        if (Payloads.Count > 0)
                            return Payloads.Dequeue();
                    }
                    if (Cancelled || !Signal.WaitOne(timeoutMs))
                        return null;
                }
            }
        }

        private IFrameLayer mFrameLayer;
        private bool mIsRemoteSerialApi;
        private readonly object mRequestLocker = new object();
        private CommandTypes mPendingCommand;
        private byte[] mPendingResponse;
        private AutoResetEvent mResponseSignal = new AutoResetEvent(false);
        private readonly List<CallbackWaiter> mWaiters = new List<CallbackWaiter>();
        private readonly Dictionary<ActionBase, Timer> mActions = new Dictionary<ActionBase, Timer>();

        private Thread mDispatcher;
        private readonly Queue<FrameReceivedEventArgs> mRequests = new Queue<FrameReceivedEventArgs>();
        private AutoResetEvent mRequestSignal = new AutoResetEvent(false);

        private byte mId;
        private byte[] mHomeId = new byte[4];
        private string mSerialPort;
        private ConnectionStatuses mConnectionStatus = ConnectionStatuses.Disconnected;
        private ControllerRoles mNetworkRole;
        private byte mSucNodeId;
        private byte[] mCapabilities;
        private List<IDeviceInfo> mIncludedNodes = new List<IDeviceInfo>();
        private VersionInfo mVersion = new VersionInfo();
        private Memory mMemory;
        private CommandClassesStore mCommandClassesStore;
        private CommandClassesStore mRoleTypesStore;

        public event NodeStatusChangedEventHandler NodeStatusChanged;
        public event ControllerUpdatedEventHandler ControllerUpdated;
        public event CommunicationFailedEventHandler communicationFailed;
        public event DeviceAppCommandHandlerEventHandler ApplicationCommandHandlerEvent;

        public SerialController()
        {
            mMemory = new Memory(this);
            // Both stores keep their tables in the stick's EEPROM: 32 command classes from 0x100,
            // 8 role types from 0x500, each followed by its node masks.
            mCommandClassesStore = new CommandClassesStore(this, false, 0x100, 32);
            mRoleTypesStore = new CommandClassesStore(this, false, 0x500, 8);
        }

        #region Properties
        public byte Id { get { return mId; } set { mId = value; } }
        public byte[] HomeId { get { return mHomeId; } }
        public string SerialPort { get { return mSerialPort; } }
        public ConnectionStatuses ConnectionStatus { get { return mConnectionStatus; } }
        public ControllerRoles NetworkRole { get { return mNetworkRole; } }
        public byte SucNodeId { get { return mSucNodeId; } }
        public List<IDeviceInfo> IncludedNodes { get { return mIncludedNodes; } }
        public VersionInfo Version { get { return mVersion; } }
        public Memory Memory { get { return mMemory; } }
        public CommandClassesStore CommandClassesStore { get { return mCommandClassesStore; } }
        public CommandClassesStore RoleTypesStore { get { return mRoleTypesStore; } }
        #endregion

        #region Open / Close
        /// <summary>
        /// "COM3" opens a serial port; "socket:///host:port" a remote Serial API over TCP, which
        /// frames without start byte, checksum or acknowledge.
        /// </summary>
        public void Open(string portName)
        {
            // The prefix matches in any case and is stripped before opening, which leaves
            // "host:port".
            bool isSocket = portName.StartsWith(SOCKET_PREFIX, StringComparison.OrdinalIgnoreCase);
            ITransportLayer transport = isSocket ? (ITransportLayer)new SocketTransportLayer() : new SerialPortTransportLayer();
            FrameLayer frameLayer = new FrameLayer();
            frameLayer.Init(transport, OnLogPacket);
            if (isSocket)
                frameLayer.IsRemoteSerialApi = true;
            frameLayer.FrameReceived += OnFrameReceived;
            mSerialPort = portName;
            mIsRemoteSerialApi = isSocket;
            mRequestSignal = new AutoResetEvent(false);
            try
            {
                frameLayer.Open(isSocket ? portName.Substring(SOCKET_PREFIX.Length) : portName);
            }
            catch (Exception)
            {
                // Stops whatever Init started, marks the connection as failed and rethrows. No
                // dispatcher is started.
                frameLayer.stop();
                mConnectionStatus = ConnectionStatuses.Failed;
                throw;
            }
            // Assigned only after a successful open. The dispatcher gets the same instance and
            // runs only while mFrameLayer still refers to it.
            mFrameLayer = frameLayer;
            mDispatcher = new Thread(Dispatch);
            mDispatcher.IsBackground = true;
            mDispatcher.Start(frameLayer);
            mConnectionStatus = ConnectionStatuses.Connected;
        }

        public void Close()
        {
            // Cleared first, so that from here on Send throws, SendNext drops frames, and the
            // dispatcher ends after its next wake.
            IFrameLayer frameLayer = mFrameLayer;
            mFrameLayer = null;
            mConnectionStatus = ConnectionStatuses.Disconnected;
            if (frameLayer != null)
            {
                frameLayer.FrameReceived -= OnFrameReceived;
                frameLayer.Close();
                frameLayer.stop();
                mRequestSignal.Set();
            }
        }

        public void Dispose()
        {
            Close();
        }
        #endregion

        #region Controller information
        public VersionInfo GetVersion()
        {
            byte[] response = Request(CommandTypes.CmdZWaveGetVersion);
            // "Z-Wave 4.05\0" in 12 bytes, then the library type.
            string text = Encoding.ASCII.GetString(response, 0, Math.Min(12, response.Length)).TrimEnd('\0');
            mVersion.Text = text;
            if (response.Length > 12)
                mVersion.Library = (Libraries)response[12];
            // The version is the part after the last space. "4.05" gives 4 and 5, and parts that
            // do not parse leave the previous values.
            string[] numbers = text.Substring(text.LastIndexOf(' ') + 1).Split('.');
            byte number;
            if (byte.TryParse(numbers[0], out number))
                mVersion.ZWaveProtocolVersion = number;
            if (numbers.Length > 1 && byte.TryParse(numbers[1], out number))
                mVersion.ZWaveProtocolSubVersion = number;
            return mVersion;
        }

        /// <summary>
        /// Application version and revision, manufacturer, product type and id, then the mask of
        /// supported Serial API functions.
        /// </summary>
        public byte[] GetCapabilities()
        {
            mCapabilities = Request(CommandTypes.CmdSerialApiGetCapabilities);
            mVersion.ZWaveApplicationVersion = mCapabilities[0];
            mVersion.ZWaveApplicationSubVersion = mCapabilities[1];
            return mCapabilities;
        }

        public bool IsSupportedSerialApiCommand(byte commandType)
        {
            // The function mask starts after eight bytes of version and product data, and command
            // n is bit (n-1)&7 of byte 8+(n-1)/8. For example, command 0x13 is bit 2 of byte 10.
            // Command 0, and any call before GetCapabilities, give false.
            int index = 8 + ((commandType - 1) >> 3);
            return mCapabilities != null && commandType > 0 && index < mCapabilities.Length
                && (mCapabilities[index] & (1 << ((commandType - 1) & 7))) != 0;
        }

        public ControllerRoles GetControllerCapabilities()
        {
            mNetworkRole = (ControllerRoles)Request(CommandTypes.CmdZWaveGetControllerCapabilities)[0];
            return mNetworkRole;
        }

        public byte GetSUCNodeID()
        {
            mSucNodeId = Request(CommandTypes.CmdZWaveGetSucNodeId)[0];
            return mSucNodeId;
        }

        internal byte[] GetId()
        {
            byte[] response = Request(CommandTypes.CmdMemoryGetId);
            // The response holds four bytes of home id, then the stick's node id.
            Array.Copy(response, mHomeId, 4);
            mId = response[4];
            return response;
        }

        internal byte[] MemoryRequest(CommandTypes command, params byte[] payload)
        {
            return Request(command, payload);
        }

        public void SetNodeInformation(bool isListening, byte generic, byte specific, byte[] nodeParameters)
        {
            // Builds [listening][generic][specific][count][command classes...]. It is sent without
            // waiting for a response.
            byte[] payload = new byte[4 + nodeParameters.Length];
            payload[0] = (byte)(isListening ? 0x01 : 0x00);
            payload[1] = generic;
            payload[2] = specific;
            payload[3] = (byte)nodeParameters.Length;
            nodeParameters.CopyTo(payload, 4);
            Send(CommandTypes.CmdSerialApiApplNodeInformation, payload);
            mSupportedCommandClasses = nodeParameters;
        }

        public void ReplicationReceiveComplete()
        {
            Send(CommandTypes.CmdZWaveReplicationCommandComplete, null);
        }
        #endregion

        #region Nodes
        /// <summary>
        /// Reads the node list (init data) and each node's protocol info; command classes and role
        /// types come from the stores when they are loaded.
        /// </summary>
        public List<IDeviceInfo> GetNodes()
        {
            List<IDeviceInfo> nodes = new List<IDeviceInfo>();
            foreach (byte nodeId in GetNodeIds())
            {
                IDeviceInfo node = GetProtocolInfo(nodeId, false);
                // Both stores give null, not an empty array, when they are not loaded or hold
                // nothing for the node.
                node.SupportedCommandClasses = StoredBytes(mCommandClassesStore, nodeId);
                byte[] roleType = StoredBytes(mRoleTypesStore, nodeId);
                if (roleType != null && roleType.Length > 0)
                    node.RoleType = (RoleTypes)roleType[0];
                nodes.Add(node);
            }
            // Replaces the cache that NodeFromInfo and the add and remove paths read.
            mIncludedNodes = nodes;
            return nodes;
        }

        private static byte[] StoredBytes(CommandClassesStore store, byte nodeId)
        {
            try
            {
                byte[] stored = store.CmdClasses(nodeId);
                return stored.Length > 0 ? stored : null;
            }
            catch (NullReferenceException)
            {
                // The store has not been loaded.
                return null;
            }
        }

        public List<byte> GetNodeIds()
        {
            byte[] response = Request(CommandTypes.CmdSerialApiGetInitData);
            NodeBitmask mask = new NodeBitmask(response[2]);
            // Byte 2 is the mask length, and the mask starts at byte 3. Chip type and revision
            // follow only when the response is long enough.
            byte[] bytes = new byte[response[2]];
            Array.Copy(response, 3, bytes, 0, bytes.Length);
            mask.Store(bytes);
            if (response.Length >= 5 + bytes.Length)
            {
                mChipType = response[3 + bytes.Length];
                mChipRevision = response[4 + bytes.Length];
            }
            List<byte> ids = new List<byte>();
            // A 29-byte mask gives ids 1 to 232.
            for (int id = 1; id <= bytes.Length * 8; id++)
            {
                if (mask.ZWaveNodeMaskNodeIn((byte)id))
                    ids.Add((byte)id);
            }
            return ids;
        }

        public IDeviceInfo GetProtocolInfo(byte nodeId, bool checkIfVirtual)
        {
            byte[] response = Request(CommandTypes.CmdZWaveGetNodeProtocolInfo, nodeId);
            DeviceInfo node = new DeviceInfo(nodeId);
            node.Capability = response[0];
            node.Security = response[1];
            node.Reserved = response[2];
            node.Basic = response[3];
            node.Generic = response[4];
            node.Specific = response[5];
            return node;
        }

        /// <summary>
        /// Asks the node for its node information frame; null when the node does not answer.
        /// </summary>
        public IDeviceInfo RequestNodeInfo(byte nodeId)
        {
            // Registered before the request, so an update that arrives right after the response is
            // still caught. Controller updates carry no funcID, hence -1.
            CallbackWaiter waiter = AddWaiter(CommandTypes.CmdApplicationControllerUpdate, -1);
            try
            {
                if (Request(CommandTypes.CmdZWaveRequestNodeInfo, nodeId)[0] == 0)
                    return null;
                byte[] update;
                // Skips updates about other nodes. Each wait lasts up to 10 s and restarts with
                // every update.
                while ((update = waiter.Next(NODE_INFO_TIMEOUT)) != null)
                {
                    if (update[0] == (byte)ApplicationControllerUpdateStatuses.NodeInfoRequestFailed)
                        return null;
                    if (update[0] == (byte)ApplicationControllerUpdateStatuses.NodeInfoReceived && update[1] == nodeId)
                        return NodeFromInfo(update, 1);
                }
                return null;
            }
            finally
            {
                RemoveWaiter(waiter);
            }
        }

        /// <summary>
        /// Reads [nodeId, length, basic, generic, specific, command classes...] from index start.
        /// </summary>
        private IDeviceInfo NodeFromInfo(byte[] data, int start)
        {
            DeviceInfo node = new DeviceInfo(data[start]);
            // The length is clipped to the bytes actually present. For example, with 10 bytes, a
            // start of 1 and a length byte of 9, length becomes 7: basic, generic and specific,
            // then 4 command classes. Below 3, only the id is set.
            int length = data.Length > start + 1 ? Math.Min(data[start + 1], data.Length - start - 2) : 0;
            if (length >= 3)
            {
                node.Basic = data[start + 2];
                node.Generic = data[start + 3];
                node.Specific = data[start + 4];
                node.SupportedCommandClasses = new byte[length - 3];
                Array.Copy(data, start + 5, node.SupportedCommandClasses, 0, length - 3);
            }
            // Capability, security and reserved are not part of the info frame, so they are copied
            // from the cached node with the same id, if there is one.
            foreach (IDeviceInfo known in mIncludedNodes)
            {
                if (known.Id == node.Id)
                {
                    node.Capability = known.Capability;
                    node.Security = known.Security;
                    node.Reserved = known.Reserved;
                }
            }
            return node;
        }

        public byte[] GetRoutingInfo(byte nodeId, int removeBad, int removeNonReps)
        {
            return Request(CommandTypes.CmdGetRoutingTableLine, nodeId, (byte)removeBad, (byte)removeNonReps);
        }
        #endregion

        #region Add / remove nodes
        public IDeviceInfo AddNodeToNetwork()
        {
            // Mode 0x81 means any node at high power. The network-wide variant sends 0xC1.
            return AddRemoveNode(CommandTypes.CmdZWaveAddNodeToNetwork, NODE_ANY | OPTION_HIGH_POWER);
        }

        public IDeviceInfo AddNodeToNetworkWide()
        {
            return AddRemoveNode(CommandTypes.CmdZWaveAddNodeToNetwork, NODE_ANY | OPTION_HIGH_POWER | OPTION_NETWORK_WIDE);
        }

        public IDeviceInfo RemoveNodeFromNetwork()
        {
            IDeviceInfo removed = AddRemoveNode(CommandTypes.CmdZWaveRemoveNodeFromNetwork, NODE_ANY | OPTION_HIGH_POWER);
            // Remove mode is stopped right after the result. Add mode stays on until
            // NodeAddedProtocolDone is called.
            StopAddRemove(CommandTypes.CmdZWaveRemoveNodeFromNetwork);
            return removed;
        }

        /// <summary>
        /// Ends an inclusion after its protocol part is done.
        /// </summary>
        public void NodeAddedProtocolDone()
        {
            StopAddRemove(CommandTypes.CmdZWaveAddNodeToNetwork);
        }

        /// <summary>
        /// Stops a running add, remove, new primary or controller change, and releases whoever
        /// waits for it.
        /// </summary>
        public void StopRequest(byte commandType)
        {
            // Cancelled waiters return null once their queue is empty, so any loop in
            // AddRemoveNode ends without waiting out its timeout.
            lock (mWaiters)
            {
                foreach (CallbackWaiter waiter in mWaiters)
                {
                    if (waiter.Command == commandType)
                    {
                        waiter.Cancelled = true;
                        waiter.Signal.Set();
                    }
                }
            }
            Send((CommandTypes)commandType, new byte[] { NODE_STOP, 0x00 });
        }

        /// <summary>
        /// Runs add or remove mode until a node has been added (protocol done) or removed (done);
        /// null when it fails, is stopped or times out.
        /// </summary>
        private IDeviceInfo AddRemoveNode(CommandTypes command, byte mode)
        {
            byte funcId = SessionLayer.SequenceNumber;
            CallbackWaiter waiter = AddWaiter(command, funcId);
            try
            {
                Send(command, new byte[] { mode, funcId });
                IDeviceInfo node = null;
                byte[] status;
                // The 60 s limit restarts with every status, so an inclusion may run longer in
                // total as long as statuses keep arriving.
                while ((status = waiter.Next(ADD_REMOVE_TIMEOUT)) != null)
                {
                    switch ((NodeStatuses)status[1])
                    {
                        case NodeStatuses.AddingRemovingSlave:
                        case NodeStatuses.AddingRemovingController:
                            // The node comes with these statuses as
                            // [funcId][status][nodeId][length][basic]..., and the last one seen
                            // becomes the result.
                            node = NodeFromInfo(status, 2);
                            break;
                        case NodeStatuses.ProtocolDone:
                        case NodeStatuses.Done:
                            lock (mIncludedNodes)
                            {
                                // Removes any old entry with the same id, and only an add puts the
                                // node back. If no node info was seen, the list is left alone and
                                // null is returned.
                                mIncludedNodes.RemoveAll(n => node != null && n.Id == node.Id);
                                if (node != null && command == CommandTypes.CmdZWaveAddNodeToNetwork)
                                    mIncludedNodes.Add(node);
                            }
                            return node;
                        case NodeStatuses.Failed:
                            return null;
                    }
                }
                return null;
            }
            finally
            {
                RemoveWaiter(waiter);
            }
        }

        private void StopAddRemove(CommandTypes command)
        {
            byte funcId = SessionLayer.SequenceNumber;
            CallbackWaiter waiter = AddWaiter(command, funcId);
            try
            {
                Send(command, new byte[] { NODE_STOP, funcId });
                // Waits up to 2 s for the stop's callback, and ignores both its content and a
                // timeout.
                waiter.Next(STOP_TIMEOUT);
            }
            finally
            {
                RemoveWaiter(waiter);
            }
        }
        #endregion

        #region Network management
        /// <summary>
        /// Resets the stick to a new network with only itself in it.
        /// </summary>
        public void SetDefault()
        {
            // No response is awaited. The callback is waited for up to 2 s and its content
            // ignored, and afterwards only the entry with the stick's own id remains.
            RequestCallback(CommandTypes.CmdZWaveSetDefault, null, STOP_TIMEOUT);
            lock (mIncludedNodes)
                mIncludedNodes.RemoveAll(n => n.Id != mId);
        }

        public bool IsFailedNode(byte nodeId)
        {
            return Request(CommandTypes.CmdZWaveIsFailedNode, nodeId)[0] != 0;
        }

        /// <summary>
        /// Removes a node the stick holds as failed; a node that still answers stays.
        /// </summary>
        public FailedNodeStatus RemoveFailedNodeID(byte nodeId)
        {
            // Only a zero response goes on to wait for the callback. A missing callback counts as
            // NotRemoved.
            byte[] callback = RequestCallback(CommandTypes.CmdZWaveRemoveFailedNodeId, 0x00, CALLBACK_TIMEOUT, nodeId);
            FailedNodeStatus status = callback == null ? FailedNodeStatus.NotRemoved : (FailedNodeStatus)callback[1];
            if (status == FailedNodeStatus.Removed)
            {
                lock (mIncludedNodes)
                    mIncludedNodes.RemoveAll(n => n.Id == nodeId);
            }
            return status;
        }

        /// <summary>
        /// Gives the node a route to destId, e.g. to the target of an association.
        /// </summary>
        public bool AssignReturnRoute(byte nodeId, byte destId)
        {
            // Only a response of 1 goes on, and success needs CompleteOk in the callback's status
            // byte.
            byte[] callback = RequestCallback(CommandTypes.CmdZWaveAssignReturnRoute, 0x01, CALLBACK_TIMEOUT, nodeId, destId);
            return callback != null && callback[1] == (byte)TransmitStatuses.CompleteOk;
        }

        public bool DeleteReturnRoute(byte nodeId)
        {
            byte[] callback = RequestCallback(CommandTypes.CmdZWaveDeleteReturnRoute, 0x01, CALLBACK_TIMEOUT, nodeId);
            return callback != null && callback[1] == (byte)TransmitStatuses.CompleteOk;
        }

        /// <summary>
        /// Makes the stick a SUC (or SIS, with the node id server capability) or stops that.
        /// </summary>
        public bool EnableSUC(bool enable, byte capabilities)
        {
            return Request(CommandTypes.CmdZWaveEnableSuc, (byte)(enable ? 0x01 : 0x00), capabilities)[0] != 0;
        }

        /// <summary>
        /// Fetches the network changes from the SUC.
        /// </summary>
        public bool RequestNetworkUpdate()
        {
            byte[] callback = RequestCallback(CommandTypes.CmdZWaveRequestNetworkUpdate, 0x01, CALLBACK_TIMEOUT);
            // A callback status of 0 counts as success.
            return callback != null && callback[1] == 0x00;
        }

        /// <summary>
        /// Sends [payload][funcID] and returns the callback ([funcID][status]...); null when the
        /// response is not the accepted value (no response is awaited when that is null) or no
        /// callback comes.
        /// </summary>
        private byte[] RequestCallback(CommandTypes command, byte? accepted, int timeoutMs, params byte[] payload)
        {
            byte funcId = SessionLayer.SequenceNumber;
            byte[] request = new byte[payload.Length + 1];
            payload.CopyTo(request, 0);
            // The funcID goes last. For example, node 5 alone gives [5][funcID].
            request[payload.Length] = funcId;
            // Added before sending, so a callback that arrives ahead of the response is still
            // caught.
            CallbackWaiter waiter = AddWaiter(command, funcId);
            try
            {
                if (accepted == null)
                    Send(command, request);
                else if (Request(command, request)[0] != accepted.Value)
                    return null;
                return waiter.Next(timeoutMs);
            }
            finally
            {
                RemoveWaiter(waiter);
            }
        }
        #endregion

        #region Send data
        /// <summary>
        /// Sends data to a node and waits for the transmit callback.
        /// </summary>
        public TransmitStatuses SendDataMeta(byte nodeId, byte[] data, TransmitOptions txOptions)
        {
            return SendData(CommandTypes.CmdZWaveSendDataMeta, new byte[] { nodeId }, data, txOptions);
        }

        public TransmitStatuses SendDataMulti(List<byte> nodeIds, byte[] data, TransmitOptions txOptions)
        {
            byte[] head = new byte[nodeIds.Count + 1];
            head[0] = (byte)nodeIds.Count;
            nodeIds.CopyTo(head, 1);
            return SendData(CommandTypes.CmdZWaveSendDataMulti, head, data, txOptions);
        }

        /// <summary>
        /// [head][length][data][txOptions][funcID]; the response says whether the stick took it,
        /// the callback carries the transmit status.
        /// </summary>
        private TransmitStatuses SendData(CommandTypes command, byte[] head, byte[] data, TransmitOptions txOptions)
        {
            byte funcId = SessionLayer.SequenceNumber;
            // For example, SendDataMulti to nodes 2 and 3 with 3 data bytes builds
            // [2][2][3][3][d0][d1][d2][txOptions][funcID], which is 9 bytes.
            byte[] payload = new byte[head.Length + data.Length + 3];
            head.CopyTo(payload, 0);
            payload[head.Length] = (byte)data.Length;
            data.CopyTo(payload, head.Length + 1);
            payload[payload.Length - 2] = (byte)txOptions;
            payload[payload.Length - 1] = funcId;
            CallbackWaiter waiter = AddWaiter(command, funcId);
            try
            {
                // A zero response means the stick did not take the frame. That is reported as
                // busy, without waiting for a callback.
                if (Request(command, payload)[0] == 0)
                    return TransmitStatuses.TRANSMIT_FAIL_NODE_BUSY;
                byte[] callback = waiter.Next(CALLBACK_TIMEOUT);
                // A missing or too short callback counts as Fail.
                return callback == null || callback.Length < 2 ? TransmitStatuses.Fail : (TransmitStatuses)callback[1];
            }
            finally
            {
                RemoveWaiter(waiter);
            }
        }

        /// <summary>
        /// Starts the action and hands it every incoming frame until it ends; it expires after its
        /// TimeoutMs.
        /// </summary>
        public void ExecuteActionAsync(ActionBase action)
        {
            // The action is registered before Start, so frames that answer its first frame already
            // find it. A period of Timeout.Infinite makes the timer fire only once.
            lock (mActions)
            {
                mActions[action] = new Timer(delegate
                {
                    action.Finish(ActionStates.Expired);
                    RemoveAction(action);
                }, null, action.TimeoutMs, Timeout.Infinite);
            }
            SendNext(action.Start());
            // An action finished by its first step is removed at once, which also disposes its
            // timer.
            if (action.IsCompleted)
                RemoveAction(action);
        }

        private void RemoveAction(ActionBase action)
        {
            lock (mActions)
            {
                Timer timer;
                // A second removal, whether by the timer or by completion, finds nothing and does
                // nothing.
                if (mActions.TryGetValue(action, out timer))
                {
                    timer.Dispose();
                    mActions.Remove(action);
                }
            }
        }

        private void SendNext(ActionHandlerResult result)
        {
            // A null result or one without a frame sends nothing, and on a closed controller the
            // frame is dropped without error. The frame type comes from the result, whereas Send
            // always uses Request.
            if (result != null && result.HasFrame)
            {
                IFrameLayer frameLayer = mFrameLayer;
                if (frameLayer != null)
                    frameLayer.Write(frameLayer.CreateDataFrame(result.FrameType, (byte)result.CommandType, result.Parameters));
            }
        }

        /// <summary>
        /// A mask for RequestData: an application command of the given class and command from the
        /// node.
        /// </summary>
        public ByteIndex[] CreateACHandler(byte nodeId, byte cmdClass, byte cmd)
        {
            // Matched against [command][rxStatus][source][length][class][command]. The receive
            // status and length may have any value.
            return new ByteIndex[] {
                new ByteIndex((byte)CommandTypes.CmdApplicationCommandHandler),
                new ByteIndex(Presence.AnyValue),
                new ByteIndex(nodeId),
                new ByteIndex(Presence.AnyValue),
                new ByteIndex(cmdClass),
                new ByteIndex(cmd)
            };
        }

        /// <summary>
        /// The command (class, command, parameters) out of a frame CreateACHandler matched.
        /// </summary>
        public byte[] GetACHandlerData(byte[] data)
        {
            // Byte 3 is the length, and the command starts at byte 4. The count is clipped to the
            // bytes present: for example, 8 bytes with a length of 5 copy 4.
            byte[] command = new byte[Math.Min(data[3], data.Length - 4)];
            Array.Copy(data, 4, command, 0, command.Length);
            return command;
        }

        public void raiseComFailed(byte nodeId, string command)
        {
            if (communicationFailed != null)
                communicationFailed(nodeId, command);
        }
        #endregion

        #region Serial API exchange
        /// <summary>
        /// Sends a request and waits for its response; one request runs at a time.
        /// </summary>
        private byte[] Request(CommandTypes command, params byte[] payload)
        {
            // Only one request may be pending, because a response is matched by its command alone.
            // The command is set and the signal and slot are cleared before sending, so a response
            // that arrives before WaitOne is still kept.
            lock (mRequestLocker)
            {
                mResponseSignal.Reset();
                mPendingResponse = null;
                mPendingCommand = command;
                Send(command, payload);
                if (!mResponseSignal.WaitOne(RESPONSE_TIMEOUT))
                    throw new RequestTimeoutException(String.Format("No response to {0} from {1}", command, mSerialPort));
                // Returns the payload without the command byte. A missing response throws after 2
                // s rather than returning null.
                return mPendingResponse;
            }
        }

        private void Send(CommandTypes command, byte[] payload)
        {
            IFrameLayer frameLayer = mFrameLayer;
            if (frameLayer == null)
                throw new InvalidOperationException("The controller is not open");
            frameLayer.Write(frameLayer.CreateDataFrame(FrameTypes.Request, (byte)command, payload));
        }

        private CallbackWaiter AddWaiter(CommandTypes command, int funcId)
        {
            CallbackWaiter waiter = new CallbackWaiter();
            waiter.Command = (byte)command;
            waiter.FuncId = funcId;
            lock (mWaiters)
                mWaiters.Add(waiter);
            return waiter;
        }

        private void RemoveWaiter(CallbackWaiter waiter)
        {
            lock (mWaiters)
                mWaiters.Remove(waiter);
        }

        /// <summary>
        /// Runs on the transport's receive thread: responses, callbacks and actions are served here,
        /// the events of the stick's requests are raised by the dispatcher.
        /// </summary>
        private void OnFrameReceived(FrameReceivedEventArgs args)
        {
            // In a serial frame the frame type follows the start byte and the length. Remote
            // Serial API frames have no start byte, so there the type sits one byte earlier.
            FrameTypes type = (FrameTypes)args.FrameBuffer[mIsRemoteSerialApi ? 1 : 2];
            if (type == FrameTypes.Request)
                args = Substitute(args);
            byte[] payload = args.Data ?? new byte[0];

            // Action handlers, and the masks from CreateACHandler, see each frame as [command
            // type][payload...].
            byte[] frame = new byte[payload.Length + 1];
            frame[0] = args.CommandType;
            payload.CopyTo(frame, 1);
            ActionBase[] actions;
            // Takes a snapshot, because handlers, RemoveAction and the expiry timers change
            // mActions while this frame is being served.
            lock (mActions)
                actions = new List<ActionBase>(mActions.Keys).ToArray();
            foreach (ActionBase action in actions)
            {
                foreach (ActionHandler handler in action.Handlers.ToArray())
                {
                    if (handler.WaitingFor(frame))
                    {
                        SendNext(handler.Action(frame));
                        // Each action hands the frame to its first matching handler only.
                        break;
                    }
                }
                if (action.IsCompleted)
                    RemoveAction(action);
            }

            if (type == FrameTypes.Response)
            {
                // Only the first response to the pending command is kept. Any further one is
                // dropped until the next Request clears mPendingResponse.
                if ((byte)mPendingCommand == args.CommandType && mPendingResponse == null)
                {
                    mPendingResponse = payload;
                    mResponseSignal.Set();
                }
            }
            else
            {
                // Every request frame goes both to the callback waiters, here on the receive
                // thread, and to the dispatcher queue that raises the events.
                DeliverCallback(args.CommandType, payload);
                lock (mRequests)
                    mRequests.Enqueue(args);
                mRequestSignal.Set();
            }
        }

        private void Dispatch(object frameLayer)
        {
            // Close sets this same event after clearing mFrameLayer, which wakes the thread so
            // that the loop check ends it. Each Open makes a new event for its own dispatcher.
            AutoResetEvent signal = mRequestSignal;
            while (mFrameLayer == frameLayer)
            {
                signal.WaitOne();
                // Drains the whole queue on each wake, because several Sets on an AutoResetEvent
                // release only one wait.
                while (true)
                {
                    FrameReceivedEventArgs args;
                    lock (mRequests)
                    {
                        if (mRequests.Count == 0)
                            break;
                        args = mRequests.Dequeue();
                    }
                    try
                    {
                        OnRequestReceived(args.CommandType, args.Data ?? new byte[0], args.IsSubstituted);
                    }
                    catch (Exception e)
                    {
                        // An exception from an event handler is only logged, and the dispatcher
                        // keeps running.
                        Debug.WriteLine(e);
                    }
                }
            }
        }

        /// <summary>
        /// Hands a callback to whoever waits for it, on the receive thread, so that an event
        /// handler on the dispatcher may itself wait for callbacks.
        /// </summary>
        private void DeliverCallback(byte command, byte[] payload)
        {
            lock (mWaiters)
            {
                foreach (CallbackWaiter waiter in mWaiters)
                {
                    // One payload can go to several waiters, which then share the same array. A
                    // waiter with a funcID needs a non-empty payload.
                    if (waiter.Command == command && (waiter.FuncId < 0 || (payload.Length > 0 && payload[0] == waiter.FuncId)))
                    {
                        lock (waiter.Payloads)
                            waiter.Payloads.Enqueue(payload);
                        waiter.Signal.Set();
                    }
                }
            }
        }

        private void OnRequestReceived(byte command, byte[] payload, bool isSubstituted)
        {
            switch ((CommandTypes)command)
            {
                case CommandTypes.CmdApplicationCommandHandler:
                    // [rxStatus][source][length][command...]
                    if (ApplicationCommandHandlerEvent != null && payload.Length >= 3)
                    {
                        // The length byte is clipped to the bytes present. Bit 0x04 of the receive
                        // status marks a broadcast.
                        byte[] cmd = new byte[Math.Min(payload[2], payload.Length - 3)];
                        Array.Copy(payload, 3, cmd, 0, cmd.Length);
                        DeviceAppCommandHandlerEventArgs received = new DeviceAppCommandHandlerEventArgs(payload[1], cmd, (payload[0] & RECEIVE_STATUS_TYPE_BROAD) != 0);
                        received.IsSubstituted = isSubstituted;
                        ApplicationCommandHandlerEvent(received);
                    }
                    break;
                case CommandTypes.CmdApplicationControllerUpdate:
                    // [status][nodeId][length][basic][generic][specific][command classes...]
                    if (ControllerUpdated != null && payload.Length >= 2)
                    {
                        // Node id 0 gives no node.
                        IDeviceInfo node = payload[1] == 0 ? null : NodeFromInfo(payload, 1);
                        ControllerUpdated(new ControllerUpdatedEventArgs(node, (ApplicationControllerUpdateStatuses)payload[0]));
                    }
                    break;
                case CommandTypes.CmdZWaveAddNodeToNetwork:
                case CommandTypes.CmdZWaveRemoveNodeFromNetwork:
                    // [funcId][status][source]...
                    if (NodeStatusChanged != null && payload.Length >= 3)
                        NodeStatusChanged(new NodeStatusChangedEventArgs((CommandTypes)command, (NodeStatuses)payload[1], payload[2]));
                    break;
            }
        }

        private void OnLogPacket(LogPacket packet)
        {
            Debug.WriteLine(packet);
        }
        #endregion
    }
}
