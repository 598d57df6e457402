using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.ZWave.Data;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    /// <summary>
    /// Once a minute, starts each stored irrigation schedule whose day has come and whose start
    /// time of day has passed, unless it already ran today. Only devices whose controller is an
    /// IHaIrrigationController have schedules run.
    /// </summary>
    public class IrrigationScheduleManager : IIrrigationSchedule
    {
        /// <summary>
        /// Created once by startSchedule and never stopped.
        /// </summary>
        private System.Threading.Timer scheduleTimer;
        /// <summary>
        /// Runners still watering. Every access locks the list itself.
        /// </summary>
        private List<IrrigationRunner> runners = new List<IrrigationRunner>();

        public void startSchedule()
        {
            // Later calls are ignored once the timer exists. The first check runs at once, then
            // every minute.
            if (scheduleTimer == null)
                scheduleTimer = new System.Threading.Timer(checkSchedules, null, TimeSpan.Zero, TimeSpan.FromMinutes(1));
        }

        /// <summary>
        /// Runs on a timer thread. An exception ends only this pass, and the next minute tries
        /// again.
        /// </summary>
        private void checkSchedules(object state)
        {
            try
            {
                var dm = DeviceManager.getDeviceManager();
                // A copy is iterated, so devices added or removed meanwhile do not disturb the
                // loop.
                foreach (HaDevice device in dm.devices.ToList())
                {
                    if (!(dm.getController(device.deviceId) is IHaIrrigationController))
                        continue;

                    foreach (var schedule in DbIrrigationSchedule.getIrrigationSchedule(device.deviceId))
                    {
                        if (isDue(schedule, DateTime.Now))
                            runSchedule(schedule);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error checking irrigation schedules", ex);
            }
        }

        /// <summary>
        /// Every other day counts from the last run; otherwise the weekday flags choose the days.
        /// </summary>
        public static bool isDue(IrrigationScheduleDTO schedule, DateTime now)
        {
            // For example, a 06:00 start is not due at 05:59 but is from 06:00 on, and after
            // today's run it is not due again until tomorrow.
            if (now.TimeOfDay < schedule.startTime.TimeOfDay)
                return false;
            if (schedule.lastRunTime.HasValue && schedule.lastRunTime.Value.Date == now.Date)
                return false;
            // For example, a last run on Monday makes Wednesday due but not Tuesday. With no last
            // run it is due at once.
            if (schedule.everyOtherDay == true)
                return !schedule.lastRunTime.HasValue || (now.Date - schedule.lastRunTime.Value.Date).TotalDays >= 2;

            // A weekday flag left null counts as not scheduled.
            bool? day = null;
            switch (now.DayOfWeek)
            {
                case DayOfWeek.Monday: day = schedule.monday; break;
                case DayOfWeek.Tuesday: day = schedule.tuesday; break;
                case DayOfWeek.Wednesday: day = schedule.wednesday; break;
                case DayOfWeek.Thursday: day = schedule.thursday; break;
                case DayOfWeek.Friday: day = schedule.friday; break;
                case DayOfWeek.Saturday: day = schedule.saturday; break;
                case DayOfWeek.Sunday: day = schedule.sunday; break;
            }
            return day == true;
        }

        private void runSchedule(IrrigationScheduleDTO schedule)
        {
            // The lock is held through startSchedule. When no zone is active, scheduleComplete
            // runs on this same thread and re-enters the lock.
            lock (runners)
            {
                // A schedule still watering is not started twice.
                if (runners.Any(r => r.schedule.scheduleId == schedule.scheduleId))
                    return;
                // The run date is saved before the runner starts, so a start that throws still
                // counts as today's run.
                schedule.lastRunTime = DateTime.Now;
                DbIrrigationSchedule.saveLastRunDate(schedule.scheduleId, schedule.lastRunTime.Value);
                var runner = new IrrigationRunner(schedule);
                runners.Add(runner);
                if (schedule.notificationStartEnd)
                    DeviceManager.sendNotification(schedule.deviceId, $"Started {schedule.scheduleName}", "", true, true);
                runner.startSchedule(this);
            }
        }

        /// <summary>
        /// Once the runner is removed, the same schedule may start again on a later day.
        /// </summary>
        public void scheduleComplete(IrrigationRunner runner)
        {
            lock (runners)
            {
                runners.Remove(runner);
            }
        }
    }
}
