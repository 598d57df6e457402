using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using netDumbster.smtp;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.ZWave.Data;
using SELNERIO.ZWave.Service.Rules;
using SELNERIO.Tests.Service;
using Xunit;
using DataRules = SELNERIO.ZWave.Data.Rules;
using Manager = SELNERIO.HA.DeviceController.Common.HaControllerInterface.DeviceManager;

namespace SELNERIO.Tests.Rules
{
    /// <summary>
    /// The rules jobs: rules stored in a new database, loaded by the RulesEngine, running scripts
    /// from the scripts folder through 017's ScriptEngine.
    /// </summary>
    [Collection("DataFolder")]
    public class RulesEngineTests : IDisposable
    {
        private readonly string folder;
        private readonly List<string> scripts = new List<string>();
        private RulesEngine engine;

        public RulesEngineTests()
        {
            // xUnit builds a new instance for each test, so every test gets its own folder and
            // database.
            folder = TestData.newDataFolder();
            DBHealth.checkHealth();
        }

        public void Dispose()
        {
            // Tests that never start an engine leave it null. Rules are unloaded under syncRules
            // so their timers stop before the next test.
            if (engine != null)
                lock (engine.syncRules)
                    engine.loadedRules.ForEach(r => r.unloadRule());
            // Scripts are written to the shared ScriptEngine.scriptFolder rather than the test's
            // folder, so they are removed here.
            scripts.ForEach(File.Delete);
        }

        /// <summary>
        /// Writes a rule script with the given body into the scripts folder and returns its name.
        /// </summary>
        private string script(string body)
        {
            // A unique file name keeps tests from overwriting each other's scripts.
            string name = "test" + Guid.NewGuid().ToString("N") + ".cs";
            scripts.Add(Path.Combine(ScriptEngine.scriptFolder, name));
            Directory.CreateDirectory(ScriptEngine.scriptFolder);
            File.WriteAllText(scripts[scripts.Count - 1],
                "public class TestScript : SELNERIO.ZWave.Service.Rules.ScriptBase, SELNERIO.ZWave.Service.Rules.ScriptInterface { public void runScript() { " + body + " } }");
            return name;
        }

        /// <summary>
        /// Saves an enabled rule with its data given as template, value, template, value, where an
        /// odd count throws. It relies on saveRule creating the rule's first trigger.
        /// </summary>
        private static Guid rule(string scriptName, RuleTriggerTypeEventType eventType, params object[] templateAndValue)
        {
            Guid ruleId = DataRules.saveRule(null, "test rule", "", true, true, scriptName, (int)eventType);
            Guid triggerId = DataRules.getRule(ruleId).triggers.First().triggerId;
            for (int i = 0; i < templateAndValue.Length; i += 2)
                RuleUserData.saveRuleData(null, (int)templateAndValue[i], triggerId, ruleId, (string)templateAndValue[i + 1]);
            return ruleId;
        }

        private static Guid everySecond(string scriptName)
        {
            return rule(scriptName, RuleTriggerTypeEventType.ScheduledDaysofWeek, RuleTriggerDataTemplateType.Interval, "Seconds", RuleTriggerDataTemplateType.IntervalNumber, "1");
        }

        private static List<string> log(Guid ruleId)
        {
            using (var c = Context.getContext())
                return c.RuleEventLogs.Where(l => l.ruleId == ruleId).Select(l => l.logMessage).ToList();
        }

        /// <summary>
        /// Sets the place to a longitude where the sun sets about three hours from now.
        /// </summary>
        private static double sunsetInThreeHours()
        {
            // At the equator, sunset is near 18:00 local solar time, which is UTC plus
            // longitude/15 hours. At 10:00 UTC: (18 − 10 − 3) × 15 = 75°, local time 15:00, sunset
            // three hours on.
            double longitude = (18 - DateTime.UtcNow.TimeOfDay.TotalHours - 3) * 15;
            // 360° is 24 hours, so one wrap brings any result (−135 to 225) into −180…180. At
            // 00:30 UTC, 217.5 becomes −142.5.
            longitude = longitude < -180 ? longitude + 360 : longitude > 180 ? longitude - 360 : longitude;
            // Latitude 0 keeps sunset near 18:00 all year.
            DBSettings.latitude = 0;
            DBSettings.longitude = longitude;
            return longitude;
        }

        private string touchScript()
        {
            return script("System.IO.File.WriteAllText(@\"" + Path.Combine(folder, "ran.txt") + "\", \"ran\");");
        }

        [Fact]
        public void deviceChangeTriggerActivatesItsScene()
        {
            // Runs in its own domain with a fresh device manager, and 50 is the scene's dimmer
            // level.
            Assert.Equal(50, ServiceDomain.create<SceneRuleRunner>().run(folder));
        }

        [Fact]
        public void oneTimeSceneTimerActivatesItsSceneAtItsTime()
        {
            Assert.Equal(50, ServiceDomain.create<SceneRuleRunner>().run(folder, true));
        }

