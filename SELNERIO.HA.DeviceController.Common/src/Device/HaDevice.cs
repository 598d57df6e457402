/*
 * Holds a home-automation device's state and settings for two serializers: data contract
 * serialization (with the listed known subtypes) and Json.NET, which skips every member marked
 * JsonIgnore. When a set changes level, the setter adds a timestamped entry to levelHistory and
 * updates the shared StateTracker's change time; every set then calls raiseStateChange, which
 * classifies the transition and fires onDeviceChangeState. getTimeAtLevel reads that history back,
 * under the same lock, to measure how long a comparison against a level has held.
 * adjustMirroredDevices pushes this device's level to its mirrored devices through a callback the
 * caller supplies, and lastMirrorHostTime stamps decide which mirrors are skipped.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
using SELNERIO.HA.DeviceController.Common.Device.ZWave;
using SELNERIO.HA.DeviceController.Common.Device.Sonos;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common.Device.Clipsal;
using Newtonsoft.Json;

namespace SELNERIO.HA.DeviceController.Common.Device
{
    [DataContract]
    [KnownType(typeof(ClipsalHaDevice))]
    [KnownType(typeof(ZWaveHaDevice))]
    [KnownType(typeof(Thermostat))]
    [KnownType(typeof(SonosHaDevice))]
    [KnownType(typeof(CameraDevice))]
    [KnownType(typeof(string))]
    [KnownType(typeof(System.Int32))]
    [KnownType(typeof(System.Guid))]
    [KnownType(typeof(System.Byte))]
    public class HaDevice
    {
        /// <summary>
        /// Handlers receive the device id, the transition kind chosen by raiseStateChange, and the
        /// levels before and after.
        /// </summary>
        public delegate void DeviceChangeStateEventHandler(Guid deviceId, ChangeStateType changeType, double oldLevel, double newLevel);
        /// <summary>
        /// Raised only from raiseStateChange, so handlers run synchronously inside whichever setter
        /// changed the state.
        /// </summary>
        public event DeviceChangeStateEventHandler onDeviceChangeState;
        /// <summary>
        /// Sample count and running total that back responseTime.
        /// </summary>
        private long queryTimes = 0;
        private long _responseTime = 0;
        /// <summary>
        /// Works as a running average: each set adds a sample instead of replacing the value, and
        /// get divides total by count with integer division. Example: setting 100 and then 201
        /// reads back 150; with no samples it reads 0, because it divides by 1 rather than 0.
        /// </summary>
        [JsonIgnore]
        public long responseTime
        {
            get { return _responseTime / (queryTimes == 0 ? 1 : queryTimes); }
            set { _responseTime += value; queryTimes++; }
        }

        /// <summary>
        /// Stored as an object, so it can be a byte (ZWave node-id constructor), a string (Sonos
        /// name constructor) or a boxed int (nodeId setter).
        /// </summary>
        [DataMember(IsRequired = false)]
        [JsonIgnore]
        public object providerDeviceId { get; set; }

        [DataMember(IsRequired = false)]
        [JsonIgnore]
        public int nodeId
        {
            // Parses the string form of providerDeviceId, so a byte, an int or a numeric string
            // all work; null becomes "0", and non-numeric text leaves val at 0 because TryParse
            // fails.
            get
            {
                int val;
                int.TryParse((this.providerDeviceId ?? "0").ToString(), out val);
                return val;
            }
            // Replaces whatever was stored with a boxed int, even if the old value was a string.
            set { this.providerDeviceId = value; }
        }
        
        /// <summary>
        /// Read-only alias of deviceName; the empty setter lets a deserializer write the member
        /// without effect.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string name
        {
            get { return this.deviceName; }
            set { }
        }
        [JsonIgnore]
        public DeviceProviderTypes providerType
        {
            get;
            set;
        }
        [JsonIgnore]
        [DataMember(IsRequired = false)]
        public bool isNewRecoveryDevice { get; set; }
        [JsonIgnore]
        [DataMember(IsRequired = false)]
        public bool isOldRecoveryDevice { get; set; }
        [DataMember(IsRequired = false)]
        public string deviceName
        {
            get;
            set;
        }
        /// <summary>
        /// Set at most once, by the lastLevelUpdate setter, the first time that setter gets a
        /// non-minimum value no more than 600 days before now.
        /// </summary>
        public DateTime originalLevelUpdate;
        private double _level = 0;
        [DataMember(IsRequired = false)]
        public double level
        {
            get
            {
                return _level;
            }
            set
            {
                // History and the change time update only when the value really differs. The
                // notification further down runs on every set, but raiseStateChange raises nothing
                // for equal levels.
                if (this._level != value)
                {
                    this.stateTracker.lastLevelChange = System.DateTime.Now;
                    if (levelHistory != null) 
                    {
                        // Locks on the list itself. getTimeAtLevel takes the same lock while it
                        // reverses the list in place, so an append can never land in a reversed
                        // list.
                        lock (levelHistory)
                        {
                            levelHistory.Add(new LevelHistoryItem() { level = value, levelSet = System.DateTime.Now });
                            // Drops at most the single oldest entry per change, and only when it
                            // is older than memoryLength (25 hours by default). If changes are
                            // rare, older entries stay until later changes push them out one at a
                            // time.
                            if (DateTime.Now - levelHistory[0].levelSet > this.memoryLength)
                                levelHistory.Remove(levelHistory[0]);
                        }
                    }
                }
                double prevLevel = this._level;
                this._level = value;
                this.raiseStateChange(prevLevel, value);
            }
        }
        [IgnoreDataMember]
        [JsonIgnore]
        public TimeSpan memoryLength { get; set; }
        /// <summary>
        /// Oldest-first list of level changes. Null turns off recording, and getTimeAtLevel then
        /// returns zero.
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        public List<LevelHistoryItem> levelHistory { get; set; }
        public class LevelHistoryItem
        {
            public double level { get; set; }
            public DateTime levelSet { get; set; }
        }
        /// <summary>
        /// Returns how long the condition "level compareOperator targetLevel" has held without a
        /// break, measured from the oldest entry in the matching run at the newest end of the
        /// history up to now. Example: history 0 at 10:00, 80 at 10:05, 90 at 10:07, called at
        /// 10:10 with 50 and "&gt;": walking newest first, 90 and 80 match and 0 stops the loop, so
        /// the result is 5 minutes. It returns zero when the newest entry fails the test, when the
        /// history is empty or null, or when the operator is not one of =, &lt;=, &gt;=, &lt;,
        /// &gt;, !=.
        /// </summary>
        public TimeSpan getTimeAtLevel(double targetLevel, string compareOperator)
        {
            if (levelHistory == null)
                return new TimeSpan(0);
            lock (levelHistory)
            {
                DateTime firstMatchTime = DateTime.MinValue;
                // Reverses in place so the walk starts from the newest entry; the second Reverse
                // below puts the order back before the lock is released.
                levelHistory.Reverse();
                foreach (LevelHistoryItem historyItem in levelHistory)
                {
                    if (compareOperator == "=" && targetLevel == historyItem.level)
                        firstMatchTime = historyItem.levelSet;
                    else if (compareOperator == "<=" && historyItem.level <= targetLevel)
                        firstMatchTime = historyItem.levelSet;
                    else if (compareOperator == ">=" && historyItem.level >= targetLevel)
                        firstMatchTime = historyItem.levelSet;
                    else if (compareOperator == "<" && historyItem.level < targetLevel)
                        firstMatchTime = historyItem.levelSet;
                    else if (compareOperator == ">" && historyItem.level > targetLevel)
                        firstMatchTime = historyItem.levelSet;
                    else if (compareOperator == "!=" && targetLevel != historyItem.level)
                        firstMatchTime = historyItem.levelSet;
                    else
                        break;
                }
                levelHistory.Reverse();
                // MinValue means no entry matched, so no duration can be measured.
                if (firstMatchTime == DateTime.MinValue)
                    return new TimeSpan(0);
                else
                   return DateTime.Now - firstMatchTime;
            }
        }
        /// <summary>
        /// The short data member names (pd, st, il, as, cs, he, et, sr, bl) are the names on the
        /// wire, so renaming them changes the serialized form.
        /// </summary>
        [DataMember(IsRequired=false, Name="pd")]
        [JsonIgnore]
        public bool pollDevice { get; set; }
        [JsonIgnore]
        public bool smartRoutePolling { get; set; }
        [JsonIgnore]
        public int pollDeviceSeconds { get; set; }
        [JsonIgnore]
        public DateTime lastPollTime { get; set; }
        [JsonIgnore]
        public byte defaultLevel { get; set; }

        [JsonIgnore]
        [DataMember(IsRequired = false, Name = "st")]
        public string status { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime lastLevelUpdate
        {
            get
            {
                
                // A change time that was never set reads as one day ago. That value is stored, so
                // later reads return the same instant rather than moving with the clock.
                if (this.stateTracker.lastLevelChange == DateTime.MinValue)
                    this.stateTracker.lastLevelChange = DateTime.Now.AddDays(-1);

                return this.stateTracker.lastLevelChange;
            }
            set
            {
                this.stateTracker.lastLevelChange = value; 
                // Only the first usable value is kept: it must not be MinValue, it must be no more
                // than 600 days old, and originalLevelUpdate must still be unset.
                if (this.originalLevelUpdate == DateTime.MinValue && value != DateTime.MinValue)
                {
                    if ((DateTime.Now - value).TotalDays <= 600)
                        this.originalLevelUpdate = value;
                }
            }
        }
        [DataMember(IsRequired = false)]
        public Guid? roomId { get; set; }
        [JsonIgnore]
        public int queuedCommandCount { get; set; }  
        [JsonIgnore]
        [DataMember(IsRequired = false, Name = "il")]
        public bool isListening { get; set; }
        public DateTime lastCommunication
        {
            get;
            set;
        }
        [JsonIgnore]
        public int manufactureId { get; set; }
        [JsonIgnore]
        public int productId { get; set; }

        /// <summary>
        /// Starts null, so a value that was never set can be told apart from an explicit false.
        /// </summary>
        [JsonIgnore]
        private bool? _associationSupport = null;
        [JsonIgnore]
        [DataMember(IsRequired=false, Name="as")]
        public bool? associationSupport 
        {
            get { return _associationSupport; }
            set { _associationSupport = value; }
        }

        [JsonIgnore]
        private bool? _configurationSupport = null;
        [JsonIgnore]
        [DataMember(IsRequired=false, Name="cs")]
        public bool? configurationSupport 
        {
            get { return _configurationSupport; }
            set { _configurationSupport = value; }
        }

        /// <summary>
        /// Created lazily on first read and never reassigned afterwards, so the level setter and
        /// lastLevelUpdate always work on the same tracker.
        /// </summary>
        private StateTracker _stateTracker = null;
        public StateTracker stateTracker {
            get
            {
                if (_stateTracker == null)
                {
                    _stateTracker = new StateTracker();
                }
                return _stateTracker;
            }
        }

        /// <summary>
        /// Picks the transition kind in this order: 0 to a positive level is OffToOn, a positive
        /// level to 0 is OnToOff, and any other difference is LevelChange. Example: 0 to 50 gives
        /// OffToOn, 50 to 30 gives LevelChange, 30 to 0 gives OnToOff. Equal levels raise nothing,
        /// and nothing is raised when there are no subscribers. It is public so that Thermostat can
        /// report mode changes that never pass through level.
        /// </summary>
        public void raiseStateChange(double oldLevel, double newLevel)
        {
            if (this.onDeviceChangeState != null)
            {
                if (oldLevel == 0 && newLevel > 0)
                {
                    this.onDeviceChangeState(this.deviceId, ChangeStateType.OffToOn, oldLevel, newLevel);
                }
                else if (oldLevel > 0 && newLevel == 0)
                {
                    this.onDeviceChangeState(this.deviceId, ChangeStateType.OnToOff, oldLevel, newLevel);
                }
                else if (oldLevel != newLevel)
                {
                    this.onDeviceChangeState(this.deviceId, ChangeStateType.LevelChange, oldLevel, newLevel);
                }
                else if(oldLevel == 0 && newLevel == -1)
                {
                    this.onDeviceChangeState(this.deviceId, ChangeStateType.Other, oldLevel, newLevel);
                }
            }
        }
        [DataMember(IsRequired = false)]
        public DeviceType deviceType { get; set; }

        [JsonIgnore]
        public string deviceTypeOverridden { get; set; }

        [DataMember(IsRequired=false)]
        public int? displayOrder { get; set; }

        [DataMember(IsRequired = false)]
        public bool autoToggleOff { get; set; }
        
        /// <summary>
        /// determines if the device should be displayed
        /// </summary>
        [JsonIgnore]
        [DataMember(IsRequired = false)]
        public bool visible { get; set; }
        
        [JsonIgnore]
        [DataMember(IsRequired = false, Name="he")]
        public bool hasError { get; set; }
        
        [JsonIgnore]
        [DataMember(IsRequired = false, Name="et")]
        public string errorText { get; set; }
        
        /// <summary>
        /// amount of time in seconds until the device is automatically toggled off
        /// </summary>
        [DataMember(IsRequired = false)]
        public int autoToggleSeconds { get; set; }
        
        [DataMember(IsRequired = false)]
        public Guid deviceId { get; set; }
        
        [DataMember(IsRequired = false)]
        [JsonIgnore]
        public int? newPowerTimerSeconds { get; set; }
        
        [DataMember(IsRequired = false)]
        [JsonIgnore]
        public bool? newPowerState { get; set; }
        
        [DataMember(IsRequired = false)]
        [JsonIgnore]
        public int? newLevel { get; set; }

        /// <summary>
        /// The time of the next event.
        /// </summary>
        [DataMember(IsRequired = false)]
        [JsonIgnore]
        public DateTime? nextEventTime { get; set; }
        
        /// <summary>
        /// Determines if the power is supposed to be on or off during the next event
        /// </summary>
        [DataMember(IsRequired = false)]
        [JsonIgnore]
        public bool? nextEventPowerOn { get; set; }
        
        /// <summary>
        /// If the NextEventPowerOn determines that the power is to be on, this custom level is the final level that it will adjust to.
        /// </summary>
        [DataMember(IsRequired = false)]
        [JsonIgnore]
        public byte? nextEventPowerLevel { get; set; }

        [DataMember(IsRequired = false)]
        public List<LevelPreset> levelPresets { get; set; }

        
        /// <summary>
        /// Created empty on first read, so callers can add mirrors without a null check; assigning
        /// null makes the next read create a new empty list.
        /// </summary>
        [JsonIgnore]
        private List<HaDevice> _mirroredDevices;
        [JsonIgnore]
        public List<HaDevice> mirroredDevices
        {
            get
            {
                if (_mirroredDevices == null)
                    _mirroredDevices = new List<HaDevice>();

                return _mirroredDevices;
            }
            set
            {
                _mirroredDevices = value;
            }
        }

        /// <summary>
        /// Implemented by the caller of adjustMirroredDevices to send the actual power or level
        /// commands; device ids select the targets.
        /// </summary>
        public interface AdjustMirroredDevicesCallback
        {
            void adjustLevel(Guid deviceId, byte level);
            void setMirroredPower(Guid deviceId, bool powered);
        }

        /// <summary>
        /// Stamped whenever this device pushes its level to its mirrors. adjustMirroredDevices
        /// skips any mirror whose own stamp is less than two seconds old.
        /// </summary>
        [JsonIgnore]
        public DateTime lastMirrorHostTime { get; set; }
        /// <summary>
        /// Maps level to a word that depends on device type: 0 gives the off-like word and any
        /// other value, negative ones included, gives the on-like word. Types not listed return the
        /// level's numeric text in the current culture, for example 22.5 gives "22.5".
        /// </summary>
        public string getStatus()
        {
            string status = "";
            switch (deviceType)
            {
                case DeviceType.EntryControl:
                    status = level == 0 ? "unlocked" : "locked";
                    break;
                case DeviceType.StandardSwitch:
                case DeviceType.DimmerSwitch:
                case DeviceType.PowerOutlet:
                case DeviceType.Fan:
                case DeviceType.ColorChangingLight:
                    status = level == 0 ? "off" : "on";
                    break;
                case DeviceType.WaterSensor:
                    status = level == 0 ? "normal" : "leak detected";
                    break;
                case DeviceType.MotionSensor:
                    status = level == 0 ? "quiet" : "tripped";
                    break;
                case DeviceType.BinarySensor:
                case DeviceType.GarageDoorOpener:
                    status = level == 0 ? "closed" : "open";
                    break;
                default:
                    status = level.ToString();
                    break;
            }
            return status;
        }
        public void adjustMirroredDevices(AdjustMirroredDevicesCallback callback)
        {
            // Stamped before the loop, so within the next two seconds other devices skip this one
            // as a mirror target.
            this.lastMirrorHostTime = DateTime.Now;
            // Saves the console colour so the yellow diagnostic output can be undone at the end.
            var currentForegroundColor = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("Checking mirrors for device {0}", this.deviceName);
            foreach (HaDevice mirroredDevice in this.mirroredDevices)
            {
                // Mirrors already at this level are skipped. The others are adjusted only if their
                // own host stamp is at least two seconds old; a mirror never stamped holds
                // MinValue, so it always passes.
                if (mirroredDevice.level != this.level)
                {
                    if (new TimeSpan(DateTime.Now.Ticks - mirroredDevice.lastMirrorHostTime.Ticks).TotalSeconds >= 2)
                    {
                        Console.WriteLine("Adjusting mirror {0} to match {1}. Level {2}", mirroredDevice.deviceName, this.deviceName, this.level);
                        if (callback != null)
                        {
                            // Switch and outlet types get only a power command, on when level is
                            // above 0. Every other type gets the level cast to byte, which drops
                            // the fraction, so 99.7 becomes 99. The mirror's own level property is
                            // not changed here.
                            switch (mirroredDevice.deviceType)
                            {
                                case DeviceType.StandardSwitch:
                                case DeviceType.PowerOutlet:
                                    Console.Write("Powering {0} mirrored device {1}", this.level > 0 ? "on" : "off", mirroredDevice.deviceName);
                                    callback.setMirroredPower(mirroredDevice.deviceId, this.level > 0);
                                    break;
                                default:
                                    callback.adjustLevel(mirroredDevice.deviceId, (byte)this.level);
                                    break;
                            }
                        }
                    }
                }
            }
            Console.ForegroundColor = currentForegroundColor;   
        }
              
       
        [DataMember(IsRequired = false, Name = "sr")]
        public List<SensorReading> sensorReadings { get; set; }         
        
        [DataMember(IsRequired = false, Name = "bl")]
        public int batteryLevel { get; set; }

        [JsonIgnore]
        public bool enableReporting { get; set; }

        [DataMember(IsRequired=false)]
        [JsonIgnore]
        public int shortId 
        {
            get; 
            set; 
        }

        [JsonIgnore]
        public bool mobileHidden { get; set; }


        /// <summary>
        /// The constructor sets this to true.
        /// </summary>
        [DataMember(IsRequired=false)]
        [JsonIgnore]
        /// <summary>
        /// The control device is stored on the controller and managed by the controller plugin
        /// </summary>
        public bool isControllerBacked
        {
            get;
            set;
        }
        /// <summary>
        /// Free-form name/value pairs; the constructor creates the dictionary empty.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, string> metaData
        {
            get;
            set;
        }

        [DataMember(IsRequired = false)]
        [JsonIgnore]
        public bool pushUpdates { get; set; }

        /// <summary>
        /// Every subclass constructor shown chains here, so each new device starts with empty
        /// metadata, an empty history, a 25-hour history window and isControllerBacked true.
        /// DataContractSerializer does not run constructors, so instances it creates get none of
        /// these defaults: levelHistory stays null and history recording is off.
        /// </summary>
        public HaDevice()
        {
            this.metaData = new Dictionary<string, string>();
            this.isControllerBacked = true;
            this.levelHistory = new List<LevelHistoryItem>();
            this.memoryLength = new TimeSpan(25, 0, 0);
        }
    }

    /// <summary>
    /// Adds a count of configured zones; unlike the other device subtypes it is not listed as a
    /// known type on HaDevice.
    /// </summary>
    [DataContract]
    public class IrrigationController : HaDevice
    {
        [DataMember(IsRequired = false)]
        public int configuredZones { get; set; }
    }

    /// <summary>
    /// One named value in a device's sensorReadings list.
    /// </summary>
    public class SensorReading
    {
        public string uniqueKey { get; set; }
        public double value { get; set; }
        private string _name;
        public string name
        {
            get { return this._name; }
            set { this._name = value; }
        }
        public string label { get; set; }
    }
}
