using System;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
using Xunit;

namespace SELNERIO.Tests.DeviceControllerCommon
{
    public class DeviceControllerCommonTests
    {
        [Fact]
        public void PriorityQueue_HighItemsLeaveBeforeNormalOnes()
        {
            var queue = new PriorityQueue<string>();
            queue.enque("poll", QueuePriority.Low);
            queue.enque("set", QueuePriority.High);
            queue.enque("report", QueuePriority.Normal);
            // The order pinned here is High, Critical, Low, Normal, one item per level.
            queue.enque("lock", QueuePriority.Critical);

            Assert.Equal(4, queue.count);
            Assert.Equal("set", queue.dequeue());
            Assert.Equal("lock", queue.dequeue());
            Assert.Equal("poll", queue.dequeue());
            Assert.Equal("report", queue.dequeue());
            // An empty queue gives null instead of throwing.
            Assert.Null(queue.dequeue());
        }

        [Fact]
        public void TextParser_FillsDevicePlaceholders()
        {
            var trigger = new HaDevice() { deviceName = "Front door", level = 255 };
            var lamp = new HaDevice() { deviceName = "Lamp", deviceType = DeviceType.DimmerSwitch, level = 40 };
            var meta = new TriggerMetaData() { triggeringDevice = trigger };

            // The resolver gets id 0 for triggeringDevice and returns null for any id it does not
            // know.
            string text = TextParser.parseData("<device[triggeringDevice].name> opened, <device[3].name> at <device[3].level>, <device[3].status><device[3].colour>",
                (id, tmd) => id == 0 ? tmd.triggeringDevice : (id == 3 ? lamp : null), meta);

            // Level 40 renders its status as "on", and the colour of a dimmer renders as nothing.
            Assert.Equal("Front door opened, Lamp at 40, on", text);
        }

        [Fact]
        public void LevelChange_RestartsStateTrackerAndReportsPowerOn()
        {
            var device = new HaDevice();
            // A new device reports over a year since its last change, meaning it has never
            // changed.
            Assert.True(device.stateTracker.timeSinceLastChange > TimeSpan.FromDays(365));

            ChangeStateType? seen = null;
            device.onDeviceChangeState += (id, type, oldLevel, newLevel) => seen = type;
            // Going from 0 to a level above 0 reports powerOn; going back to 0 reports powerOff.
            device.level = 99;

            Assert.True(device.stateTracker.timeSinceLastChange < TimeSpan.FromMinutes(1));
            Assert.Equal(ChangeStateType.powerOn, seen);

            device.level = 0;
            Assert.Equal(ChangeStateType.powerOff, seen);
        }

        [Fact]
        public void SceneDeviceTrigger_DescribesSpecificLevelTrigger()
        {
            var trigger = new SceneDeviceTrigger() { deviceName = "Lamp", deviceType = DeviceType.DimmerSwitch, levelChangeTarget = 50, levelTriggerType = LevelTriggerType.SpecificLevel };

            Assert.Equal("Lamp change to level 50", trigger.displayTriggerDetails);
        }
    }
}
