using SELNERIO.HA.DeviceController.Common.Device;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SELNERIO.HA.DeviceController.Common
{
    /// <summary>
    /// Tracks room occupancy from its sensors and raises an event when the room becomes occupied or
    /// goes empty.
    /// </summary>
    public class ManagedRoom
    {
        public delegate void RoomOccupancyChangedEventHandler(ManagedRoom room, bool isOccupied);
        public event RoomOccupancyChangedEventHandler onRoomOccupancyChanged;

        public TimeSpan occupancyTimeout { get; set; }

        public Guid roomId { get; set; }
        public String roomName { get; set; }

        bool _isOccupied;
        public bool isOccupied 
        { 
            get
            {
                return _isOccupied;
            }
            // Setting true restamps occupancyStartTime every time; setting false leaves the last
            // start time in place.
            set
            {
                _isOccupied = value;
                if (value == true)
                {
                    occupancyStartTime = DateTime.Now;
                }
            }
        }

        public DateTime? occupancyStartTime { get; private set; }

        public bool hasSavedState { get; set; }

        public List<HaDevice> devices { get; set; }

        public bool enableRoBackOn { get; set; }

        public DateTime? occupanyTimerStartTime { get; private set; }
        public bool enableOccupancyManager { get; set; }
        public Boolean enableAutoDim { get; set; }

        Object occupancyTimerSyncLock = new Object();
        Timer occupancyTimer;
        
        public ManagedRoom()
        {
            devices = new List<HaDevice>();
            // Default of 15 minutes with no sensor activity before the room is marked unoccupied.
            occupancyTimeout = new TimeSpan(0, 0, 15, 0, 0);
            occupancyStartTime = null;
            occupanyTimerStartTime = null;
        }

        public void manageDevice(HaDevice device)
        {
            // Locks the list itself, which checkOccupancy also locks.
            lock (devices)
            {
                // add this device if it's not already being managed
                var dev = devices.Where((d) => d.deviceId == device.deviceId).FirstOrDefault();
                // Duplicate device ids are ignored, so a device never gets its state handler
                // attached twice.
                if(dev == null)
                {
                    devices.Add(device);

                    // only consider these types of devices for occupancy
                    switch (device.deviceType)
                    {
                        case DeviceType.BinarySensor:
                        case DeviceType.MotionSensor:
                        case DeviceType.NestController:
                            break;
                        // Other device types are still kept in the list but do not drive
                        // occupancy.
                        default: return;
                    }

                    device.onDeviceChangeState += new HaDevice.DeviceChangeStateEventHandler(device_onDeviceChangeState);
                }
            }
        }

        public bool checkOccupancy()
        {
            // if any device is non-zero, this room is considered occupied
            bool occupied = false;
            lock (devices)
            {
                foreach (var d in devices)
                {
                    switch (d.deviceType)
                    {
                        case DeviceType.BinarySensor:
                        case DeviceType.MotionSensor:
                        case DeviceType.NestController:
                            break;
                        default: continue;
                    }

                    // Any positive level on a sensor counts as presence.
                    if (d.level > 0)
                    {
                        occupied = true;
                        break;
                    }
                }
            }

            return occupied;
        }

        public TimeSpan? getTimeUnOccupied()
        {
            // return null if the roon is occupied or no sensors changed to an unogccupied state within our rcent knowledge
            if (occupanyTimerStartTime != null && occupanyTimerStartTime != DateTime.MinValue && occupancyTimer != null)
            {
                // return the amount of time left until the occupancy timeout expires. return value can be negative because we read, the release the lock, so the timer function may have expired when we get here.
                return (DateTime.Now - occupanyTimerStartTime) - occupancyTimeout;
            }
            return null;
        }

        /// <summary>
        /// Runs on device event threads; the lock keeps timer creation, restart and disposal in
        /// order.
        /// </summary>
        void device_onDeviceChangeState(Guid deviceId, HaControllerInterface.ChangeStateType changeType, double oldLevel, double newLevel)
        {
            lock (occupancyTimerSyncLock)
            {
                if (newLevel > 0)
                {
                    // we're occupied now. if any timer is running, kill it.
                    if (occupancyTimer != null)
                    {
                        // The timer is stopped before disposal so a pending expiry cannot mark the
                        // room empty after new motion.
                        occupancyTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        occupancyTimer.Dispose();
                        occupancyTimer = null;

                        occupanyTimerStartTime = DateTime.MinValue;
                    }

                    // if this room was previously unoccupied, mark it as occupied. otherwise, do nothing.
                    if (isOccupied == false)
                    {
                        this.isOccupied = true;
                        raiseOccupancyChanged(true);
                    }
                }
                else
                {
                    // new level is 0. instead of immediately setting room occupancy to false, wait for the occupancy timer to expire.
                    // if any device is non-zero, this room is considered occupied
                    if (oldLevel != 0 && newLevel == 0 && checkOccupancy() == false)
                    {
                        if (occupancyTimer == null)
                        {
                            occupancyTimer = new Timer(new TimerCallback(occupancyTimerCallback), null, (int)occupancyTimeout.TotalMilliseconds, Timeout.Infinite);
                            occupanyTimerStartTime = DateTime.Now;
                        }
                        else
                        {
                            // Another sensor going quiet restarts the full timeout from now.
                            occupancyTimer.Change((int)occupancyTimeout.TotalMilliseconds, Timeout.Infinite);
                            occupanyTimerStartTime = DateTime.Now;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread once the timeout elapses with no new activity; it takes no
        /// lock.
        /// </summary>
        void occupancyTimerCallback(Object state)
        {
            this.isOccupied = false;
            raiseOccupancyChanged(false);
        }

        void raiseOccupancyChanged(bool occupied)
        {
            if (onRoomOccupancyChanged != null)
            {
                onRoomOccupancyChanged(this, occupied);
            }
        }
    }
}