        [Fact]
        public void scheduledIntervalRuleRunsItsScript()
        {
            everySecond(touchScript());

            engine = new RulesEngine();

            Assert.True(ServiceDomain.waitFor(() => File.Exists(Path.Combine(folder, "ran.txt"))));
        }

        [Fact]
        public void scriptLogKeepsBraces()
        {
            // Braces in a log message must be logged as written, not read as format placeholders.
            Guid ruleId = everySecond(script("writeLog(\"{data}\");"));

            engine = new RulesEngine();

            Assert.True(ServiceDomain.waitFor(() => log(ruleId).Contains("{data}")));
        }

        [Fact]
        public void twoReloadsCloseTogetherLoadEachRuleOnce()
        {
            everySecond(script(""));
            engine = new RulesEngine();
            // Both reloads run while the lock is held, so no load can finish between them.
            lock (engine.syncRules)
            {
                engine.reloadRules();
                engine.reloadRules();
            }

            Assert.True(ServiceDomain.waitFor(() => { lock (engine.syncRules) return engine.loadedRules.Count > 0; }));
            // Gives a second, duplicate load time to show up if there were one.
            System.Threading.Thread.Sleep(2000);
            lock (engine.syncRules)
                Assert.Single(engine.loadedRules);
        }

        [Fact]
        public void pastDateWithAnIntervalTypeButNoNumberIsNotScheduled()
        {
            Guid ruleId = rule(touchScript(), RuleTriggerTypeEventType.SpecificDatetime, RuleTriggerDataTemplateType.TargetDate, DateTime.Now.AddDays(-1).ToString(), RuleTriggerDataTemplateType.Interval, "Days");

            // Set only once loaded: without an end to the date's stepping, Dispose would wait on it.
            var loading = new RulesEngine();
            Assert.True(ServiceDomain.waitFor(() => log(ruleId).Contains("Timer not scheduled. Date is in the past.")));
            engine = loading;
        }

        [Fact]
        public void failingConditionBlocksTheRule()
        {
            Guid ruleId = everySecond(touchScript());
            // No time of day is before 00:00, so this condition never holds.
            DataRules.saveCondition(Guid.NewGuid(), ruleId, RuleConditionTypes.TimeOfDay, "Before", "00:00", "", "", "", "");

            engine = new RulesEngine();

            Assert.True(ServiceDomain.waitFor(() => log(ruleId).Any(m => m.StartsWith("Script aborted because conditions were not met."))));
            // Checked after the abort is logged, when a run would already have written the file.
            Assert.False(File.Exists(Path.Combine(folder, "ran.txt")));
        }

        [Fact]
        public void sunsetTriggerIsScheduledForTodaysSunsetAtTheSetLocation()
        {
            double longitude = sunsetInThreeHours();
            Guid ruleId = rule(touchScript(), RuleTriggerTypeEventType.Sunset);

            engine = new RulesEngine();

            string expected = string.Format("Scheduled Sunset timer for {0:f}.", SunShineCalculator.getSunsetToday(0, longitude));
            Assert.True(ServiceDomain.waitFor(() => log(ruleId).Contains(expected)), expected + " not in " + string.Join("; ", log(ruleId)));
        }

        [Fact]
        public void sceneSunsetTriggerAddsItsRandomOffset()
        {
            double longitude = sunsetInThreeHours();
            Guid sceneId = Scene.saveScene(null, "Dusk");
            Scene.saveSceneTrigger(sceneId, new SceneTimeTrigger() { triggerType = SceneTriggerType.TimeTrigger, triggerTimeType = SceneTriggerTimeType.SunSet, offsetMinutes = 30, randomOffset = true });
            Func<List<string>> scheduled = () => log(Guid.Empty).Where(m => m.StartsWith("Scheduled Sunset timer")).ToList();

            // A scene's rules are logged without a rule id. Each load draws 0 to 29 random minutes.
            engine = new RulesEngine();
            // Each reload waits for the previous schedule, so each count marks one more load.
            for (int i = 1; i < 5; i++)
            {
                Assert.True(ServiceDomain.waitFor(() => scheduled().Count == i));
                engine.reloadRules();
            }

            string withoutRandom = string.Format("Scheduled Sunset timer for {0:f}.", SunShineCalculator.getSunsetToday(0, longitude).AddMinutes(30));
            // Fails only if every draw was 0, about one chance in 810,000 (30⁴) for four loads.
            Assert.Contains(scheduled(), m => m != withoutRandom);
        }

