extern alias gui;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device.ZWave;
using gui::SELNERIO.InControl.Gui.HaProxy;
using Xunit;

namespace SELNERIO.Tests.Gui
{
    /// <summary>
    /// The GUI's jobs through WebServiceProxy against the hosted service, as the windows call it
    /// (no WPF is touched).
    /// </summary>
    [Collection("DataFolder")]
    public class WebServiceProxyTests : IClassFixture<GuiServiceFixture>
    {
        private readonly GuiServiceFixture f;
        private readonly WebServiceProxy proxy;

        public WebServiceProxyTests(GuiServiceFixture fixture)
        {
            f = fixture;
            // Taken after the fixture has pointed Settings at the host.
            proxy = WebServiceProxy.getHaServiceProxy();
            // The proxy reads the device list in the background.
            GuiServiceFixture.waitFor(() => proxy.getDevice(f.porch) != null && proxy.getDevice(f.dimmer) != null && proxy.getDevice(f.backDoor) != null, 30);
        }

        /// <summary>
        /// Takes the answer of an *Async call.
        /// </summary>
        private class Answer : WebServiceProxy.IGetRulesCallBack, WebServiceProxy.ISaveConditionCallback, WebServiceProxy.IGetRuleConditions, WebServiceProxy.IGetDoorCodesCallBack
        {
            /// <summary>
            /// Never reset, so each Answer takes one answer only.
            /// </summary>
            public readonly ManualResetEvent done = new ManualResetEvent(false);
            public object result;

            /// <summary>
            /// result is written before Set, so wait reads this call's value.
            /// </summary>
            private void set(object value) { result = value; done.Set(); }
            public void getRulesComplete(ObservableCollection<RulesDTO> rules) { set(rules); }
            public void conditionSaved(CommandResult r) { set(r); }
            public void getRuleConditionsComplete(RuleConditionDto[] conditions) { set(conditions); }
            public void getDoorCodesComplete(List<EntryCodeDto> doorCodes) { set(doorCodes); }

            public T wait<T>()
            {
                // Fails after 30 seconds instead of hanging when no callback comes.
                Assert.True(done.WaitOne(30000));
                // The cast throws if a different callback answered.
                return (T)result;
            }
        }

        [Fact]
        public void devicesAreListed()
        {
            Assert.True(WebServiceProxy.testService());
            Assert.Equal("Living room dimmer", proxy.getDevice(f.dimmer).deviceName);
            Assert.Contains(proxy.devices, d => d.deviceName == "Porch light");
        }

        [Fact]
        public void switchingADeviceComesBackAsADevicePush()
        {
            WebServiceProxy.setDevicePower(f.porch, true, null);

            // The host's own device is checked first, then the push back to the proxy.
            Assert.True(GuiServiceFixture.waitFor(() => f.host.level(f.porch) > 0, 10));
            Assert.True(GuiServiceFixture.waitFor(() => proxy.getDevice(f.porch).currentLevel > 0, 10));
        }

        [Fact]
        public void pushedLevelKeepsWhatThePushDoesNotCarry()
        {
            WebServiceProxy.setDevicePower(f.dimmer, true, 30);

            Assert.True(GuiServiceFixture.waitFor(() => proxy.getDevice(f.dimmer).currentLevel == 30, 10));
            var dimmer = proxy.getDevice(f.dimmer).haDevice;
            // The push carries the level. Node id, visibility and the ZWaveHaDevice type must
            // survive from the listed device.
            Assert.Equal(3, dimmer.nodeId);
            Assert.True(dimmer.visible);
            Assert.IsType<ZWaveHaDevice>(dimmer);
        }

