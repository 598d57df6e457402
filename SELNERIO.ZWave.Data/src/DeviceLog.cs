/*
 * Appends per-device log lines and reads them back. addLog stores a message with a local-time
 * stamp and a direction flag, cut to at most 500 characters. getLogs returns a device's lines
 * newest first.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq;
using SELNERIO.Common;
using SELNERIO.ZWave.Data;

namespace SELNERIO.ZWave.Data
{
    public class DeviceLog
    {
        public static void addLog(Guid deviceId, string message, bool incoming)
        {
            using (var context = Context.getContext())
            {
                // Longer messages keep only their first 500 characters; a null message throws here
                // before any row is created.
                if (message.Length > 500)
                {
                    message = message.Substring(0, 500);
                }

                var newLog = new DeviceLogs()
                {
                    deviceId = deviceId,
                    incoming = incoming,
                    logDate = DateTime.Now,
                    logMessage = message,
                    logId = Guid.NewGuid()
                };
                context.AddToDeviceLogs(newLog);
                context.SaveChanges();
            }
        }

        public static List<DeviceLogDto> getLogs(Guid deviceId)
        {
            using (var context = Context.getContext())
            {
                // Only date, text and direction are copied into the DTOs.
                return context.DeviceLogs.Where(l => l.deviceId == deviceId).OrderByDescending(l => l.logDate).Select(l => new DeviceLogDto()
                {
                    logDate = l.logDate,
                    logMessage = l.logMessage,
                    incoming = l.incoming,
                }).ToList();
            }
        }
    }
}
