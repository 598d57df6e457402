using System;
using System.Collections.Generic;
using InControl.SocketClient;
using Newtonsoft.Json;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.Device.ZWave;
using WebSocket4Net;
using Xunit;

namespace SELNERIO.Tests.SocketClient
{
    /// <summary>
    /// Each test hands a message straight to the client's receive handler. The client never
    /// connects, so its host and port are not used.
    /// </summary>
    public class SocketClientTests
    {
        // Messages are built the way the direct-connect server builds them (022 ClientCommunicationManager).
        private static void receive(InControl.SocketClient.SocketClient client, HaCommand command, TypeNameHandling typeNames)
        {
            // The server may send a message with or without type names, so both serializations are
            // tested.
            string json = JsonConvert.SerializeObject(command, new JsonSerializerSettings() { TypeNameHandling = typeNames });
            // The asserts that follow rely on the handler raising its events before it returns.
            client.socket_MessageReceived(null, new MessageReceivedEventArgs(json));
        }

        [Fact]
        public void DevicesUpdate_RaisesDevicesChanged()
        {
            var client = new InControl.SocketClient.SocketClient("localhost", 8711, "");
            List<HaDevice> received = null;
            client.onDevicesChanged += devices => received = devices;
            var device = new HaDevice() { deviceId = Guid.NewGuid(), deviceName = "Lamp", level = 40 };

            receive(client, new HaCommand() { commandType = "devices", commandData = new Dictionary<string, object>() { { "devices", new List<HaDevice>() { device } } } }, TypeNameHandling.None);

            // Asserts that the client raised onDevicesChanged with exactly the one device sent.
            Assert.Single(received);
            Assert.Equal(device.deviceId, received[0].deviceId);
            Assert.Equal(40, received[0].level);
        }

        [Fact]
        public void TypedReply_KeepsDerivedDeviceType()
        {
            var client = new InControl.SocketClient.SocketClient("localhost", 8711, "");
            List<HaDevice> received = null;
            client.onDevicesChanged += devices => received = devices;

            // With type names in the JSON, the derived ZWaveHaDevice must survive deserialization.
            receive(client, new HaCommand() { commandType = "devices", commandData = new Dictionary<string, object>() { { "devices", new List<HaDevice>() { new ZWaveHaDevice(7) } } } }, TypeNameHandling.Objects);

            Assert.IsType<ZWaveHaDevice>(received[0]);
        }

        [Fact]
        public void RoomUpdate_RaisesOccupancyChangeWithServerKeys()
        {
            var client = new InControl.SocketClient.SocketClient("localhost", 8711, "");
            Guid roomId = Guid.NewGuid();
            DateTime started = new DateTime(2026, 1, 2, 3, 4, 5);
            object[] seen = null;
            client.onRoomOccupancyChange += (id, occupied, timerStart, timeout, occupancyStart) => seen = new object[] { id, occupied, timerStart, timeout, occupancyStart };

            // The keys are spelled as the server sends them, "occupany" included. Changing them
            // here would test a message the server never sends.
            var data = new Dictionary<string, object>() { { "roomId", roomId }, { "isOccupied", true }, { "occupanyTimerStartTime", null }, { "occupanyTimeout", TimeSpan.FromMinutes(15) }, { "occupancyStartTime", started } };
            receive(client, new HaCommand() { commandType = "roomUpdate", commandData = data }, TypeNameHandling.None);

            // The null timer start must come through as null, not as a default DateTime.
            Assert.Equal(new object[] { roomId, true, null, TimeSpan.FromMinutes(15), started }, seen);
        }

        [Fact]
        public void StatusMessage_PassesShowMessageAsShowStatus()
        {
            var client = new InControl.SocketClient.SocketClient("localhost", 8711, "");
            // The start values are the opposite of the expected ones, so the asserts show the
            // handler set each one.
            string text = null; double percent = 0; bool showPercent = true, showStatus = false;
            client.onStatusUpdate += (id, message, p, sp, ss) => { text = message; percent = p; showPercent = sp; showStatus = ss; };

            // showMessage reaches the handler as its last argument, showStatus.
            var data = new Dictionary<string, object>() { { "deviceId", null }, { "message", "Uploading" }, { "percent", 42.5 }, { "showMessage", true }, { "showPercent", false } };
            receive(client, new HaCommand() { commandType = "statusMessage", commandData = data }, TypeNameHandling.None);

            Assert.Equal("Uploading", text);
            Assert.Equal(42.5, percent);
            Assert.False(showPercent);
            Assert.True(showStatus);
        }
    }
}