        [Fact]
        public void unloadedRandomRuleDoesNotRunAgain()
        {
            // Saved with no data yet, as the rule editor first does: 0 to 0 minutes, so it runs
            // again and again.
            Guid ruleId = rule(script(""), RuleTriggerTypeEventType.RandomDaysofWeek);
            Func<int> runs = () => log(ruleId).Count(m => m.StartsWith("Scheduled random event reached"));
            engine = new RulesEngine();
            Assert.True(ServiceDomain.waitFor(() => runs() > 2));

            lock (engine.syncRules)
                engine.loadedRules.ForEach(r => r.unloadRule());
            // Lets a run already under way log before counting.
            System.Threading.Thread.Sleep(500);
            int afterUnload = runs();
            // With 0 to 0 minutes, runs would otherwise keep coming in this time.
            System.Threading.Thread.Sleep(1500);

            Assert.Equal(afterUnload, runs());
        }

        [Fact]
        public void randomRuleWaitsForAnAllowedWeekday()
        {
            // DayOfWeek as a number, with Sunday as 0. Only tomorrow is allowed, so no run may
            // come today.
            string tomorrow = ((int)DateTime.Now.AddDays(1).DayOfWeek).ToString();
            Guid ruleId = rule(script(""), RuleTriggerTypeEventType.RandomDaysofWeek, RuleTriggerDataTemplateType.DaysOfWeek, tomorrow);

            engine = new RulesEngine();
            Assert.True(ServiceDomain.waitFor(() => log(ruleId).Any(m => m.StartsWith("Scheduled random timer"))));
            System.Threading.Thread.Sleep(1500);

            Assert.DoesNotContain(log(ruleId), m => m.StartsWith("Scheduled random event reached"));
        }

        [Fact]
        public void ruleScriptSendsAnEmailThroughTheSmtpServer()
        {
            using (var smtp = SimpleSmtpServer.Start())
            {
                DBSettings.smtpServer = "localhost";
                DBSettings.smtpPort = smtp.Configuration.Port;
                // The test server speaks plain SMTP.
                DBSettings.smtpUseSsl = false;
                DBSettings.smtpFromAddress = "service@example.com";
                DBSettings.smtpToAddress = "owner@example.com";
                everySecond(script("sendEmail(\"Rule fired\", \"The rule ran.\");"));

                engine = new RulesEngine();

                Assert.True(ServiceDomain.waitFor(() => smtp.ReceivedEmailCount > 0));
                Assert.Equal("Rule fired", smtp.ReceivedEmail[0].Headers["Subject"]);
                Assert.Equal("owner@example.com", smtp.ReceivedEmail[0].ToAddresses[0].ToString());
            }
        }
    }

    /// <summary>
    /// In its own domain: the ControlThink stand-in's porch light and dimmer, a scene setting the
    /// dimmer to 50 whenever the porch light changes, or atTime once 3 seconds on, the device
    /// manager and the rules engine; then the porch light is switched on (unless atTime) and the
    /// dimmer's level is returned.
    /// </summary>
    public class SceneRuleRunner : ServiceDomain
    {
        public int run(string folder, bool atTime = false)
        {
            // Set first, because every database call below uses this domain's folder.
            Settings.ApplicationDataDirectory = folder;
            DBSettings.usbStickType = UsbStickType.XSTICK;
            Guid porch = DbHaDevice.saveDevice(null, 2, "2", "Porch light", "StandardSwitch", DeviceProviderTypes.ZWave, "haZWaveController");
            Guid dimmer = DbHaDevice.saveDevice(null, 3, "3", "Living room dimmer", "DimmerSwitch", DeviceProviderTypes.ZWave, "haZWaveController");
            Guid sceneId = Scene.saveScene(null, "Porch welcome");
            Scene.setDeviceLevel(sceneId, dimmer, 50, "", "");
            var dm = Manager.getDeviceManager();
            // The devices must be loaded before the trigger and the engine refer to them.
            waitFor(() => dm.getDevice(porch) != null && dm.getDevice(dimmer) != null);
            Scene.saveSceneTrigger(sceneId, atTime ? (SceneTrigger)new SceneTimeTrigger() { triggerType = SceneTriggerType.TimeTrigger, triggerTimeType = SceneTriggerTimeType.SpecifiedTime, repeatIntervalType = SceneTriggerRepeatInterval.Never, triggerTime = DateTime.Now.AddSeconds(3) }
                : new SceneDeviceTrigger() { triggerType = SceneTriggerType.DeviceChangeTrigger, deviceId = porch, levelTriggerType = LevelTriggerType.AllStateChanged });
            var engine = new RulesEngine();
            // A switch made before the rule is loaded would go unseen.
            waitFor(() => { lock (engine.syncRules) return engine.loadedRules.Count == 1; });

            // Any change fires the scene, since its trigger takes all state changes.
            if (!atTime)
                dm.setLevel(porch, 99, new DeviceChangeType() { changeType = ChangeType.ChangeSourceTypeManual, changeTypeName = "test", newLevel = 99 });

            waitFor(() => dm.getDevice(dimmer).level == 50);
            // Returned as read, so a timed-out wait shows up as the wrong level.
            return (int)dm.getDevice(dimmer).level;
        }
    }
}
