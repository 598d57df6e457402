using System;
using System.IO;
using System.Linq;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.ZWave.Data;
using Xunit;
using Manager = SELNERIO.HA.DeviceController.Common.HaControllerInterface.DeviceManager;

namespace SELNERIO.Tests.DeviceManager
{
    /// <summary>
    /// Settings choosing the stick on the network (the gateway stick type), here the simulated
    /// stick of stubs/ZWaveStick on localhost, with its switch, dimmer, thermostat, lock and unplugged
    /// switch stored.
    /// </summary>
    public class ZenWaveFixture : IDisposable
    {
        public string folder;
        public ZWaveStick.ZWaveStick stick = new ZWaveStick.ZWaveStick();
        public Manager dm;
        public Guid switch2, dimmer3, thermostat4, lock5, unplugged8;

        public ZenWaveFixture()
        {
            // The folder comes first, because checkHealth and the DBSettings below work on the
            // database in it.
            folder = TestData.newDataFolder();
            DBHealth.checkHealth();
            // Started before the settings, since zwaveGatewayPort is read from stick.Port.
            stick.Start(0);
            DBSettings.usbStickType = UsbStickType.OpenZwaveHttpGateway;
            DBSettings.openZWaveComPort = 1;
            DBSettings.zwaveGatewayIp = "127.0.0.1";
            DBSettings.zwaveGatewayPort = stick.Port;

            // Node ids must match the stick's node numbers, as used by stick.Node(n) in the tests.
            // Node 8 is the one expected never to acknowledge.
            switch2 = DbHaDevice.saveDevice(null, 2, "2", "Stick switch", "StandardSwitch", DeviceProviderTypes.ZWave, "HaZenZWaveController");
            dimmer3 = DbHaDevice.saveDevice(null, 3, "3", "Stick dimmer", "DimmerSwitch", DeviceProviderTypes.ZWave, "HaZenZWaveController");
            thermostat4 = DbHaDevice.saveDevice(null, 4, "4", "Stick thermostat", "Thermostat", DeviceProviderTypes.ZWave, "HaZenZWaveController");
            lock5 = DbHaDevice.saveDevice(null, 5, "5", "Front door", "DoorLock", DeviceProviderTypes.ZWave, "HaZenZWaveController");
            unplugged8 = DbHaDevice.saveDevice(null, 8, "8", "Unplugged switch", "StandardSwitch", DeviceProviderTypes.ZWave, "HaZenZWaveController");

            // Devices are saved before the manager starts, so startup loads them with the stick's
            // controller.
            dm = DeviceManagerFixture.start();
            // The device list is cached for two seconds, so the restarted list shows a little later.
            DeviceManagerFixture.waitFor(() => dm.devices.Any(d => d.deviceId == lock5), 30);
        }

        public void Dispose()
        {
            // The stick's library is process-wide: its controller is stopped with the stick, once
            // the poll that follows a power command 5 seconds later has been answered.
            System.Threading.Thread.Sleep(6000);
            HaControllerFactory.forgetControllers();
            stick.Stop();
        }
    }

    /// <summary>
    /// Tests in the "DataFolder" collection never run in parallel, because Settings and DBSettings
    /// are static and shared.
    /// </summary>
    [Collection("DataFolder")]
    public class ZenWaveTests : IClassFixture<ZenWaveFixture>
    {
        private readonly ZenWaveFixture f;
        private readonly Manager dm;

        public ZenWaveTests(ZenWaveFixture fixture)
        {
            f = fixture;
            dm = fixture.dm;
            // Set again for each test, since other fixtures in the collection point this static
            // setting at their own folders.
            Settings.ApplicationDataDirectory = f.folder;
        }

        private static DeviceChangeType manual(int level)
        {
            return new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeManual, changeTypeName = "test", newLevel = level };
        }

        [Fact]
        public void startUpLoadsTheStickControllerAndItsDevices()
        {
            var ids = dm.devices.Select(d => d.deviceId).ToList();

            Assert.Contains(f.switch2, ids);
            Assert.Contains(f.dimmer3, ids);
            Assert.Equal("HaZenZWaveController", dm.getController(f.switch2).controllerName);
        }

