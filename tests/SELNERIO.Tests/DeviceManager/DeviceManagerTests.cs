using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ControlThink.ZWave.Devices;
using ControlThink.ZWave.Devices.Specific;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
using SELNERIO.ZWave.Data;
using SELNERIO.ZWave.Service.Rules;
using Xunit;
using Manager = SELNERIO.HA.DeviceController.Common.HaControllerInterface.DeviceManager;

namespace SELNERIO.Tests.DeviceManager
{
    /// <summary>
    /// The device jobs through DeviceManager, as the service calls it, on the start-up of
    /// DeviceManagerFixture.
    /// </summary>
    [Collection("DataFolder")]
    public class DeviceManagerTests : IClassFixture<DeviceManagerFixture>
    {
        private readonly DeviceManagerFixture f;
        private readonly Manager dm;

        public DeviceManagerTests(DeviceManagerFixture fixture)
        {
            f = fixture;
            dm = fixture.dm;
            // Other tests of the collection point the data folder elsewhere.
            Settings.ApplicationDataDirectory = f.folder;
        }

        private static DeviceChangeType manual(int level)
        {
            return new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeManual, changeTypeName = "test", newLevel = level };
        }

        private static ControlThink.ZWave.ZWaveController controlThink;

        private static ControlThink.ZWave.Devices.ZWaveDevice controlThinkNode(byte nodeId)
        {
            if (controlThink == null)
            {
                controlThink = new ControlThink.ZWave.ZWaveController();
                controlThink.Connect();
            }
            return controlThink.Devices.GetByNodeID(nodeId);
        }

        [Fact]
        public void startUpLoadsTheChosenControllersAndTheirDevices()
        {
            var names = HaControllerFactory.getAllActiveController().Select(c => c.controllerName).ToList();
            Assert.Contains("haZWaveController", names);
            Assert.Contains("HaClipsalController", names);
            Assert.Contains("CustomSensorController", names);
            Assert.Contains("WeatherDevicePlugin", names);

            var ids = dm.devices.Select(d => d.deviceId).ToList();
            Assert.Contains(f.porch, ids);
            Assert.Contains(f.group1, ids);
            Assert.Contains(f.customSensor, ids);
            Assert.Contains(f.weatherDevice, ids);
        }

        [Fact]
        public void powerAndLevelReachTheControlThinkNetwork()
        {
            dm.setPower(f.porch, true, manual(255));
            dm.setLevel(f.dimmer, 50, manual(50));

            Assert.True(DeviceManagerFixture.waitFor(() => controlThinkNode(2).Level > 0 && controlThinkNode(3).Level == 50, 30));
            Assert.Equal(255, dm.getDevice(f.porch).level);
            Assert.Equal(50, dm.getDevice(f.dimmer).level);
        }

        [Fact]
        public void powerAndLevelReachTheCBusGroups()
        {
            dm.setPower(f.group1, true, manual(255));
            dm.setLevel(f.group2, 50, manual(50));

            Assert.True(DeviceManagerFixture.waitFor(() => f.cbus.getLevel(DeviceManagerFixture.Group1) == 255 && f.cbus.getLevel(DeviceManagerFixture.Group2) == 128, 5));
            // The level the interface reports on its status port comes back to the device.
            Assert.True(DeviceManagerFixture.waitFor(() => dm.getDevice(f.group2).level == 50 && dm.getDevice(f.group1).level > 0, 5));
        }

        [Fact]
        public void thermostatSetPointReachesTheThermostat()
        {
            dm.setZWaveThermostatSetPoint(f.thermostat, "Heating1", 22m);

            var node = (GeneralThermostatV2)controlThinkNode(4);
            Assert.Equal(22m, node.ThermostatSetpoints[ThermostatSetpointType.Heating1].Temperature.Value);
        }

        [Fact]
        public void customSensorTakesItsLinkedReading()
        {
            var reading = dm.getDevice(f.weatherDevice).sensorReadings.First(r => r.name == "CurrentF");

            Assert.Equal(41, reading.value);
            Assert.Equal(41, dm.getDevice(f.customSensor).level);
        }

