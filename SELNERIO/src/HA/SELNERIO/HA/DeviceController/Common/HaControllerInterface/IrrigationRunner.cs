using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    /// <summary>
    /// Runs a schedule's active zones one after another, each on its own one-shot timer, with a
    /// periodic status update.
    /// </summary>
    public class IrrigationRunner
    {
        private IIrrigationSchedule callback;
        private System.Threading.Timer zoneTimer;

        private System.Threading.Timer updateTimer;
        private DateTime zoneStartTime;
        private LinkedList<IrrigationZoneDTO> activeZones;
        private string priorNotificationText;

        public IrrigationScheduleDTO schedule { get; private set; }
        public bool isRunning { get; set; }
        public LinkedListNode<IrrigationZoneDTO> currentZone { get; set; }
        public System.Threading.Timer timer { get; set; }
        public IrrigationRunner(IrrigationScheduleDTO schedule)
        {
            this.schedule = schedule;
            activeZones = new LinkedList<IrrigationZoneDTO>();
            // Only active zones are queued, in ascending zone number; the list is fixed when the
            // runner is created.
            foreach (IrrigationZoneDTO dto in schedule.irrigationZones.Where(z => z.active).OrderBy(z => z.zoneNumber).ToList())
            {
                activeZones.AddLast(dto);
            }
        }

        public void startSchedule(IIrrigationSchedule callback)
        {
            this.callback = callback;
            // Status updates start after 15 seconds and repeat every 15 seconds until the schedule
            // finishes.
            updateTimer = new System.Threading.Timer(updateCurrentZoneTimer, null, new TimeSpan(0, 0, 15), new TimeSpan(0, 0, 15));
            startNextZone();
        }

        /// <summary>
        /// Start the next zone in the queue
        /// </summary>
        /// <returns></returns>
        private bool startNextZone()
        {
            LinkedListNode<IrrigationZoneDTO> nextZone = null;

            //check to see if we haven't started yet
            if (currentZone == null)
            {
                //none running, get the first zone in the list
                nextZone = activeZones.First;
            }
            else
            {
                //one is already running, get the next zone in the list
                nextZone = currentZone.Next;
            }

            // A null next zone means the queue is exhausted, which triggers the shutdown branch
            // below.
            if (nextZone != null)
            {
                //flag how to the runner that we're running
                isRunning = true;

                //start the zone
                startZone(nextZone.Value);

                //save the new running zone
                currentZone = nextZone;

                //cancel any current timer that may be waiting
                if (zoneTimer != null)
                {
                    // The old timer is stopped before disposal so it cannot fire a second advance
                    // while the new zone is starting.
                    zoneTimer.Change(-1, -1);
                    zoneTimer.Dispose();
                }

                //flag when this zone started so we can update the remaining time
                zoneStartTime = DateTime.Now;

                //crate a new timer to fire when this zone finishes
                zoneTimer = new System.Threading.Timer(zoneFinishedTimer, nextZone.Value, nextZone.Value.runTimeSeconds * 1000, -1);
                // isRunning turns false as soon as the last zone starts, even though that zone is
                // still watering.
                if (activeZones.Last == currentZone)
                {
                    //we're at the end
                    isRunning = false;
                }
                return true;
            }
            else
            {
                //shut off all the zones in case we missed it in the zone timer routine.
                foreach (IrrigationZoneDTO dto in schedule.irrigationZones)
                {
                    // Every zone in the schedule is switched off, including inactive ones, in case
                    // any was left running.
                    stopZone(dto);
                }

                //nothing more, kill the current zone
                if (callback != null)
                {
                    // One final status push is sent before completion is reported, so the
                    // controller sees the last zone's state.
                    updateCurrentZoneTimer(null);
                    callback.scheduleComplete(this);
                }
                // The update timer is stopped but not disposed.
                updateTimer.Change(-1, -1);
                isRunning = false;

                if (schedule.notificationStartEnd)
                {
                    DeviceManager.sendNotification(schedule.deviceId, $"Completed {schedule.scheduleName}", "", true, true);
                }

                //clear out the current zone
                IHaIrrigationController controller = DeviceManager.getDeviceManager().getController(schedule.deviceId) as IHaIrrigationController;
                if (controller != null)
                {
                    controller.updateCurrentZone(schedule.deviceId, 0, 0);
                }
            }
            return false;
        }

        /// <summary>
        ///     Find the zone we're running and tell the cloud and home hub apps
        /// </summary>
        private void updateCurrentZoneTimer(object ignored)
        {
            //send an update to the hub that the current zone is running
            if (currentZone != null)
            {

                IHaIrrigationController controller = DeviceManager.getDeviceManager().getController(schedule.deviceId) as IHaIrrigationController;

                if (controller != null)
                {
                    // For example, starting 200 seconds into a 600-second zone leaves 400 seconds,
                    // which is shown as 7 minutes.
                    var timeRemaining = zoneStartTime.AddSeconds(currentZone.Value.runTimeSeconds) - DateTime.Now;
                    controller.updateCurrentZone(schedule.deviceId, currentZone.Value.zoneNumber, (long)timeRemaining.TotalSeconds);

                    // Minutes are rounded up, so any part of a minute counts as a whole one; the
                    // plural is used from 2 upward.
                    string notificationText = $"{currentZone.Value.zoneName}: {Math.Ceiling(timeRemaining.TotalSeconds / 60)} minute{(Math.Ceiling(timeRemaining.TotalSeconds / 60) >= 2 ? "s" : "")} remaining";


                    // A notification is only sent when the text changes, so the 15-second updates
                    // send about one per minute of change.
                    if (notificationText != priorNotificationText)
                    {
                        //prevent spamming multiple notifications for the same time remaining
                        if (schedule.notificationRunTime)
                        {
                            DeviceManager.sendNotification(schedule.deviceId, $"Watering {schedule.scheduleName}", notificationText, true, false);
                        }
                        priorNotificationText = notificationText;
                    }
                    return;
                }
            }
            else
            {
                IHaIrrigationController controller = DeviceManager.getDeviceManager().getController(schedule.deviceId) as IHaIrrigationController;
                if (controller != null)
                {
                    controller.updateCurrentZone(schedule.deviceId, 0, 0);
                }
            }
        }

        private void startZone(IrrigationZoneDTO zone)
        {
            IHaIrrigationController controller = DeviceManager.getDeviceManager().getController(schedule.deviceId) as IHaIrrigationController;
            if (controller != null)
            {
                controller.startZone(schedule.deviceId, zone.zoneNumber, zone.runTimeSeconds);
            }
        }

        private void stopZone(IrrigationZoneDTO zone)
        {
            IHaIrrigationController controller = DeviceManager.getDeviceManager().getController(schedule.deviceId) as IHaIrrigationController;
            if (controller != null)
            {
                // Starting a zone with a run time of 0 is how a zone is switched off.
                controller.startZone(schedule.deviceId, zone.zoneNumber, 0);
            }
        }

        /// <summary>
        /// The zone passed in is not used; the runner moves on from currentZone.
        /// </summary>
        private void zoneFinishedTimer(object zoneDto)
        {
            //check to see if there's another zone to start
            startNextZone();
        }
    }
}
