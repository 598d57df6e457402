/*
 * Models what starts a scene: a base trigger with an id, a type, a group number and a disabled
 * flag, plus subclasses for device and time triggers. Each subclass builds its own readable
 * sentence in displayTriggerDetails, and groupName and displayTriggerType add short labels to it.
 * The time trigger also works out the offset to apply, which can be randomised within the
 * configured range. The KnownType attributes let a DataContract serializer handle the subclasses
 * through a SceneTrigger reference.
 */
using System;
using System.Runtime.Serialization;

namespace SELNERIO.HA.DeviceController.Common
{
    [KnownType(typeof(SELNERIO.HA.DeviceController.Common.SceneTimeTrigger))]
    [KnownType(typeof(SELNERIO.HA.DeviceController.Common.SceneDeviceTrigger))]
    public class SceneTrigger
    {
        /// <summary>
        /// Gives every new trigger a fresh Guid and starts it in group 1.
        /// </summary>
        public SceneTrigger()
        {
            sceneTriggerId = Guid.NewGuid();
            groupNumber = 1;
        }
        public Guid sceneTriggerId { get; set; }
        public SceneTriggerType triggerType { get; set; }

        public int groupNumber { get; set; }

        public string groupName
        {
            get
            {
                // E.g. groupNumber 2 gives "Trigger Group 2".
                return "Trigger Group " + groupNumber;
            }
        }

        public string displayTriggerType
        {
            get
            {
                // Returns the enum member's name followed by a colon and a space, ready to go in
                // front of displayTriggerDetails.
                return this.triggerType.ToString() + ": ";
            }
        }

        public virtual string displayTriggerDetails
        {
            get
            {
                // This is the fallback for triggers that have no description of their own.
                return "No details available.";
            }
        }

        public Boolean isDisabled { get; set; }

    }

    public class SceneDeviceTrigger : SceneTrigger
    {
        public Guid deviceId { get; set; }
        public int levelChangeTarget { get; set; }
        
        LevelTriggerType _levelTriggerType;
        public LevelTriggerType levelTriggerType
        {
            get
            {
                return _levelTriggerType;
            }
            set
            {
                _levelTriggerType = value;
            }
        }

        /// <summary>
        /// Selects which wording displayTriggerDetails uses: sensor wording or level wording.
        /// </summary>
        public DeviceType deviceType { get; set; }

        public override string displayTriggerDetails
        {
            get
            {
                // Sensors are described by their target alone: level 0 reads as closed or no
                // motion, and any other level as opened or motion, e.g. "Front Door changes to
                // opened"; the format puts deviceName first even though it is the second argument.
                switch(this.deviceType)
                {
                    case DeviceType.BinarySensor:
                        return String.Format("{1} changes to {0}", this.levelChangeTarget == 0 ? "closed" : "opened", this.deviceName);
                    case DeviceType.MotionSensor:
                        return String.Format("{1} {0}", this.levelChangeTarget == 0 ? "detects no motion" : "detects motion", this.deviceName);
                    default:

                        // Other devices are described by levelTriggerType, e.g. ChangeToValue with
                        // 50 gives "Lamp change to level 50" and OffToOn gives "Lamp turns on";
                        // the on and off texts ignore the target, and any type not listed gives an
                        // empty string.
                        if (this.levelTriggerType == LevelTriggerType.ChangeToValue)
                        {
                            return String.Format("{1} change to level {0}", this.levelChangeTarget, this.deviceName);
                        }
                        else
                            if (this.levelTriggerType == LevelTriggerType.OffToOn)
                            {
                                return String.Format("{1} turns on", this.levelChangeTarget, this.deviceName);
                            }
                            else
                                if (this.levelTriggerType == LevelTriggerType.OnToOff)
                                {
                                    return String.Format("{1} turns off", this.levelChangeTarget, this.deviceName);
                                }
                                else
                                    if (this.levelTriggerType == LevelTriggerType.AnyChange)
                                    {
                                        return String.Format("{0} changes to any level", this.deviceName);
                                    }

                        return "";
                
                }
            }
        }

        // change to, turns on, turns off, changes

        public String deviceName { get; set; }

        public SceneDeviceTrigger() {}

        
    }

    public class SceneTimeTrigger : SceneTrigger
    {
        /// <summary>
        /// Starts repeatStartDate at a fixed past date.
        /// </summary>
        public SceneTimeTrigger()
        {
            repeatStartDate = new DateTime(2000, 1, 1);
        }
        public SceneTriggerTimeType triggerTimeType { get; set; }
        public DateTime? triggerTime { get; set; }

        public SceneTriggerRepeatInterval repeatIntervalType { get; set; }
        public int? repeatIntervalNumber { get; set; }

