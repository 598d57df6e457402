/*
 * Runs a rule's script at a stored date and time, once or repeating by an interval, with an
 * optional random offset in minutes. createData builds the stored values that the constructor
 * later reads through DataParser. initRule starts from the stored date each time, steps it forward
 * by whole intervals until it is in the future and on an allowed weekday, adds the offset and
 * starts a one-shot timer. timerFired runs the script when the conditions pass, reports the
 * outcome through updateTriggerLog and, for a repeating rule only, calls initRule for the next
 * date.
 */
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.ZWave.Service;
using SELNERIO.ZWave.Data;
using SELNERIO.ZWave.BusinessObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SELNERIO.ZWave.Service.Rules
{
    public class SpecificDateTrigger : BasicRule
    {
        /// <summary>
        /// Holds only the latest timer; each repeat replaces it.
        /// </summary>
        private Timer intervalTimer = null;
        private RulesDTO rule = null;
        private List<int> nodeIds = new List<int>();
        private IntervalTypes intervalType;
        private double intervalNumber = 0;
        /// <summary>
        /// The stored date itself, never changed after construction; initRule begins every search
        /// from it, so a random offset never accumulates.
        /// </summary>
        private DateTime baseTargetDate;
        /// <summary>
        /// Decides both whether past dates are stepped forward and whether timerFired schedules
        /// again.
        /// </summary>
        private bool isRepeating = false;

        /// <summary>
        /// Builds the stored trigger values; the template ids pair each value with its field, so
        /// DataParser must read the same ids. A null interval type leaves the interval out, as in a
        /// stored one-time rule, so the date runs once.
        /// </summary>
        public static List<RuleTriggerUserDataDTO> createData(DateTime targetDate, IntervalTypes? intervalType, int intervalNumber, List<int> daysOfWeek, int randomOffsetMin, int randomOffsetMax)
        {
            // Example: days 1, 3 and 5 are stored as "1,3,5"; the filter below drops only the
            // Interval entry, and only when intervalType is null.
            return new List<RuleTriggerUserDataDTO>()
            {
                new RuleTriggerUserDataDTO{ triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.TargetDate, triggerData = targetDate.ToString()},
                new RuleTriggerUserDataDTO{ triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.IntervalNumber, triggerData = intervalNumber.ToString()},
                new RuleTriggerUserDataDTO{ triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.DaysOfWeek, triggerData =string.Join(",",daysOfWeek)},
                new RuleTriggerUserDataDTO{ triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.Interval, triggerData = intervalType.ToString()},
                new RuleTriggerUserDataDTO{ triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.MinMinutes, triggerData = randomOffsetMin.ToString()},
                new RuleTriggerUserDataDTO{ triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.MaxMinutes, triggerData = randomOffsetMax.ToString()}
            }.Where(d => intervalType != null || d.triggerTypeDataTemplateId != (int)RuleTriggerDataTemplateType.Interval).ToList();
        }

        /// <summary>
        /// Set from the stored date in the constructor, then rewritten by initRule with the
        /// scheduled date, offset included.
        /// </summary>
        public DateTime targetDate { get; private set; }
        public List<int> daysOfWeek { get; set; }
        public bool isValid { get; set; }
        public int minMinutes { get; set; }
        public int maxMinutes { get; set; }
        /// <summary>
        /// Bounds of the random offset in minutes, both inclusive; initRule applies them only when
        /// randomMax is above 0 and randomMin is not negative.
        /// </summary>
        public int randomMin { get; set; }
        public int randomMax { get; set; }

        public SpecificDateTrigger(List<RuleTriggerUserDataDTO> data, RulesDTO rule)
            : base(rule)
        {
            this.rule = rule;
            isValid = true;
            DataParser parser = DataParser.parseData(data, rule);
            isValid = parser.isValid;

            // The date is the one required value, and its absence is logged regardless of
            // enableLogging.
            if (parser.targetDate == null)
            {
                SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Missing required value for Target Date & Time."), rule, DBSettings.logSceneData);
                isValid = false;
            }

            if (isValid == true)
            {
                targetDate = parser.targetDate.Value;
                baseTargetDate = parser.targetDate.Value;

                // A missing interval number becomes 0, which keeps the rule from repeating.
                intervalNumber = parser.intervalNumber==null?0:parser.intervalNumber.Value;
                // May stay null; initRule fills it with every day only when it first needs it.
                daysOfWeek = parser.daysOfWeek;
                randomMin = parser.minMinutes;
                randomMax = parser.maxMinutes;

                if (parser.intervalType != null)
                {
                    intervalType = parser.intervalType.Value;
                    // A rule repeats only when an interval type and a positive interval number
                    // were given; otherwise the date runs once or is logged as past.
                    isRepeating = intervalNumber > 0;
                }
                initRule();
            }
        }

        private void initRule()
        {
            // Stays empty unless a random offset is added, and ends the scheduled-time log line.
            string message = "";

            if (isValid == true)
            {
                try
                {
                    // Resetting to the stored date makes each call compute the next occurrence
                    // from the same start: stored Monday 08:00, an interval of 1 day and now
                    // Wednesday 09:00 step to Tuesday, Wednesday, then Thursday 08:00.
                    targetDate = baseTargetDate;
                    // Negative while the stored date is still in the past.
                    TimeSpan ts = new TimeSpan(targetDate.Ticks - DateTime.Now.Ticks);

                    // Steps forward one interval at a time until the date is in the future. Only a
                    // positive interval number makes the rule repeat, so the date always moves.
                    while (ts.TotalMilliseconds < 0 && isRepeating == true)
                    {
                        // Months use calendar months, truncating a fractional count, and skip the
                        // weekday check; every other type adds a fixed span.
                        if (intervalType == IntervalTypes.Months)
                        {
                            targetDate = targetDate.AddMonths((int)intervalNumber);
                        }
                        else
                        {
                            TimeSpan intervalTs = initTriggerTs();
                            targetDate = targetDate.Add(intervalTs);

                            if (daysOfWeek == null)
                            {
                                daysOfWeek = new List<int>();
                                for (int day = 0; day <= 6; day++)
                                {
                                    daysOfWeek.Add(day);
                                }
                            }

                            int dayOfWeek = (int)targetDate.DayOfWeek;
                            // A whole number of weeks never changes the weekday, so such an
                            // interval on a disallowed day cannot be scheduled.
                            if (!daysOfWeek.Contains(dayOfWeek) && intervalTs.Ticks % TimeSpan.FromDays(7).Ticks == 0)
                            {
                                if (rule.enableLogging == true)
                                {
                                    SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Timer not scheduled. Interval never reaches an allowed weekday."), rule, DBSettings.logSceneData);
                                }
                                return;
                            }
                            // Skips whole intervals until one lands on an allowed weekday. With an
                            // empty list the day never matches and this loop does not end.
                            while (!daysOfWeek.Contains(dayOfWeek))
                            {
                                // Example: 3-day steps from Monday (1) with only Friday (5)
                                // allowed pass Thursday, Sunday, Wednesday, Saturday and Tuesday
                                // before landing on Friday.
                                targetDate = targetDate.Add(intervalTs);
                                dayOfWeek = (int)targetDate.DayOfWeek;
                            }
                        }

                        // ts is recomputed from the current time, so the outer loop stops at the
                        // first date after now.
                        ts = new TimeSpan(targetDate.Ticks - DateTime.Now.Ticks);
                    }

                    if (randomMax > 0 && randomMin >= 0)
                    {
                        // The offset is drawn after the stepping, so it moves only the chosen
                        // occurrence: a range of 0 to 30 on Thursday 08:00 gives a time from 08:00
                        // to 08:30. A randomMin above randomMax makes Next throw, and the catch
                        // below logs it with no timer set.
                        int randomMinutes = new Random(DateTime.Now.Millisecond).Next(randomMin, randomMax+1);
                        message = string.Format("(randomly added {0} minutes)", randomMinutes);
                        targetDate = targetDate.AddMinutes(randomMinutes);

                        ts = new TimeSpan(targetDate.Ticks - DateTime.Now.Ticks);
                    }

                    // Still negative only for a one-time date already past, since a repeating date
                    // was moved after now.
                    if (ts.TotalMilliseconds < 0)
                    {
                        if (rule.enableLogging == true)
                        {
                            SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Timer not scheduled. Date is in the past."), rule, DBSettings.logSceneData);
                        }
                    }
                    else
                    {
                        // The timer fires once; createTriggerLogEntry gets the final date, and
                        // timerFired later passes the outcome to updateTriggerLog.
                        intervalTimer = new Timer(timerFired, null, (int)ts.TotalMilliseconds, -1);
                        createTriggerLogEntry(targetDate);
                        if (rule.enableLogging == true)
                        {
                            SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Scheduled timer for {0:f} {1}.", targetDate, message), rule, DBSettings.logSceneData);
                        }
                    }
                }
                catch (Exception ex)
                {
                    SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Unexpected error: {0} at {1}", ex.Message, ex.StackTrace), rule, SELNERIO.ZWave.BusinessObjects.DBSettings.logSceneData);
                }

            }
            else
            {
                if (rule.enableLogging == true)
                {
                    SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Timer not scheduled - invalid data set."), rule, DBSettings.logSceneData);
                }
            }
        }

        /// <summary>
        /// Turns the interval into a fixed span; a type outside the cases gives one day, and Days
        /// with a count of 1.5 gives 36 hours.
        /// </summary>
        private TimeSpan initTriggerTs()
        {
            TimeSpan ts = TimeSpan.FromDays(1);
            switch (intervalType)
            {
                case IntervalTypes.Seconds:
                    ts = TimeSpan.FromSeconds(intervalNumber);
                    break;
                case IntervalTypes.Minutes:
                    ts = TimeSpan.FromMinutes(intervalNumber);
                    break;
                case IntervalTypes.Days:
                    ts = TimeSpan.FromDays(intervalNumber);
                    break;
                case IntervalTypes.Hours:
                    ts = TimeSpan.FromHours(intervalNumber);
                    break;
                case IntervalTypes.Months:
                    ts = TimeSpan.FromDays(intervalNumber * 30);
                    break;
            }
            return ts;
        }

        private void timerFired(object ignored)
        {
            try
            {
                if (rule.enableLogging == true)
                {
                    SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Scheduled event reached at {1:f}. Running script {0}.", rule.scriptName, DateTime.Now), rule, DBSettings.logSceneData);
                }

                string msg = "";
                if (passesConditions(out msg) == true)
                {
                    ScriptEngine.runScript(rule.scriptName, rule, rule.enableLogging, new TriggerMetaData()); 
                    // Success is reported only after runScript returns; the other branch reports
                    // the condition message instead.
                    updateTriggerLog(true, DateTime.Now, "Trigger time reached and scene executed.");
                }
                else
                {
                    updateTriggerLog(false, DateTime.Now, msg);
                    if (rule.enableLogging == true)
                    {
                        SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Script aborted because conditions were not met. {2}", rule.scriptName, DateTime.Now, msg), rule, DBSettings.logSceneData);
                    }
                }
                // Rescheduling happens whether or not the conditions passed, so a failed check
                // does not stop the series; a one-off rule is not rescheduled.
                if (isRepeating == true)
                {
                    initRule();
                }
            }
            catch (Exception ex)
            {
                SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Error running rule: {0}", ex.Message), rule, DBSettings.logSceneData);
            }
        }

        public override void unloadRule()
        {
            try
            {
                // Stops the pending timer before disposing it; the empty catch also absorbs the
                // case where no timer was created, as for an invalid or past date.
                intervalTimer.Change(Timeout.Infinite, Timeout.Infinite);
                intervalTimer.Dispose();
            }
            catch
            {
            }
        }
    }
}
