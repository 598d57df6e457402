using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.CSharp;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common.ServicePlugin;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.ZWave.Service;
using Xunit;

namespace SELNERIO.Tests.Service
{
    /// <summary>
    /// This class belongs to the DataFolder collection with the other tests that point the
    /// program's data folder somewhere.
    /// </summary>
    [Collection("DataFolder")]
    public class ServiceConsoleTests
    {
        private static int freePort()
        {
            return TestData.freePort();
        }

        /// <summary>
        /// Compiles a service plugin into plugins/ beside the service; starting it writes the file
        /// named.
        /// </summary>
        private static string compilePlugin(string startedFile)
        {
            // The service domain copies this domain's setup, so the service looks for plugins/ in
            // this same base directory.
            string plugins = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins");
            Directory.CreateDirectory(plugins);
            var parameters = new CompilerParameters() { OutputAssembly = Path.Combine(plugins, "TestServicePlugin.dll") };
            parameters.ReferencedAssemblies.Add(typeof(IServicePlugin).Assembly.Location);
            // The path goes into a verbatim string literal in the plugin source, so it must hold
            // no double quote.
            var results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
                "public class TestServicePlugin : SELNERIO.HA.DeviceController.Common.ServicePlugin.IServicePlugin { public void initialize() { } public void stopPlugin() { } " +
                "public void startPlugin() { System.IO.File.WriteAllText(@\"" + startedFile + "\", \"started\"); } }");
            // A compile error fails the test here rather than later as a started file that never
            // appears.
            Assert.False(results.Errors.HasErrors);
            return parameters.OutputAssembly;
        }

        [Fact]
        public void consoleModeStartsTheWebHostAndPluginsAndStopsOnExit()
        {
            string folder = TestData.newDataFolder();
            // Entity Framework is loaded here before another domain runs the service: under Mono
            // its first load in this domain fails after that.
            DBHealth.checkHealth();
            int port = freePort();
            string started = Path.Combine(folder, "plugin-started.txt");
            // The plugin must be in plugins/ before the service starts, or the service will not
            // load it.
            string plugin = compilePlugin(started);
            try
            {
                // The service runs in a domain of its own, so its singletons and static settings
                // are not this test's.
                string output = ServiceDomain.create<ConsoleRunner>().run(folder, port);

                Assert.Contains(string.Format("WCF Service Host has been started at http://localhost:{0}/zwave", port), output);
                // Commands prints this line when the console first reads a command, so it shows
                // the web host answered while the service ran.
                Assert.Contains("serverVersion: {\"_Build\":0,\"_Major\":1", output);
                Assert.Contains("Short Date String: ", output);
                Assert.Contains("...stopped", output);
                // Waits up to about 30 s for the plugin to write its file.
                Assert.True(ServiceDomain.waitFor(() => File.Exists(started)));
            }
            finally
            {
                // Removed even on failure, since the service of later tests would load any plugin
                // left in plugins/.
                File.Delete(plugin);
            }
        }
    }

    /// <summary>
    /// Starts the service through Main with /console, calls its web API once it reads its first
    /// command, then types date and exit.
    /// </summary>
    public class ConsoleRunner : ServiceDomain
    {
        /// <summary>
        /// Feeds "date" and then "exit" to the console loop, one per ReadLine.
        /// </summary>
        private class Commands : StringReader
        {
            private readonly int port;
            private bool called;

            public Commands(int port)
                : base("date\nexit\n")
            {
                this.port = port;
            }

            public override string ReadLine()
            {
                // Only the first read calls the web API. The console reads only after start-up, so
                // the host is listening by then.
                if (!called)
                    Console.WriteLine("serverVersion: " + new WebClient().DownloadString(string.Format("http://localhost:{0}/zwave/serverVersion", port)));
                called = true;
                return base.ReadLine();
            }
        }

        public string run(string folder, int port)
        {
            // Static settings belong to the domain, so they are set here in the service's domain,
            // not in the test's.
            Settings.ApplicationDataDirectory = folder;
            DBHealth.checkHealth();
            DBSettings.serverBindPort = port;
            // Console.In is replaced for the whole domain, so Main reads these commands.
            Console.SetIn(new Commands(port));
            // Returns everything Main printed in console mode.
            return TestData.runMain(typeof(ZWaveService), "/console");
        }
    }
}
