using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using SELNERIO.Common;
using SELNERIO.InControl.Gui.HaProxy;
using SELNERIO.ZWave.BusinessObjects;

namespace SELNERIO.InControl.Gui
{
    /// <summary>
    /// Starts and stops the Z-Wave service for the GUI. When the service is installed with the
    /// service manager it is controlled there; otherwise the GUI runs SELNERIO.ZWave.Service.exe
    /// /console as its own child process and ends it on stopServiceConsole. Where there is no
    /// service manager (Mono on Linux) the service always counts as not installed.
    /// </summary>
    public static class ZWaveServiceHelper
    {
        private const string serviceExe = "SELNERIO.ZWave.Service.exe";
        private static Process consoleProcess;

        /// <summary>
        /// Starts the service unless it already answers.
        /// </summary>
        public static void checkService()
        {
            if (!WebServiceProxy.testService())
            {
                startZWaveService();
            }
        }

        public static void startZWaveService()
        {
            if (Settings.serviceFound)
            {
                using (var service = new ServiceController(Settings.serviceName))
                {
                    if (service.Status != ServiceControllerStatus.Running)
                    {
                        service.Start();
                        service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(1));
                    }
                }
                return;
            }
            startServiceConsole();
        }

        public static void stopZWaveService()
        {
            stopZWaveService(null, false);
        }

        /// <summary>
        /// Stops the installed service or the console child; with waitForStop the call returns
        /// once the web service no longer answers (at most a minute). statusMessage, when given,
        /// is logged.
        /// </summary>
        public static void stopZWaveService(string statusMessage, bool waitForStop)
        {
            if (statusMessage != null)
                Logger.writeLog(statusMessage);
            if (Settings.serviceFound)
            {
                using (var service = new ServiceController(Settings.serviceName))
                {
                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        service.Stop();
                        if (waitForStop)
                            service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(1));
                    }
                }
            }
            stopServiceConsole();
            if (waitForStop)
            {
                for (int i = 0; i < 60 && WebServiceProxy.testService(); i++)
                    Thread.Sleep(1000);
            }
        }

        public static void stopServiceConsole()
        {
            lock (typeof(ZWaveServiceHelper))
            {
                if (consoleProcess != null)
                {
                    try
                    {
                        if (!consoleProcess.HasExited)
                        {
                            consoleProcess.Kill();
                            consoleProcess.WaitForExit(10000);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.writeLog("Unable to stop the service console", ex);
                    }
                    consoleProcess = null;
                }
            }
        }

        public static void installService()
        {
            runServiceExe("/install");
        }

        public static void unInstallService()
        {
            runServiceExe("/uninstall");
        }

        private static void startServiceConsole()
        {
            lock (typeof(ZWaveServiceHelper))
            {
                if (consoleProcess != null && !consoleProcess.HasExited)
                    return;
                var info = serviceStartInfo("/console");
                info.RedirectStandardInput = true;
                consoleProcess = Process.Start(info);
            }
        }

        private static void runServiceExe(string argument)
        {
            using (var process = Process.Start(serviceStartInfo(argument)))
            {
                process.WaitForExit();
            }
        }

        /// <summary>
        /// The service exe is looked for in the service folder, then beside the GUI. Under Mono it
        /// is run through mono.
        /// </summary>
        private static ProcessStartInfo serviceStartInfo(string argument)
        {
            string exe = new[] { Settings.applicationServiceDirectory, AppDomain.CurrentDomain.BaseDirectory }
                .Select(d => Path.Combine(d, serviceExe)).FirstOrDefault(File.Exists) ?? Path.Combine(Settings.applicationServiceDirectory, serviceExe);
            var info = Type.GetType("Mono.Runtime") != null
                ? new ProcessStartInfo("mono", "\"" + exe + "\" " + argument)
                : new ProcessStartInfo(exe, argument);
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.WorkingDirectory = Path.GetDirectoryName(exe);
            return info;
        }
    }
}
