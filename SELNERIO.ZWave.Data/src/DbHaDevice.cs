/*
 * Stores and reads home-automation device records in the ZWaveDevices table through an Entity
 * Framework context from Context.getContext(), which nearly every method opens and disposes
 * itself. saveDevice inserts or updates a device under a shared lock, taking new node and short
 * ids from nextNodeId and nextShortId. The getters shape rows into HaDeviceDto through toList,
 * which adds room, preset and mirror data with more queries on the same context. Most setters load
 * one row by deviceId, change a column and save, and do nothing when the row is missing. Several
 * of them also swallow any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.ZWave.Data;
using System.Data.Entity.Core.Objects.DataClasses;
using SELNERIO.Common;



namespace SELNERIO.ZWave.Data
{
    public partial class DbHaDevice
    {
        /// <summary>
        /// Static lock shared by every saveDevice call in this process, so two calls cannot read
        /// the same maximum node or short id before either has saved its new row.
        /// </summary>
        private static object syncMaxNodeIdLookup = new object();

        /// <summary>
        /// Returns the id of the row it created or updated. When no row has this deviceId, the new
        /// row gets a freshly generated Guid rather than the caller's value, so the returned id is
        /// the one to keep.
        /// </summary>
        public static Guid saveDevice(Guid? deviceId, byte nodeId, string uniqueName, string nodeName, string deviceType, SELNERIO.HA.DeviceController.Common.DeviceProviderTypes deviceProvider, string controllerName)
        {
            using (zwaveEntities context = Context.getContext())
            {
                // Held across the lookup, the id allocation and SaveChanges, so the maximum read
                // by nextNodeId and nextShortId already includes the row saved by the previous
                // call.
                lock (syncMaxNodeIdLookup)
                {
                    ZWaveDevice zwaveDevice = context.ZWaveDevices.Where(c => c.deviceId == deviceId).FirstOrDefault();
                    if (zwaveDevice == null)
                    {
                        // A nodeId of 0 asks for an allocated id. If allocation fails, nextNodeId
                        // returns 0 and the new row keeps node 0. Any exception in this step is
                        // swallowed, which also leaves 0.
                        if (nodeId == 0)
                        {
                            try
                            {
                                nodeId = (byte)nextNodeId();
                            }
                            catch
                            {
                            }
                        }

                        // Defaults for a new device: visible, no auto toggle-off with 0 seconds,
                        // not hidden on mobile, both recovery flags off, and battery level -1.
                        zwaveDevice = new ZWaveDevice();
                        zwaveDevice.deviceId = Guid.NewGuid();
                        // nextShortId opens its own context, separate from this one.
                        zwaveDevice.shortId = nextShortId();
                        zwaveDevice.uniqueName = uniqueName;
                        zwaveDevice.visible = true;
                        zwaveDevice.autoToggleOff = false;
                        zwaveDevice.autoToggleSeconds = 0;
                        zwaveDevice.deviceProvider = (int)deviceProvider;
                        zwaveDevice.deviceProviderName = controllerName;
                        zwaveDevice.mobileHidden = false;
                        zwaveDevice.recoveryNewDevice = false;
                        zwaveDevice.recoveryOldDevice = false;
                        zwaveDevice.batteryLevel = -1;
                        zwaveDevice.deviceName = nodeName;
                        context.AddToZWaveDevices(zwaveDevice);
                    }

                    // The check ignores case: a type of "unknown" in any casing keeps the stored
                    // type, or leaves it unset on a new row. A null deviceType throws here.
                    if (deviceType.ToLower() != "unknown")
                    {
                        zwaveDevice.deviceType = deviceType;
                    }
                    // nodeId is written on both paths. Allocation happens only for new rows, so
                    // for an existing row a passed 0 is stored as 0.
                    zwaveDevice.nodeId = nodeId;


                    context.SaveChanges();
                    return zwaveDevice.deviceId;
                }
            }
        }

        /// <summary>
        /// Gives one above the highest stored node id, but never less than 100. For example, a
        /// highest id of 42 gives 43, which is raised to 100, and a highest id of 120 gives 121.
        /// </summary>
        public static int nextNodeId()
        {
            try
            {
                using (zwaveEntities context = Context.getContext())
                {
                    int maxValue = context.ZWaveDevices.Select(c => c.nodeId).Max();

                    int value = maxValue + 1; // start at 100
                    return value < 100 ? 100 : value;
                }
            }
            catch
            {
            }
            // Reached when the context or the query throws, for example when the table is empty
            // and Max has no value to return.
            return 0; // unknown
        }

        /// <summary>
        /// Gives one above the highest stored short id with no lower bound, so a highest id of 7
        /// gives 8. Any failure, including an empty table, yields 0.
        /// </summary>
        public static int nextShortId()
        {
            try
            {
                using (zwaveEntities context = Context.getContext())
                {
                    int maxValue = context.ZWaveDevices.Select(c => c.shortId).Max();
                    return maxValue + 1;
                }
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Returns the first device whose uniqueName matches, with its related data, or null.
        /// </summary>
        public static HaDeviceDto getDevice(string uniqueName)
        {
            using (zwaveEntities context = Context.getContext())
            {
                List<HaDeviceDto> devices = toList(context.ZWaveDevices.Where(d => d.uniqueName == uniqueName), context);
                return devices.Count > 0 ? devices[0] : null;
            }
        }

        /// <summary>
        /// Same lookup as above, but by deviceId.
        /// </summary>
        public static HaDeviceDto getDevice(Guid newDeviceId)
        {
            using (zwaveEntities context = Context.getContext())
            {
                List<HaDeviceDto> devices = toList(context.ZWaveDevices.Where(d => d.deviceId == newDeviceId), context);
                return devices.Count > 0 ? devices[0] : null;
            }
        }

        /// <summary>
        /// Matches the provider type by its int value and compares uniqueName with
        /// providerId.ToString(), so a numeric id 5 matches the text "5". A null providerId throws
        /// at ToString. The result is an HaDeviceDto or null, typed as object.
        /// </summary>
        public static object getDevice(HA.DeviceController.Common.DeviceProviderTypes providerType, object providerId)
        {
            using (zwaveEntities context = Context.getContext())
            {
                int providerTypeValue = (int)providerType;
                string providerIdText = providerId.ToString();

                List<HaDeviceDto> devices = toList(context.ZWaveDevices.Where(d => d.deviceProvider == providerTypeValue && d.uniqueName == providerIdText), context);
                return devices.Count > 0 ? devices[0] : null;
            }
        }

        /// <summary>
        /// Every device row, each expanded by toList with its extra queries.
        /// </summary>
        public static List<HaDeviceDto> getDevices()
        {
            using (zwaveEntities context = Context.getContext())
            {
                return toList(
                    context.ZWaveDevices.Select(d => d),
                    context);
            }
        }

        /// <summary>
        /// Only rows whose visible column is false.
        /// </summary>
        public static List<HaDeviceDto> getHiddenDevices()
        {
            using (zwaveEntities context = Context.getContext())
            {
                return toList(
                    context.ZWaveDevices.Where(d => d.visible == false),
                    context);
            }
        }

        /// <summary>
        /// The flag goes straight into the visible column, so passing true makes the device
        /// visible. An unknown id changes nothing.
        /// </summary>
        public static void setHidden(Guid deviceId, bool visible)
        {
            using (zwaveEntities context = Context.getContext())
            {
                ZWaveDevice zwaveDevice = context.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                if (zwaveDevice != null)
                {
                    zwaveDevice.visible = visible;
                    context.SaveChanges();
                }
            }
        }

        public static void setBatteryLevel(Guid deviceId, int level)
        {
            using (zwaveEntities context = Context.getContext())
            {
                ZWaveDevice zwaveDevice = context.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                if (zwaveDevice != null)
                {
                    zwaveDevice.batteryLevel = level;
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// A missing device leaves zwaveDevice null, so reading visible throws
        /// NullReferenceException instead of returning a default.
        /// </summary>
        public static bool getDeviceHidden(Guid deviceId)
        {
            using (zwaveEntities context = Context.getContext())
            {
                ZWaveDevice zwaveDevice = context.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                return zwaveDevice.visible == false; // note returns the opposite of device.getVisible()

            }
        }

        /// <summary>
        /// As with getDeviceHidden, a missing device throws NullReferenceException.
        /// </summary>
        public static bool getDisabledPolling(Guid deviceId)
        {
            using (zwaveEntities context = Context.getContext())
            {
                ZWaveDevice zwaveDevice = context.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                return zwaveDevice.disablePolling;

            }
        }

        /// <summary>
        /// SaveChanges runs even when no row matched; in that case there is nothing to save.
        /// </summary>
        public static void setDeviceName(Guid deviceId, string newName)
        {
            using (zwaveEntities context = Context.getContext())
            {
                ZWaveDevice zwaveDevice = context.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();

                if (zwaveDevice != null)
                {
                    zwaveDevice.deviceName = newName;
                }

                context.SaveChanges();
            }
        }

        /// <summary>
        /// Projects only the two toggle columns inside the query. An unknown device gives off with
        /// 0 seconds, never null.
        /// </summary>
        public static ToggleOffDto getToggleOff(Guid deviceId)
        {
            using (zwaveEntities context = Context.getContext())
            {
                ToggleOffDto toggleOff = context.ZWaveDevices
                    .Where(d => d.deviceId == deviceId)
                    .Select(d => new ToggleOffDto
                    {
                        toggleOff = d.autoToggleOff,
                        toggleOffSeconds = d.autoToggleSeconds
                    })
                    .FirstOrDefault();

                return toggleOff ?? new ToggleOffDto { toggleOff = false, toggleOffSeconds = 0 };
            }
        }

        /// <summary>
        /// displayOrder is read back through toList. An unknown id changes nothing.
        /// </summary>
        public static void setOrder(Guid deviceId, int displayOrder)
        {
            using (zwaveEntities context = Context.getContext())
            {
                ZWaveDevice zwaveDevice = context.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                if (zwaveDevice != null)
                {
                    zwaveDevice.displayOrder = displayOrder;
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// An unknown id changes nothing. getDisabledPolling reads this column back.
        /// </summary>
        public static void setDisabledPolling(Guid deviceId, bool disablePolling)
        {
            using (zwaveEntities context = Context.getContext())
            {
                ZWaveDevice zwaveDevice = context.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                if (zwaveDevice != null)
                {
                    zwaveDevice.disablePolling = disablePolling;
                    context.SaveChanges();
                }
            }
        }

        public static void setSmartRoutePolling(Guid deviceId, bool smartRoutePolling)
        {
            using (zwaveEntities context = Context.getContext())
            {
                ZWaveDevice zwaveDevice = context.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                if (zwaveDevice != null)
                {
                    zwaveDevice.smartRoutePolling = smartRoutePolling;
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Deletes every device row in one SaveChanges. Unlike deleteDevice, it does not touch
        /// mirrors, presets, room links or security-password links.
        /// </summary>
        public static void purgeDevices()
        {
            using (zwaveEntities context = Context.getContext())
            {
                foreach (ZWaveDevice device in context.ZWaveDevices.Select(d => d))
                {
                    context.DeleteObject(device);
                }

                context.SaveChanges();
            }
        }

        /// <summary>
        /// Sets only the flag. The seconds are set separately by setToggleOffSeconds, and
        /// getToggleOff reads both.
        /// </summary>
        public static void setToggleOff(Guid deviceId, bool toggleOff)
        {
            using (zwaveEntities context = Context.getContext())
            {
                ZWaveDevice zwaveDevice = context.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                if (zwaveDevice != null)
                {
                    zwaveDevice.autoToggleOff = toggleOff;
                    context.SaveChanges();
                }
            }
        }

        public static void setToggleOffSeconds(Guid deviceId, int offSeconds)
        {
            using (zwaveEntities context = Context.getContext())
            {
                ZWaveDevice zwaveDevice = context.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                if (zwaveDevice != null)
                {
                    zwaveDevice.autoToggleSeconds = offSeconds;
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Removes the rows that point at the device before the device row itself. Mirrors, presets
        /// and room links are each saved as a separate group. The security-password deletions are
        /// saved only by the final SaveChanges inside the device-row check.
        /// </summary>
        public static void deleteDevice(Guid deviceId)
        {
            using (zwaveEntities context = Context.getContext())
            {
                // Matches the device both as source and as mirror target, so mirrors pointing at
                // it from other devices are removed too.
                foreach (DeviceMirror deviceMirror in context.DeviceMirrors.Where(d => d.deviceId == deviceId || d.mirrorToDeviceId == deviceId))
                {
                    context.DeleteObject(deviceMirror);
                }

                context.SaveChanges();

                foreach (DevicePresets preset in context.DevicePresets.Where(d => d.deviceId == deviceId))
                {
                    context.DeleteObject(preset);
                }

                context.SaveChanges();

                foreach (RoomDevice room in context.RoomDevices.Where(d => d.deviceId == deviceId))
                {
                    context.DeleteObject(room);
                }
                context.SaveChanges();

                foreach (SecurityPasswordDevice securityDevice in context.SecurityPasswordDevices.Where(d => d.deviceId == deviceId))
                {
                    context.DeleteObject(securityDevice);
                }

                ZWaveDevice zwaveDevice = context.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                if (zwaveDevice != null)
                {
                    context.DeleteObject(zwaveDevice);
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Stores the next scheduled power event. A null dateTime is stored as null, and powerLevel
        /// is widened from byte to int.
        /// </summary>
        public static void setPowerEvent(Guid deviceId, DateTime? dateTime, bool poweredOn, byte powerLevel)
        {
            using (zwaveEntities context = Context.getContext())
            {
                ZWaveDevice zwaveDevice = context.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                if (zwaveDevice != null)
                {
                    zwaveDevice.nextEventTime = dateTime;
                    zwaveDevice.nextEventPowerLevel = (int)powerLevel;
                    zwaveDevice.nextEventPoweredOn = poweredOn;
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Three outcomes: a missing device gives Unknown, a null stored type gives null, and
        /// otherwise Enum.Parse reads the text. Enum.Parse throws for text that is neither a
        /// DeviceType name nor a number.
        /// </summary>
        public static DeviceType? getDetectedDeviceType(Guid deviceId)
        {
            using (zwaveEntities zwaveEntities = Context.getContext())
            {
                ZWaveDevice zwaveDevice = zwaveEntities.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                if (zwaveDevice != null)
                {
                    return zwaveDevice.deviceType != null ? (HA.DeviceController.Common.DeviceType?)Enum.Parse(typeof(HA.DeviceController.Common.DeviceType), zwaveDevice.deviceType) : null;
                }
                else
                {
                    return HA.DeviceController.Common.DeviceType.Unknown;
                }
            }
        }

        /// <summary>
        /// Same outcomes as getDetectedDeviceType, but read from the deviceTypeOverridden column.
        /// </summary>
        public static DeviceType? getOverriddenDeviceType(Guid deviceId)
        {
            using (zwaveEntities context = Context.getContext())
            {
                ZWaveDevice zwaveDevice = context.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                if (zwaveDevice != null)
                {
                    return zwaveDevice.deviceTypeOverridden != null ? (HA.DeviceController.Common.DeviceType?)Enum.Parse(typeof(HA.DeviceController.Common.DeviceType), zwaveDevice.deviceTypeOverridden) : null;
                }
                else
                {
                    return HA.DeviceController.Common.DeviceType.Unknown;
                }
            }
        }

        /// <summary>
        /// Writes the deviceType column, which getDetectedDeviceType reads, and leaves
        /// deviceTypeOverridden unchanged.
        /// </summary>
        public static void setDeviceTypeOverridden(Guid deviceId, HA.DeviceController.Common.DeviceType newType)
        {
            using (zwaveEntities zwaveEntities = Context.getContext())
            {
                ZWaveDevice zwaveDevice = zwaveEntities.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                if (zwaveDevice != null)
                {
                    zwaveDevice.deviceType = newType.ToString();
                    zwaveEntities.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Parses the name first, matching case exactly, so an unknown name throws before any
        /// database access.
        /// </summary>
        public static void setDeviceTypeOverridden(Guid deviceId, string newType)
        {
            DeviceType type = (DeviceType)Enum.Parse(typeof(DeviceType), newType);
            setDeviceTypeOverridden(deviceId, type);
        }

        /// <summary>
        /// pollDelaySeconds is stored as given, with no range check.
        /// </summary>
        public static void setDevicePollSeconds(Guid deviceId, int pollSeconds)
        {
            using (zwaveEntities zwaveEntities = Context.getContext())
            {
                ZWaveDevice zwaveDevice = zwaveEntities.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                if (zwaveDevice != null)
                {
                    zwaveDevice.pollDelaySeconds = pollSeconds;
                    zwaveEntities.SaveChanges();
                }
            }
        }

        /// <summary>
        /// This method and the setters after it wrap their work in a catch-all, so a failure to
        /// open the context or to save is dropped and the caller gets no signal.
        /// </summary>
        public static void setDeviceReporting(Guid deviceId, bool enabled)
        {
            try
            {
                using (zwaveEntities zwaveEntities = Context.getContext())
                {
                    ZWaveDevice zwaveDevice = zwaveEntities.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                    if (zwaveDevice != null)
                    {
                        zwaveDevice.enableReporting = enabled;
                        zwaveEntities.SaveChanges();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same pattern: an unknown id is ignored and failures are swallowed.
        /// </summary>
        public static void setMobileHidden(Guid deviceId, bool hidden)
        {
            try
            {
                using (zwaveEntities zwaveEntities = Context.getContext())
                {
                    ZWaveDevice zwaveDevice = zwaveEntities.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                    if (zwaveDevice != null)
                    {
                        zwaveDevice.mobileHidden = hidden;
                        zwaveEntities.SaveChanges();
                    }
                }
            }
            catch
            {
            }
        }

        public static void setPushDeviceUpdates(Guid deviceId, bool enablePush)
        {
            try
            {
                using (zwaveEntities context = Context.getContext())
                {
                    ZWaveDevice zwaveDevice = context.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                    if (zwaveDevice != null)
                    {
                        zwaveDevice.pushUpdates = enablePush;
                        context.SaveChanges();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Marks the device as new for recovery. The old-device flag is set separately below.
        /// </summary>
        public static void setIsNewRecoveryDevice(Guid deviceId, bool newDevice)
        {
            try
            {
                using (zwaveEntities zwaveEntities = Context.getContext())
                {
                    ZWaveDevice zwaveDevice = zwaveEntities.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                    if (zwaveDevice != null)
                    {
                        zwaveDevice.recoveryNewDevice = newDevice;
                        zwaveEntities.SaveChanges();
                    }
                }
            }
            catch
            {
            }
        }

        public static void setIsOldRecoveryDevice(Guid deviceId, bool oldDevice)
        {
            try
            {
                using (zwaveEntities zwaveEntities = Context.getContext())
                {
                    ZWaveDevice zwaveDevice = zwaveEntities.ZWaveDevices.Where(d => d.deviceId == deviceId).FirstOrDefault();
                    if (zwaveDevice != null)
                    {
                        zwaveDevice.recoveryOldDevice = oldDevice;
                        zwaveEntities.SaveChanges();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rewrites uniqueName, the value that both getDevice(uniqueName) and
        /// getDevice(providerType, providerId) match on. The device id stays the same.
        /// </summary>
        public static void setProviderId(Guid oldDeviceId, string newProviderId)
        {
            try
            {
                using (zwaveEntities context = Context.getContext())
                {
                    ZWaveDevice zwaveDevice = context.ZWaveDevices.Where(d => d.deviceId == oldDeviceId).FirstOrDefault();
                    if (zwaveDevice != null)
                    {
                        zwaveDevice.uniqueName = newProviderId;
                        context.SaveChanges();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Changes the provider type and provider name. uniqueName is not touched here.
        /// </summary>
        public static void switchController(Guid oldDeviceId, string providerName, HA.DeviceController.Common.DeviceProviderTypes deviceProviderType)
        {
            try
            {
                using (zwaveEntities context = Context.getContext())
                {
                    ZWaveDevice zwaveDevice = context.ZWaveDevices.Where(d => d.deviceId == oldDeviceId).FirstOrDefault();
                    if (zwaveDevice != null)
                    {
                        zwaveDevice.deviceProvider = (int)deviceProviderType;
                        zwaveDevice.deviceProviderName = providerName;
                        context.SaveChanges();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the devices with their room, presets and mirror targets; the extra queries run
        /// on the caller's context, so it must still be open.
        /// </summary>
        private static List<HaDeviceDto> toList(IQueryable<ZWaveDevice> data, zwaveEntities context)
        {
            List<HaDeviceDto> list = new List<HaDeviceDto>();
            // Materializes the device rows before the per-device queries below run on the same
            // context.
            foreach (ZWaveDevice d in data.ToList())
            {
                // A local copy, so each query compares against a plain Guid instead of the entity.
                Guid deviceId = d.deviceId;
                // Each device costs three more queries, for room, presets and mirrors, so ten
                // devices need 1 + 30 round trips. roomId is the first room link, or null when
                // there is none. mirroredDeviceIds lists only targets where this device is the
                // source.
                list.Add(new HaDeviceDto()
                {
                    nodeId = d.nodeId,
                    deviceId = d.deviceId,
                    roomId = context.RoomDevices.Where(r => r.deviceId == deviceId).Select(r => (Guid?)r.roomId).FirstOrDefault(),
                    uniqueName = d.uniqueName,
                    deviceProviderRaw = d.deviceProvider,
                    deviceName = d.deviceName,
                    autoToggleOff = d.autoToggleOff,
                    autoToggleSeconds = d.autoToggleSeconds,
                    deviceType = d.deviceType,
                    deviceTypeOverridden = d.deviceTypeOverridden,
                    disablePolling = d.disablePolling,
                    displayOrder = d.displayOrder,
                    visible = d.visible,
                    levelPresets = context.DevicePresets.Where(p => p.deviceId == deviceId).Select(p => new LevelPreset()
                    {
                        phoneId = p.phoneId,
                        level = p.level,
                        presetLocation = p.presetLocation
                    }).ToList(),
                    mirroredDeviceIds = context.DeviceMirrors.Where(m => m.deviceId == deviceId).Select(m => m.mirrorToDeviceId).ToList(),
                    pollDelaySeconds = d.pollDelaySeconds,
                    smartRoutePolling = d.smartRoutePolling,
                    deviceProviderName = d.deviceProviderName,
                    enableReporting = d.enableReporting,
                    shortId = d.shortId,
                    mobileHidden = d.mobileHidden,
                    pushUpdates = d.pushUpdates,
                    batteryLevel = d.batteryLevel,
                    isOldRecoveryDevice = d.recoveryOldDevice,
                    isNewRecoveryDevice = d.recoveryNewDevice
                });
            }
            return list;
        }
    }
}
