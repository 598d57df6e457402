using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.ZWave.Data;
using SELNERIO.ZWave.WCFService;
using Manager = SELNERIO.HA.DeviceController.Common.HaControllerInterface.DeviceManager;

namespace SELNERIO.Tests.Gui
{
    /// <summary>
    /// The service for the GUI's proxy: ZWaveWCFHost on a new database holding three devices of
    /// the ControlThink stand-in network, password "secret", a door code on the back door, and
    /// the direct-connect server. The host runs in its own application domain, as in its own
    /// process; this domain reads the same data folder, as the GUI does on the service's machine,
    /// and points Settings.wcfPort at the host.
    /// </summary>
    public class GuiServiceFixture : IDisposable
    {
        public GuiHostRunner host;
        public Guid porch, dimmer, backDoor;
        private AppDomain domain;

        public GuiServiceFixture()
        {
            string folder = Path.Combine(Path.GetTempPath(), "selnerio-tests", Guid.NewGuid().ToString("N"));
            int wcfPort = freePort();
            domain = TestData.newDomain("GuiService");
            host = (GuiHostRunner)domain.CreateInstanceAndUnwrap(typeof(GuiHostRunner).Assembly.FullName, typeof(GuiHostRunner).FullName);
            int directPort = freePort();
            var ids = host.start(folder, wcfPort, directPort);
            porch = ids[0];
            dimmer = ids[1];
            backDoor = ids[2];
            Settings.ApplicationDataDirectory = folder;
            Settings.remoteHost = "localhost";
            Settings.wcfPort = wcfPort;
            // The proxy reads the password and socket port from the service's database, which
            // the host's domain may hold locked for a moment.
            waitFor(() => DBSettings.password == "secret" && DBSettings.directConnectPort == directPort, 60);
        }

        public static bool waitFor(Func<bool> done, int seconds)
        {
            return TestData.waitFor(done, seconds);
        }

        private static int freePort()
        {
            return TestData.freePort();
        }

        public void Dispose()
        {
            host.stop();
        }
    }

    /// <summary>
    /// Runs inside the host's application domain and answers what the service's side holds.
    /// </summary>
    public class GuiHostRunner : MarshalByRefObject
    {
        private ZWaveWCFHost host;

        public Guid[] start(string folder, int wcfPort, int directPort)
        {
            Directory.CreateDirectory(folder);
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins"));
            Settings.ApplicationDataDirectory = folder;
            DBHealth.checkHealth();
            DBSettings.usbStickType = UsbStickType.XSTICK;
            DBSettings.requiresPassword = true;
            DBSettings.password = "secret";
            DBSettings.directConnectPort = directPort;
            var ids = new Guid[]
            {
                DbHaDevice.saveDevice(null, 2, "2", "Porch light", "StandardSwitch", DeviceProviderTypes.ZWave, "haZWaveController"),
                DbHaDevice.saveDevice(null, 3, "3", "Living room dimmer", "DimmerSwitch", DeviceProviderTypes.ZWave, "haZWaveController"),
                DbHaDevice.saveDevice(null, 5, "5", "Back door", "BinarySensor", DeviceProviderTypes.ZWave, "haZWaveController")
            };
            DeviceMetaData.setDeviceMetaData(ids[2], DeviceMetaData.MetaDataKeys.DeviceCodeMax, "1");
            EntryCode.saveDoorCode(ids[2], 1, "2468");

            host = new ZWaveWCFHost(wcfPort, false);
            host.start();
            var dm = Manager.getDeviceManager();
            GuiServiceFixture.waitFor(() => ids.All(id => dm.getDevice(id) != null), 120);
            return ids;
        }

        public double level(Guid deviceId)
        {
            return Manager.getDeviceManager().getDevice(deviceId).level;
        }

        public Guid? roomOf(Guid deviceId)
        {
            return Manager.getDeviceManager().getDevice(deviceId).roomId;
        }

        /// <summary>
        /// A controller's progress message, as the Z-Wave controller raises it (the ControlThink
        /// stand-in raises none).
        /// </summary>
        public void raiseControllerStatus(Guid deviceId, string message, double percent)
        {
            typeof(Manager).GetMethod("raiseShowStatus", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(Manager.getDeviceManager(), new object[] { (Guid?)deviceId, true, true, message, percent });
        }

        public void stop()
        {
            host.stop();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
