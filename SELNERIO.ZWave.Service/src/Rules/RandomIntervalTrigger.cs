/*
 * Runs a rule's script after a random delay, again and again: initRule draws a minute count
 * between minMinutes and maxMinutes, moves the target onto an allowed weekday and starts a
 * one-shot timer, and timerFired runs the script when the conditions pass and then calls initRule
 * for the next round. The unloaded flag is shared between unloadRule and the timer thread and
 * keeps further rounds from being scheduled.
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
    public class RandomIntervalTrigger : BasicRule
    {
        /// <summary>
        /// Holds only the latest one-shot timer; each round replaces it with a new one.
        /// </summary>
        private Timer randomTimer = null;
        private Random random = null;
        private RulesDTO rule = null;
        /// <summary>
        /// Volatile because unloadRule sets it on one thread and timer callbacks read it on
        /// another.
        /// </summary>
        private volatile bool unloaded = false;
        private List<int> nodeIds = new List<int>();
        public List<int> daysOfWeek { get; set; }
        public bool isValid { get; set; }
        public int minMinutes { get; set; }
        public int maxMinutes { get; set; }

        public RandomIntervalTrigger(List<RuleTriggerUserDataDTO> data, RulesDTO rule)
            : base(rule)
        {
            this.rule = rule;
            // Seeded with the current millisecond, a value from 0 to 999.
            random = new Random(DateTime.Now.Millisecond);
            isValid = true;
            DataParser parser = DataParser.parseData(data, rule);

            daysOfWeek = parser.daysOfWeek;
            isValid = parser.isValid;
            // The minute range is copied only from valid data; otherwise both stay 0 and initRule
            // logs that nothing was scheduled.
            if (isValid == true)
            {
                minMinutes = parser.minMinutes;
                maxMinutes = parser.maxMinutes;
            }

            initRule();
        }

        private void initRule()
        {
            // A trigger that was unloaded is not scheduled again, even by a timer that had
            // already fired.
            if (unloaded)
            {
                return;
            }

            // Equal bounds pass and give a fixed delay; a minimum above the maximum makes the data
            // invalid.
            if(minMinutes>maxMinutes)
            {
                isValid = false;
            }

            if (isValid == true)
            {
                // The upper bound of Next is exclusive, so adding 1 includes maxMinutes: with 10
                // and 20 the delay is 10 to 20 minutes.
                int timerInterval = random.Next(minMinutes, maxMinutes + 1);
                DateTime targetDate = DateTime.Now.AddMinutes(timerInterval); 
                int dayOfWeek = (int)targetDate.DayOfWeek;
                // On a disallowed day the target moves to the next midnight plus the same delay: a
                // delay of 90 at Friday 23:00 gives Saturday 00:30, and if Saturday (6) is not
                // allowed, Sunday 01:30.
                while (!daysOfWeek.Contains(dayOfWeek))
                {
                    targetDate = targetDate.Date.AddDays(1).AddMinutes(timerInterval);
                    dayOfWeek = (int)targetDate.DayOfWeek; 
                }
                // The timer waits until the date that the weekday loop found.
                randomTimer = new Timer(timerFired, null, Math.Max(0L, (long)(targetDate - DateTime.Now).TotalMilliseconds), -1L);
                if (rule.enableLogging == true)
                {
                    SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Scheduled random timer for {0} minute(s).", timerInterval), rule, DBSettings.logSceneData);
                }
            }
            else
            {
                if (rule.enableLogging == true)
                {
                    SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Random timer not scheduled - invalid data set (make sure max is > min)."), rule, DBSettings.logSceneData);
                }
            }
        }

        private void timerFired(object ignored)
        {
            if (unloaded)
            {
                return;
            }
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
                // Scheduling the next round here, after the script has run, keeps one timer
                // pending at a time.
                initRule();
            }
            catch (Exception ex)
            {
                SELNERIO.ZWave.Data.Rules.writeLog(string.Format("Error running rule: {0}", ex.Message), rule, DBSettings.logSceneData);
            }
        }

        public override void unloadRule()
        {
            unloaded = true;
            try
            {
                // Stopping before disposing keeps a pending timer from firing; the empty catch
                // also absorbs the null timer left when no round was ever scheduled.
                randomTimer.Change(Timeout.Infinite, Timeout.Infinite);
                randomTimer.Dispose();
            }
            catch
            {
            }
        }
    }
}
