using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SELNERIO.HA.DeviceController.Common;
using Xunit;

namespace SELNERIO.Tests.WebApi
{
    /// <summary>
    /// The JSON web API of ZWaveWCFHost over HTTP, one test a purpose, then the direct-connect
    /// socket and the cloud link, on the start-up of WebApiFixture.
    /// </summary>
    public class WebApiTests : IClassFixture<WebApiFixture>
    {
        private const string pw = WebApiFixture.Password;
        private readonly WebApiFixture f;

        public WebApiTests(WebApiFixture fixture)
        {
            f = fixture;
        }

        private static Guid id(JToken token)
        {
            return Guid.Parse(token.ToString());
        }

        [Fact]
        public void devicesAndOneDeviceAreListed()
        {
            var devices = f.get("devices?password=" + pw);
            var device = f.get("device/" + f.thermostat + "?password=" + pw);

            Assert.Contains(devices, d => (Guid)d["deviceId"] == f.porch);
            Assert.Equal("Hall thermostat", (string)device["deviceName"]);
        }

        [Fact]
        public void wrongPasswordIsRefused()
        {
            f.put("renameDevice", new { password = "wrong", deviceId = f.backDoor, deviceName = "Renamed" });

            Assert.Empty(f.get("devices?password=wrong"));
            Assert.Empty(f.get("devices?password=1"));
            Assert.Equal("Back door", (string)f.get("device/" + f.backDoor + "?password=" + pw)["deviceName"]);
        }

        [Fact]
        public void powerWithAWrongPasswordIsRefused()
        {
            f.put("setDevicePower", new { password = pw, deviceId = f.porch, powered = false });
            f.put("setDevicePower", new { password = "wrong", deviceId = f.porch, powered = true });

            Assert.Equal(0, f.host.nodeLevel(2));
        }

        [Fact]
        public void commandsThatFailToRunAreNotReportedAsDone()
        {
            Assert.False((bool)f.put("processCommands", new { password = pw, jsonCommandData = (object)null })["success"]);
        }

        [Fact]
        public void stateAndLevelReachTheDevices()
        {
            f.get("setDeviceState?nodeId=" + f.porch + "&powered=true&level=255&password=" + pw);
            f.put("device", new { password = pw, device = new { deviceId = f.dimmer, newLevel = 40 } });

            Assert.True(WebApiFixture.waitFor(() => f.host.nodeLevel(2) > 0 && f.host.nodeLevel(3) == 40, 5));
        }

        [Fact]
        public void deviceIsRenamedAndHidden()
        {
            f.put("renameDevice", new { password = pw, deviceId = f.porch, deviceName = "Front porch" });
            f.put("setDeviceVisibility", new { password = pw, nodeId = f.porch, visible = false });

            Assert.Equal("Front porch", (string)f.get("device/" + f.porch + "?password=" + pw)["deviceName"]);
            Assert.Contains(f.put("getHiddenDevices", new { password = pw }), d => (Guid)d["deviceId"] == f.porch);
            f.put("setDeviceVisibility", new { password = pw, nodeId = f.porch, visible = true });
        }

        [Fact]
        public void thermostatSetPointReachesTheThermostat()
        {
            f.put("thermoSetPoint?nodeId=" + f.thermostat + "&setPointName=Heating1&temperatureValue=22&password=" + pw, null);

            Assert.Equal(22m, f.host.setPoint(4, "Heating1"));
        }

        [Fact]
        public void roomIsSavedAndGetsADevice()
        {
            Guid roomId = id(f.put("saveRoom", new { password = pw, roomId = (Guid?)null, roomName = "Kitchen" }));
            f.put("setDeviceRoom", new { password = pw, deviceId = f.backDoor, roomId = roomId });

            Assert.Contains(f.get("rooms?password=" + pw), r => (string)r["roomName"] == "Kitchen" && (Guid)r["roomId"] == roomId);
            Assert.Equal(roomId, (Guid)f.get("device/" + f.backDoor + "?password=" + pw)["roomId"]);
        }

