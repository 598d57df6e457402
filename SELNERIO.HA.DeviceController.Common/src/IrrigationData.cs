/*
 * Describes an irrigation controller's capabilities and its schedules; each schedule lists its
 * zones, the weekdays it runs on, a start time and the last run time.
 */
using System;
using System.Collections.Generic;

namespace SELNERIO.HA.DeviceController.Common
{
    public class IrrigationData
    {
        public int supportedValveCount { get; set; }
        public bool supportsMasterValve { get; set; }
        public int tableMaxSize { get; set; }
        public int valveTables { get; set; }

        public List<IrrigationScheduleDTO> irrigationSchedule { get; set; }
    }

    public class IrrigationScheduleDTO
    {
        public bool notificationStartEnd { get; set; }
        
        public bool notificationRunTime { get; set; }
        public string scheduleName { get; set; }
        public Guid scheduleId { get; set; }
        public IEnumerable<IrrigationZoneDTO> irrigationZones { get; set; }
        /// <summary>
        /// Each day flag is nullable, so a day can be left unset as well as set to true or false.
        /// </summary>
        public bool? monday { get; set; }
        public bool? tuesday { get; set; }
        public bool? wednesday { get; set; }
        public bool? thursday { get; set; }
        public bool? friday { get; set; }
        public bool? saturday { get; set; }
        public bool? sunday { get; set; }
        public bool? everyOtherDay { get; set; }
        public DateTime startTime { get; set; }
        public DateTime? lastRunTime { get; set; }
        public Guid deviceId { get; set; }
    }

    public class IrrigationZoneDTO
    {
        public string zoneName { get; set; }
        public Guid zoneId { get; set; }
        public int runTime { get; set; }
        /// <summary>
        /// Derives seconds from runTime counted in minutes, e.g. 5 gives 300; the empty setter lets
        /// deserializers assign the property without any effect.
        /// </summary>
        public int runTimeSeconds { get { return runTime * 60; } set { } }
        /// <summary>
        /// The ShouldSerialize prefix pattern, honoured by Json.NET and XmlSerializer, keeps
        /// runTimeSeconds out of serialized output.
        /// </summary>
        public bool ShouldSerializerunTimeSeconds() { return false; }
        public int zoneNumber { get; set; }
        public bool active { get; set; }
    }
}
