/*
 * Carries one pending command for a node's queue: device, raw command bytes, controller queue item
 * and priority, stamped with its creation time.
 */
namespace InControlZWaveController
{
    using System;
    using Pridevex.ZWave.Devices;
    using SELNERIO.HA.DeviceController.Common;

    public class ZWaveCommandQueueItem
    {
        public ZWaveCommandQueueItem()
        {
            queuedTime = DateTime.Now;
        }

        public DateTime queuedTime { get; set; }

        public IDeviceInfo device { get; set; }

        public byte[] commandData { get; set; }
        
        public CommandQueueItem commandQueueItem { get; set; }

        public QueuePriority priority { get; set; }

        /// <summary>
        /// Age in seconds since construction, measured with local DateTime.Now, so a clock change
        /// shifts it.
        /// </summary>
        public double secondsInQueue
        {
            get
            {
                return (DateTime.Now - this.queuedTime).TotalSeconds;
            }
        }
    }
}
