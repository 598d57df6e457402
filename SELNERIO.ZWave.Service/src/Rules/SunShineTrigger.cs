/*
 * Schedules a one-shot timer for the next sunrise or sunset that is more than five minutes away
 * and falls on an allowed weekday, adding a fixed offset and an optional random offset. When the
 * timer fires, the rule checks its conditions, runs its script or logs why it didn't, and calls
 * init again to schedule the next occurrence. createData builds the user-data entries that
 * DataParser later reads back into these settings, and unloadRule stops the timer.
 */
using System;
using SELNERIO.ZWave.Data;
using System.Collections.Generic;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.Common;
using System.Threading;

namespace SELNERIO.ZWave.Service.Rules
{
    public class SunShineTrigger : BasicRule
    {
        /// <summary>
        /// Fixed number of minutes added to the computed solar time; it can be negative.
        /// </summary>
        private int minuteOffset;
        /// <summary>
        /// One-shot timer that each init call replaces; unloadRule stops and disposes it.
        /// </summary>
        private Timer tmrEvent;
        /// <summary>
        /// Builds four entries in the order days of week, minute offset, random minimum and random
        /// maximum. The days are joined with commas, so 1, 3 and 5 become "1,3,5".
        /// </summary>
        public static List<RuleTriggerUserDataDTO> createData(int minuteOffset, int randomOffsetMin, int randomOffsetMax, List<int> daysOfWeek)
        {
            List<RuleTriggerUserDataDTO> list = new List<RuleTriggerUserDataDTO>();
            RuleTriggerUserDataDTO daysOfWeekData = new RuleTriggerUserDataDTO();
            daysOfWeekData.triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.DaysOfWeek;
            daysOfWeekData.triggerData = string.Join<int>(",", daysOfWeek);
            list.Add(daysOfWeekData);
            list.Add(new RuleTriggerUserDataDTO
            {
                triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.MinuteOffset,
                triggerData = minuteOffset.ToString()
            });
            list.Add(new RuleTriggerUserDataDTO
            {
                triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.MinMinutes,
                triggerData = randomOffsetMin.ToString()
            });
            list.Add(new RuleTriggerUserDataDTO
            {
                triggerTypeDataTemplateId = (int)RuleTriggerDataTemplateType.MaxMinutes,
                triggerData = randomOffsetMax.ToString()
            });
            return list;
        }
        private SunShineTriggerTime triggerTime
        {
            get;
            set;
        }
        private RulesDTO rule
        {
            get;
            set;
        }
        /// <summary>
        /// Settings come from the parsed user data, and init schedules the first timer before the
        /// constructor returns.
        /// </summary>
        public SunShineTrigger(List<RuleTriggerUserDataDTO> data, SunShineTriggerTime triggerTime, RulesDTO rule)
            : base(rule)
        {
            this.rule = rule;
            this.triggerTime = triggerTime;
            DataParser dataParser = DataParser.parseData(data, rule);
            this.daysOfWeek = dataParser.daysOfWeek;
            this.minuteOffset = dataParser.minuteOffset;
            this.randomMin = dataParser.minMinutes;
            this.randomMax = dataParser.maxMinutes;
            this.init();
        }
        private void init()
        {
            try
            {
                // This yields the standard-time offset, for example UTC+2 in summer becomes 1. The
                // DST flag goes to the calculator separately.
                double timeZoneOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalHours;
                if (DateTime.Now.IsDaylightSavingTime())
                {
                    timeZoneOffset -= 1.0;
                }
                DateTime date = DateTime.Now;
                double minutes = 0.0;
                DateTime triggerDateTime = DateTime.MinValue;
                long delayMs = 0L;
                // The search starts today and moves one day at a time until a day gives a positive
                // delay that is allowed by daysOfWeek.
                while (delayMs <= 0L)
                {
                    double julian = SunShineCalculator.getJD(date.Year, date.Month, date.Day);
                    if (this.triggerTime == SunShineTriggerTime.Sunrise)
                    {
                        minutes = SunShineCalculator.calcSunriseSet(true, julian, DBSettings.latitude, DBSettings.longitude, timeZoneOffset, DateTime.Now.IsDaylightSavingTime());
                    }
                    else
                    {
                        minutes = SunShineCalculator.calcSunriseSet(false, julian, DBSettings.latitude, DBSettings.longitude, timeZoneOffset, DateTime.Now.IsDaylightSavingTime());
                    }
                    minutes += this.minuteOffset;
                    // A range from 0 or more up to a positive max adds between randomMin and
                    // randomMax minus 1 minutes. A range with a negative max draws from max up to
                    // min. Any other mix adds nothing.
                    if (this.randomMax > 0 && this.randomMin >= 0)
                    {
                        // Each pass creates a new generator seeded from the current millisecond,
                        // so the random part is drawn again for every day tried.
                        int randomMinutes = new Random(DateTime.Now.Millisecond).Next(this.randomMin, this.randomMax);
                        minutes += randomMinutes;
                    }
                    else if (this.randomMin <= 0 && this.randomMax < 0)
                    {
                        int randomMinutes = new Random(DateTime.Now.Millisecond).Next(this.randomMax, this.randomMin);
                        minutes += randomMinutes;
                    }
                    // The calculator's result is treated as minutes after midnight. Example: 1140
                    // minutes plus an offset of 10 gives 19:10.
                    triggerDateTime = new DateTime(date.Year, date.Month, date.Day).AddMinutes(minutes);
                    TimeSpan timeSpan = new TimeSpan(triggerDateTime.Ticks - DateTime.Now.Ticks);
                    // A time already past, or five minutes or less away, moves to the next day.
                    // Example: at 18:58 a 19:02 target is 4 minutes away, so tomorrow is tried.
                    // This also stops a just-fired rule from rescheduling the same event.
                    if (timeSpan.TotalMilliseconds <= 0.0 || timeSpan.TotalMinutes <= 5.0)
                    {
                        delayMs = 0L;
                        date = date.AddDays(1.0);
                    }
                    else
                    {
                        delayMs = (long)timeSpan.TotalMilliseconds;
                    }
                    // System.DayOfWeek numbering applies, from Sunday as 0 to Saturday as 6, and
                    // this is what daysOfWeek must hold.
                    int dayOfWeek = (int)triggerDateTime.DayOfWeek;
                    if (delayMs != 0L && !this.daysOfWeek.Contains(dayOfWeek))
                    {
                        delayMs = 0L;
                        date = date.AddDays(1.0);
                    }
                }
                if (this.rule.enableLogging)
                {
                    Data.Rules.writeLog(string.Format("Scheduled {0} timer for {1:f}.", this.triggerTime, triggerDateTime), this.rule, DBSettings.logSceneData);
                }
                // A period of -1 makes the timer fire once, after delayMs.
                this.tmrEvent = new Timer(new TimerCallback(this.timerFired), null, delayMs, -1L);

                // Receives the day that was finally chosen.
                createTriggerLogEntry(date);
            }
            catch (Exception ex)
            {
                // After a failure no new timer is created, so this trigger stays idle until the
                // rules are reloaded.
                Data.Rules.writeLog("Error during rule creation: " + ex.Message, this.rule, DBSettings.logSceneData);
            }
        }
        /// <summary>
        /// Runs on a timer thread. It logs, checks the rule's conditions, runs the script or
        /// records why not, and then reschedules through init. Because init runs after the script,
        /// the next time is worked out from the moment the script finished.
        /// </summary>
        private void timerFired(object ignored)
        {
            try
            {
                if (this.rule.enableLogging)
                {
                    Data.Rules.writeLog(string.Format("Scheduled {0} event reached at {1:f}. Running script {2}.", this.triggerTime, DateTime.Now, this.rule.scriptName), this.rule, DBSettings.logSceneData);
                }
                string msg = "";
                // msg receives the reason when the conditions fail, and it is stored in the
                // trigger log.
                if (passesConditions(out msg))
                {
                    ScriptEngine.runScript(rule.scriptName, rule, rule.enableLogging, new HA.DeviceController.Common.TriggerMetaData());
                    updateTriggerLog(true, DateTime.Now, "Trigger time reached and scene executed.");
                }
                else
                {
                    updateTriggerLog(false, DateTime.Now, msg);
                    if (this.rule.enableLogging)
                    {
                        Data.Rules.writeLog(String.Format("Script aborted because conditions were not met. {2}", rule.scriptName, DateTime.Now, msg), this.rule, DBSettings.logSceneData);
                    }
                }
                this.init();
            }
            catch (Exception ex)
            {
                Data.Rules.writeLog(string.Format("Error running rule: {0}", ex.Message), this.rule, DBSettings.logSceneData);
            }
        }
        public List<int> daysOfWeek
        {
            get;
            set;
        }
        /// <summary>
        /// Exceptions are ignored, for example when init failed and no timer was ever created.
        /// </summary>
        public override void unloadRule()
        {
            try
            {
                this.tmrEvent.Change(-1, -1);
                this.tmrEvent.Dispose();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Upper end of the random offset in minutes, exclusive when positive. Together with
        /// randomMin it selects the ranges described in init.
        /// </summary>
        public int randomMax
        {
            get;
            set;
        }
        public int randomMin
        {
            get;
            set;
        }
    }
}
