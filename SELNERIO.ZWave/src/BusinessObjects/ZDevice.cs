/*
 * ZDevice is a serializable view of one stored Z-Wave device, plus static helpers that read and
 * update the device table, each inside its own context from Context.getContext(). Reads go through
 * toZDeviceList, which maps rows to ZDevice objects and can add the room and presets.
 * refreshZDevices takes the devices reported by a lazily created, shared controller and passes
 * each one to saveDevice, which updates a row or inserts one. Level changes reported by that
 * controller are passed on through the static onDeviceLevelChanged event. The level setter and
 * lastLevelUpdate share one timestamp kept in a lazily created StateTracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ControlThink.ZWave;
using ControlThink.ZWave.Devices;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device.ZWave;
using SELNERIO.ZWave.Controller;
using SELNERIO.ZWave.Data;
using SELNERIO.Common;
using SELNERIO.ZWave.Controller.Controllers;
using ZWaveDevice = SELNERIO.ZWave.Data.ZWaveDevice;

namespace SELNERIO.ZWave.BusinessObjects
{
    [DataContract]
    public partial class ZDevice
    {
        /// <summary>
        /// Shared by every instance and created only by the controller property on first use.
        /// </summary>
        static ControllerFactory _controller;
        byte _level;
        /// <summary>
        /// Left null until stateTracker is first read; use that property rather than this field.
        /// </summary>
        StateTracker _stateTracker = null;
        /// <summary>
        /// Static, so subscribers get changes for every node, identified by nodeId, with the new
        /// and old levels.
        /// </summary>
        public static event DeviceLevelChanged onDeviceLevelChanged;

        [IgnoreDataMember]
        static ControllerFactory controller
        {
            get
            {
                // The handler is attached only when the controller is created, so it is attached
                // once. Attaching it on every read would raise each change that many times.
                if (_controller == null)
                {
                    _controller = ControllerFactory.getController();
                    _controller.onDeviceLevelChanged += new DeviceLevelChanged(_controller_onDeviceLevelChanged);
                }
                return _controller;
            }
        }

        public static void fireOnDeviceLevelChangedEvent(byte nodeId, byte newLevel, byte oldLevel)
        {
            // With no subscribers the event field is null, and invoking it would throw
            // NullReferenceException.
            if (onDeviceLevelChanged != null)
            {
                onDeviceLevelChanged(nodeId, newLevel, oldLevel);
            }
        }

        /// <summary>
        /// Passes controller events on to the static event, so subscribers never need the
        /// controller themselves.
        /// </summary>
        private static void _controller_onDeviceLevelChanged(byte nodeId, byte newLevel, byte oldLevel)
        {
            fireOnDeviceLevelChangedEvent(nodeId, newLevel, oldLevel);
        }

        #region Data Contracts
        /// <summary>
        /// Filled by toZDeviceList only when quickList is false. It stays null when the device has
        /// no room.
        /// </summary>
        [DataMember(IsRequired=false)]
        public Guid? roomId { get; set; }

        [DataMember(IsRequired = false)]
        public DeviceType deviceType { get; set; }
        
        [DataMember(IsRequired = false)]
        public bool autoToggleOff { get; set; }

        /// <summary>
        /// Read from the row's autoToggleSeconds column.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int toggleOffSeconds { get; set; }

        [DataMember(IsRequired = false)]
        public bool disablePolling { get; set; }

        [DataMember(IsRequired = false)]
        public string name { get; set; }

        [DataMember]
        public byte nodeId { get; set; }
              
        /// <summary>
        /// Setting the level also stamps stateTracker.lastLevelChange with the current time, so
        /// lastLevelUpdate changes with it.
        /// </summary>
        [DataMember(IsRequired=false)]
        public byte level
        {
            get
            {
                return _level;
            }
            set
            {
                _level = value;
                stateTracker.lastLevelChange = DateTime.Now;
            }
        }

        [DataMember(IsRequired=false)]
        public int displayOrder { get; set; }

        /// <summary>
        /// Has no field of its own: it reads and writes the same timestamp that the level setter
        /// stamps.
        /// </summary>
        [DataMember(IsRequired = false)]
        public DateTime lastLevelUpdate
        {
            get
            {
                return stateTracker.lastLevelChange;
            }
            set
            {
                stateTracker.lastLevelChange = value;
            }
        }

        [DataMember(IsRequired = false)]
        public byte? newLevel {get;set;}
        
        [DataMember(IsRequired = false)]
        public bool? newPowerState { get; set; }
        
        [DataMember(IsRequired = false)]
        public bool isDeviceError { get; set; }
        
        [DataMember(IsRequired = false)]
        public string errorText { get; set; }
        
        [DataMember(IsRequired = false)]
        public DateTime? nextEventTime { get; set; }
        
        [DataMember(IsRequired = false)]
        public int? newPowerTimerSeconds { get; set; }
        
        [DataMember(IsRequired = false)]
        public bool? nextEventPowerOn { get; set; }
        
        /// <summary>
        /// toZDeviceList fills this field and the two above it from the row's nextEvent columns.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int? nextEventPowerLevel { get; set; }

        [DataMember(IsRequired = false)]
        public decimal currentThermTemp { get; set; }

        [DataMember(IsRequired = false)]
        public ThermoFanMode thermostatFanMode { get; set; }

        [DataMember(IsRequired = false)]
        public ThermoFanState thermostatFanState { get; set; }

        [DataMember(IsRequired = false)]
        public ThermoSystemMode thermostatSystemState { get; set; }

        [DataMember(IsRequired = false)]
        public ThermoSystemMode thermostatSystemMode { get; set; }

        [DataMember(IsRequired = false)]
        public List<ThermoSetPoint> thermostatSetPoints { get; set; }

        /// <summary>
        /// Not a data member. The lazy creation gives a tracker to any instance whose field is
        /// still null, including instances created without running the constructor.
        /// </summary>
        public StateTracker stateTracker
        {
            get
            {
                if(_stateTracker == null)
                {
                    _stateTracker = new StateTracker();
                }
                return _stateTracker;
            }
        }

        [DataMember(IsRequired = false)]
        public List<LevelPreset> levelPresets { get; set; }
        #endregion

        public ZDevice()
        {
            this.thermostatSetPoints = new List<ThermoSetPoint>();
            // Goes through stateTracker, which creates the tracker. A new device therefore reads
            // as last changed an hour ago, not now.
            this.lastLevelUpdate = DateTime.Now.AddHours(-1);
        }

        public static List<ZDevice> getHiddenDevices()
        {
            using (zwaveEntities z = Context.getContext())
            {
                // Only nodeId, name and displayOrder are set (a null order becomes 0), and no
                // ordering is applied.
                return (from d in z.ZWaveDevices.Where(d => d.visible == false) select new ZDevice() { nodeId = d.nodeId, name = d.deviceName, displayOrder = d.displayOrder ?? 0 }).ToList();
            }
        }

        public static List<ZDevice> getDevices()
        {
            return getDevices(false);
        }

        public static int getDeviceCount()
        {
            using (zwaveEntities z = Context.getContext())
            {
                // Counts every row, hidden ones included.
                return z.ZWaveDevices.Select(d => d).Count();
            }
        }

        public static List<ZDevice> getDevices(bool quickList)
        {
            using (zwaveEntities db = Context.getContext())
            {
                // Visible rows only, ordered by displayOrder and then deviceName. quickList is
                // passed through so toZDeviceList can skip the room and preset queries.
                var q = (from d in db.ZWaveDevices.Where(d => d.visible == true).OrderBy(d => d.displayOrder).ThenBy(d => d.deviceName) select d); 
                return toZDeviceList(q, db, quickList);
            }
        }

        public static ZDevice getDevice(byte nodeId)
        {
            using (zwaveEntities z = Context.getContext())
            {
                // Maps the rows fully (quickList false). If several rows share the node id, the
                // first one returned by the query wins.
                var devices  = (from d in z.ZWaveDevices.Where(d => d.nodeId == nodeId) select d); 
                var convertedDevices = toZDeviceList(devices, z ,false);
                if (convertedDevices.Count == 0)
                {
                    Console.WriteLine("No device found in DB matching nodeId "+nodeId, convertedDevices.Count);
                }
                // No match gives null after the console message.
                return convertedDevices.Count > 0? convertedDevices[0] :null;
            }
        }

        public static void saveDevice(byte nodeId, string nodeName, string deviceType, DeviceProviderTypes deviceProvider)
        {
            using (zwaveEntities z = Context.getContext())
            {
                // Looks up an existing row by node id, so the same node never gets a second row
                // from here.
                ZWaveDevice d = (from c in z.ZWaveDevices.Where(c => c.nodeId == nodeId) select c).FirstOrDefault();
                if (d == null)
                {
                    // A new row starts visible, with auto toggle-off disabled, a fresh deviceId
                    // and nodeName. For an existing row nodeName is ignored and the stored name is
                    // kept.
                    d = new ZWaveDevice();
                    d.visible = true;
                    d.autoToggleOff = false;
                    d.autoToggleSeconds = 0;
                    d.deviceProvider = (int)deviceProvider;
                    d.deviceId = Guid.NewGuid();
                    d.deviceName = nodeName;
                    z.AddToZWaveDevices(d);
                }
                // The comparison ignores case, so "Unknown" also leaves the stored type as it is.
                // On a new row the type then stays null.
                if (deviceType.ToLower() != "unknown")
                {
                    d.deviceType = deviceType;
                }
                d.nodeId = nodeId;
                z.SaveChanges();
            }
        }

        public static void setDeviceName(byte nodeId, string newName)
        {
            using (zwaveEntities z = Context.getContext())
            {
                ZWaveDevice d = z.ZWaveDevices.Where(c => c.nodeId == nodeId).FirstOrDefault();
                // With no matching row nothing changes. SaveChanges still runs but has nothing to
                // write.
                if (d != null) d.deviceName = newName;
                z.SaveChanges();
            }
        }

        public static void refreshZDevices()
        {
            // Each reported device is looked up and saved separately, so each one opens and closes
            // its own contexts.
            List<RawZWaveDevice> devices = controller.getDevices();
            foreach (RawZWaveDevice d in devices)
            {
                ZDevice zDevice = getDevice(d.nodeId);
                string deviceName = d.deviceType.ToString();
                // A name is picked when there is no row, when the stored name is "unknown" in any
                // case, or when it equals the type name. Otherwise the stored name is kept.
                // saveDevice writes the name only on a new row, so for existing rows only the type
                // is updated.
                if (zDevice == null || (zDevice != null && zDevice.name.ToLower() == "unknown") ||  (zDevice != null && zDevice.name == d.deviceType.ToString()))
                {
                    // Any exception while reading the controller's name is swallowed, and the type
                    // name stays as the name.
                    try
                    {
                        string userFriendlyName = d.name;
                        if (!string.IsNullOrEmpty(userFriendlyName))
                        {
                            deviceName = userFriendlyName;
                        }
                    }
                    catch (Exception) { }
                }
                else deviceName = zDevice.name;
                saveDevice(d.nodeId, deviceName??d.deviceType.ToString(), d.deviceType.ToString(),DeviceProviderTypes.ZWAVE);
            }
        }

        /// <summary>
        /// Goes through the level property, so each change also stamps lastLevelUpdate.
        /// </summary>
        void _device_LevelChanged(object sender, LevelChangedEventArgs e)
        {
            level = e.Level;
        }

        /// <summary>
        /// The flag is written as given: true shows the device and false hides it. An unknown node
        /// is ignored.
        /// </summary>
        public static void setHidden(byte nodeId, bool visible)
        {
            using (zwaveEntities z = Context.getContext())
            {
                ZWaveDevice device = z.ZWaveDevices.Where(d => d.nodeId == nodeId).FirstOrDefault();
                if (device != null)
                {
                    device.visible = visible;
                    z.SaveChanges();
                }
            }
        }

        public static bool getDeviceHidden(byte nodeId)
        {
            using (zwaveEntities z = Context.getContext())
            {
                // Expects the row to exist. With none, FirstOrDefault gives null and reading
                // visible throws NullReferenceException.
                return !z.ZWaveDevices.Where(d => d.nodeId == nodeId).FirstOrDefault().visible;
            }
        }

        public static bool getDisabledPolling(byte nodeId)
        {
            using (zwaveEntities z = Context.getContext())
            {
                // Same expectation as getDeviceHidden: a missing row throws.
                return z.ZWaveDevices.Where(d => d.nodeId == nodeId).FirstOrDefault().disablePolling;
            }
        }

        public static void setDisabledPolling(byte nodeId, bool disablePolling)
        {
            using (zwaveEntities z = Context.getContext())
            {
                ZWaveDevice device = z.ZWaveDevices.Where(d => d.nodeId == nodeId).FirstOrDefault();
                if (device != null)
                {
                    device.disablePolling = disablePolling;
                    z.SaveChanges();
                }
            }
        }

        public static void purgeDevices()
        {
            using (zwaveEntities z = Context.getContext())
            {
                // Every row is marked for deletion, and the single SaveChanges below commits all
                // the removals together.
                foreach(var d in z.ZWaveDevices.Select(d => d))
                {
                    z.DeleteObject(d);
                }
                z.SaveChanges();
            }
        }

        public static void deleteDevice(byte nodeId)
        {
            using (zwaveEntities z = Context.getContext())
            {
                ZWaveDevice d = z.ZWaveDevices.Where(c => c.nodeId == nodeId).FirstOrDefault();
                if (d !=null)
                {
                    z.DeleteObject(d);
                    z.SaveChanges();
                }
            }
        }

        /// <summary>
        /// There are three outcomes. A row with a stored type gives that type, parsed with
        /// Enum.Parse, which throws on a name that is not in the enum. A row with a null type gives
        /// null. No row at all gives DeviceType.Simple.
        /// </summary>
        public static DeviceType? getDetectedDeviceType(byte nodeId)
        {
            using (zwaveEntities z = Context.getContext())
            {
                ZWaveDevice d = z.ZWaveDevices.Where(c => c.nodeId == nodeId).FirstOrDefault();
                if(d != null)
                {
                    if(d.deviceType != null)
                        return (DeviceType)Enum.Parse(typeof(DeviceType),d.deviceType);
                    else return null;
                }
                return DeviceType.Simple;
            }
        }

        /// <summary>
        /// Same three outcomes as getDetectedDeviceType, but read from deviceTypeOverridden.
        /// toZDeviceList prefers this value when it is set.
        /// </summary>
        public static DeviceType? getOverriddenDeviceType(byte nodeId)
        {
             using (zwaveEntities z = Context.getContext())
            {
                ZWaveDevice d = z.ZWaveDevices.Where(c => c.nodeId == nodeId).FirstOrDefault();
                if(d != null)
                {
                    if(d.deviceTypeOverridden != null)
                        return (DeviceType)Enum.Parse(typeof(DeviceType),d.deviceTypeOverridden);
                    else return null;
                }
                return DeviceType.Simple;
            }
        }

        public static void setDeviceTypeOverridden(byte nodeId, DeviceType newType)
        {
            using (zwaveEntities z = Context.getContext())
            {
                ZWaveDevice d = z.ZWaveDevices.Where(c => c.nodeId == nodeId).FirstOrDefault();
                if (d != null)
                {
                    d.deviceTypeOverridden = newType.ToString();
                    z.SaveChanges();
                }
            }
        }

        public static void setDeviceTypeOverridden(byte nodeId, String newType)
        {
            // Enum.Parse is case-sensitive and throws ArgumentException on an unknown name, before
            // any database access.
            DeviceType typeEnum = (DeviceType)Enum.Parse(typeof(DeviceType), newType);
            setDeviceTypeOverridden(nodeId, typeEnum);
        }

        public static void setOrder(byte nodeId, int displayOrder)
        {
            using (zwaveEntities z = Context.getContext())
            {
                // An unknown node leaves the table unchanged.
                var d = z.ZWaveDevices.Where(c => c.nodeId == nodeId).FirstOrDefault();
                if(d != null)
                {
                    d.displayOrder = displayOrder;
                    z.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Builds a ZDevice per row; the type is the overridden one when set, and an unknown type
        /// name gives the enum's default. A quick list leaves out the room and the presets, which
        /// cost a query per device.
        /// </summary>
        private static List<ZDevice> toZDeviceList(IQueryable<ZWaveDevice> data, zwaveEntities context, bool quickList)
        {
            List<ZDevice> list = new List<ZDevice>();
            // Loads all rows first, so the per-row room and preset queries below run after the
            // main query has finished reading.
            foreach (ZWaveDevice d in data.ToList())
            {
                DeviceType deviceType;
                // Example: a row with deviceTypeOverridden null and deviceType "Simple" maps to
                // Simple. A row with both null fails TryParse and gets default(DeviceType).
                Enum.TryParse<DeviceType>(d.deviceTypeOverridden ?? d.deviceType, out deviceType);
                ZDevice device = new ZDevice()
                {
                    nodeId = d.nodeId,
                    name = d.deviceName,
                    deviceType = deviceType,
                    displayOrder = d.displayOrder ?? 0,
                    autoToggleOff = d.autoToggleOff,
                    toggleOffSeconds = d.autoToggleSeconds,
                    disablePolling = d.disablePolling,
                    nextEventTime = d.nextEventTime,
                    nextEventPowerOn = d.nextEventPoweredOn,
                    nextEventPowerLevel = d.nextEventPowerLevel
                };
                if (!quickList)
                {
                    // Copied to a local variable so the queries below capture only a Guid value.
                    Guid deviceId = d.deviceId;
                    // The cast to Guid? makes FirstOrDefault return null when the device has no
                    // room. With several rooms, the first one returned is used.
                    device.roomId = context.RoomDevices.Where(r => r.deviceId == deviceId).Select(r => (Guid?)r.roomId).FirstOrDefault();
                    device.levelPresets = context.DevicePresets.Where(p => p.deviceId == deviceId).Select(p => new LevelPreset()
                    {
                        phoneId = p.phoneId,
                        level = p.level,
                        presetLocation = p.presetLocation
                    }).ToList();
                }
                list.Add(device);
            }
            return list;
        }

        public override string ToString()
        {
            // Returns null for a device without a name.
            return this.name;
        }

        public static ToggleOffDto getToggleOff(byte nodeId)
        {
            using (zwaveEntities z = Context.getContext())
            {
                // The projection reads only the two toggle-off columns. A missing row gives the
                // default of false and 0 seconds.
                var r = (from d in z.ZWaveDevices.Where(d => d.nodeId == nodeId) select new ToggleOffDto() { toggleOff = d.autoToggleOff, toggleOffSeconds = d.autoToggleSeconds }).FirstOrDefault();
                if (r != null) return r;
                else return new ToggleOffDto() { toggleOff = false, toggleOffSeconds = 0 };
            }
        }

        public static void setToggleOff(byte nodeId, bool toggleOff)
        {
            using (zwaveEntities z = Context.getContext())
            {
                // Changes only the flag and keeps the seconds. An unknown node is ignored.
                var d = z.ZWaveDevices.Where(c => c.nodeId == nodeId).FirstOrDefault();
                if (d != null)
                {
                    d.autoToggleOff = toggleOff;
                    z.SaveChanges();
                }
            }
        }

        public static void setToggleOffSeconds(byte nodeId, int offSeconds)
        {
            using (zwaveEntities z = Context.getContext())
            {
                // The seconds value is stored without any range check. An unknown node is ignored.
                var d = z.ZWaveDevices.Where(c => c.nodeId == nodeId).FirstOrDefault();
                if (d != null)
                {
                    d.autoToggleSeconds = offSeconds;
                    z.SaveChanges();
                }
            }
        }
    }
}
