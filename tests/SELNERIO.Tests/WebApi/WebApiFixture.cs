using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CloudService;
using ControlThink.ZWave.Devices.Specific;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.ZWave.Data;
using SELNERIO.ZWave.WCFService;
using Manager = SELNERIO.HA.DeviceController.Common.HaControllerInterface.DeviceManager;

namespace SELNERIO.Tests.WebApi
{
    /// <summary>
    /// One service start for the class: ZWaveWCFHost on a new database holding four devices of
    /// the ControlThink stand-in network, password "secret", the direct-connect server and the
    /// cloud link pointed at the cloud stand-in. The host runs in its own application domain,
    /// as in its own process, so its DeviceManager singleton is not the one of other tests.
    /// </summary>
    public class WebApiFixture : IDisposable
    {
        public const string Password = "secret";
        public const string CloudUser = "owner@home.example";
        public const string Channel = "channel-0001";

        public CloudServer cloud;
        public HostRunner host;
        public string baseUrl;
        public int directPort;
        public Guid porch, dimmer, thermostat, backDoor;
        private AppDomain domain;

        public WebApiFixture() : this(0)
        {
        }

        /// <summary>
        /// With a stick port, the host's Z-Wave stick is the one on the network (the gateway stick
        /// type) at that port, stubs/ZWaveStick, in place of the ControlThink stand-in.
        /// </summary>
        internal WebApiFixture(int stickPort)
        {
            cloud = new CloudServer(freePort(), CloudUser, "cloudpw");
            cloud.start();

            domain = TestData.newDomain("WebApi");
            host = (HostRunner)domain.CreateInstanceAndUnwrap(typeof(HostRunner).Assembly.FullName, typeof(HostRunner).FullName);
            int wcfPort = freePort();
            directPort = freePort();
            var ids = host.start(Path.Combine(Path.GetTempPath(), "selnerio-tests", "webapi-" + Guid.NewGuid().ToString("N")), wcfPort, directPort, "http://localhost:" + cloud.port, stickPort);
            porch = ids[0];
            dimmer = ids[1];
            thermostat = ids[2];
            backDoor = ids[3];
            baseUrl = "http://localhost:" + wcfPort + "/zwave/";
        }

        public JToken get(string path)
        {
            using (var web = new WebClient())
            {
                return parse(web.DownloadString(baseUrl + path));
            }
        }

        /// <summary>
        /// PUT with a JSON body (the wrapped parameters of the operation), or with none.
        /// </summary>
        public JToken put(string path, object body)
        {
            using (var web = new WebClient())
            {
                if (body != null)
                    web.Headers[HttpRequestHeader.ContentType] = "application/json";
                return parse(web.UploadString(baseUrl + path, "PUT", body == null ? "" : JsonConvert.SerializeObject(body, wcfDates)));
            }
        }

        /// <summary>
        /// The service's JSON serializer reads dates only as \/Date(ms)\/.
        /// </summary>
        private static readonly JsonSerializerSettings wcfDates = new JsonSerializerSettings() { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat };

        private static JToken parse(string json)
        {
            return string.IsNullOrEmpty(json) ? null : JToken.Parse(json);
        }

        public static bool waitFor(Func<bool> done, int seconds)
        {
            return TestData.waitFor(done, seconds);
        }

        public static int freePort()
        {
            return TestData.freePort();
        }

        public void Dispose()
        {
            cloud.stop();
            host.stop();
        }
    }

    /// <summary>
    /// Runs inside the host's application domain: sets up the data folder and the settings,
    /// starts ZWaveWCFHost as the service does, and reads the stand-in network's nodes.
    /// </summary>
    public class HostRunner : MarshalByRefObject
    {
        private ZWaveWCFHost host;
        private int rulesChanges;

