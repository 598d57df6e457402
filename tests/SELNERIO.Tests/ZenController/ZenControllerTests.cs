using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using InControlZWaveController;
using SELNERIO.HA.DeviceController.Common;
using Xunit;

namespace SELNERIO.Tests.ZenController
{
    /// <summary>
    /// Drives 015's Controller, as 017's HaZenZWaveController does, against the simulated stick
    /// (stubs/ZWaveStick): 2 switch, 3 dimmer, 4 thermostat, 8 unplugged switch, and here 9, a
    /// sleeping sensor.
    /// </summary>
    public class ZenControllerTests : IDisposable
    {
        private readonly ZWaveStick.ZWaveStick stick = new ZWaveStick.ZWaveStick();
        private readonly Controller controller;

        public ZenControllerTests()
        {
            stick.Include(new ZWaveStick.SimNode(9, 0x53, 0x9C, 0x04, 0x20, 0x01, new byte[] { 0x30, 0x84, 0x80, 0x86, 0x72 }));
            stick.Start(0);
            controller = new Controller("socket:///127.0.0.1:" + stick.Port);
            controller.connect(false, null);
        }

        public void Dispose()
        {
            controller.disconnect();
            stick.Stop();
        }

        private ZNode node(byte id)
        {
            return controller.devices.Single(n => n.nodeId == id);
        }

        private static void waitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public void connectsAndListsTheNodesAsZNodes()
        {
            Assert.True(controller.isConnected);
            Assert.Equal(1, controller.id);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, controller.devices.Select(n => n.nodeId));
            Assert.IsType<ThermostatZNode>(node(4));
            Assert.False(node(9).IsListening);
        }

        [Fact]
        public void connectingToAStickThatIsNotThereThrows()
        {
            Controller absent = new Controller("socket:///127.0.0.1:1");

            Assert.ThrowsAny<Exception>(() => absent.connect(false, null));
            Assert.False(absent.isConnected);
        }

        [Fact]
        public void setLevelSwitchesTheNode()
        {
            Assert.True(controller.setLevel(2, 0xFF));

            Assert.Equal(0xFF, stick.Node(2).Level);
        }

        [Fact]
        public void sendMultiLevelSetDimsTheNode()
        {
            Assert.True(controller.sendMultiLevelSet(3, 40));

            Assert.Equal(40, stick.Node(3).Level);
        }

        [Fact]
        public void pollDeviceReadsTheLevelIntoTheZNode()
        {
            stick.Node(3).Level = 25;

            Assert.Equal((byte)25, controller.pollDevice(3));
            Assert.Equal(25, node(3).level);
        }

        [Fact]
        public void aSecondConnectHandlesEachReportOnce()
        {
            controller.connect(false, null);
            List<string> incoming = new List<string>();
            controller.onDeviceLog += (device, isIncoming, message) => { if (isIncoming && device.nodeId == 3) lock (incoming) incoming.Add(message); };

            controller.pollDevice(3);
            Thread.Sleep(1000);

            Assert.Equal(new[] { "Device sent command BASIC_REPORT" }, incoming);
        }

        [Fact]
        public void setsAThermostatSetpointThatItsReportThenShows()
        {
            controller.setThermostatSetpoint(4, (byte)ThermostatZNodeSetPointTypes.Heating1, 22.5m, true);

            Assert.Equal(new byte[] { 0x22, 0x00, 0xE1 }, stick.Node(4).Setpoints[1]);
            controller.pollDevice(4); // learns the supported setpoints
            controller.pollDevice(4); // reads them
            PrecisionScaleValue setpoint = ((ThermostatZNode)node(4)).setpoints[ThermostatZNodeSetPointTypes.Heating1].precisionScaleValue;
            Assert.Equal(225, setpoint.val);
            Assert.Equal(1, setpoint.precision);
        }

