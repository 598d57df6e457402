/*
 * Keeps a socket.io connection to a cloud server alive and turns commands that arrive over it into
 * calls on a ZWaveSVC service, sending device, room, scene, rule and camera data back as "message"
 * events. The constructor starts a background watcher that calls startSocketClient, sleeps 20
 * seconds and schedules itself again. startSocketClient builds the Client once, wires its
 * handlers, and connects when it is not connected and a channel id is set. The "connect" handler
 * joins the channel and, after 15 seconds, sends the device and room lists. When the connection
 * closes, the close handler unhooks, disposes and nulls the shared socketIo field, so the next
 * watcher pass builds a fresh client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using InControl.SocketServer;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.ZWave.Common;
using SELNERIO.ZWave.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SocketIOClient;
using SocketIOClient.Messages;
using HaControllerInterface = SELNERIO.HA.DeviceController.Common.HaControllerInterface;

namespace SELNERIO.ZWave.WCFService {
    /// <summary>
    /// Holds at most one socket client at a time in socketIo. It is created lazily by
    /// startSocketClient and cleared by socketIo_SocketConnectionClosed, and both of those work
    /// under syncSocketIoLockObject.
    /// </summary>
    public class InControlSocketClient : MobileClientCommunicator, ICommandProcessedCallback {
        Client socketIo;
        /// <summary>
        /// Serialises creating, connecting and tearing down socketIo between the watcher task and
        /// the connection-closed handler, which can run on different threads.
        /// </summary>
        object syncSocketIoLockObject = new object();
        private ZWaveSVC service;
        /// <summary>
        /// The channel joined after connecting. When it is null or empty, startSocketClient still
        /// creates the client but never calls Connect.
        /// </summary>
        private string channelId;
        private bool isRunning;
        /// <summary>
        /// Passed as the first argument to every service call made here.
        /// </summary>
        private String serverPassword;
        /// <summary>
        /// The watcher starts before the constructor returns, so the first connection attempt runs
        /// on a thread-pool task while the caller is still using the new object.
        /// </summary>
        public InControlSocketClient( String channelId, String serverPassword, ZWaveSVC service )
        {
            this.channelId = channelId;
            this.serverPassword = serverPassword;
            this.service = service;
            isRunning = true;
            kickWatcher();
        }

        void dm_onDeviceLevelChange( Guid deviceId, HaControllerInterface.ChangeStateType changeType, double oldLevel, double newLevel ) {
          
        }

        /// <summary>
        /// Together with lastSocketError, limits cloud-loss alerts in socketIo_Error to a changed
        /// message that arrives more than 24 hours after the previous alert.
        /// </summary>
        string socketError;
        DateTime lastSocketError;
        /// <summary>
        /// Read by startSocketClient to refuse attempts within 20 seconds of the last one. It
        /// starts at DateTime.MinValue, so the first attempt always passes.
        /// </summary>
        DateTime lastConnectionAttempt;

        /// <summary>
        /// Because watchService calls this again at its end, the loop is a chain of separate tasks
        /// rather than a growing call stack, with one pass roughly every 20 seconds.
        /// </summary>
        void kickWatcher() {
            Task.Factory.StartNew( () => {
                watchService();
            } );
        }
        void watchService() {
            try {
                // Setting the process-wide default proxy affects every WebRequest in the process,
                // not only this client.
                WebRequest.DefaultWebProxy = null;
                startSocketClient( InControlHaService.cloudServer );
            } catch ( Exception ex ) {
                Logger.writeLog( "socket: WatchService crash", ex );
            }
            // The sleep follows every attempt, whether it succeeded or failed. It is exactly 20000
            // ms plus scheduling delay, so the next pass normally lands just past the 20-second
            // throttle; if it is somehow within 20 s, that pass does nothing and waits another 20
            // s.
            Thread.Sleep( 20000 );
            kickWatcher();
        }
        void startSocketClient( string serverAddress ) {

            lock ( syncSocketIoLockObject ) {
                // Throttle example: after an attempt at t=0 s, a call at t=15 s sees 15 ≤ 20 and
                // returns without touching the socket, while a call at t=21 s proceeds.
                if ( ( DateTime.Now - lastConnectionAttempt ).TotalSeconds <= 20 ) {
                    return;
                }
                // Stamped before trying, so a failed attempt also counts toward the throttle.
                lastConnectionAttempt = DateTime.Now;
                try {
                    // Handlers are wired only when the client is created. Later passes reuse the
                    // same client and only reconnect it.
                    if ( socketIo == null ) {
                        socketIo = new Client( serverAddress );
                        socketIo.Opened += socketIo_Opened;
                        socketIo.Message += socketIo_Message;
                        socketIo.SocketConnectionClosed += socketIo_SocketConnectionClosed;
                        socketIo.Error += socketIo_Error;
                        socketIo.On( "connect", ( fn ) => {
                            processConnection( socketIo );
                        } );
                        // Exceptions from "message" events are swallowed here. The "command"
                        // handler below lets them propagate to the client library instead.
                        socketIo.On( "message", ( IMessage data ) => {
                            try {
                                processCommands( data, socketIo );
                            } catch ( Exception ex ) { }
                        } );
                        socketIo.On( "command", ( IMessage data ) => {
                            processCommands( data, socketIo );
                        } );
                     
                    }

                    // The log shows only the first five characters of the channel id. An id of
                    // five characters or fewer prints "none set" even though it is set and the
                    // connect still happens.
                    if ( !socketIo.IsConnected && !String.IsNullOrEmpty(channelId)) {
                        try {
                            Logger.writeLog( string.Format( "Cloud: Attempting to connect to cloud server over chanId: {0}...", ( channelId.Length > 5 ? channelId.Substring( 0, 5 ) : "none set" ) ) );
                        } catch {}
                        socketIo.Connect();
                    }
                } catch ( NullReferenceException nre ) {
                    if ( socketIo != null ) {
                        socketIo.Opened -= socketIo_Opened;
                        socketIo.Message -= socketIo_Message;
                        socketIo.SocketConnectionClosed -= socketIo_SocketConnectionClosed;
                        socketIo.Error -= socketIo_Error;
                        socketIo.Dispose();
                        socketIo = null;
                    }
                } catch ( Exception ex ) {
                    Logger.writeLog( "Error with Cloud Connection: " + ex.Message + " " + ex.StackTrace );
                }
            }
        }



      
        /// <summary>
        /// Runs for each "connect" event on the client captured when the handler was registered.
        /// The online flag is set immediately, and the initial device and room push waits 15
        /// seconds on a background task.
        /// </summary>
        private void processConnection( Client socket ) {

            Logger.writeLog( string.Format( "Cloud: Cloud connected!" ) );
           
            socket.Emit("join_channel", channelId);
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(15000);
                emitDeviceData(socket);
                emitRoomData(socket);

            });
            // socketIo_Error and socketIo_SocketConnectionClosed set this back to false.
            DBSettings.isCloudOnline = true;
        }

        /// <summary>
        /// Echoes the raw event to the console in green and then restores the previous colour. It
        /// forwards the first argument as compact JSON through raiseMessageReceived, then reads
        /// that argument as a JsonCommand and dispatches on serviceCommand. Unknown commands fall
        /// through to the default case and are ignored.
        /// </summary>
        private void processCommands( IMessage data, Client socket )
        {

            ConsoleColor previousColor = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine("recv [socket].[command] event " + data.Json.ToJsonString());
            Console.ForegroundColor = previousColor;
           
            // The first argument is cast to JObject, so any other first argument throws here
            // before dispatch.
            raiseMessageReceived(((JObject)data.Json.Args[0]).ToString(Formatting.None), socket, this);

            JsonCommand command = data.Json.GetFirstArgAs<JsonCommand>();

            switch (command.serviceCommand)
            {
                // Sends every device whose mobileHidden is false.
                case "devices":
                    emitDeviceData(socket);
                break;
                // Expects extra.device to hold a serialised HaDevice, deserialises it with a fresh
                // JsonSerializer and passes it to updateDeviceLevel. Any failure, including a
                // missing "device" property, is logged and nothing is sent back.
                case "device":
                    try
                    {

                        var extra = command.extra as JObject;
                        var deviceToken = extra.Property("device").Value;
                        if (extra != null)
                        {
                            var device = (new JsonSerializer()).Deserialize(new JTokenReader(deviceToken), typeof(HaDevice)) as HaDevice;
                            if (device!=null)
                                service.updateDeviceLevel(serverPassword, device);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.writeLog("Unexpected data received from socket.io device", ex);
                    }
                    break;
                // presetLocation and level are read as long and narrowed to int. The refresh
                // afterwards is keyed on nodeId, not deviceId, and is skipped when nodeId is not a
                // Guid.
                case "levelPreset":
                    try
                    {

                        var extra = command.extra as JObject;
                        long presetLocation = (long)extra.Property("presetLocation").Value;
                        String nodeId = (String)extra.Property("nodeId").Value;
                        long level = (long)extra.Property("level").Value;
                        String deviceId = (String)extra.Property("deviceId").Value;
                        service.setLevelPreset(serverPassword, nodeId, deviceId, (int)presetLocation, (int)level);
                        Guid deviceGuid;
                        if (Guid.TryParse(nodeId, out deviceGuid))
                            emitDeviceData(socket, deviceGuid);
                    }
                    catch (Exception ex)
                    {
                        Logger.writeLog("levelPreset", ex);
                    }
                    break;
                // An id that does not parse is silently ignored. On success, only the renamed
                // device is sent back, so clients see the new name.
                case "renameDevice":
                    try
                    {
                        var extra = command.extra as JObject;
                        var deviceIdText = (String)extra.Property("deviceId").Value;
                        var newName = (String)extra.Property("deviceName").Value;
                        Guid deviceId;
                        if (Guid.TryParse(deviceIdText, out deviceId))
                        {
                            service.renameDevice(serverPassword, deviceId, newName);
                            emitDeviceData(socket, deviceId);

                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.writeLog("renameDevice", ex);
                    }
                    break;
                // hours, minutes, seconds and powered must all be present, because a missing
                // property fails at .Value and is logged. The fourth service argument is passed as
                // null, and no reply is emitted.
                case "setDeviceTimer":
                    try
                    {

                        var extra = command.extra as JObject;
                        bool powered = (bool)extra.Property("powered").Value;
                        int minutes = (int)extra.Property("minutes").Value;
                        int seconds = (int)extra.Property("seconds").Value;
                        int hours = (int)extra.Property("hours").Value;
                        var deviceIdText = (String)extra.Property("deviceId").Value;
                        Guid deviceId;
                        if (Guid.TryParse(deviceIdText, out deviceId))
                        {
                            service.setDeviceTimer(serverPassword, powered, deviceId, null, hours, minutes, seconds);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.writeLog("renameDevice", ex);
                    }
                    break;
                // Failures while sending rooms are dropped without logging.
                case "rooms":
           
                        try
                        {
                            emitRoomData(socket);
                        }
                        catch (Exception ex)
                        {
                    
                        }
            
                       
                    break;
                // The caller's deviceIdentifier decides in emitSceneData whether the scene list is
                // cut to two entries.
                case "getScenes":
                    try
                    {
                        emitSceneData(socket, command.deviceIdentifier);
                    }
                    catch ( Exception ex )
                    {

                    }
                    break;
                // Activates the scene with the third argument set to true. A non-Guid sceneId does
                // nothing, and no reply is sent.
                case "activateSceneByGuid":
                    try
                    {
                         var extra = command.extra as JObject;
                        var sceneIdText = (String)extra.Property("sceneId").Value;

                        Guid sceneId;
                        if ( Guid.TryParse( sceneIdText, out sceneId ) ) {
                            service.activateSceneByGuid( serverPassword, sceneId, true );              
                        }
                    }
                    catch ( Exception ex )
                    {
                        Logger.writeLog( "renameDevice", ex );
                    }
                break;
                // The thermostat cases have no try block, so a missing property throws out of
                // processCommands. fanMode is parsed with Enum.TryParse, which accepts a member
                // name or a numeric string such as "1". When parsing fails the service call is
                // skipped, but the device is still re-sent if nodeId is a Guid.
                case "thermoSetFanMode":
                    var fanModeData = command.extra as JObject;
                    string fanModeNodeId = "";
                    string fanMode = "";
                    if (fanModeData.GetType() == typeof(JObject) )
                    {
                        fanModeNodeId = (String)fanModeData.Property("nodeId").Value;
                        fanMode = fanModeData.Property("fanMode").Value.ToString();
                    }
                    else if ( fanModeData.GetType( ) == typeof( JContainer) ) {

                        fanModeNodeId = fanModeData["nodeId"].Value<string>();
                        fanMode = fanModeData["fanMode"].Value<string>();

                    }
                    ThermoFanMode parsedFanMode;
                    if (Enum.TryParse(fanMode, out parsedFanMode))
                    {
                        service.setThermoFanMode(serverPassword, fanModeNodeId, parsedFanMode );
                    }
                    Guid fanModeDeviceId;
                    if (Guid.TryParse(fanModeNodeId, out fanModeDeviceId))
                        emitDeviceData(socket, fanModeDeviceId);
                break;
                // Works the same way as the fan-mode case: the service call happens only if the
                // text parses to ThermoSystemMode, and the refresh happens only if nodeId parses
                // to a Guid.
                case "thermoSetSystemMode":
                    var systemModeData = command.extra as JObject;
                    String systemModeNodeId = (String)systemModeData.Property("nodeId").Value;
                    var systemModeText = systemModeData.Property("systemMode").Value.ToString();
                    ThermoSystemMode systemMode;
                    if (Enum.TryParse(systemModeText, out systemMode))
                    {
                        service.setThermoSystemMode(serverPassword, systemModeNodeId, systemMode);

                    }
                    Guid systemModeDeviceId;
                    if (Guid.TryParse(systemModeNodeId, out systemModeDeviceId))
                        emitDeviceData(socket, systemModeDeviceId);
                break;
                // temperatureValue is converted by the explicit JToken-to-decimal cast. The
                // setpoint is always sent to the service, and only the refresh depends on nodeId
                // being a Guid.
                case "thermoSetPoint":
                    var setPointData = command.extra as JObject;
                    String setPointNodeId = (String)setPointData.Property("nodeId").Value;
                    String setPointName = (String)setPointData.Property("setPointName").Value;
                    decimal temperatureValue = (decimal) setPointData.Property("temperatureValue").Value;
                    
                    service.setThermoSetpoint(serverPassword, setPointNodeId, setPointName, temperatureValue);
                    Guid setPointDeviceId;
                    if (Guid.TryParse(setPointNodeId, out setPointDeviceId))
                        emitDeviceData(socket, setPointDeviceId);
                break;
                // Replies with commandType "rules" and the service's rule list.
                case "getRules":
                        socket.Emit("message", new JsonCommand(){ commandType="rules", commandData = service.getRules(serverPassword)});
                        
                break;
                // The Guid.TryParse result is not checked, so only a null result from
                // Rules.getRule stops the save. The rule is saved again with its stored fields and
                // only isEnabled replaced.
                case "ruleEnabled":
                    var ruleEnabledData = command.extra as JObject;
                    Guid ruleId;
                    var ruleIdStr = (string)ruleEnabledData.Property("ruleId").Value;
                    var enabled = (bool)ruleEnabledData.Property("isEnabled").Value;
                    Guid.TryParse(ruleIdStr, out ruleId);
                    var rule = Rules.getRule(ruleId);
                    if(rule == null) break;
                    service.saveRule(serverPassword, ruleId, rule.ruleName, rule.description, 
                        enabled, rule.enableLogging, rule.scriptName, rule.ruleTriggerId);

                break;
                  // The reply is an anonymous object, so the client receives the properties
                  // deviceId and snapshot under commandType "ipCameraImage".
                  case "getCameraSnapshot":
                    try
                    {
                        Guid deviceId;
                        var snapshotData = command.extra as JObject;
                        Guid.TryParse((string)snapshotData.Property("deviceId").Value, out deviceId);
                        var image = service.getCameraSnapshot(serverPassword, deviceId);
                        socket.Emit("message", 
                            new JsonCommand { 
                                commandType = "ipCameraImage",
                                commandData = new {
                                    deviceId,
                                    snapshot = image,
                                }
                            });
                    }
                    catch ( Exception ex ) {
                        Logger.writeLog("Error getting camera snapshot", ex);
                    }
                break;
                default:
				break;
                
            }
        }

        #region implemented abstract members of MobileSocketServer

        /// <summary>
        /// oSession is not used. The reply goes out on whatever client socketIo holds at the moment
        /// of the call.
        /// </summary>
        public void sendResponseBack( object oSession, string jsonMessage ) {
            socketIo.Emit("message", jsonMessage);
        }
       

        private void emitRoomData(Client socket) {
            socket.Emit("message", new JsonCommand { commandType = "rooms", commandData = service.getRooms(serverPassword) });
            Console.WriteLine("Emitting deviceData"); 
        }

        /// <summary>
        /// Where is deferred, so the mobileHidden filter runs when Emit serialises the sequence,
        /// not on this line.
        /// </summary>
        void emitDeviceData( Client socket ) {
            var devices = service.devices(serverPassword).Where(d => !d.mobileHidden);
            socket.Emit("message", new JsonCommand { commandType = "device", commandData = devices });
            Console.WriteLine("Emitting deviceData"); 
        }
        /// <summary>
        /// Wraps the device in a one-element list so clients get the same "device" shape as the
        /// full list. Hidden devices produce no message, and errors are swallowed.
        /// </summary>
        void emitDeviceData(Client socket, Guid deviceId)
        {
            try
            {
                var haDevice = service.getDevice(serverPassword, deviceId.ToString());
                if(!haDevice.mobileHidden)
                {
                    socket.Emit("message", new JsonCommand { commandType = "device", commandData = new List<HaDevice>{haDevice}});
                    Console.WriteLine("Emitting deviceData");   
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// For callers outside a socket event: it sends on the current socketIo field instead of a
        /// passed client.
        /// </summary>
        public void emitDeviceData( Guid deviceId ) {
            try
            {
                var haDevice = service.getDevice(serverPassword, deviceId.ToString());
                if(!haDevice.mobileHidden)
                {
                    socketIo.Emit("message", new JsonCommand { commandType = "device", commandData = new List<HaDevice>{haDevice}});
                    Console.WriteLine("Emitting deviceData");   
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Sends only the first two scenes when the license is iPhoneFree and deviceIdentifier is
        /// null or listed in paidApps; otherwise it sends them all. For example, a free license
        /// with a null identifier gets two scenes, while a free license with an identifier not in
        /// paidApps gets every scene. Only the full-list branch catches exceptions.
        /// </summary>
        void emitSceneData( Client socket, string deviceIdentifier ) {
            List<String> paidApps = new List<string>() { "com.ElraRio.InControl" };
            List<String> iphoneApps = new List<string>();
            iphoneApps.Add("com.ElraRio.InControlPaid");
            iphoneApps.Add("com.Selnerio.InControl");
            if (service.license.productType == LicenseType.iPhoneFree
                && (deviceIdentifier == null || paidApps.Contains(deviceIdentifier)))
            {
                socket.Emit("message", new JsonCommand() { commandType = "scenes", commandData = service.getScenes(serverPassword).Take(2) });
            }
            else
            {
                try {
                    socket.Emit("message", new JsonCommand() { commandType = "scenes", commandData = service.getScenes(serverPassword) });
                } catch {}
            }
            Console.WriteLine("Emitting deviceData");
        }
        /// <summary>
        /// Logs the error and any inner exception, then marks the cloud offline. Alert example:
        /// message "A" at t=0 raises an alert because lastSocketError starts at MinValue; a
        /// different message "B" two hours later raises none; "B" again at t=30 h raises one. A
        /// repeat of the last alerted message never raises another alert.
        /// </summary>
        void socketIo_Error( object sender, SocketIOClient.ErrorEventArgs e ) {
            try {
                Logger.writeLog( 
                    string.Format(
                        "Cloud: SocketIo_Error (msg) " + e.Message + " :-: " + ( e.Exception != null ? e.Exception.Message : "" ) ),
                        e.Exception );
                if ( e.Exception != null && e.Exception.InnerException != null ) {
                    Logger.writeLog(
                        string.Format( "Cloud: SocketIo_Error (inner)" ),
                        e.Exception.InnerException );
                }
                if ( socketError != e.Message ) {
                    if ( ( DateTime.Now - lastSocketError ).TotalHours > 24 ) {
                        socketError = e.Message;
                        Alert.createAlert( string.Format( "Your connection to the cloud server has been lost: {0}", socketError ), Alert.AlertType.Warn );
                        lastSocketError = DateTime.Now;
                    }
                }
                DBSettings.isCloudOnline = false;
            } catch {}
        }

        /// <summary>
        /// The four event handlers are removed from the socketIo field, not from sender, before it
        /// is closed, disposed and nulled under the lock. The next watcher pass past the 20-second
        /// throttle then creates a new Client. Exceptions anywhere here are swallowed.
        /// </summary>
        void socketIo_SocketConnectionClosed( object sender, EventArgs e ) {
            try {
                lock ( syncSocketIoLockObject ) {
                    var client = sender as SocketIOClient.Client;
                    try {
                        Logger.writeLog( string.Format( "socket: Cloud: SocketConnectionClosed Error Message = " + client.LastErrorMessage ) );
                    } catch ( Exception ex ) { Logger.writeLog( "socket: error in socketConClosed", ex ); }
                    socketIo.Opened -= socketIo_Opened;
                    socketIo.Message -= socketIo_Message;
                    socketIo.SocketConnectionClosed -= socketIo_SocketConnectionClosed;
                    socketIo.Error -= socketIo_Error;
                    socketIo.Close();
                    socketIo.Dispose();
                    socketIo = null;
                    DBSettings.isCloudOnline = false;
                }
            } catch ( Exception ex ) { }
        }
        private void socketIo_Message( object sender, MessageEventArgs e ) {
            
        }

        /// <summary>
        /// Only logs. Joining the channel happens in the "connect" handler registered in
        /// startSocketClient.
        /// </summary>
        void socketIo_Opened( object sender, EventArgs e ) {
            
            Logger.writeLog( "socket: Opened!" );
        }

        #endregion
    }
    /// <summary>
    /// Has no members other than an empty constructor.
    /// </summary>
    public class JsonCommandProcessor
    {
        public JsonCommandProcessor( )
        {
            
        }
    }
}
