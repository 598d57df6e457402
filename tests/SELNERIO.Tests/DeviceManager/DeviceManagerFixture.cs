using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using CBusInterface;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.ZWave.Data;
using WeatherService;
using Manager = SELNERIO.HA.DeviceController.Common.HaControllerInterface.DeviceManager;

namespace SELNERIO.Tests.DeviceManager
{
    /// <summary>
    /// One service start-up for the whole class, as DeviceManager is a process singleton: a new
    /// database holding devices of each controller, the settings choosing the ControlThink stick
    /// and C-Bus, the C-Bus and weather stand-ins on localhost, and the weather plugin in plugins\.
    /// </summary>
    public class DeviceManagerFixture : IDisposable
    {
        public const string Group1 = "//HOME/254/56/1";
        public const string Group2 = "//HOME/254/56/2";

        public string folder;
        public CBusServer cbus;
        public WeatherServer weather;
        public Manager dm;
        public Guid porch, dimmer, thermostat, backDoor, group1, group2, weatherDevice, customSensor, spare;
        public int stored;

        public DeviceManagerFixture()
        {
            folder = TestData.newDataFolder();
            DBHealth.checkHealth();

            cbus = new CBusServer(new Dictionary<string, int>() { { Group1, 0 }, { Group2, 0 } });
            cbus.start(0, 0, 0);
            DBSettings.useClipsalController = true;
            DBSettings.clipsalControlPort = cbus.controlPort;
            DBSettings.clipsalEventPort = cbus.eventPort;
            DBSettings.clipsalStatusPort = cbus.statusPort;
            DBSettings.usbStickType = UsbStickType.XSTICK;

            weather = new WeatherServer(new List<Station>() { new Station() { latitude = 43.49, longitude = -112.03, temperature = 41, high = 48, low = 27, windDirection = 220, windSpeed = 9, condition = "Cloudy" } });
            weather.start(freePort());
            DBSettings.setSetting("WeatherServiceUrl", weather.url + "yql?q=select%20*%20from%20weather.forecast%20where%20text%3D%22{lat}%2C{long}%22&format=json");

            porch = DbHaDevice.saveDevice(null, 2, "2", "Porch light", "StandardSwitch", DeviceProviderTypes.ZWave, "haZWaveController");
            dimmer = DbHaDevice.saveDevice(null, 3, "3", "Living room dimmer", "DimmerSwitch", DeviceProviderTypes.ZWave, "haZWaveController");
            thermostat = DbHaDevice.saveDevice(null, 4, "4", "Hall thermostat", "Thermostat", DeviceProviderTypes.ZWave, "haZWaveController");
            backDoor = DbHaDevice.saveDevice(null, 5, "5", "Back door", "BinarySensor", DeviceProviderTypes.ZWave, "haZWaveController");
            group1 = DbHaDevice.saveDevice(null, 0, Group1, "Kitchen", "StandardSwitch", DeviceProviderTypes.Clipsal, "HaClipsalController");
            group2 = DbHaDevice.saveDevice(null, 0, Group2, "Dining", "DimmerSwitch", DeviceProviderTypes.Clipsal, "HaClipsalController");
            weatherDevice = DbHaDevice.saveDevice(null, 0, "43.49_-112.03", "Weather", "Weather", DeviceProviderTypes.plugin, "WeatherDevicePlugin");
            customSensor = DbHaDevice.saveDevice(null, 0, "plugin|" + weatherDevice + "|CurrentF", "Outside temperature", "customSensor", DeviceProviderTypes.CustomSensor, "CustomSensorController");
            // Spare devices of the recovery controller, loaded last, fill the list past the cap.
            for (int i = 0; i < 20; i++)
                spare = DbHaDevice.saveDevice(null, 0, "spare" + i, "Spare " + i, "StandardSwitch", DeviceProviderTypes.Recovery, "Recovery Controller");
            stored = 28;

            dm = start();
            // Start-up runs in the background; the custom sensor copies its reading on its second
            // pass, ten seconds after its controller starts.
            waitFor(() => dm.getDevice(customSensor) != null && dm.getDevice(customSensor).level > 0 && dm.devices.Any(d => d.deviceId == customSensor), 30);
        }

        /// <summary>
        /// Creates the singleton, or restarts it on the settings now in force if another fixture
        /// created it. The weather plugin is put in plugins\, which start-up needs.
        /// </summary>
        public static Manager start()
        {
            // The controllers' commands run on pool tasks; tests before may have left pool
            // threads waiting on devices that are gone.
            ThreadPool.SetMinThreads(32, 32);
            // plugins\ beside the loaded SELNERIO.dll, which the test runner may have shadow-copied.
            var plugins = Path.Combine(Path.GetDirectoryName(typeof(Manager).Assembly.Location), "plugins");
            Directory.CreateDirectory(plugins);
            File.Copy(Path.Combine(Path.GetDirectoryName(new Uri(typeof(DeviceManagerFixture).Assembly.CodeBase).LocalPath), "WeatherDevice.dll"), Path.Combine(plugins, "WeatherDevice.dll"), true);

            bool exists = typeof(Manager).GetField("dm", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) != null;
            var manager = Manager.getDeviceManager();
            if (exists)
                manager.restartDeviceManager();
            return manager;
        }

        public static bool waitFor(Func<bool> done, int seconds)
        {
            return TestData.waitFor(done, seconds);
        }

        public static int freePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            cbus.stop();
            weather.stop();
        }
    }
}
