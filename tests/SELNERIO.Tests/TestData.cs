using System;
using System.IO;
using SELNERIO.Common;

// The tests share singletons, static settings and the simulated networks: one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SELNERIO.Tests
{
    /// <summary>
    /// Points the program's data folder at a fresh temporary folder.
    /// </summary>
    public static class TestData
    {
        public static string newDataFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "selnerio-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Settings.ApplicationDataDirectory = folder;
            return folder;
        }

        /// <summary>
        /// Waits until done holds, for about the seconds given. The steps are counted, since this
        /// machine's clock may jump.
        /// </summary>
        public static bool waitFor(Func<bool> done, int seconds)
        {
            for (int i = 0; i < seconds * 10 && !done(); i++)
                System.Threading.Thread.Sleep(100);
            return done();
        }

        /// <summary>
        /// The number of a free port on this machine.
        /// </summary>
        public static int freePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A domain of its own for a hosted service, loading the assemblies from the test folder
        /// itself (not shadow copies), so that the service finds plugins/ and scripts/ beside them.
        /// </summary>
        public static AppDomain newDomain(string name)
        {
            // Under Mono, Entity Framework's first model load in this domain fails once another
            // domain has run the service, so the model is loaded here first.
            SELNERIO.ZWave.Data.Context.getContext().Dispose();
            AppDomainSetup setup = AppDomain.CurrentDomain.SetupInformation;
            setup.ShadowCopyFiles = "false";
            return AppDomain.CreateDomain(name, null, setup);
        }

        /// <summary>
        /// Runs a program's Main and returns what it printed.
        /// </summary>
        public static string runMain(Type program, params string[] args)
        {
            var output = new StringWriter();
            var original = Console.Out;
            Console.SetOut(output);
            try
            {
                var main = program.GetMethod("Main", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                main.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(original);
            }
            return output.ToString();
        }
    }
}
