using System;
using System.Collections.Generic;
using System.Net.Sockets;
using SELNERIO.HA.DeviceController.Common;
using Newtonsoft.Json;
using WebSocket4Net;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.Common;

namespace InControl.SocketClient
{
    public partial class SocketClient
    {
        public delegate void DevicesChangedEventHandler(List<HaDevice> changedDevices);
        public delegate void SceneActivationButtonPressed(Guid deviceId, byte sceneButtonId);
        public delegate void DeviceErrorEventDelegate(Guid deviceId, string message);
        public delegate void DeviceRecoveredEventDelegate(Guid deviceId);
        public delegate void RaiseMessageEventHandler(string message, string title);
        public delegate void RaiseHistoryReceivedEventHandler(HistoryDto history);
        public delegate void TopologyReceivedEventHandler(List<TopologyMapItem> topology);
        public delegate void ManufacturerInfoEventHandler(ManufacturerInfo info);
        public delegate void NodeHealedEventHandler(byte nodeId, bool success);
        public delegate void RecoveryModeStartedEventHandler(bool started);
        public delegate void StatusUpdateEventHandler(Guid? deviceId, string message, double percent, bool showPercent, bool showStatus);
        public delegate void RoomChangedOccupancyStatusEventHandler(Guid roomId, bool isOccupied, DateTime? occupanyTimerStartTime, TimeSpan occupanyTimeout, DateTime? occupancyStartTime);
        public delegate void SceneTriggerLogEventHandler(List<SceneTriggerLogDto> logs);
        public delegate void IrrigationDataReceivedEventHandler(Guid deviceId, IrrigationData data);

        /// <summary>
        /// Each event uses one of the delegate types above. An event stays null until a handler is
        /// added, so any code that raises it must check for null first.
        /// </summary>
        public event DevicesChangedEventHandler onDevicesChanged;
        public event SceneActivationButtonPressed onSceneActivationButtonPressed;
        public event DeviceErrorEventDelegate onDeviceError;
        public event DeviceRecoveredEventDelegate onDeviceRecovered;
        public event RaiseMessageEventHandler onRaiseMessage;
        public event EventHandler onDismissMessage;
        public event RaiseHistoryReceivedEventHandler onHistoryItemReceived;
        public event TopologyReceivedEventHandler onTopologyReceived;
        public event ManufacturerInfoEventHandler onManufacturerInfoReceived;
        public event NodeHealedEventHandler onNodeHealed;
        public event RecoveryModeStartedEventHandler onRecoveryModeStarted;
        public event StatusUpdateEventHandler onStatusUpdate;
        public event RoomChangedOccupancyStatusEventHandler onRoomOccupancyChange;
        public event SceneTriggerLogEventHandler onSceneTriggerLogReceived;
        public event IrrigationDataReceivedEventHandler onIrrigationDataReceived;

        /// <summary>
        /// rebuildSocket replaces this field, so a reference read before an error may point to an
        /// instance that is no longer in use.
        /// </summary>
        private WebSocket socket;
        private string server;
        private int port;
        private string password;

        public List<TopologyMapItem> topology { get; set; }

        /// <summary>
        /// The endpoint fields must be set before rebuildSocket, because it builds the URL from
        /// them. No connection is opened until connect is called.
        /// </summary>
        public SocketClient(string server, int port, string password)
        {
            this.server = server;
            this.port = port;
            this.password = password;
            rebuildSocket();
        }

        public void rebuildSocket()
        {
            lock (this)
            {
                socket = new WebSocket(string.Format("ws://{0}:{1}/websocket", server, port));

                // A new WebSocket has no handlers, so every rebuilt instance needs these attached
                // again.
                socket.Opened += socket_Opened;
                socket.Closed += socket_Closed;
                socket.Error += socket_Error;

                socket.MessageReceived += socket_MessageReceived;
            }
        }

        void socket_Error(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            // This is an exact type comparison, so subclasses of SocketException do not trigger a
            // rebuild. Other exceptions leave the current socket in place.
            if (e.Exception.GetType() == typeof(SocketException))
            {
                //an error will be thrown if any connection failed, regardless of whether a connection ever occurred or not.
                //When this happens, the instance is no longer able to connect.  We need to rebuild the instance.
                rebuildSocket();
            }
        }

        /// <summary>
        /// A socket created by rebuildSocket starts unopened, so connect must be called again after
        /// each rebuild.
        /// </summary>
        public void connect()
        {
            socket.Open();
        }

        public void disconnect()
        {
            socket.Close();
        }

        public void sendMessage(HaCommand command)
        {
            lock (this)
            {
                // A command sent while the state is anything other than Open is dropped without a
                // queue or an exception.
                if (socket.State == WebSocketState.Open)
                {
                    // TypeNameHandling.All writes $type names into the JSON, so the receiver can
                    // rebuild the concrete HaCommand subclass.
                    socket.Send(JsonConvert.SerializeObject(command, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.All }));
                }
            }
        }

        void socket_Closed(object sender, EventArgs e)
        { 
        }

        void socket_Opened(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Connecting also counts as connected, so this can return true before the handshake ends.
        /// During that time sendMessage still drops commands.
        /// </summary>
        public bool isConnected
        {
            get 
            {
                lock (this) return socket.State == WebSocketState.Open || socket.State == WebSocketState.Connecting; 
            }
        }
    }
}