        [Fact]
        public void statusMessageArrivesFromTheSocket()
        {
            string received = null;
            // Only the dimmer's 50 percent message counts, so other status traffic is ignored.
            WebServiceProxy.StatusUpdateEventHandler handler = (deviceId, message, percent, showPercent, showStatus) => { if (deviceId == f.dimmer && percent == 50) received = message; };
            proxy.onStatusUpdate += handler;
            try
            {
                // Raised again until it arrives: the proxy's socket session may still be opening.
                Assert.True(GuiServiceFixture.waitFor(() => { f.host.raiseControllerStatus(f.dimmer, "Updating Firmware", 50); Thread.Sleep(200); return received != null; }, 10));
                Assert.Equal("Updating Firmware", received);
            }
            finally
            {
                // The proxy is shared across tests, so the handler must not outlive this one.
                proxy.onStatusUpdate -= handler;
            }
        }

        [Fact]
        public void sceneIsSavedAndActivated()
        {
            var scene = proxy.createScene("Evening");
            WebServiceProxy.saveSceneDevice(scene.sceneId, null, f.dimmer, 0, 40, "", "");

            Assert.Equal(40, proxy.getSceneDevices(scene.sceneId).Single().level);
            WebServiceProxy.activateScene(scene.sceneId);
            Assert.True(GuiServiceFixture.waitFor(() => f.host.level(f.dimmer) == 40, 10));

            // A blind's stop choice is stored as stop.
            proxy.getSceneDevices(scene.sceneId).Single().blindStateStop = true;
            Assert.True(proxy.getSceneDevices(scene.sceneId).Single().blindStateStop);
        }

        [Fact]
        public void backupIsWrittenIntoTheFolderGiven()
        {
            proxy.createScene("Backed up");
            // A new folder for each run means Single finds only this backup.
            string folder = Path.Combine(Path.GetTempPath(), "selnerio-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);

            proxy.backupServer(folder);

            // The service writes the file from its own domain of this process: read once it is whole.
            JObject backup = null;
            // Reading too early throws (no file yet, or partial JSON), and that counts as not yet
            // done.
            Assert.True(GuiServiceFixture.waitFor(() => { try { backup = JObject.Parse(File.ReadAllText(Directory.GetFiles(folder, "backup-*.json").Single())); return true; } catch (Exception) { return false; } }, 10));
            Assert.Contains(backup["devices"], d => (Guid)d["deviceId"] == f.dimmer);
            Assert.Contains(backup["scenes"], s => (string)s["sceneName"] == "Backed up");
        }

        [Fact]
        public void roomIsSavedAndDeviceAssigned()
        {
            // A null id saves a new room and returns its id.
            Guid? roomId = WebServiceProxy.saveRoom(null, "Kitchen");
            WebServiceProxy.setRoomAssociation(roomId.Value, f.backDoor);

            Assert.True(proxy.roomExists(roomId));
            Assert.Equal(roomId, f.host.roomOf(f.backDoor));
            Assert.Contains(proxy.getRoomDevices(roomId.Value), d => d.deviceId == f.backDoor);
        }

        [Fact]
        public void rulesAreReadAndAConditionSaved()
        {
            Guid ruleId = WebServiceProxy.saveRule(null, "Night", "", true, false, "ActivateScene.cs", 1).Value;
            var rules = new Answer();
            proxy.getRulesAsync(rules);
            Assert.Contains(rules.wait<ObservableCollection<RulesDTO>>(), r => r.ruleId == ruleId);

            var saved = new Answer();
            proxy.saveConditionAsync(Guid.Empty, ruleId, RuleConditionTypes.TimeOfDay, "22:00", "06:00", "", "", "", "", saved);
            Assert.True(saved.wait<CommandResult>().success);

            var conditions = new Answer();
            proxy.getRuleConditionsAsync(ruleId, conditions);
            Assert.Equal("22:00", conditions.wait<RuleConditionDto[]>().Single().data1);
        }

        [Fact]
        public void doorCodesAreRead()
        {
            var codes = new Answer();
            proxy.getDoorCodesAsync(f.backDoor, codes);

            // This is the code saved by the fixture's host.
            Assert.Contains(codes.wait<List<EntryCodeDto>>(), c => c.codeNumber == 1 && c.userCode == "2468");
        }
    }
}
