using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CSharp;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.ZWave.BusinessObjects;

namespace SELNERIO.ZWave.Service.Rules
{
    /// <summary>
    /// Compiles the rule scripts (C# files in the scripts folder beside this assembly) with the
    /// framework's C# compiler and runs every ScriptInterface class they hold. A compiled script is
    /// kept until its file changes.
    /// </summary>
    public static class ScriptEngine
    {
        /// <summary>
        /// Serialises compiling and guards compiledScripts. Scripts run outside this lock.
        /// </summary>
        private static object compileLock = new object();
        /// <summary>
        /// Keyed by full path. Each entry holds the file's UTC write time and the assembly built
        /// from it.
        /// </summary>
        private static Dictionary<string, KeyValuePair<DateTime, Assembly>> compiledScripts = new Dictionary<string, KeyValuePair<DateTime, Assembly>>();

        public static string scriptFolder
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(ScriptEngine).Assembly.Location), "scripts"); }
        }

        /// <summary>
        /// Rule form: the scene devices are those of the rule's scene, if it has one.
        /// </summary>
        public static void runScript(string scriptName, RulesDTO rule, bool enableLogging, TriggerMetaData tmd)
        {
            // Stays empty when the rule has no scene or reading its devices fails, and the script
            // still runs.
            List<SceneDeviceDTO> nodes = new List<SceneDeviceDTO>();
            try
            {
                if (rule != null && rule.sceneId.HasValue)
                    nodes = global::SELNERIO.ZWave.Data.SceneNodes.getSceneDevices(rule.sceneId.Value);
            }
            catch (Exception ex)
            {
                // rule cannot be null here, since the read is only attempted for a rule.
                Logger.writeLog("Unable to read the scene devices of rule " + rule.ruleName, ex);
            }
            runScript(scriptName, rule, enableLogging, nodes, tmd);
        }

        /// <summary>
        /// Runs the script on the calling thread. Errors in compiling or running it are logged,
        /// never thrown.
        /// </summary>
        public static void runScript(string scriptName, RulesDTO rule, bool enableLogging, List<SceneDeviceDTO> nodes, TriggerMetaData tmd)
        {
            try
            {
                var assembly = compile(Path.Combine(scriptFolder, scriptName), rule, enableLogging);
                if (assembly == null)
                    return;

                // Every non-abstract ScriptInterface type in the file runs, in the order GetTypes
                // returns them. One that throws stops those after it.
                foreach (var type in assembly.GetTypes().Where(t => typeof(ScriptInterface).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    // Each type needs a public parameterless constructor. A new instance is made
                    // on every run.
                    var script = (ScriptInterface)Activator.CreateInstance(type);
                    script.rule = rule;
                    // A null list becomes an empty one, so scripts can iterate sceneDevices
                    // without a check.
                    script.sceneDevices = nodes ?? new List<SceneDeviceDTO>();
                    script.triggerMetaData = tmd;
                    if (enableLogging)
                        log(string.Format("Running script {0} ({1})", scriptName, type.Name), rule);
                    script.runScript();
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error running script " + scriptName, ex);
                if (enableLogging)
                    log(string.Format("Error running script {0}: {1}", scriptName, ex.Message), rule);
            }
        }

        private static Assembly compile(string path, RulesDTO rule, bool enableLogging)
        {
            if (!File.Exists(path))
            {
                Logger.writeLog("Script not found: " + path);
                if (enableLogging)
                    log("Script not found: " + Path.GetFileName(path), rule);
                return null;
            }

            lock (compileLock)
            {
                // The match is on the exact time, so any change to it, forward or back, triggers a
                // rebuild.
                var changed = File.GetLastWriteTimeUtc(path);
                KeyValuePair<DateTime, Assembly> cached;
                if (compiledScripts.TryGetValue(path, out cached) && cached.Key == changed)
                    return cached.Value;

                // Dynamic and location-less assemblies cannot be referenced by path, and the
                // compiler references mscorlib itself. Taking one location per name avoids
                // duplicate references.
                var parameters = new CompilerParameters() { GenerateInMemory = true, GenerateExecutable = false };
                // The script sees every library the service has loaded, the same as this one.
                foreach (var location in AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location) && a.GetName().Name != "mscorlib")
                    .GroupBy(a => a.GetName().Name).Select(g => g.First().Location))
                    parameters.ReferencedAssemblies.Add(location);

                using (var provider = new CSharpCodeProvider())
                {
                    var results = provider.CompileAssemblyFromFile(parameters, path);
                    // Warnings alone do not fail the build and are not logged.
                    if (results.Errors.HasErrors)
                    {
                        foreach (CompilerError error in results.Errors)
                        {
                            if (error.IsWarning)
                                continue;
                            var message = string.Format("Script {0} line {1}: {2}", Path.GetFileName(path), error.Line, error.ErrorText);
                            Logger.writeLog(message);
                            if (enableLogging)
                                log(message, rule);
                        }
                        // A failed build is not cached, so it is retried on every run until the
                        // file compiles.
                        return null;
                    }
                    // Replaces any older assembly kept for this path.
                    compiledScripts[path] = new KeyValuePair<DateTime, Assembly>(changed, results.CompiledAssembly);
                    return results.CompiledAssembly;
                }
            }
        }

        /// <summary>
        /// Writes only to the rule's log. Without a rule nothing is written.
        /// </summary>
        private static void log(string message, RulesDTO rule)
        {
            if (rule != null)
                global::SELNERIO.ZWave.Data.Rules.writeLog(message, rule, DBSettings.logSceneData);
        }
    }
}
