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
            // GetTempFileName creates the file, so this path exists, while exe + ".missing" does
            // not.
            string exe = Path.GetTempFileName();
            Type program = Type.GetType("FirewallUpdate.Program, firewallupdate");

            string output = TestData.runMain(program, exe, "1178");
            string uninstall = TestData.runMain(program, exe, "-uninstall");

            Assert.StartsWith("Auth success = ", output);
            // Neither success flag may read True here.
            Assert.DoesNotContain("True", output);
            Assert.StartsWith("Rule Remove success = ", uninstall);
            Assert.Contains("Location invalid", TestData.runMain(program, exe + ".missing"));
        }

        [Fact]
        public void serviceUpdaterCopiesItsFolderIntoTheServiceFolder()
        {
            string root = TestData.newDataFolder();
            string package = Path.Combine(root, "package");
            string serviceFolder = Path.Combine(root, "service");
            Directory.CreateDirectory(package);
            // The updater runs from a folder that holds it and the two libraries beside it.
            foreach (string name in new[] { "SELNERIO.ZWave.ServiceUpdater.exe", "SELNERIO.Common.dll", "Newtonsoft.Json.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(package, name));
            File.WriteAllText(Path.Combine(package, "SELNERIO.ZWave.ServiceUpdater.exe.config"), string.Format(
                "<configuration><appSettings><add key=\"serviceDirectory\" value=\"{0}\"/><add key=\"dataDirectory\" value=\"{1}\"/></appSettings></configuration>", serviceFolder, root));

            var start = new ProcessStartInfo("mono", "SELNERIO.ZWave.ServiceUpdater.exe") { WorkingDirectory = package, UseShellExecute = false, RedirectStandardOutput = true };
            string output;
            using (Process process = Process.Start(start))
            {
                // Output is read to the end before WaitForExit, so a full pipe cannot block the
                // child forever.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }

            var copied = Directory.GetFiles(serviceFolder).Select(Path.GetFileName).ToList();
            Assert.Contains("SELNERIO.ZWave.ServiceUpdater.exe", copied);
            Assert.Contains("SELNERIO.Common.dll", copied);
            Assert.Contains("Installing Service...", output);
            // Files are copied before the step that fails, so both the copies and the error are
            // expected.
            Assert.Contains("Error during update: ", output);
        }
    }
}
