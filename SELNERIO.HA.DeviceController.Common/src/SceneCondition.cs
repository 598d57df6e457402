/*
 * Models the conditions a scene checks: a base class with an id, a condition type, a group number
 * and a default description, plus three subclasses for days of the week, device levels and time
 * windows. Each subclass overrides displayTriggerDetails to turn its own settings into a readable
 * sentence. The KnownType attributes name the subclasses, so a DataContract serializer can read
 * and write them through a SceneCondition reference.
 */
using System;
using System.Runtime.Serialization;

namespace SELNERIO.HA.DeviceController.Common
{
    [KnownType(typeof(SELNERIO.HA.DeviceController.Common.SceneConditionTime))]
    [KnownType(typeof(SELNERIO.HA.DeviceController.Common.SceneConditionDevice))]
    [KnownType(typeof(SELNERIO.HA.DeviceController.Common.SceneConditionDayOfWeek))]
    public class SceneCondition
    {
        public Guid conditionID { get; set; }
        public SceneConditionType conditionType { get; set; }

        /// <summary>
        /// Gives every new condition a fresh Guid and puts it in group 1.
        /// </summary>
        public SceneCondition()
        {
            conditionID = Guid.NewGuid();
            groupNumber = 1;
        }

        public int groupNumber { get; set; }

        /// <summary>
        /// This is the fallback description for a condition that has no override of its own.
        /// </summary>
        public virtual string displayTriggerDetails
        {
            get
            {
                return "No details available.";
            }
        }
    }

    public class SceneConditionDayOfWeek : SceneCondition
    {
        public Days daysOfWeek { get; set; }

        /// <summary>
        /// Overrides the base member, so it is reached
        /// through a SceneCondition reference.
        /// </summary>
        public override string displayTriggerDetails
        {
            get
            {
                return daysOfWeek.ToString();
            }
        }
    }

    public class SceneConditionDevice : SceneCondition
    {
        public SceneConditionDevice() { }

        public Guid deviceId { get; set; }
        public String deviceName { get; set; }
        public String timeUnits { get; set; }
        public String op { get; set; }

        public int deviceTargetLevel { get; set; }
        public int timeAtState { get; set; }

        public override string displayTriggerDetails
        {
            get
            {
                // Only the two device-level types produce a sentence, e.g. deviceName "Lamp", op
                // ">" and level 50 give "Lamp is > level 50"; with timeAtState 5 and timeUnits
                // "minutes" they give "Lamp has been > level 50 for 5 minutes". Every other type
                // gets the fixed fallback text.
                switch (this.conditionType)
                {
                    case SceneConditionType.DeviceLevel:
                        return String.Format("{0} is {1} level {2}", this.deviceName, this.op , this.deviceTargetLevel);
                    case SceneConditionType.DeviceLevelForTime:
                        return String.Format("{0} has been {1} level {2} for {3} {4}", this.deviceName, this.op, this.deviceTargetLevel, this.timeAtState, this.timeUnits);
                }

                return "Dunno what's going on here.";
            }
        }

    }

    public class SceneConditionTime : SceneCondition
    {
        /// <summary>
        /// Defaults to a window from now until 12.5 hours later, with both ends as clock times
        /// rather than sunrise or sunset.
        /// </summary>
        public SceneConditionTime()
        {
            timeType = SceneConditionTimeType.Time;
            conditionTime = DateTime.Now;

            endTimeType = SceneConditionTimeType.Time;
            endTime = DateTime.Now.AddHours(12.5);
        }
        /// <summary>
        /// timeType and conditionTime describe the start of the window, and endTimeType and endTime
        /// describe its end.
        /// </summary>
        public SceneConditionTimeType timeType;
        public DateTime conditionTime;

        public DateTime endTime;
        public SceneConditionTimeType endTimeType { get; set; }

        public override string displayTriggerDetails
        {
            get
            {
                string trigTime = "";

                // The text depends on conditionType; any type other than After, Before or Between
                // yields an empty string.
                switch(this.conditionType)
                {
                    case SceneConditionType.AfterTime:
                        // After uses timeType: sunrise and sunset give fixed words, and any other
                        // value shows conditionTime in the current culture's short time format.
                        if (this.timeType == SceneConditionTimeType.Sunrise)
                        {
                            trigTime = String.Format("After Sunrise");
                        }
                        else
                            if (this.timeType == SceneConditionTimeType.Sunset)
                            {
                                trigTime = String.Format("After Sunset");
                            }
                            else
                            {
                                trigTime = String.Format("After {0}", this.conditionTime.ToShortTimeString());
                            }
                        break;
                    case SceneConditionType.BeforeTime:
                            // Before takes its sunrise or sunset wording from endTimeType.
                            if (this.endTimeType == SceneConditionTimeType.Sunset)
                            {
                                trigTime = String.Format("Before Sunset");
                            }
                            else
                                if (this.endTimeType == SceneConditionTimeType.Sunrise)
                                {
                                    trigTime = String.Format("Before Sunrise");
                                }
                                else
                                {
                                    trigTime = String.Format("Before {0}", this.conditionTime.ToShortTimeString());
                                }
                        
                        break;
                    case SceneConditionType.BetweenTime:
                       
                        // Between starts from both clock times, then replaces either end with
                        // Sunrise or Sunset when its time type says so, e.g. a Sunset start and an
                        // 11:30 PM end give "Between Sunset and 11:30 PM".
                        string startTimestr = this.conditionTime.ToShortTimeString();
                        string endTimestr = this.endTime.ToShortTimeString();

                        if(this.timeType == SceneConditionTimeType.Sunrise)
                        {
                            startTimestr = "Sunrise";
                        } else if (this.timeType == SceneConditionTimeType.Sunset)
                        {
                            startTimestr = "Sunset";
                        }
                        if (this.endTimeType == SceneConditionTimeType.Sunset)
                        {
                            endTimestr = "Sunset";
                        }
                        else if (this.endTimeType == SceneConditionTimeType.Sunrise)
                        {
                            endTimestr = "Sunrise";
                        }

                        trigTime = String.Format("Between {0} and {1}", startTimestr, endTimestr);
                        break;
                    
                }
                return String.Format("{0}",trigTime);
            }
        }
    }
}