        [Fact]
        public void aSetpointSupportedReportMakesAPlainNodeAThermostat()
        {
            // Node 10 is listed as a switch, and has thermostat setpoints too.
            controller.disconnect();
            stick.Include(new ZWaveStick.SimNode(10, 0xD3, 0x9C, 0x04, 0x10, 0x01, new byte[] { 0x25, 0x43, 0x86, 0x72 }));
            controller.connect(false, null);
            Assert.IsNotType<ThermostatZNode>(node(10));

            controller.getThermostatSetpointSupported(10, null, QueuePriority.High);

            waitFor(() => node(10) is ThermostatZNode);
            Assert.Contains(ThermostatZNodeSetPointTypes.Cooling1, ((ThermostatZNode)node(10)).setpoints.Keys);
        }

        [Fact]
        public void addNodeNetworkWideIncludesTheNewNode()
        {
            List<byte?> included = new List<byte?>();
            controller.onDeviceIncludeStatusChange += (id, status) => { if (status == InclusionStatus.Done) included.Add(id); };

            byte? added = controller.addNodeNetworkWide();

            Assert.Equal((byte)10, added);
            Assert.Equal(new byte?[] { 10 }, included);
            Assert.Equal("Switch Binary", node(10).type);
        }

        [Fact]
        public void removeNodeExcludesTheNode()
        {
            Assert.True(controller.removeNode());

            Assert.Null(stick.Node(9));
            Assert.DoesNotContain(controller.devices, n => n.nodeId == 9);
        }

        [Fact]
        public void healNodeAsksTheNodeForItsNeighbours()
        {
            Assert.True(controller.healNode(2));
            Assert.False(controller.healNode(8));
        }

        [Fact]
        public void getTopologyGivesEachNodesNeighbours()
        {
            List<TopologyMapItem> topology = controller.getTopology();

            TopologyMapItem dimmer = topology.Single(t => t.nodeId == 3);
            Assert.True((dimmer.deviceRoutingInfo[0] & 0x02) != 0); // node 2 listens
            Assert.True((dimmer.deviceRoutingInfo[0] & 0x10) == 0); // node 5 sleeps
        }

        [Fact]
        public void aCommandToASleepingNodeWaitsForItsWakeUp()
        {
            Assert.False(controller.setLevel(9, 0xFF));
            Assert.Equal(0, stick.Node(9).Level);
            Assert.Equal(1, controller.getQueuedCommandCount(9));

            stick.WakeUp(9);

            Assert.True(TestData.waitFor(() => stick.Node(9).Level == 0xFF, 30));
        }

        /// <summary>
        /// The command classes that 015 names come from the core's data file.
        /// </summary>
        [Fact]
        public void commandsByNameReachTheNodeAsTheirFrames()
        {
            controller.sendColorColorSwitchSet(3, null, 0, 10, 20, 30);
            controller.sendMcEndPointPower(3, 2, QueuePriority.High, true);
            controller.sendMultiChannelEndPointGet(3, QueuePriority.High);
            controller.sendNotificationSet(3, 6, true, null);
            controller.sendTime(3, new DateTime(2026, 12, 13, 14, 15, 16, DateTimeKind.Utc), QueuePriority.High);
            controller.irrigationValveRun(3, 4, 300);
            controller.requestIrrigationGet(3, null, QueuePriority.High);
            controller.sendFirmwareGet(3, null);

            Assert.Equal(new[] {
                "33-05-05-00-00-01-00-02-0A-03-14-04-1E",
                "60-0D-00-02-20-01-FF",
                "60-07",
                "71-06-06-FF",
                "8B-01-07-EA-0C-0D-0E-0F-10",
                "6B-0D-00-04-01-2C",
                "6B-01",
                "7A-01" }, stick.Node(3).Received.Select(c => BitConverter.ToString(c)));
        }

        [Fact]
        public void aCommandThatTheNodeDoesNotAcknowledgeFails()
        {
            Assert.False(controller.setLevel(8, 0xFF));
        }
    }
}
