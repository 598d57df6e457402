/*
 * Saves per-phone level presets for devices, inserting or updating one row per device, phone and
 * slot. It can also relink presets to devices by node id.
 */
using System;
using System.Linq;
using SELNERIO.HA.DeviceController.Common;

namespace SELNERIO.ZWave.Data
{
    public class DbLevelPreset
    {
        /// <summary>
        /// Serializes setLevelPreset within this process, so two inserts cannot take the same
        /// presetId.
        /// </summary>
        private static object lockVar = new object();

        public static void setLevelPreset(Guid deviceId, string phoneId, int presetLocation, byte nodeLevel)
        {
            lock (lockVar)
            {
                using (zwaveEntities context = Context.getContext())
                {
                    // The key is device, phoneId and presetLocation together.
                    DevicePresets preset = context.DevicePresets.Where(p => p.deviceId == deviceId && p.presetLocation == presetLocation && p.phoneId == phoneId).FirstOrDefault();

                    if (preset == null)
                    {
                        // Stays 0 when Max throws, as on an empty table, so the first preset gets
                        // id 1.
                        int maxID = 0;

                        try
                        {
                            maxID = context.DevicePresets.Select(p => p.presetId).Max();
                        }
                        catch
                        {
                        }

                        preset = new DevicePresets();
                        preset.presetId = maxID + 1;

                        preset.phoneId = phoneId;
                        preset.deviceId = deviceId;
                        preset.presetLocation = presetLocation;
                        context.DevicePresets.AddObject(preset);
                    }

                    // Sets the level on both new and existing rows.
                    preset.level = nodeLevel;
                    context.SaveChanges();
                }
            }
        }

        public static void fixPresets()
        {
            using (zwaveEntities context = Context.getContext())
            {
                // Joins presets to devices on nodeId, skipping node 0, and copies each device's
                // deviceId into its matched presets.
                var records = from presets in context.DevicePresets
                              join devices in context.ZWaveDevices
                              on presets.nodeId equals devices.nodeId
                              where devices.nodeId > 0
                              select new { preset = presets, device = devices };

                foreach (var rec in records)
                {
                    rec.preset.deviceId = rec.device.deviceId;
                }

                context.SaveChanges();
            }
        }
    }
}