        [Fact]
        public void newNodesAreAddedWithTheTypeOfTheirDeviceClass()
        {
            // Nodes 6 and 7 are not saved above. They come from the stick and are added once
            // discovered, hence the long wait.
            Assert.True(DeviceManagerFixture.waitFor(() => dm.devices.Count(d => d.nodeId == 6 || d.nodeId == 7) == 2, 60));

            Assert.Equal(DeviceType.MultiLevelSensor, dm.devices.Single(d => d.nodeId == 6).deviceType);
            Assert.Equal(DeviceType.EnergyMonitor, dm.devices.Single(d => d.nodeId == 7).deviceType);
        }

        [Fact]
        public void aNodeThatDoesNotAcknowledgeShowsItsErrorAndLogsIt()
        {
            // No follow-up poll: its wait for the report that never comes would outlast the fixture.
            dm.getDevice(f.unplugged8).pollDevice = false;
            dm.setPower(f.unplugged8, true, manual(255));

            Assert.True(DeviceManagerFixture.waitFor(() => dm.getDevice(f.unplugged8).hasError, 10));
            Assert.StartsWith("Device did not acknowledge command", dm.getDevice(f.unplugged8).errorText);
            // manual(255) is logged in hex, where 255 is FF.
            Assert.Contains("Node 8: Device did not acknowledge command BASIC_SET: Value=FF", File.ReadAllText(Logger.logFileName));
        }

        [Fact]
        public void powerAndLevelReachTheStick()
        {
            Assert.True(dm.setPower(f.switch2, true, manual(255)));
            Assert.True(dm.setLevel(f.dimmer3, 40, manual(40)));

            Assert.True(TestData.waitFor(() => f.stick.Node(2).Level == 255 && f.stick.Node(3).Level == 40, 10));
            Assert.Equal(255, dm.getDevice(f.switch2).level);
            Assert.Equal(40, dm.getDevice(f.dimmer3).level);
        }

        /// <summary>
        /// A set point value as the thermostat keeps it: precision, scale and size, then the value.
        /// </summary>
        private static decimal setPoint(byte[] value)
        {
            int raw = 0;
            // value[0] packs precision in bits 5–7 and size in bits 0–2, and bits 3–4 (scale) are
            // not read. Example: 0x22, 0x00, 0xD2 is precision 1, size 2 and raw 210, giving 21.0.
            for (int i = 1; i <= (value[0] & 0x07); i++)
                raw = (raw << 8) | value[i];
            return raw / (decimal)Math.Pow(10, value[0] >> 5);
        }

        [Fact]
        public void aCommandAndTheNodesAnswerAreInTheDevicesLog()
        {
            dm.setLevel(f.dimmer3, 30, manual(30));

            Assert.True(DeviceManagerFixture.waitFor(() => DeviceLog.getLogs(f.dimmer3).Any(l => l.incoming && l.logMessage.StartsWith("Device sent command")), 15));
            // The outgoing entry must end with the stick's result, CompleteOk.
            Assert.Contains(DeviceLog.getLogs(f.dimmer3), l => !l.incoming && l.logMessage.StartsWith("Sending command") && l.logMessage.EndsWith("result: CompleteOk"));
        }

        [Fact]
        public void thermostatSetPointReachesTheStick()
        {
            dm.setZWaveThermostatSetPoint(f.thermostat4, "Heating1", 21m);

            // Heating1 is kept at index 1 of the node's set points.
            Assert.True(DeviceManagerFixture.waitFor(() => setPoint(f.stick.Node(4).Setpoints[1]) == 21m, 5));
        }

        [Fact]
        public void doorCodeIsWrittenToTheLockAndKept()
        {
            var result = dm.setDoorCode(f.lock5, 3, "1234");

            Assert.True(result.success);
            // The code sits in slot 3 on the lock, and EntryCode keeps the same slot number.
            Assert.Equal("1234", f.stick.Node(5).UserCodes[3]);
            Assert.Contains(EntryCode.getCodes(f.lock5), c => c.codeNumber == 3 && c.userCode == "1234");
        }
    }
}
