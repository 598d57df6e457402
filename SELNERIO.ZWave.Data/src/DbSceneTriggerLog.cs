/*
 * Keeps a per-scene history of triggers in two steps. createInitialLogEntry records a scheduled
 * trigger with its starting status and returns the new log id. updateLogEntry later uses that id
 * to fill in success, the actual trigger time and a new status. getLogs lists a scene's entries,
 * newest record first.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq;
using SELNERIO.Common;
using SELNERIO.ZWave.Data;

namespace SELNERIO.ZWave.Data
{
    public class DbSceneTriggerLog
    {
        public static List<SceneTriggerLogDto> getLogs(Guid sceneId)
        {
            using (var context = Context.getContext())
            {
                // The ordering comes before the filter in the chain, but both run as one query; no
                // rows gives an empty list.
                var logs = context.SceneTriggerLogs.OrderByDescending(l => l.recordCreateDate).Where(l => l.sceneId == sceneId).Select(l => new SceneTriggerLogDto()
                {
                    sceneId = l.sceneId,
                    sceneLogId = l.sceneLogId,
                    scheduledTriggerDate = l.scheduledTriggerDate,
                    success = l.success,
                    triggerDate = l.triggerDate,
                    triggerStatus = l.triggerStatus
                }).ToList();
                return logs;
            }
        }
        public static Guid createInitialLogEntry(Guid sceneId, DateTime scheduledTime, string status)
        {
            try
            {
                using (var context = Context.getContext())
                {
                    // success and triggerDate are left at their defaults until updateLogEntry sets
                    // them.
                    var entry = new SceneTriggerLog()
                    {
                        sceneId = sceneId,
                        scheduledTriggerDate = scheduledTime,
                        triggerStatus = status,
                        recordCreateDate = DateTime.Now,
                        sceneLogId = Guid.NewGuid()
                    };
                    context.SceneTriggerLogs.AddObject(entry);
                    context.SaveChanges();
                    return entry.sceneLogId;
                }
            }
            catch (Exception e)
            {
                // Guid.Empty is returned in place of an id when any step fails.
                return Guid.Empty;
            }
        }

        public static void updateLogEntry(Guid triggerLogId, bool success, DateTime triggerDate, string status)
        {
            // Unlike createInitialLogEntry there is no catch here, so database errors reach the
            // caller; an unknown id is simply ignored.
            using (var context = Context.getContext())
            {
                var entry = context.SceneTriggerLogs.Where(l => l.sceneLogId == triggerLogId).FirstOrDefault();
                if (entry != null)
                {
                    entry.success = success;
                    entry.triggerDate = triggerDate;
                    entry.triggerStatus = status;
                    context.SaveChanges();
                }
            }
        }
    }
}