        [Fact]
        public void sceneWithADeviceIsActivated()
        {
            Guid sceneId = id(f.put("saveScene", new { password = pw, sceneId = (Guid?)null, sceneName = "Evening" }));
            f.put("saveSceneDevice", new { password = pw, sceneId = sceneId, deviceId = f.dimmer, level = 70, uri = (string)null, metaData = (string)null });

            Assert.Contains(f.put("getScenes", new { password = pw }), s => (Guid)s["sceneId"] == sceneId);
            Assert.Equal(f.dimmer, (Guid)f.put("getSceneDevices", new { password = pw, sceneId = sceneId }).Single()["deviceId"]);

            f.put("activateSceneByGuid", new { password = pw, sceneId = sceneId, activate = true });
            Assert.True(WebApiFixture.waitFor(() => f.host.nodeLevel(3) == 70, 5));
        }

        [Fact]
        public void sceneIsHiddenFromTheMobileList()
        {
            Guid sceneId = id(f.put("saveScene", new { password = pw, sceneId = (Guid?)null, sceneName = "Once" }));
            f.put("setSceneHidden", new { password = pw, sceneId = sceneId, hidden = true });

            Assert.False((bool)f.put("getScenes", new { password = pw }).Single(s => (Guid)s["sceneId"] == sceneId)["mobileVisible"]);
        }

        [Fact]
        public void sceneTriggerAndConditionAreSaved()
        {
            Guid sceneId = id(f.put("saveScene", new { password = pw, sceneId = (Guid?)null, sceneName = "Door opened" }));
            f.put("saveSceneTrigger", new JObject { { "password", pw }, { "sceneId", sceneId }, { "sceneTrigger", new JObject { { "__type", "SceneDeviceTrigger:#SELNERIO.HA.DeviceController.Common" }, { "sceneTriggerId", Guid.NewGuid() }, { "triggerType", 0 }, { "deviceId", f.backDoor }, { "levelChangeTarget", 255 } } } });
            f.put("saveSceneCondition", new JObject { { "password", pw }, { "sceneId", sceneId }, { "condition", new JObject { { "__type", "SceneConditionDevice:#SELNERIO.HA.DeviceController.Common" }, { "conditionID", Guid.NewGuid() }, { "conditionType", 3 }, { "deviceId", f.porch }, { "op", ">" }, { "deviceTargetLevel", 0 } } } });

            var trigger = f.put("getSceneTriggers", new { password = pw, sceneId = sceneId }).Single();
            var condition = f.put("getSceneConditions", new { password = pw, sceneId = sceneId }).Single();
            Assert.Equal(f.backDoor, (Guid)trigger["deviceId"]);
            Assert.Equal(f.porch, (Guid)condition["deviceId"]);
        }

        [Fact]
        public void ruleAndItsConditionAreSaved()
        {
            Guid ruleId = id(f.put("saveRule", new { password = pw, ruleId = (Guid?)null, ruleName = "Night", description = "lights off", enabled = true, enableLogging = false, scriptName = "night.cs", triggerTypeId = 1 }));
            f.put("saveRuleCondition", new { conditionId = Guid.NewGuid(), ruleId = ruleId, conditionType = 2, password = pw, data1 = "22:00", data2 = "", data3 = "", data4 = "", data5 = "", data6 = "" });

            Assert.Contains(f.put("getRules", new { password = pw }), r => (Guid)r["ruleId"] == ruleId && (string)r["ruleName"] == "Night");
            Assert.Equal("22:00", (string)f.put("getRuleConditions", new { ruleId = ruleId, password = pw }).Single()["data1"]);
        }

        [Fact]
        public void deletedRuleAndSceneReloadTheRules()
        {
            Guid ruleId = id(f.put("saveRule", new { password = pw, ruleId = (Guid?)null, ruleName = "Sundays", description = "", enabled = true, enableLogging = false, scriptName = "activateScene.cs", triggerTypeId = 2 }));
            Guid sceneId = id(f.put("saveScene", new { password = pw, sceneId = (Guid?)null, sceneName = "Soon" }));
            int changes = f.host.rulesChanged();

            f.put("deleteRule", new { password = pw, ruleId = ruleId });
            Assert.Equal(changes + 1, f.host.rulesChanged());
            f.put("deleteScene", new { password = pw, sceneId = sceneId });
            Assert.Equal(changes + 2, f.host.rulesChanged());
        }

        [Fact]
        public void associatedDevicesAreThoseOfTheGroupAskedFor()
        {
            // The stand-in's porch light has the dimmer in its group 2 and its group 1 empty.
            var result = f.put("getAssociatedDevices", new { password = pw, groupId = 2, deviceId = f.porch });

            Assert.Equal(f.dimmer, (Guid)result["associatedIds"].Single());
        }

