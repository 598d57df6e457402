/*
 * Runs a rule's script at a fixed interval, counted in seconds, minutes, hours, days or months and
 * limited to chosen weekdays. The constructor requires both interval values, then initRule turns
 * them into a delay through initTriggerTs, pushes the target onto an allowed weekday and starts a
 * one-shot timer. timerFired runs the script when the conditions pass and calls initRule again, so
 * each next interval is measured from the end of the previous run.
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
    public class ScheduledIntervalTrigger : BasicRule
    {
        private Timer intervalTimer = null;
        private RulesDTO rule = null;
        private List<int> nodeIds = new List<int>();
        private IntervalTypes intervalType;
        /// <summary>
        /// Kept as a double, so fractional counts work: 1.5 hours gives a 90-minute delay.
        /// </summary>
        private double intervalNumber = 0;
        public List<int> daysOfWeek { get; set; }
        public bool isValid { get; set; }
        public int minMinutes { get; set; }
        public int maxMinutes { get; set; }

        public ScheduledIntervalTrigger(List<RuleTriggerUserDataDTO> data, RulesDTO rule)
            : base(rule)
        {
            this.rule = rule;
            isValid = true;
            DataParser parser = DataParser.parseData(data, rule);
            isValid = parser.isValid;

            daysOfWeek = parser.daysOfWeek;
            // Each missing value is logged regardless of enableLogging, and either one leaves the
            // rule unscheduled.
            if (parser.intervalType == null)
            {
                SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Missing required value for Interval."), rule, DBSettings.logSceneData);
                isValid = false;
            }

            if (parser.intervalNumber == null)
            {
                SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Missing required value for Interval Number."), rule, DBSettings.logSceneData);
                isValid = false;
            }

            // initRule is called only with valid data, so an invalid rule creates no timer.
            if (isValid == true)
            {
                intervalType = parser.intervalType.Value;
                intervalNumber = parser.intervalNumber.Value;
                initRule();
            }
        }

        private void initRule()
        {
            if (isValid == true)
            {
                try
                {
                    TimeSpan ts = initTriggerTs();
                    // The first target is one interval from now.
                    DateTime targetDate = DateTime.Now.Add(ts); 
                    
                    // A missing weekday list means every day, Sunday (0) through Saturday (6).
                    if (daysOfWeek == null)
                    {
                        daysOfWeek = new List<int>();
                        for (int day = 0; day <= 6; day++)
                        {
                            daysOfWeek.Add(day);
                        }
                    }
                    int dayOfWeek = (int)targetDate.DayOfWeek;
                    // Each pass moves the target to the next midnight plus the interval and
                    // recomputes ts from now, so the timer waits for that date: 2 hours at
                    // Saturday 23:00 gives Sunday 01:00; if Sunday is not allowed, the target
                    // becomes Monday 02:00 and ts becomes 27 hours.
                    while (!daysOfWeek.Contains(dayOfWeek))
                    {
                        ts = initTriggerTs();
                        targetDate = targetDate.Date.AddDays(1).Add(ts);
                        ts = new TimeSpan(targetDate.Ticks - DateTime.Now.Ticks);
                        dayOfWeek = (int)targetDate.DayOfWeek;
                    }

                    // Period -1 makes the timer fire once; timerFired schedules the next run.
                    intervalTimer = new Timer(timerFired, null, (int)ts.TotalMilliseconds, -1);
                    if (rule.enableLogging == true)
                    {
                        SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Scheduled timer for {0:f}.", targetDate), rule, DBSettings.logSceneData);
                    }
                }
                catch (Exception ex)
                {
                    // Scheduling errors are logged even when logging is off, and no new timer is
                    // created.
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
        /// Turns the interval type and count into a delay; a type outside the listed cases falls
        /// back to one day.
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
                    // A month counts as 30 days here, so 2 months is a 60-day delay.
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
                    SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Scheduled random event reached at {1:f}. Running script {0}.", rule.scriptName, DateTime.Now), rule, DBSettings.logSceneData);
                }

                string msg = "";
                if (passesConditions(out msg) == true)
                {
                    ScriptEngine.runScript(rule.scriptName, rule, rule.enableLogging, new TriggerMetaData()); 
                }
                else
                {
                    if (rule.enableLogging == true)
                    {
                        SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Script aborted because conditions were not met. {2}", rule.scriptName, DateTime.Now, msg), rule, DBSettings.logSceneData);
                    }
                }
                // Rescheduling follows every run, whether the conditions passed or not, so the
                // series continues from the time of firing.
                initRule();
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
                // The empty catch absorbs the failure when the timer was never created, as with
                // invalid data.
                intervalTimer.Change(Timeout.Infinite, Timeout.Infinite);
                intervalTimer.Dispose();
            }
            catch
            {
            }
        }
    }
}
