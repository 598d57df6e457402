/*
 * Connects to a C-Gate server over three TCP sockets (control, event and status) and turns the
 * text lines it receives into level changes on tracked lighting devices, or into discovery of new
 * ones. It also sends "lighting" commands back over the control socket. connectToCGate opens the
 * sockets and starts one shared asynchronous read loop, myReadCallback. That loop joins partial
 * chunks into whole CRLF-terminated lines and hands each line to processMessage. finishedTracking
 * starts and syncs the configured project and runs a background thread that sends "tree" every ten
 * minutes until stop clears isOnline.
 */
namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface.Controllers
{
    using global::SELNERIO.HA.DeviceController.Common;
    using global::SELNERIO.HA.DeviceController.Common.Device;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// Levels here are percentages (0–100) on the HaDevice side and 0–255 on the C-Gate side; the
    /// two convert methods translate between them.
    /// </summary>
    public class HaClipsalController : HaController, IHaController
    {
        /// <summary>
        /// Tracked devices keyed by the provider device id string, which is the address token
        /// matched against incoming lines and sent back in commands.
        /// </summary>
        private Dictionary<String, HaDevice> devices = new Dictionary<String, HaDevice>();
        /// <summary>
        /// Loop condition for the poll thread; stop sets it false and finishedTracking sets it true
        /// again before starting a new poll thread.
        /// </summary>
        private bool isOnline = true;

        public string controllerName
        {
            get { return "HaClipsalController"; }
            set
            {

            }
        }

        public HaClipsalController()
        {

            // The sockets are opened as soon as the controller is built, so the settings must
            // already hold the host and ports at construction time.
            connectToCGate();
        }

        private TcpClient controlClient;
        private TcpClient eventClient;
        private TcpClient statusClient;
        public void connectToCGate()
        {
            // With an empty host address nothing is opened and the three clients stay null, so
            // later sendCommand calls fail inside its catch and are only logged.
            if (global::SELNERIO.ZWave.BusinessObjects.DBSettings.clipsalHostAddress.ToString().Length > 0)
            {
                try
                {

                    Console.WriteLine("Connecting to C-Gate sockets at " + global::SELNERIO.ZWave.BusinessObjects.DBSettings.clipsalHostAddress.ToString());

                    Console.WriteLine("Control Port: " + global::SELNERIO.ZWave.BusinessObjects.DBSettings.clipsalControlPort);
                    Console.WriteLine("Event Port: " + global::SELNERIO.ZWave.BusinessObjects.DBSettings.clipsalEventPort);
                    Console.WriteLine("Status Port: " + global::SELNERIO.ZWave.BusinessObjects.DBSettings.clipsalStatusPort);


                    controlClient = new TcpClient();
                    eventClient = new TcpClient();
                    statusClient = new TcpClient();

                    // Receive buffers are sized to each client's ReceiveBufferSize and reused for
                    // every read on that socket.
                    byte[] controlBytes = new byte[controlClient.ReceiveBufferSize];
                    byte[] eventBytes = new byte[eventClient.ReceiveBufferSize];
                    byte[] statusBytes = new byte[statusClient.ReceiveBufferSize];

                    // The connects run in order, so if one port refuses, the sockets after it stay
                    // unconnected and the catch below only logs the error.
                    controlClient.Connect(global::SELNERIO.ZWave.BusinessObjects.DBSettings.clipsalHostAddress, global::SELNERIO.ZWave.BusinessObjects.DBSettings.clipsalControlPort);
                    eventClient.Connect(global::SELNERIO.ZWave.BusinessObjects.DBSettings.clipsalHostAddress, global::SELNERIO.ZWave.BusinessObjects.DBSettings.clipsalEventPort);
                    statusClient.Connect(global::SELNERIO.ZWave.BusinessObjects.DBSettings.clipsalHostAddress, global::SELNERIO.ZWave.BusinessObjects.DBSettings.clipsalStatusPort);


                    NetworkStream controlStream = controlClient.GetStream();
                    NetworkStream eventStream = eventClient.GetStream();
                    NetworkStream statusStream = statusClient.GetStream();

                    // Each socket gets its own StreamInfo carrying its buffer, stream type, stream
                    // and partial-line accumulator, so the one shared callback can tell the
                    // sockets apart and keep their partial text separate.
                    Clipsal.StreamInfo controlStreamInfo = new Clipsal.StreamInfo();
                    controlStreamInfo.streamBuffer = controlBytes;
                    controlStreamInfo.streamType = Clipsal.clipsalStreamType.controlStream;
                    controlStreamInfo.streamObject = controlStream;
                    controlStreamInfo.streamMessage = "";
                    controlStream.BeginRead(controlBytes, 0, controlBytes.Length, new AsyncCallback(myReadCallback), controlStreamInfo);

                    Clipsal.StreamInfo eventStreamInfo = new Clipsal.StreamInfo();
                    eventStreamInfo.streamBuffer = eventBytes;
                    eventStreamInfo.streamType = Clipsal.clipsalStreamType.eventStream;
                    eventStreamInfo.streamObject = eventStream;
                    eventStreamInfo.streamMessage = "";
                    eventStream.BeginRead(eventBytes, 0, eventBytes.Length, new AsyncCallback(myReadCallback), eventStreamInfo);

                    Clipsal.StreamInfo statusStreamInfo = new Clipsal.StreamInfo();
                    statusStreamInfo.streamBuffer = statusBytes;
                    statusStreamInfo.streamType = Clipsal.clipsalStreamType.statusStream;
                    statusStreamInfo.streamObject = statusStream;
                    statusStreamInfo.streamMessage = "";
                    statusStream.BeginRead(statusBytes, 0, statusBytes.Length, new AsyncCallback(myReadCallback), statusStreamInfo);



                }
                catch (Exception e)
                {
                    Console.WriteLine("Error getting the socet connection established");
                    Console.WriteLine(e.Message);
                }

            }
        }

        /// <summary>
        /// Read loop for all three sockets: it decodes the buffer, splits complete text into lines,
        /// then calls EndRead and re-arms BeginRead with the same StreamInfo. The loop ends only
        /// when EndRead reports 0 bytes, meaning the peer closed, or when an exception escapes to
        /// the outer catch.
        /// </summary>
        public void myReadCallback(IAsyncResult ar)
        {
            try
            {
                Clipsal.StreamInfo streamInfo = (Clipsal.StreamInfo)ar.AsyncState;
                Console.WriteLine("INCOMING " + streamInfo.streamType.ToString());

                // The whole buffer is decoded and trailing NULs are trimmed, which only works
                // because the buffer is zeroed after each read on the next line; otherwise bytes
                // from a longer earlier read would be appended to a shorter later one.
                string data = new ASCIIEncoding().GetString(streamInfo.streamBuffer).TrimEnd('\0');
                Array.Clear(streamInfo.streamBuffer, 0, streamInfo.streamBuffer.Length);

                // A chunk that does not end in a newline is held in streamMessage. Example:
                // "lighting o" is stored, then "n G\r\n" arrives and yields "lighting on G\r\n",
                // which splits into "lighting on G" and a trailing "" that processMessage ignores.
                if (data.EndsWith("\n"))
                {
                    data = streamInfo.streamMessage + data;
                    string[] messages = data.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                    foreach (string message in messages)
                    {
                        try
                        {
                            // Each line is processed in its own try, so a malformed line (too few
                            // tokens, a non-numeric level) is logged and the remaining lines in
                            // the chunk are still handled.
                            processMessage(streamInfo, message);
                        }
                        catch (Exception exMsg)
                        {
                            Console.WriteLine("Error processing message: " + exMsg.Message);
                        }
                    }
                    streamInfo.streamMessage = "";
                }
                else if (data.Length > 0)
                {
                    streamInfo.streamMessage += data;
                }
                else if (data.Length == 0)
                {
                    Console.WriteLine("Blank message received.");
                }

                try
                {
                    // A return here leaves no read pending, so that socket receives nothing more
                    // until connectToCGate runs again.
                    if (streamInfo.streamObject.EndRead(ar) == 0) return;
                }
                catch (Exception exRead)
                {
                    Console.WriteLine("Error trying to EndRead: {0}, {1}", exRead.Message, (exRead.InnerException != null ? exRead.InnerException.Message : ""));
                    Console.WriteLine(exRead.Message);
                }
                // Re-arming with the same StreamInfo keeps the partial-line text for this socket
                // across reads.
                streamInfo.streamObject.BeginRead(streamInfo.streamBuffer, 0, streamInfo.streamBuffer.Length, new AsyncCallback(myReadCallback), streamInfo);

            }
            catch (Exception e)
            {
                Console.WriteLine("Error in myReadCallback");
                Console.WriteLine(e.Message);
            }

        }

        /// <summary>
        /// Status-socket lines look like "lighting on|off|ramp &lt;address&gt; …". Control-socket
        /// lines are used only when they start with "320" and have exactly 8 space-separated
        /// tokens. Lines for unknown addresses are dropped on the status socket, while on the
        /// control socket they trigger discovery.
        /// </summary>
        public void processMessage(Clipsal.StreamInfo streamInfo, string msg)
        {
            if (msg.Length == 0) return;

            // Some status messages are in the control line - need to check this one...
            Console.WriteLine("RCV " + streamInfo.streamType.ToString() + ": " + msg);


            // Status lines always return here, so the control-stream branch below never sees them.
            if (streamInfo.streamType == Clipsal.clipsalStreamType.statusStream)
            {
                string[] data = msg.Split(' ');
                if (data[0] == "lighting")
                {
                    // Only addresses already added through trackDevice are updated; a short line
                    // makes data[2] throw, and the per-line catch in myReadCallback logs it.
                    if (devices.ContainsKey(data[2]))
                    {
                        HaDevice device = devices[data[2]];
                        if (data[1] == "on")
                        {
                            device.level = 100;
                        }
                        else if (data[1] == "off")
                        {
                            device.level = 0;
                        }
                        else if (data[1] == "ramp" && data.Length > 4 && data[4] == "0")
                        {
                            // Only ramps whose fifth token is "0" change the level; example
                            // "lighting ramp G 128 0" sets the level to 50.
                            int newLevel = convertFromClipsalLevel(data[3]);
                            device.level = (byte)newLevel;
                        }
                    }
                }
                return;

            }

            if (streamInfo.streamType == Clipsal.clipsalStreamType.controlStream)
            {
                string[] data = msg.Split(' ');
                // Status update
                if (data[0].Substring(0, 3) == "320")
                {
                    // The fifth token is expected as "name=value"; the part after "=" is read as a
                    // 0–255 level, so "level=255" gives 100.
                    if (data.Length == 8)
                    {
                        // An unknown address is reported as a new RELAY device whose name and id
                        // are both the address token.
                        if (devices.ContainsKey(data[2]))
                        {
                            // We know this device!
                            HaDevice device = devices[data[2]];
                            string[] status = data[4].Split('=');
                            int newLevel = convertFromClipsalLevel(status[1]);
                            device.level = (byte)newLevel;
                        }
                        else
                        {
                            // New device detected!
                            raiseDiscoveredDevice(DeviceProviderTypes.Clipsal, controllerName, DeviceType.RELAY, data[2], data[2]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps 0–255 to 0–100 with Convert.ToInt32 rounding: 128 gives 128/255*100 = 50.196, which
        /// becomes 50, and 255 gives 100. A non-numeric string makes int.Parse throw.
        /// </summary>
        public int convertFromClipsalLevel(String clipsalVal)
        {
            return Convert.ToInt32((int.Parse(clipsalVal) / 255.0) * 100);
        }

        /// <summary>
        /// Maps 0–100 to 0–255: 50 gives 127.5, and Convert.ToInt32 rounds half to even, so the
        /// result is 128; 100 gives 255.
        /// </summary>
        public int convertToClipsalLevel(int level)
        {
            return Convert.ToInt32((255 * level) / 100.0);
        }

        /// <summary>
        /// Writes one CRLF-terminated line to the control socket. The controlClient field is read
        /// at call time, so after a reconnect, commands go to the new socket; write errors are only
        /// logged.
        /// </summary>
        public void sendCommand(string cmd)
        {
            Console.WriteLine("CMD: " + cmd);
            Byte[] data = System.Text.Encoding.UTF8.GetBytes(cmd + "\r\n");
            try
            {
                NetworkStream ns = controlClient.GetStream();
                ns.Write(data, 0, data.Length);
                ns.Flush();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        public string controllerErrorMessage { get; set; }
        public bool hasControllerError { get; set; }

        /// <summary>
        /// Returns a new list, so callers can change the list without touching the tracked
        /// dictionary.
        /// </summary>
        public List<HaDevice> getHaDevices()
        {
            List<HaDevice> haDevices = new List<HaDevice>();
            foreach (KeyValuePair<String, HaDevice> dev in devices)
            {
                haDevices.Add(dev.Value);
            }
            return haDevices;
        }

        /// <summary>
        /// The key lookup uses ToString(), but the read casts providerId to String, so callers are
        /// expected to pass the id as a string.
        /// </summary>
        public HaDevice getHaDevice(object providerId)
        {
            HaDevice result = null;
            if (devices.ContainsKey(providerId.ToString()))
            {
                result = devices[(String)providerId];
            }
            return result;
        }

        public HaDevice getHaDevice(Guid deviceId)
        {
            return devices.Values.Where(d => d.deviceId == deviceId).FirstOrDefault();
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate uniqueName, so each address can be tracked only
        /// once per controller instance.
        /// </summary>
        public HaDevice trackDevice(HaDeviceDto haDevice)
        {
            HaDevice device = new HaDevice();
            device.providerType = haDevice.deviceProviderType;
            device.providerDeviceId = haDevice.uniqueName;
            device.displayOrder = 0;

            devices.Add(haDevice.uniqueName, device);
            return device;
        }

        public void setLevel(object providerDeviceId, int newLevel)
        {
            // lighting ramp <application> <group> <ramp level> <ramp rate>
            HaDevice device = devices[providerDeviceId.ToString()];
            string msg = "";
            // Non-relay devices get a ramp to the converted 0–255 level with the ramp-rate field
            // set to 0, per the line format above.
            if (device.deviceType != DeviceType.RELAY)
            {
                msg = "lighting ramp " + providerDeviceId.ToString() + " " + (convertToClipsalLevel(newLevel)) + " 0";
                sendCommand(msg);
            }
            else
            {
                Console.WriteLine("ERR: You tried to dim a standard switch, redirecting");
                String cmd = "off";
                // Relays cannot dim, so the percentage becomes on or off: 51 and above switch on,
                // and 50 or below switch off.
                if (newLevel > 50) cmd = "on";
                msg = "lighting " + cmd + " " + providerDeviceId.ToString();
                sendCommand(msg);
            }
        }

        public void setPower(object providerDeviceId, bool powered)
        {
            string pwr = "off";
            if (powered) pwr = "on";

            sendCommand("lighting " + pwr + " " + providerDeviceId.ToString());
        }

        public void executeSpecialCommand(object providerDeviceId, SpecialCommand command, object value)
        {

        }

        /// <summary>
        /// Set by finishedTracking and ended by stop; it stays null until finishedTracking first
        /// runs.
        /// </summary>
        Thread pollThread;
        /// <summary>
        /// Restarts the project session. It stops any earlier poll thread, starts the project,
        /// waits 2 s, requests a fast network sync, then starts the poll thread. Any exception is
        /// swallowed, so callers get no failure signal.
        /// </summary>
        public void finishedTracking()
        {
            try
            {
                if (global::SELNERIO.ZWave.BusinessObjects.DBSettings.clipsalHostAddress.ToString().Length > 0)
                {
                    stop();
                    isOnline = true;
                    // The project address is split on '/' and the third piece is kept: "//NAME/x"
                    // splits to "", "", "NAME", "x", giving "NAME". An address with fewer than two
                    // slashes throws and is swallowed by the outer catch.
                    string projectCleanAddress = global::SELNERIO.ZWave.BusinessObjects.DBSettings.clipsalProjectAddress.ToString().Split('/')[2];

                    // First let's tell C-Gate to start this project (regardless of whether it was already started!)
                    sendCommand("project start " + projectCleanAddress);
                    Thread.Sleep(2000);

                    // Tell it to sync the project now
                    sendCommand("net sync " + global::SELNERIO.ZWave.BusinessObjects.DBSettings.clipsalProjectAddress + " fast");
                    // The thread first waits 10 s for sync responses, then sends "tree" every 10
                    // minutes. isOnline is checked only between sleeps, so stop relies on Abort to
                    // end the wait.
                    ThreadStart job = new ThreadStart(() =>
                        {
                            try
                            {
                                // Wait on a seperate thread to receive status responses from a sync

                                Thread.Sleep(10 * 1000);


                                while (isOnline)
                                {
                                    sendCommand("tree " + global::SELNERIO.ZWave.BusinessObjects.DBSettings.clipsalProjectAddress);
                                    Thread.Sleep(10 * 60 * 1000);
                                }
                            }
                            catch
                            {

                            }
                        });

                    // As a background thread it does not keep the process alive on exit.
                    pollThread = new Thread(job);
                    pollThread.IsBackground = true;
                    pollThread.Start();

                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Proves the control port is reachable with a separate short-lived connection, then
        /// restarts the session and rebuilds all three sockets. Only a SocketException from that
        /// probe yields a false result, because the reconnect swallows its own errors.
        /// </summary>
        public ControllerTestResult testController()
        {
            try
            {
                TcpClient testClient = new TcpClient();
                testClient.Connect(global::SELNERIO.ZWave.BusinessObjects.DBSettings.clipsalHostAddress, global::SELNERIO.ZWave.BusinessObjects.DBSettings.clipsalControlPort);
                NetworkStream controlStream = testClient.GetStream();
                testClient.Close();

                // finishedTracking sends its project commands on the old control socket before the
                // sockets are closed and reopened below; the poll thread it starts later sends
                // over whatever controlClient holds at that moment.
                this.finishedTracking();

                if (eventClient.Connected) eventClient.GetStream().Close();
                eventClient.Close();
                if (statusClient.Connected) statusClient.GetStream().Close();
                statusClient.Close();
                if (controlClient.Connected) controlClient.GetStream().Close();
                controlClient.Close();
                Thread.Sleep(2000);
                // The 2 s pause comes before reopening the sockets, and the new read loops replace
                // the ones that ended when the old streams closed.
                connectToCGate();

                return new ControllerTestResult() { result = true, message = "Success!" };
            }
            catch (System.Net.Sockets.SocketException e)
            {
                String response = "Unable to connect to server. " + e.ToString();
                Console.WriteLine(response);
                return new ControllerTestResult() { result = false, message = response };
            }
        }

        public HaDeviceDetails getDeviceDetails(Object providerDeviceId)
        {
            return new HaDeviceDetails();
        }

        /// <summary>
        /// Ends polling by clearing isOnline and aborting the thread. Before finishedTracking has
        /// run, pollThread is null, and the resulting exception is ignored.
        /// </summary>
        public void stop()
        {
            try
            {
                isOnline = false;
                pollThread.Abort();
            }
            catch
            {

            }
        }
    }
}