        /// <summary>
        /// Runs work on a thread of its own that takes nothing from the calling context: under
        /// Mono a call from another application domain carries a transaction, which the database
        /// connections would join and keep locked.
        /// </summary>
        private static T run<T>(Func<T> work)
        {
            T result = default(T);
            Exception error = null;
            Thread thread;
            using (ExecutionContext.SuppressFlow())
            {
                thread = new Thread(() =>
                {
                    try { result = work(); }
                    catch (Exception ex) { error = ex; }
                });
                thread.Start();
            }
            thread.Join();
            if (error != null)
                throw new InvalidOperationException(error.Message, error);
            return result;
        }

        public Guid[] start(string folder, int wcfPort, int directPort, string cloudServer, int stickPort)
        {
            return run(() => startHost(folder, wcfPort, directPort, cloudServer, stickPort));
        }

        private Guid[] startHost(string folder, int wcfPort, int directPort, string cloudServer, int stickPort)
        {
            Directory.CreateDirectory(folder);
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins"));
            Settings.ApplicationDataDirectory = folder;
            DBHealth.checkHealth();
            DBSettings.usbStickType = stickPort == 0 ? UsbStickType.XSTICK : UsbStickType.OpenZwaveHttpGateway;
            if (stickPort != 0)
            {
                DBSettings.openZWaveComPort = 1;
                DBSettings.zwaveGatewayIp = "127.0.0.1";
                DBSettings.zwaveGatewayPort = stickPort;
            }
            string controller = stickPort == 0 ? "haZWaveController" : "HaZenZWaveController";
            DBSettings.requiresPassword = true;
            DBSettings.password = WebApiFixture.Password;
            DBSettings.directConnectPort = directPort;
            DBSettings.cloudUserName = WebApiFixture.CloudUser;
            DBSettings.cloudPassword = "cloudpw";
            DBSettings.channelId = WebApiFixture.Channel;
            InControlHaService.cloudServer = cloudServer;
            // The weather plugin, when other tests have put it in plugins\, asks this machine.
            DBSettings.setSetting("WeatherServiceUrl", cloudServer + "/weather?q={lat},{long}");
            var ids = new Guid[]
            {
                DbHaDevice.saveDevice(null, 2, "2", "Porch light", "StandardSwitch", DeviceProviderTypes.ZWave, controller),
                DbHaDevice.saveDevice(null, 3, "3", "Living room dimmer", "DimmerSwitch", DeviceProviderTypes.ZWave, controller),
                DbHaDevice.saveDevice(null, 4, "4", "Hall thermostat", "Thermostat", DeviceProviderTypes.ZWave, controller),
                DbHaDevice.saveDevice(null, 5, "5", "Back door", "BinarySensor", DeviceProviderTypes.ZWave, controller)
            };

            host = new ZWaveWCFHost(wcfPort, false);
            host.zWaveServiceSingleton.RulesChanged += (sender, e) => Interlocked.Increment(ref rulesChanges);
            host.start();
            var dm = Manager.getDeviceManager();
            WebApiFixture.waitFor(() => ids.All(id => dm.getDevice(id) != null), 30);
            return ids;
        }

        public byte nodeLevel(byte nodeId)
        {
            return node(nodeId).Level;
        }

        public byte[] groupMembers(byte nodeId, byte groupId)
        {
            return node(nodeId).Groups[groupId].Select(d => d.NodeID).ToArray();
        }

        public decimal setPoint(byte nodeId, string name)
        {
            var thermostat = (GeneralThermostatV2)node(nodeId);
            return thermostat.ThermostatSetpoints[(ControlThink.ZWave.Devices.ThermostatSetpointType)Enum.Parse(typeof(ControlThink.ZWave.Devices.ThermostatSetpointType), name)].Temperature.Value;
        }

        private static ControlThink.ZWave.Devices.ZWaveDevice node(byte nodeId)
        {
            var controller = new ControlThink.ZWave.ZWaveController();
            controller.Connect();
            return controller.Devices.GetByNodeID(nodeId);
        }

        /// <summary>
        /// How often the web API raised RulesChanged, the event the service reloads its rules on.
        /// </summary>
        public int rulesChanged()
        {
            return rulesChanges;
        }

        public bool cloudOnline()
        {
            return run(() => DBSettings.isCloudOnline);
        }

        public void stop()
        {
            run(() => { host.stop(); return true; });
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