        [Fact]
        public void associatedDeviceIsRemovedFromTheGroup()
        {
            // The stand-in's dimmer has the porch light in its group 1.
            Assert.True((bool)f.put("removeAssociatedDevice", new { password = pw, groupId = 1, deviceId = f.porch, fromDeviceId = f.dimmer })["success"]);

            Assert.DoesNotContain(f.porch, f.put("getAssociatedDevices", new { password = pw, groupId = 1, deviceId = f.dimmer })["associatedIds"].Select(t => (Guid)t));
            Assert.DoesNotContain((byte)2, f.host.groupMembers(3, 1));
        }

        [Fact]
        public void configurationParameterAnswersWithTheDeviceManagersResult()
        {
            // The ControlThink controller has no configuration; the stick on the network has.
            var stick = new ZWaveStick.ZWaveStick();
            stick.Start(0);
            using (var zen = new WebApiFixture(stick.Port))
            {
                var result = zen.put("setConfigurationParameter", new { password = pw, deviceId = zen.dimmer, parameterNumber = 3, size = 1, parameterValue = 5 });

                Assert.True((bool)result["success"]);
            }
            stick.Stop();
        }

        [Fact]
        public void doorCodeGoesToTheDevicesController()
        {
            var result = f.put("setDoorCode", new { password = pw, deviceId = f.backDoor, userId = 1, doorCode = "1234" });

            Assert.False((bool)result["success"]);
            Assert.Equal("Controller does not support door codes.", (string)result["message"]);
            Assert.Empty(f.put("getDoorCodes", new { password = pw, deviceId = f.backDoor }));
        }

        [Fact]
        public void floorPlanGetsADevice()
        {
            const string png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";
            Guid off = id(f.put("saveFloorPlanGraphic", new { password = pw, deviceState = 0, b64GraphicContent = png }));
            Guid on = id(f.put("saveFloorPlanGraphic", new { password = pw, deviceState = 1, b64GraphicContent = png }));
            f.put("addFloorPlanDevice", new { password = pw, planId = Guid.Empty, deviceId = f.thermostat, x = 10, y = 20, imgOff = off, imgOn = on });

            var planDevice = f.get("floorPlan?password=" + pw).Single(d => (Guid)d["deviceId"] == f.thermostat);
            Assert.Equal(10, (double)planDevice["x"]);
            Assert.Equal(on, (Guid)planDevice["stateOnImageId"]);
        }

        [Fact]
        public void reportedLevelsAreLogged()
        {
            f.put("setDeviceReporting", new { password = pw, deviceId = f.dimmer, enabled = true });
            // DeviceManager takes a change within a second of the device's last one as a duplicate.
            Thread.Sleep(1100);
            f.get("setDeviceState?nodeId=" + f.dimmer + "&powered=true&level=60&password=" + pw);

            Func<JToken> logs = () => f.put("getDeviceLevelLogs", new { password = pw, deviceId = f.dimmer, startDate = DateTime.Now.AddDays(-1), endDate = DateTime.Now.AddDays(1) });
            Assert.True(WebApiFixture.waitFor(() => logs().Any(l => (int)l["levelValue"] == 60), 5));
        }

        [Fact]
        public void pushDeviceIsRegisteredAndDeleted()
        {
            f.put("savePushDevice", new { password = pw, pushId = "push-1", deviceName = "Phone", deviceType = 0 });
            var registered = f.put("getRegisteredPushDevices", new { password = pw }).Single(d => (string)d["pushId"] == "push-1");
            Assert.Equal(0, (int)registered["deviceType"]);

            f.put("deletePushDevice", new { password = pw, pushDeviceId = (Guid)registered["pushDeviceId"] });

            Assert.DoesNotContain(f.put("getRegisteredPushDevices", new { password = pw }), d => (string)d["pushId"] == "push-1");
        }