        [Fact]
        public void unlicensedListStopsAtTheCapAndDowngradesTheThermostat()
        {
            var devices = dm.devices;

            Assert.Equal(25, License.readKey().maxDevs);
            Assert.Equal(25, devices.Count);
            Assert.True(HaControllerFactory.getAllActiveController().Sum(c => c.getHaDevices().Count) >= f.stored);
            Assert.Equal(DeviceType.selnerioDevice, devices.First(d => d.deviceId == f.thermostat).deviceType);
        }

        [Fact]
        public void commandToAnUnknownDeviceChangesNothing()
        {
            var levels = dm.devices.Select(d => d.level).ToList();

            Assert.True(dm.setLevel(Guid.NewGuid(), 40, manual(40)));
            Assert.Null(dm.getDevice(Guid.NewGuid()));
            Assert.Throws<KeyNotFoundException>(() => dm.getController(Guid.NewGuid()));
            Assert.Equal(levels, dm.devices.Select(d => d.level).ToList());
        }

        [Fact]
        public void scriptEngineCompilesAndRunsARuleScript()
        {
            Directory.CreateDirectory(ScriptEngine.scriptFolder);
            File.WriteAllText(Path.Combine(ScriptEngine.scriptFolder, "dimTargets.cs"),
                "using SELNERIO.ZWave.Service.Rules;\n" +
                "public class DimTargets : ScriptBase, ScriptInterface\n" +
                "{\n" +
                "    public void runScript() { foreach (var id in targetNodes) setDeviceLevel(id, (byte)(triggerMetaData.triggeringDevice.level + 10)); }\n" +
                "}\n");
            var node = new RuleTriggerUserDataDTO() { triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.Node, triggerData = f.spare.ToString() };
            var rule = new RulesDTO() { ruleName = "dim", scriptName = "dimTargets.cs", userData = new List<RuleTriggerUserDataDTO>() { node } };

            ScriptEngine.runScript("dimTargets.cs", rule, false, new TriggerMetaData() { triggeringDevice = new HaDevice() { level = 20 } });

            Assert.Equal(30, dm.getDevice(f.spare).level);
        }

        [Fact]
        public void dimToSceneDefinedLevelsStopsAtTheScenesLevel()
        {
            dm.setLevel(f.dimmer, 3, manual(3));
            var node = new RuleTriggerUserDataDTO() { triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.Node, triggerData = f.dimmer.ToString() };
            var script = new DimToSceneDefinedLevels();
            script.rule = new RulesDTO() { ruleName = "dim", userData = new List<RuleTriggerUserDataDTO>() { node } };
            script.sceneDevices = new List<SceneDeviceDTO>() { new SceneDeviceDTO() { deviceId = f.dimmer, actions = new[] { new NodeActionDTO() { propertyName = "level", endValue = 2 } } } };

            script.runScript();

            Assert.Equal(2, dm.getDevice(f.dimmer).level);
        }

        [Fact]
        public void roomOccupancyGoesOnAndTimesOut()
        {
            var roomId = Room.saveRoom(null, "Hall");
            var sensor = new HaDevice() { deviceId = Guid.NewGuid(), deviceType = DeviceType.MotionSensor, roomId = roomId };
            var rooms = new RoomManager(dm);
            var changes = new List<bool>();
            rooms.onRoomOccupancyChange += (id, occupied, timerStart, timeout, start) => { lock (changes) changes.Add(occupied); };
            rooms.refresh(new List<HaDevice>() { sensor });
            rooms.getRoom(roomId).occupancyTimeout = TimeSpan.FromMilliseconds(200);

            sensor.level = 255;
            Assert.True(rooms.getRoom(roomId).isOccupied);
            sensor.level = 0;
            Assert.True(rooms.getRoom(roomId).isOccupied);

            Assert.True(DeviceManagerFixture.waitFor(() => !rooms.getRoom(roomId).isOccupied, 5));
            Assert.Equal(new List<bool>() { true, false }, changes);
        }
    }
}
