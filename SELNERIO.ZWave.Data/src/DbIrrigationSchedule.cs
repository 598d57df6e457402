/*
 * Reads and writes the irrigation schedules stored for a device, each with its numbered zones,
 * through a database context that every method opens and disposes for itself. Reads come back as
 * DTOs ordered by schedule name, with zones ordered by zone number. createInitialSchedule uses
 * createSchedule to give a device a first schedule, and saveSchedule copies an edited DTO back
 * onto the stored rows. saveLastRunDate changes only the last-run time and can be called without
 * loading the whole schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;

namespace SELNERIO.ZWave.Data
{
    public class DbIrrigationSchedule
    {
        /// <summary>
        /// Returns every schedule of the device as DTOs, or an empty list when the device has none.
        /// The ToList calls run the query before the context is disposed, so the caller gets
        /// finished objects and not a pending query.
        /// </summary>
        public static List<IrrigationScheduleDTO> getIrrigationSchedule(Guid deviceId)
        {
            using (zwaveEntities context = Context.getContext())
            {
                return (from i in context.IrrigationSchedules
                                             where i.deviceId == deviceId 
                                             orderby i.scheduleName 
                                             select new IrrigationScheduleDTO()
                                             {
                                                 // The entity's irrigationScheduleId becomes the
                                                 // DTO's scheduleId, which saveSchedule later uses to
                                                 // find the row again.
                                                 scheduleId = i.irrigationScheduleId,
                                                 deviceId = i.deviceId,
                                                 scheduleName = i.scheduleName,
                                                 monday = i.monday,
                                                 tuesday = i.tuesday,
                                                 wednesday = i.wednesday,
                                                 thursday = i.thursday,
                                                 friday = i.friday,
                                                 saturday = i.saturday,
                                                 sunday = i.sunday,
                                                 everyOtherDay = i.everyOtherDay,
                                                 startTime = i.startTime,
                                                 lastRunTime = i.lastRunTime,
                                                 notificationRunTime = i.notificationRunTime == true ? true : false,
                                                 notificationStartEnd = i.notificationStartEnd == true ? true : false,
                                                 irrigationZones = (from z in i.IrrigationZones orderby z.zoneNumber select new IrrigationZoneDTO()
                                                                { zoneId = z.irrigationZoneId,
                                                                    zoneName = z.zoneName,
                                                                    runTime = z.runTime,
                                                                    zoneNumber = z.zoneNumber,
                                                                    active = z.active }).ToList<IrrigationZoneDTO>()
                                             }).ToList<IrrigationScheduleDTO>();
           }
        }

        // creates the initial schedule when an irrigation controller
        // is put into production. 
        public static void createInitialSchedule(Guid deviceId, int maxZones)
        {
            // This context is only used to check whether a schedule exists; createSchedule opens
            // its own context to do the insert.
            using (zwaveEntities context = Context.getContext())
            {
                // Any schedule of the device counts, whatever its name, so a device that already
                // has one gets nothing new.
                IrrigationSchedule existingSchedule = (from s in context.IrrigationSchedules where s.deviceId == deviceId select s).FirstOrDefault();

                // add the initial schedule if it doesn't exists
                if (existingSchedule == null)
                {
                    createSchedule(deviceId, maxZones, "Schedule A");
                }


            }
        }


        /// <summary>
        /// Inserts a schedule with no days selected and both notifications off, saves it straight
        /// away and returns the saved entity. startTime is set to the moment the schedule is
        /// created.
        /// </summary>
        public static IrrigationSchedule createSchedule(Guid deviceId, int maxZones, string scheduleName)
        {
            using (zwaveEntities context = Context.getContext())
            {
                IrrigationSchedule newSchedule = new IrrigationSchedule()
                {
                    irrigationScheduleId = Guid.NewGuid(),
                    deviceId = deviceId,
                    scheduleName = scheduleName,
                    startTime = DateTime.Now,
                    sunday = false,
                    monday = false,
                    tuesday = false,
                    wednesday = false,
                    thursday = false,
                    friday = false,
                    saturday = false,
                    everyOtherDay = false,
                    notificationStartEnd = false,
                    notificationRunTime = false,
                };

                // Zone numbers start at 1; for example maxZones 4 gives "Zone 1" to "Zone 4", all
                // inactive with run time 0. A maxZones of 0 or less gives a schedule with no
                // zones.
                for (int i = 1; i <= maxZones; i++)
                {
                    IrrigationZone zone = new IrrigationZone() { active = false, runTime = 0, irrigationZoneId = Guid.NewGuid(), zoneName = "Zone " + i, zoneNumber = i };
                    newSchedule.IrrigationZones.Add(zone);
                }

                // Adding the schedule also inserts the zones attached to it, so a single
                // SaveChanges stores all of them.
                context.AddToIrrigationSchedules(newSchedule);
                context.SaveChanges();
                return newSchedule;
            }
        }

        public static void saveSchedule(Guid deviceId, IrrigationScheduleDTO scheduleData)
        {
            using (zwaveEntities context = Context.getContext())
            {
                // The schedule must belong to this device and have the DTO's id; the code goes on
                // to use the result without checking it for null.
                IrrigationSchedule savedSchedule = (from s in context.IrrigationSchedules where 
                                                        s.deviceId == deviceId && 
                                                        s.irrigationScheduleId == scheduleData.scheduleId 
                                                    select s).FirstOrDefault<IrrigationSchedule>();

                savedSchedule.scheduleName = scheduleData.scheduleName;
                savedSchedule.deviceId = deviceId;
                savedSchedule.everyOtherDay = scheduleData.everyOtherDay;
                savedSchedule.friday = scheduleData.friday;
                savedSchedule.monday = scheduleData.monday;
                savedSchedule.saturday = scheduleData.saturday;
                savedSchedule.startTime = scheduleData.startTime;
                savedSchedule.sunday = scheduleData.sunday;
                savedSchedule.thursday = scheduleData.thursday;
                savedSchedule.tuesday = scheduleData.tuesday;
                savedSchedule.wednesday = scheduleData.wednesday;
                savedSchedule.lastRunTime = scheduleData.lastRunTime;
                savedSchedule.notificationRunTime = scheduleData.notificationRunTime;
                savedSchedule.notificationStartEnd = scheduleData.notificationStartEnd;

                // A zone is found by its id alone. Zones whose id has no row are skipped, no new
                // zones are added here, and stored zones that are missing from the DTO stay as
                // they are.
                foreach (IrrigationZoneDTO zoneData in scheduleData.irrigationZones)
                {
                    IrrigationZone zone = (from z in context.IrrigationZones where z.irrigationZoneId == zoneData.zoneId select z).FirstOrDefault<IrrigationZone>();
                    if (zone != null)
                    {
                        zone.active = zoneData.active;
                        zone.runTime = zoneData.runTime;
                        zone.zoneName = zoneData.zoneName;
                        zone.zoneNumber = zoneData.zoneNumber;
                    }
                }

                // One SaveChanges at the end writes the schedule changes and the zone changes
                // together.
                context.SaveChanges();
            }

        }

        /// <summary>
        /// Sets the last-run time of one schedule found by id alone; if there is no such schedule,
        /// nothing is saved.
        /// </summary>
        public static void saveLastRunDate(Guid scheduleId, DateTime lastRunDate)
        {
            using (zwaveEntities context = Context.getContext())
            {
                IrrigationSchedule schedule = (from s in context.IrrigationSchedules
                                               where s.irrigationScheduleId == scheduleId
                                               select s).FirstOrDefault<IrrigationSchedule>();
                if (schedule != null)
                {
                    schedule.lastRunTime = lastRunDate;
                    context.SaveChanges();
                }

            }

        }


    }
}