        [Fact]
        public void directConnectClientCommandsADeviceAndGetsThePush()
        {
            var client = new InControl.SocketClient.SocketClient("localhost", f.directPort, pw);
            var pushed = new List<double>();
            client.onDevicesChanged += devices => { lock (pushed) pushed.AddRange(devices.Where(d => d.deviceId == f.dimmer).Select(d => d.level)); };
            client.connect();
            var command = new HaCommand() { commandType = "setDeviceLevel", password = pw, commandData = new Dictionary<string, object>() { { "deviceId", f.dimmer }, { "powered", true }, { "level", 33 } } };

            // sendMessage drops the command until the connection is open.
            Assert.True(WebApiFixture.waitFor(() => { client.sendMessage(command); Thread.Sleep(200); lock (pushed) return pushed.Contains(33); }, 5));
            Assert.Equal(33, f.host.nodeLevel(3));
            client.disconnect();
        }

        [Fact]
        public void directConnectCommandWithAWrongPasswordIsRefused()
        {
            var socket = new WebSocket4Net.WebSocket("ws://localhost:" + f.directPort + "/websocket");
            var replies = new List<string>();
            socket.MessageReceived += (s, e) => { lock (replies) replies.Add(e.Message); };
            socket.Open();
            Assert.True(WebApiFixture.waitFor(() => socket.State == WebSocket4Net.WebSocketState.Open, 5));
            byte level = f.host.nodeLevel(3);

            socket.Send(JsonConvert.SerializeObject(new HaCommand() { commandType = "setDeviceLevel", password = "wrong", commandData = new Dictionary<string, object>() { { "deviceId", f.dimmer }, { "powered", true }, { "level", 21 } } }));

            Assert.True(WebApiFixture.waitFor(() => { lock (replies) return replies.Any(r => r.Contains("\"serverMessage\":\"Invalid password\"")); }, 5));
            Assert.Equal(level, f.host.nodeLevel(3));
            socket.Close();
        }

        [Fact]
        public void directConnectRoomCommandFindsTheRoomWithoutTheWordLights()
        {
            Guid roomId = id(f.put("saveRoom", new { password = pw, roomId = (Guid?)null, roomName = "Porch" }));
            f.put("setDeviceRoom", new { password = pw, deviceId = f.porch, roomId = roomId });
            f.get("setDeviceState?nodeId=" + f.porch + "&powered=true&level=255&password=" + pw);
            var client = new InControl.SocketClient.SocketClient("localhost", f.directPort, pw);
            client.connect();
            var command = new HaCommand() { commandType = "setRoomLevel", password = pw, commandData = new Dictionary<string, object>() { { "roomName", "Porch lights" }, { "powered", false } } };

            Assert.True(WebApiFixture.waitFor(() => { client.sendMessage(command); Thread.Sleep(200); return f.host.nodeLevel(2) == 0; }, 5));
            client.disconnect();
        }

        [Fact]
        public void directConnectHealNodeIsAnsweredWithNodeHealed()
        {
            var client = new InControl.SocketClient.SocketClient("localhost", f.directPort, pw);
            var healed = new List<byte>();
            client.onNodeHealed += (nodeId, success) => { lock (healed) healed.Add(nodeId); };
            client.connect();
            var command = new HaCommand() { commandType = "healNode", password = pw, commandData = new Dictionary<string, object>() { { "nodeId", 3 } } };

            Assert.True(WebApiFixture.waitFor(() => { client.sendMessage(command); Thread.Sleep(200); lock (healed) return healed.Contains(3); }, 5));
            client.disconnect();
        }

        [Fact]
        public void cloudRelayedCommandReachesTheDeviceAndAnswers()
        {
            Assert.True(WebApiFixture.waitFor(() => f.host.cloudOnline(), 10));
            var phone = new SocketIOClient.Client("http://localhost:" + f.cloud.port);
            var answers = new List<JToken>();
            phone.On("connect", m => phone.Emit("join_channel", WebApiFixture.Channel));
            phone.On("message", m => { lock (answers) answers.Add((JToken)m.Json.Args[0]); });
            phone.Connect();
            Thread.Sleep(300);

            phone.Emit("command", new { commandType = "setDeviceLevel", password = pw, commandData = new { deviceId = f.dimmer, powered = true, level = 45 } });

            Assert.True(WebApiFixture.waitFor(() => { lock (answers) return answers.Any(a => (string)a["commandType"] == "device" && a["commandData"].Any(d => (Guid)d["deviceId"] == f.dimmer && (double)d["level"] == 45)); }, 10));
            Assert.Equal(45, f.host.nodeLevel(3));
            phone.Close();
        }
    }
}
