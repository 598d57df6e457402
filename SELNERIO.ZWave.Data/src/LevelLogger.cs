/*
 * Stores level readings for a device with a new id and the current local time, and reads back the
 * readings that fall between two dates. Writing a reading never throws: any failure is caught and
 * the reading is lost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.Common;

namespace SELNERIO.ZWave.Data
{
    public class LevelLogger
    {
        public static void addLevelLog(Guid deviceId, int level)
        {
            try
            {
                using (zwaveEntities context = Context.getContext())
                {
                    LevelLog newlog = new LevelLog()
                    {
                        deviceId = deviceId,
                        levelValue = level,
                        logId = Guid.NewGuid(),
                        logDate = DateTime.Now
                    };

                    context.AddToLevelLogs(newlog);
                    context.SaveChanges();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Both dates are inclusive. Results are newest first, and the list is built before the
        /// context is disposed.
        /// </summary>
        public static List<LevelLogDto> getLevelLogs(Guid deviceId, DateTime startDate, DateTime endDate)
        {
            using (zwaveEntities context = Context.getContext())
            {
                return (from d in context.LevelLogs
                        where d.deviceId == deviceId && d.logDate >= startDate && d.logDate <= endDate
                        orderby d.logDate descending
                        select new LevelLogDto()
                        {
                            levelValue = d.levelValue,
                            logDate = d.logDate,
                            logId = d.logId,
                            deviceId = d.deviceId
                        }).ToList<LevelLogDto>();
            }
        }
    }
}
