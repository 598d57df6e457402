using System;
using System.Linq;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.ZWave.Controller;
using SELNERIO.ZWave.Controller.Controllers.CtrlThink;
using Xunit;

namespace SELNERIO.Tests.ZWaveController
{
    /// <summary>
    /// Runs 006's ControlThinkController on the simulated network of the ControlThink stand-in
    /// (nodes from zwave-nodes.txt: 2 switch, 3 dimmer, 4 thermostat, 6 offline).
    /// </summary>
    public class ControlThinkControllerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with its own controller.
        /// </summary>
        private readonly ControlThinkController controller = new ControlThinkController();

        [Fact]
        public void connectsToTheStick()
        {
            Assert.True(controller.testController());
        }

        [Fact]
        public void listsTheNodesWithTheirTypes()
        {
            var devices = controller.getDevices();

            Assert.Equal(DeviceType.ZWaveController, devices.Single(d => d.nodeId == 1).deviceType);
            Assert.Equal(DeviceType.BasicLight, devices.Single(d => d.nodeId == 2).deviceType);
            Assert.Equal(DeviceType.Light, devices.Single(d => d.nodeId == 3).deviceType);
            Assert.IsType<RawThermostat>(devices.Single(d => d.nodeId == 4));
            Assert.True(devices.Single(d => d.nodeId == 6).isError);
        }

        [Fact]
        public void switchesOnAndOff()
        {
            controller.setPowered(2, true);
            // A switched-on binary node reads back as full level 255, not 1.
            Assert.Equal(255, controller.getDeviceCurrentLevel(2));

            controller.setPowered(2, false);
            Assert.Equal(0, controller.getDeviceCurrentLevel(2));
        }

        [Fact]
        public void setsADimmerLevelAndReadsItBack()
        {
            controller.setDeviceLevel(3, 40);

            Assert.Equal(40, controller.getDeviceCurrentLevel(3));
            Assert.Equal(40, controller.getDevice(3, true).level);
        }

        [Fact]
        public void readsAndSetsAThermostatSetPoint()
        {
            // The point is set as "heating1" and read back as "Heating1"; the test expects both
            // names to reach the same point.
            controller.setSetPoint(4, "heating1", 23.5m);

            var thermostat = (RawThermostat)controller.getDevice(4, true);
            Assert.Equal(23.5m, thermostat.thermostatSetPoints.Single(p => p.pointName == "Heating1").temperature);
            // The current temperature and mode come from the simulated network and stay as they
            // were after the set point changes.
            Assert.Equal(21.5m, thermostat.currentThermTempC);
            Assert.Equal(ThermoSystemMode.Heat, thermostat.thermostatSystemState);
        }

        [Fact]
        public void aSecondInstanceGetsLevelChanges()
        {
            // The first instance enumerates the network before the second exists; the second must
            // still raise level events for its own changes.
            controller.getDevices();
            var second = new ControlThinkController();
            var levels = new System.Collections.Generic.List<byte>();
            second.onDeviceLevelChanged += (nodeId, newLevel, oldLevel) => levels.Add(newLevel);

            second.setDeviceLevel(3, 30);
            second.setDeviceLevel(3, 60);

            // Only requires that some change arrived, not how many or in what order.
            Assert.NotEmpty(levels);
        }

        [Fact]
        public void aNodeThatIsNotThereFails()
        {
            // A missing node gives a device with nodeId 0 rather than an exception, while reading
            // or setting its level throws.
            Assert.Equal(0, controller.getDevice(99, true).nodeId);
            Assert.ThrowsAny<Exception>(() => controller.getDeviceCurrentLevel(99));
            Assert.ThrowsAny<Exception>(() => controller.setDeviceLevel(99, 10));
        }
    }
}
