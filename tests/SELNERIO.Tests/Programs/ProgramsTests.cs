using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using SELNERIO.Common;
using Xunit;

namespace SELNERIO.Tests.Programs
{
    [Collection("DataFolder")]
    public class ProgramsTests
    {
        [Fact]
        public void firewallUpdateReachesTheFirewallAndReportsItsFailure()
        {
            string exe = Path.GetTempFileName();

            string output = runFirewallUpdate(exe, "1178");
            string uninstall = runFirewallUpdate(exe, "-uninstall");

            Assert.StartsWith("Auth success = ", output);
            Assert.DoesNotContain("True", output);
            // Removal creates the firewall manager by its CLSID, and Debian's Mono, which has no COM
            // (ole32), ends the process there, so the tool runs as its own process, as it is started.
            Assert.DoesNotContain("True", uninstall);
            Assert.Contains("Location invalid", runFirewallUpdate(exe + ".missing"));
        }

        private static string runFirewallUpdate(params string[] args)
        {
            var start = new ProcessStartInfo("mono", "firewallupdate.exe \"" + string.Join("\" \"", args) + "\"") { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                process.ErrorDataReceived += (sender, e) => { };
                process.BeginErrorReadLine();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void serviceUpdaterCopiesItsFolderIntoTheServiceFolder()
        {
            string root = TestData.newDataFolder();
            string package = Path.Combine(root, "package");
            string serviceFolder = Path.Combine(root, "service");
            Directory.CreateDirectory(package);
            foreach (string name in new[] { "SELNERIO.ZWave.ServiceUpdater.exe", "SELNERIO.Common.dll", "Newtonsoft.Json.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(package, name));
            File.WriteAllText(Path.Combine(package, "SELNERIO.ZWave.ServiceUpdater.exe.config"), string.Format(
                "<configuration><appSettings><add key=\"serviceDirectory\" value=\"{0}\"/><add key=\"dataDirectory\" value=\"{1}\"/></appSettings></configuration>", serviceFolder, root));

            var start = new ProcessStartInfo("mono", "SELNERIO.ZWave.ServiceUpdater.exe") { WorkingDirectory = package, UseShellExecute = false, RedirectStandardOutput = true };
            string output;
            using (Process process = Process.Start(start))
            {
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }

            var copied = Directory.GetFiles(serviceFolder).Select(Path.GetFileName).ToList();
            Assert.Contains("SELNERIO.ZWave.ServiceUpdater.exe", copied);
            Assert.Contains("SELNERIO.Common.dll", copied);
            Assert.Contains("Installing Service...", output);
            Assert.Contains("Error during update: ", output);
        }
    }
}