        public int offsetMinutes { get; set; }
        
        /// <summary>
        /// With randomOffset, the result falls between 0 and just under offsetMinutes in the
        /// same direction, e.g. 10 gives 0 to 9; an offset of 0 makes Next(0, 0) return 0.
        /// </summary>
        public int offsetMinutesWithRandom {
            get
            {
                if (randomOffset)
                {
                    // A new Random is created on each read, seeded from the clock's current
                    // millisecond, so repeated reads can return different offsets.
                    Random r = new Random(DateTime.Now.Millisecond);

                    int randomMinutes = r.Next(0, Math.Abs(offsetMinutes));

                    return Math.Sign(offsetMinutes) * randomMinutes;
                }

                return offsetMinutes;
            }
        }

        public Boolean randomOffset { get; set; }

        public override string displayTriggerDetails
        {
            get
            {
                // format: offsetstr + " " + (timeTypestr " " + {timeAtstr}, repeat info

                string offsetStr = "";
                
                // offset parts
                if (offsetMinutes > 0)
                {
                    // A positive offset reads as after and a negative one as before, shown without
                    // its sign, with "0 to " added when the offset is randomised; an offset of
                    // zero adds no text. The plural s appears only when the size of the offset is
                    // greater than 1.
                    if (randomOffset)
                    {
                        offsetStr = String.Format("0 to {0} minute{1} after ", this.offsetMinutes, this.offsetMinutes > 1 ? "s" : "");
                    }
                    else
                    {
                        offsetStr = String.Format("{0} minute{1} after ", this.offsetMinutes, this.offsetMinutes > 1 ? "s" : "");
                    }
                }
                else
                    if (offsetMinutes < 0)
                    {
                        if (randomOffset)
                        {
                            offsetStr = String.Format("0 to {0} minute{1} before ", -this.offsetMinutes, this.offsetMinutes < -1 ? "s" : "");
                        }
                        else
                        {
                            offsetStr = String.Format("{0} minute{1} before ", -this.offsetMinutes, this.offsetMinutes < -1 ? "s" : "");
                        }
                    }

                // trigger info
                string triggerTimeInfo;
                switch(this.triggerTimeType)
                {
                    case SceneTriggerTimeType.Sunrise:
                        triggerTimeInfo = "Sunrise";
                        break;
                    case SceneTriggerTimeType.Sunset:
                        triggerTimeInfo = "Sunset";
                        break;
                    case SceneTriggerTimeType.Time:
                        // A Time trigger with no triggerTime shows no time.
                        triggerTimeInfo = String.Format("{0}", this.triggerTime != null ? this.triggerTime.Value.ToShortTimeString() : "");
                        break;
                    default:
                        triggerTimeInfo = "";
                        break;
                }

                // repeat info
                string repeatInfo;
                switch(repeatIntervalType)
                {
                    case SceneTriggerRepeatInterval.Never:
                        repeatInfo = "Never repeated";
                        break;
                    case SceneTriggerRepeatInterval.Daily:
                        // A null repeatIntervalNumber prints as nothing and fails the > 1 test, so
                        // the unit stays singular.
                        repeatInfo = String.Format("Repeated every {0} day{1}", this.repeatIntervalNumber, this.repeatIntervalNumber > 1 ? "s" : "");
                        break;
                    case SceneTriggerRepeatInterval.Hourly:
                        repeatInfo = String.Format("Repeated every {0} hour{1}", this.repeatIntervalNumber, this.repeatIntervalNumber > 1 ? "s" : "");
                        break;
                    case SceneTriggerRepeatInterval.Minutely:
                        repeatInfo = String.Format("Repeated every {0} minute{1}", this.repeatIntervalNumber, this.repeatIntervalNumber > 1 ? "s" : "");
                        break;
                    case SceneTriggerRepeatInterval.Secondly:
                        repeatInfo = String.Format("Repeated every {0} second{1}", this.repeatIntervalNumber, this.repeatIntervalNumber > 1 ? "s" : "");
                        break;
                    case SceneTriggerRepeatInterval.Monthly:
                        repeatInfo = String.Format("Repeated every {0} month{1}", this.repeatIntervalNumber, this.repeatIntervalNumber > 1 ? "s" : "");
                        break;
                    default:
                        repeatInfo = "";
                        break;
                }

                // The offset text comes first, then the time part and the repeat part, e.g. offset
                // -15, Sunset and Daily with 1 give "15 minutes before Sunset, Repeated every 1
                // day".
                return String.Format("{2}{0}, {1}", triggerTimeInfo, repeatInfo, offsetStr);
            }
        }

        public DateTime repeatStartDate { get; set; }
    }
}
