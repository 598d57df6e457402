using System;
using System.IO;
using System.Linq;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.ZWave.Data;
using Xunit;

namespace SELNERIO.Tests.Data
{
    using Rules = SELNERIO.ZWave.Data.Rules;

    /// <summary>
    /// The data jobs on a new database in a temporary data folder, through the SQL Server Compact
    /// stand-in.
    /// </summary>
    [Collection("DataFolder")]
    public class DataTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts on its own empty
        /// database.
        /// </summary>
        public DataTests()
        {
            TestData.newDataFolder();
            DBHealth.checkHealth();
        }

        private static Guid newDevice(string name)
        {
            return DbHaDevice.saveDevice(null, 0, name, name, "Dimmer", DeviceProviderTypes.ZWAVE, "ctl");
        }

        [Fact]
        public void checkHealthCreatesTheDatabaseThenFindsItCurrent()
        {
            Assert.True(File.Exists(Settings.dbFileName));
            // A new database is brought straight to version 1.0.0.50.
            Assert.Equal(new Version(1, 0, 0, 50), DBHealth.getDbVersion());
            string key = DBSettings.getZwKey();
            // checkHealth also writes a 32-character Z-Wave key.
            Assert.Equal(32, key.Length);

            // A second run on a current database changes neither the version nor the stored key.
            DBHealth.checkHealth();

            Assert.Equal(new Version(1, 0, 0, 50), DBHealth.getDbVersion());
            Assert.Equal(key, DBSettings.getZwKey());
        }

        [Fact]
        public void settingsWrittenAreReadBack()
        {
            DBSettings.openZWaveComPort = 7;
            DBSettings.password = "secret";
            DBSettings.latitude = 51.5;
            DBSettings.longitude = -0.25;
            DBSettings.usbStickType = UsbStickType.Serial;

            Assert.Equal(7, DBSettings.openZWaveComPort);
            Assert.Equal("secret", DBSettings.password);
            Assert.Equal(51.5, DBSettings.latitude);
            Assert.Equal(-0.25, DBSettings.longitude);
            Assert.Equal(UsbStickType.Serial, DBSettings.usbStickType);
        }

        [Fact]
        public void saveDeviceAddsThenUpdatesTheDevice()
        {
            Guid id = newDevice("Lamp");
            // Passing an existing id updates that row and returns the same id; no second device is
            // added.
            Assert.Equal(id, DbHaDevice.saveDevice(id, 5, "Lamp", "Lamp", "BinarySwitch", DeviceProviderTypes.ZWAVE, "ctl"));

            HaDeviceDto device = Assert.Single(DbHaDevice.getDevices());
            Assert.Equal(id, device.deviceId);
            Assert.Equal(5, device.nodeId);
            Assert.Equal("BinarySwitch", device.deviceType);
        }

        [Fact]
        public void newDevicesTakeTheNextIdsFromMax()
        {
            newDevice("first");
            Guid second = newDevice("second");

            HaDeviceDto device = DbHaDevice.getDevice(second);
            // Node id 0 asks for the next free ids: the second device of a new database gets node
            // 100 and short id 1.
            Assert.Equal(100, device.nodeId);
            Assert.Equal(1, device.shortId);
        }

        [Fact]
        public void saveDeviceWithoutTypeThrowsAndStoresNothing()
        {
            // A null device type fails before any row is written, so the failed save leaves the
            // table empty.
            Assert.Throws<NullReferenceException>(() => DbHaDevice.saveDevice(null, 0, "x", "x", null, DeviceProviderTypes.ZWAVE, "ctl"));
            Assert.Empty(DbHaDevice.getDevices());
        }

        [Fact]
        public void sceneKeepsItsTwoDevices()
        {
            Guid lamp = newDevice("Lamp");
            Guid fan = newDevice("Fan");
            Guid sceneId = Scene.saveScene(null, "Evening");
            Scene.setDeviceLevel(sceneId, lamp, 40, null, null);
            Scene.setDeviceLevel(sceneId, fan, 99, null, null);

            Assert.Equal("Evening", Scene.getScene(sceneId).sceneName);
            var devices = SceneNodes.getSceneDevices(sceneId);
            // Both lists are sorted because getSceneDevices does not fix the order.
            Assert.Equal(new[] { fan, lamp }.OrderBy(g => g), devices.Select(d => d.deviceId.Value).OrderBy(g => g));
        }

        [Fact]
        public void ruleKeepsItsTriggerAndCondition()
        {
            Guid ruleId = Rules.saveRule(null, "Night", "lights off", true, false, "night.cs", (int)RuleTriggerTypeEventType.AtSunset);
            // Guid.Empty as the condition id stores a new condition under the rule.
            Rules.saveCondition(Guid.Empty, ruleId, RuleConditionTypes.conditionDeviceLevel, "1", "2", "", "", "", "");

            RulesDTO rule = Rules.getRule(ruleId);
            Assert.Equal("Night", rule.ruleName);
            Assert.Equal((int)RuleTriggerTypeEventType.AtSunset, rule.ruleTriggerId);
            Assert.Equal("2", Assert.Single(Rules.getRuleConditions(ruleId)).data2);

            // Deleting a rule also removes its conditions.
            Rules.deleteRule(ruleId);
            Assert.Empty(Rules.getRuleConditions(ruleId));
        }

        [Fact]
        public void roomHoldsItsDevice()
        {
            Guid lamp = newDevice("Lamp");
            Guid roomId = Room.saveRoom(null, "Kitchen");
            Room.setDeviceRoom(roomId, lamp);

            Assert.Equal("Kitchen", Room.getRoom(roomId).roomName);
            Assert.Equal(roomId, DbHaDevice.getDevice(lamp).roomId);
        }

        [Fact]
        public void doorCodeIsOverwrittenInItsSlot()
        {
            Guid lockId = newDevice("Lock");
            EntryCode.saveDoorCode(lockId, 1, "1234");
            // The same lock and slot replace the earlier code instead of adding a second one.
            EntryCode.saveDoorCode(lockId, 1, "5678");

            Assert.Equal("5678", Assert.Single(EntryCode.getCodes(lockId)).userCode);
        }

        [Fact]
        public void logEntryIsReadBack()
        {
            Guid lamp = newDevice("Lamp");
            DeviceLog.addLog(lamp, "switched on", true);

            DeviceLogDto log = Assert.Single(DeviceLog.getLogs(lamp));
            Assert.Equal("switched on", log.logMessage);
            Assert.True(log.incoming);
        }

        [Fact]
        public void floorPlanDevicesJoinTheirImages()
        {
            Guid lamp = newDevice("Lamp");
            FloorPlan.createPlan("Home");
            Guid planId = FloorPlan.getPlan().planId;
            Guid off = DeviceImage.setDeviceImage(DeviceImageTypes.LightStateOff, new byte[] { 1 });
            Guid on = DeviceImage.setDeviceImage(DeviceImageTypes.LightStateOn, new byte[] { 2, 2 });
            FloorPlan.addDevice(planId, lamp, 10, 20, off, on);

            FloorPlanDeviceDTO device = Assert.Single(FloorPlanDevice.getDevices(planId));
            Assert.Equal(lamp, device.deviceId);
            // The device row carries the bytes of the "on" image joined from DeviceImage.
            Assert.Equal(new byte[] { 2, 2 }, device.imageOn);

            // A device placed without images is listed too.
            Guid fan = newDevice("Fan");
            FloorPlan.addDevice(planId, fan, 30, 40, Guid.Empty, Guid.Empty);
            Assert.Contains(FloorPlanDevice.getDevices(planId, false), d => d.deviceId == fan);
        }
    }
}
