/*
 * Runs the Z-Wave controller either as a Windows service or, with a console switch, as an
 * interactive console program. Depending on the switches read in Main, it can instead install,
 * uninstall or stop the installed service. Both hosting paths build a ZWaveWCFHost on the port
 * stored in DBSettings, falling back to Settings.wcfPort. They then hook RulesChanged so the
 * shared RulesEngine reloads, start the host, and load IServicePlugin types from the plugins
 * folder. The host and rules engine are static fields shared by the static handlers and the
 * instance methods. The service object is handed to plugins as their access helper, and its
 * helpers reach devices, scenes and thermostats through the host's singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.IO;
using SELNERIO.ZWave.WCFService;
using System.Management;
using System.Diagnostics;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common.ServicePlugin;
using System.Reflection;
using System.Collections;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.ZWave.Service.Rules;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
using System.Configuration;
using System.Configuration.Install;
using SELNERIO.HA.DeviceController.Common.Device;
using System.Security.AccessControl;
using System.Runtime.InteropServices;
using SELNERIO.ZWave.Web;

namespace SELNERIO.ZWave.Service
{
    public class ZWaveService : ServiceBase, SELNERIO.HA.DeviceController.Common.ServicePlugin.ServicePluginAccessHelper
    {

        /// <summary>
        /// Static so that getWcfHost, the unhandled-exception handler and the RulesChanged handler
        /// can reach the host created by either hosting path; it stays null until startHost or
        /// startConsoleHost assigns it.
        /// </summary>
        private static ZWaveWCFHost wcfHost;
        private static RulesEngine rules;
        /// <summary>
        /// Set in both Main and the constructor; the unhandled-exception handler measures uptime
        /// from it.
        /// </summary>
        private static DateTime processStartTime;

        /// <summary>
        /// Plugins from the latest startServicePlugins call; null until that method has run.
        /// </summary>
        private List<IServicePlugin> plugins;
        public static SELNERIO.ZWave.WCFService.ZWaveWCFHost getWcfHost() { return wcfHost; }

        /// <summary>
        /// Flag values for the Win32 SetThreadExecutionState call; preventSleep combines them with
        /// a bitwise OR.
        /// </summary>
        [Flags]
        private enum ExecutionState : uint
        {
            EsAwaymodeRequired = 0x00000040,
            EsContinuous = 0x80000000,
            EsDisplayRequired = 0x00000002,
            EsSystemRequired = 0x00000001
        }
        /// <summary>
        /// Used only by preventSleep and allowSleep, both of which ignore the returned previous
        /// state.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern ExecutionState SetThreadExecutionState(ExecutionState esFlags);
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Runs on both the console and service paths. It moves the working directory to the
        /// executable's folder, so relative paths used later resolve there rather than wherever the
        /// process was started.
        /// </summary>
        public ZWaveService()
        {
            InitializeComponent();
            processStartTime = DateTime.Now;
            try
            {
                Logger.writeLog("Original Folder" + System.IO.Directory.GetCurrentDirectory());
                // Get the location of the startup exe.
                string startupPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                // Set the current directory. This should be used for all paths throughout the service.
                System.IO.Directory.SetCurrentDirectory(startupPath);
                Logger.writeLog("Changed to:" + startupPath);

            }
            catch { }
            try
            {
                // The per-user roaming configuration is opened only to log its path. If that file
                // cannot be parsed, the ConfigurationErrorsException handler below deletes it, so
                // the next open no longer meets that file.
                var exeConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoaming);
                Logger.writeLog("Config file location: " + exeConfig.FilePath);
            }
            catch (ConfigurationErrorsException ex)
            {
                Logger.writeLog("Config error exception", ex);
                // The file name comes from the exception, or else from an inner
                // ConfigurationErrorsException. When neither names one, filename stays empty,
                // File.Exists returns false and nothing is deleted.
                string filename = "";
                if (!string.IsNullOrEmpty(ex.Filename)) filename = ex.Filename;
                else
                {
                    ConfigurationErrorsException confEx = ex.InnerException as ConfigurationErrorsException;
                    if (confEx != null && !string.IsNullOrEmpty(confEx.Filename))
                    {
                        filename = confEx.Filename;
                    }
                }

                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Config file location error", ex);
            }
        }

        /// <summary>
        /// Registered in Main for exceptions that no code caught. It logs the message and stack,
        /// mails them, stops the WCF host and pauses two seconds.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = (Exception)e.ExceptionObject;
            SELNERIO.Common.Logger.writeLog(string.Format("Domain Error: {0}\r\n\r\nStack: {1}", ex.Message, ex.StackTrace));
            SELNERIO.ZWave.Web.Email.sendUserEmail("Domain Error", ex.Message + "<br/>" + ex.StackTrace, "crash-reports@mail.example", "InControl Crash", "noreply@mail.example");
            getWcfHost().stop();
            System.Threading.Thread.Sleep(2000);
            if (new TimeSpan(DateTime.Now.Ticks - processStartTime.Ticks).TotalMinutes >= 5)
            {
                new ProcessStartInfo("selnerio.zwave.service.exe", "/console");
            }
        }

        [MTAThread]
        static void Main(string[] args)
        {
            // Repeats the constructor's change of working directory, because logging and the
            // permission and firewall steps below run before any ZWaveService instance exists.
            processStartTime = DateTime.Now;
            try
            {
                Logger.writeLog("Original Folder" + System.IO.Directory.GetCurrentDirectory());
                // Get the location of the startup exe.
                string startupPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                // Set the current directory. This should be used for all paths throughout the service.
                System.IO.Directory.SetCurrentDirectory(startupPath);
                Logger.writeLog("Changed to:" + startupPath);

            }
            catch { }

            Logger.writeLog("Starting Service");
            AppDomain currentDomain = System.AppDomain.CurrentDomain;
            // Registered before any host is created, so a crash during startup is also logged and
            // mailed.
            currentDomain.UnhandledException += new System.UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            bool installService = false, uninstall = false, runInConsole = false, stop = false;

            try
            {
                // Grants the Everyone group full control over the application data folder and
                // everything under it; any failure, such as a missing folder, is ignored so
                // startup continues.
                giveDirectoryPermissionsToUser(Settings.ApplicationDataDirectory, "Everyone", FileSystemRights.FullControl);
            }
            catch { }

            try
            {
                setFirewallExceptions();
            }
            catch { }


            // Switches are matched case-insensitively, left to right. Unknown arguments such as
            // /demo match no case and remain in args for the console host. Every mode switch
            // clears stop, so /stop holds only when no mode switch follows it, and a console
            // switch still outranks it.
            foreach (string arg in args)
            {
                switch (arg.ToLower())
                {
                    case "-c":
                    case "/c":
                    case "/console":
                    case "-console":
                        runInConsole = true;
                        stop = false;
                        break;
                    case "-i":
                    case "/i":
                    case "-install":
                    case "/install":
                        installService = true;
                        runInConsole = false;
                        stop = false;
                        break;
                    case "-u":
                    case "/u":
                    case "-uninstall":
                    case "/uninstall":
                        uninstall = true;
                        runInConsole = false;
                        stop = false;
                        break;
                    case "/service":
                        /* silently ignore /service */
                        runInConsole = false;
                        stop = false;
                        break;
                    case "/stop":
                    case "-stop":
                        stop = true;
                        continue;
                }
            }

            // When several modes are set, the priority is console, stop, install, uninstall, then
            // service. For example, "/install /console" runs in the console and "/i /u" installs.
            // With no switches, or only /service, the process runs under the Service Control
            // Manager.
            if (runInConsole)
                startServiceInConsoleMode(args);
            else if (stop)
                stopExistingService();
            else if (installService)
                install(false, args);
            else if (uninstall)
                install(true, args);
            else
                startServiceInReleaseMode(args);
        }

        /// <summary>
        /// Launches firewallupdate.exe from the service's folder, hidden and without a shell,
        /// passing the service executable path and 1178 as arguments. It releases the process
        /// handle without waiting for the helper to finish, and any failure, such as a missing
        /// helper, is swallowed.
        /// </summary>
        private static void setFirewallExceptions()
        {
            try
            {
                string currentFilePath = Path.GetDirectoryName(System.Reflection.Assembly.GetCallingAssembly().Location);

                string serviceFilePath = Path.Combine(currentFilePath, "selnerio.zwave.service.exe");
                string firewallUpdateApp = Path.Combine(currentFilePath, "firewallupdate.exe");

                ProcessStartInfo psi = new ProcessStartInfo();
                // The quotes keep a path that contains spaces together as one argument.
                psi.Arguments = string.Format("\"{0}\" {1}", serviceFilePath, 1178);
                psi.CreateNoWindow = true;
                psi.FileName = firewallUpdateApp;
                psi.UseShellExecute = false;
                using (Process p = Process.Start(psi))
                {
                    p.Close();
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Used to stop the running service. This uses the ServiceName as defined in the bin configuration file.
        /// </summary>
        private static void stopExistingService()
        {
            // An unknown service name or a 30-second timeout while stopping throws, and the outer
            // catch then ends the method quietly. A service whose CanStop is false is not stopped,
            // but the path check below still runs.
            string serviceName = SELNERIO.Common.Settings.serviceName;
                try
                {
                    ServiceController cont = new ServiceController(serviceName);
                    if (cont.CanStop)
                    {

                        cont.Stop();
                        cont.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                    }

                    try
                    {
                        // The service's registered command line is looked up through WMI. When it
                        // contains "selnerio zwaveservice" in any case, that path is started with
                        // /uninstalld. A null path makes ToLower throw, and the inner catch
                        // absorbs that.
                        string path = getPathOfService(serviceName);
                        if (path.ToLower().Contains("selnerio zwaveservice"))
                        {
                            Process.Start(path, "/uninstalld");
                        }
                    }
                    catch { }
                }
                catch
                {
                }
        }

        /// <summary>
        /// Loops through all installed services to find the path of a specific service
        /// </summary>
        /// <param name="serviceName">the name of the service to find the path on. Should be anything. case insensitive</param>
        /// <returns>The path of the service</returns>
        public static string getPathOfService(string serviceName)
        {
            // Backslashes and single quotes are escaped for the WQL string literal, so a name such
            // as a'b is sent as a\'b; a null name is queried as an empty string.
            string escapedName = (serviceName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                new ManagementScope("root\\CIMV2"),
                new ObjectQuery(string.Format("SELECT * FROM Win32_Service WHERE Name = '{0}'", escapedName)));

            // Only the first match is used. PathName is the full registered command line, which
            // can carry quotes and arguments such as the /service switch added by
            // ZWaveServiceInstaller.
            foreach (ManagementBaseObject svc in searcher.Get())
            {
                return ((ManagementObject)svc).GetPropertyValue("PathName").ToString();
            }
            return null;
        }

        // adds full permissions to a directory for a specific user
        private static void giveDirectoryPermissionsToUser(string directory, string user, FileSystemRights fileSystemRights)
        {
            // Throws if the directory does not exist; the call in Main ignores that.
            DirectoryInfo dInf = new DirectoryInfo(directory);
            DirectorySecurity dSecurity = dInf.GetAccessControl();
            // A rule built with this constructor has no inheritance flags, so it covers only the
            // directory itself. That is why every subdirectory and file below gets its own rule in
            // the loops that follow.
            dSecurity.AddAccessRule(new FileSystemAccessRule(user,
                fileSystemRights,
                AccessControlType.Allow));
            dInf.SetAccessControl(dSecurity);
            // Subdirectories and files always receive FullControl, whatever rights were passed for
            // the top directory.
            foreach (DirectoryInfo subDir in dInf.GetDirectories("*", SearchOption.AllDirectories))
            {
                DirectorySecurity dSubSecurity = subDir.GetAccessControl();
                dSubSecurity.AddAccessRule(new FileSystemAccessRule(user,
                    FileSystemRights.FullControl,
                    AccessControlType.Allow));
                subDir.SetAccessControl(dSubSecurity);
            }
            foreach (FileInfo file in dInf.GetFiles("*", SearchOption.AllDirectories))
            {
                FileSecurity fSecurity = file.GetAccessControl();
                fSecurity.AddAccessRule(new FileSystemAccessRule(user,
                    FileSystemRights.FullControl,
                    AccessControlType.Allow));
                file.SetAccessControl(fSecurity);
            }
        }

        private static void startServiceInConsoleMode(string[] args)
        {
            // Console mode builds the service object directly rather than through ServiceBase.Run,
            // so the constructor's directory and configuration steps still run.
            ZWaveService service = new ZWaveService();
            service.startConsoleHost(args);
        }

        private void startConsoleHost(string[] args)
        {
            Console.Title = "ZWave Service";
            // /demo is matched case-insensitively anywhere in the arguments and is passed to the
            // host.
            bool demoMode = args.Select(s => s.ToLower()).Contains("/demo");
            int port = Settings.wcfPort;
            // The stored bind port overrides the configured default; if reading it throws,
            // Settings.wcfPort is kept.
            try { port = DBSettings.serverBindPort; }
            catch { }
            wcfHost = new ZWaveWCFHost(port, demoMode);
            // Subscribing before start lets rule changes raised by the running host trigger a
            // reload of the rules engine.
            wcfHost.zWaveServiceSingleton.RulesChanged += zWaveServiceSingleton_RulesChanged;
            wcfHost.start();
            startServicePlugins();
            rules = new RulesEngine();



            string input = "";
            // Reads commands until a line is exactly exit or stop. Command names are
            // case-sensitive, and only setport and shownode read the words after the command.
            while (input != "exit" && input != "stop")
            {
                input = Console.ReadLine();
                string[] parts = input.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                string command = parts[0];
                switch (command)
                {
                    case "disconnect":
                        Console.WriteLine("Restarting Z-wave controller...");
                        if (DeviceManager.getDeviceManager().restartZWave())
                        {
                            Console.WriteLine("Restarting Z-wave controller... Complete!");
                        }
                        else Console.WriteLine("Restarting Z-wave controller... Failed!");
                        break;
                    case "start":
                        Console.WriteLine("Cannot start. Exit the service and re-start it.");
                        break;
                    case "exit":
                    case "stop":
                        Console.WriteLine("Stopping polling...");
                        // Polling is stopped before the host. The loop then ends, and the host
                        // stop and plugin shutdown after the loop run as well.
                        wcfHost.stopPolling();
                        wcfHost.stop();
                        Console.WriteLine("...stopped");
                        break;
                    case "date":
                        try
                        {
                            Console.WriteLine("General (g) Date Format: " + DateTime.Now.ToString("g"));
                            Console.WriteLine("Long Time String: " + DateTime.Now.ToLongTimeString());
                            Console.WriteLine("Short Date String: " + DateTime.Now.ToShortDateString());
                            // Builds the current time from the culture's short date and long time
                            // strings and parses it back, showing whether that text round-trips
                            // under the current culture.
                            string dateToTest = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString();

                            DateTime parsedDate;
                            bool isvalid = DateTime.TryParse(dateToTest, out parsedDate);
                            Console.WriteLine("{0} isValid: {1}. Parsed: {2}", dateToTest, isvalid, parsedDate);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Error: " + ex.Message);
                        }
                        break;
                    case "setport":
                        int newPort;
                        // A missing or non-numeric port is ignored. The new port is only stored:
                        // this host keeps the port it was built with, since the port is read when
                        // a host starts.
                        if (parts.Length < 2 || !int.TryParse(parts[1], out newPort)) break;
                        DBSettings.serverBindPort = newPort;
                        break;
                    case "shownode":
                        int nodeId = 0;
                        if (parts.Length > 1 && int.TryParse(parts[1], out nodeId))
                        {
                            // The id is cast to byte, so values above 255 wrap; for example, 300
                            // becomes 44 before the device lookup.
                            HaDevice d = wcfHost.zWaveServiceSingleton.dm.getDevice((byte)nodeId);
                            if (d != null)
                            {
                                // Placeholder mapping: {2} is the name, {0} the device type, {1}
                                // the runtime class, {3} the level, and {4} the last level change
                                // in general date format.
                                Console.WriteLine("NodeID named {2} is of type {0} with class type of {1}. Current Level at {3}, last changed at {4:g}\r\n", d.deviceType , d.GetType(), d.deviceName, d.level, d.lastLevelUpdate);
                            }
                            else
                            {
                                Console.WriteLine("No node found");
                            }
                        }
                        break;
                    
                }
            }
            // Reached after exit or stop; the host is stopped again and every loaded plugin is
            // asked to stop.
            wcfHost.stop();
            stopServicePlugins();
        }

        protected override void OnStart(string[] args)
        {
            // startHost runs on a task, so OnStart returns without waiting for the host and
            // plugins. The continuation runs only if that task faults; it then logs the exception
            // and stops the service.
            System.Threading.Tasks.Task.Factory.StartNew(startHost).ContinueWith(t =>
            {
                Logger.writeLog("Service host failed to start", t.Exception);
                Stop();
            }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        private void startHost()
        {
            int port = Settings.wcfPort;
            try { port = DBSettings.serverBindPort; }
            catch { }

            // The rules engine is created before the host starts, so a RulesChanged raised by the
            // running host finds it in place.
            rules = new RulesEngine();

            wcfHost = new ZWaveWCFHost(port, false);
            wcfHost.zWaveServiceSingleton.RulesChanged += zWaveServiceSingleton_RulesChanged;
            wcfHost.start();

            startServicePlugins();
        }

        /// <summary>
        /// Static handler for the host's RulesChanged event; it reloads the one engine held in the
        /// static rules field.
        /// </summary>
        static void zWaveServiceSingleton_RulesChanged(object sender, EventArgs e)
        {
            Console.WriteLine("Reloading rules");
            rules.reloadRules();
        }

        protected override void OnStop()
        {
            // wcfHost can still be null here, because startHost runs on a separate task and may
            // not have reached that assignment or may have failed first.
            if (wcfHost != null) wcfHost.stop();
            stopServicePlugins();
        }

        public static void startServiceInReleaseMode(string[] args)
        {
            Logger.writeLog("Preparing service base");
            // ServiceBase.Run blocks until the service stops, so the log line after it is written
            // at shutdown.
            ServiceBase[] ServicesToRun = new ServiceBase[] { new ZWaveService() };
            Logger.writeLog("Running service base");
            ServiceBase.Run(ServicesToRun);
            Logger.writeLog("Service base running");
        }

        /// <summary>
        /// Runs every RunInstaller(true) installer in this assembly, which includes
        /// ZWaveServiceInstaller and ProjectInstaller, and passes the command-line arguments as
        /// installer options.
        /// </summary>
        private static void install(bool undo, string[] args)
        {
            try
            {
                Console.WriteLine(undo ? "uninstalling" : "installing");
                using (AssemblyInstaller inst = new AssemblyInstaller(typeof(ZWaveService).Assembly, args))
                {
                    // The same state dictionary flows through Install, Commit and Rollback;
                    // UseNewContext gives this run its own install context.
                    IDictionary state = new Hashtable();
                    inst.UseNewContext = true;
                    try
                    {
                        if (undo) inst.Uninstall(state);
                        else
                        {
                            inst.Install(state);
                            inst.Commit(state);
                        }
                    }
                    catch
                    {
                        // On a failure in either direction a rollback is attempted. Any error from
                        // the rollback is dropped, and the original exception is rethrown so its
                        // message reaches the error output below.
                        try
                        {
                            inst.Rollback(state);
                        }
                        catch { }
                        throw;
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Starts the plug ins for the service
        /// </summary>
        private void startServicePlugins()
        {
            try
            {
                // This service is registered as the plugins' access helper before any plugin is
                // created, so settings, devices and scenes are reachable from initialize onward.
                ServicePlugin.setServicePluginAccessHelper(this);

                wcfHost.zWaveServiceSingleton.dm.onDeviceLevelChange += new DeviceManager.haDeviceLevelChangedEventHandler(dm_onDeviceLevelChange);
                // A repeated call first stops the plugins already loaded, then replaces the list.
                if (plugins != null && plugins.Count > 0) stopServicePlugins();
                plugins = new List<IServicePlugin>();

                DirectoryInfo pluginDirectory = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "plugins"));
                // With no plugins folder no service plugins are loaded.
                foreach (FileInfo file in pluginDirectory.Exists ? pluginDirectory.EnumerateFiles("*.dll") : new FileInfo[0])
                {
                    try
                    {
                        Assembly assembly = Assembly.LoadFrom(file.FullName);
                        // Only exported types are examined. GetInterfaces includes interfaces
                        // inherited from base types, so a type whose base class implements
                        // IServicePlugin also qualifies.
                        foreach (var type in assembly.GetExportedTypes())
                        {
                            foreach (Type i in type.GetInterfaces())
                            {
                                if (i == typeof(IServicePlugin))
                                {
                                    // A type needs a public parameterless constructor; types
                                    // without one are skipped without a log entry.
                                    ConstructorInfo ci = type.GetConstructor(System.Type.EmptyTypes);
                                    if (ci != null && ci.IsPublic)
                                    {
                                        IServicePlugin pluginObject = ci.Invoke(null) as IServicePlugin;
                                        if (pluginObject != null)
                                        {
                                            Logger.writeLog("Loaded plugin " + file.FullName);
                                            plugins.Add(pluginObject);
                                            // Each plugin's initialize and startPlugin run on its
                                            // own task, in that order, so a slow plugin does not
                                            // hold up loading the rest; their errors are logged
                                            // with the file name.
                                            System.Threading.Tasks.Task.Factory.StartNew(() =>
                                            {
                                                try
                                                {
                                                    pluginObject.initialize();
                                                    pluginObject.startPlugin();

                                                }
                                                catch (Exception ex)
                                                {
                                                    Logger.writeLog("Error during initialization and startup of plugin " + file.FullName, ex);
                                                }
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A file that fails to load, or one whose constructor throws, is logged
                        // and scanning moves on to the next file; plugins already added from that
                        // file stay in the list.
                        Logger.writeLog("Error loading IServicePlugin " + file.FullName, ex);
                    }
                }

                // The plural s is added only for counts above one: 0 gives "0 service plugin
                // loaded." and 2 gives "2 service plugins loaded."
                Logger.writeLog(string.Format("{0} service plugin{1} loaded. ", plugins.Count, plugins.Count > 1 ? "s" : ""));

                // Reached only when no exception escapes to the outer catch during loading.
                preventSleep();

            }
            catch { }
        }

        /// <summary>
        /// Forwards each level change to loaded plugins that derive from ServicePlugin; other
        /// plugins receive nothing. Levels are truncated toward zero, so 49.9 becomes 49. A failure
        /// in one plugin is logged and the rest still get the call. A null plugin list, before any
        /// load, is absorbed by the outer catch.
        /// </summary>
        void dm_onDeviceLevelChange(Guid deviceId, ChangeStateType changeType, double oldLevel, double newLevel)
        {
            // notify plugins that the device is available. Note, this may happen when the service plugin
            // is started as well.
            try
            {
                foreach (IServicePlugin isp in plugins)
                {
                    SELNERIO.HA.DeviceController.Common.ServicePlugin.ServicePlugin plug = isp as SELNERIO.HA.DeviceController.Common.ServicePlugin.ServicePlugin;
                    if (plug != null)
                    {
                        try
                        {
                            plug.deviceChangedLevel(deviceId, changeType, (int)oldLevel, (int)newLevel);
                        }
                        catch (Exception ex)
                        {
                            Logger.writeLog("Plugin deviceChangedLevel failed " + isp.ToString(), ex);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// stops the defined plug ins for the service
        /// </summary>
        private void stopServicePlugins()
        {
            // Each plugin is asked to stop in turn; a failure is logged and the next plugin is
            // still stopped. The list itself is kept, and a null list is absorbed by the outer
            // catch.
            try
            {
                foreach (IServicePlugin isp in plugins)
                {
                    try
                    {
                        isp.stopPlugin();
                    }
                    catch (Exception ex)
                    {
                        Logger.writeLog("Unable to stop plugin " + isp.ToString(), ex);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Sets a parameter value on a setting 
        /// </summary>
        /// <param name="settingName">Name of the setting</param>
        /// <param name="settingValue">the value to be set</param>
        public void setSetting(string settingName, string settingValue)
        {
            DBSettings.setSetting(settingName, settingValue);
        }

        /// <summary>
        /// Gets a parameter value on a setting 
        /// </summary>
        /// <param name="settingName">Name of the setting</param>
        /// <returns>The value of the setting</returns>
        public string getSetting(string settingName)
        {
            return DBSettings.getSetting(settingName);
        }

        /// <summary>
        /// Writes a message to the log file. Implement IAccessHelper to use.
        /// </summary>
        /// <param name="message">The message to display</param>
        /// <param name="ex">The exception that was thrown</param>
        public void writeLog(string message, Exception ex)
        {
            Logger.writeLog(message, ex);
        }

        /// <summary>
        /// Writes a message to the log file. Implement IAccessHelper to use.
        /// </summary>
        /// <param name="message">The message to display</param>
        public void writeLog(string message)
        {
            Logger.writeLog(message);
        }

        /// <summary>
        /// Gets the device information that was used to send the last message. Implement IAccessHelper to use.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public SELNERIO.HA.DeviceController.Common.Device.HaDevice getDevice(Guid deviceId)
        {
            // These helpers go through the static host, so they work only after startHost or
            // startConsoleHost has assigned it.
            return getWcfHost().zWaveServiceSingleton.dm.getDevice(deviceId);
        }

        /// <summary>
        /// Gets the devices that are currently on the system. Implement IAccessHelper to use.
        /// </summary>
        /// <returns></returns>
        public List<SELNERIO.HA.DeviceController.Common.Device.HaDevice> getDevices()
        {
            return getWcfHost().zWaveServiceSingleton.dm.devices;
        }

        /// <summary>
        /// Gets the scenes that are currently defined in the service.
        /// </summary>
        /// <returns>a collection of scenes</returns>
        public List<SELNERIO.HA.DeviceController.Common.SceneDTO> getScenes()
        {
            // The stored DBSettings password is passed with the scene, thermostat and power calls
            // made on behalf of plugins.
            return getWcfHost().zWaveServiceSingleton.getScenes(DBSettings.password);
        }

        /// <summary>
        /// Sets the set point of a thermostat 
        /// </summary>
        /// <param name="deviceId">The device id </param>
        /// <param name="setPointName">The name of the setpoint: Heat or Cool</param>
        /// <param name="temp">The temperature to set of</param>
        public void setZWaveThermostatSetPoint(Guid deviceId, string setPointName, decimal temp)
        {
            getWcfHost().zWaveServiceSingleton.setThermoSetpoint(DBSettings.password, deviceId.ToString(), setPointName, temp);
        }

        /// <summary>
        /// Sets the system mode of a zwave thermostat using the service plugin
        /// </summary>
        /// <param name="deviceId">the device id of the thermostat</param>
        /// <param name="systemMode">The system mode to switch to</param>
        public void setZWaveThermostatSystemState(Guid deviceId, SELNERIO.HA.DeviceController.Common.ThermoSystemMode systemMode)
        {
            getWcfHost().zWaveServiceSingleton.setThermoSystemMode(DBSettings.password, deviceId.ToString(), systemMode);
        }

        /// <summary>
        /// Sets the fan mode of a zwave thermostat using the service plugin
        /// </summary>
        /// <param name="deviceId">the device id of the thermostat</param>
        /// <param name="fanMode">The fan mode to switch to</param>
        public void setZWaveThermostatFanMode(Guid deviceId, SELNERIO.HA.DeviceController.Common.ThermoFanMode fanMode)
        {
            getWcfHost().zWaveServiceSingleton.setThermoFanMode(DBSettings.password, deviceId.ToString(), fanMode);
        }

        /// <summary>
        /// Sets the light dimmer level of a specified dimmer device
        /// </summary>
        /// <param name="deviceId">id of the dimmer</param>
        /// <param name="level">the desired level</param>
        public void setLevel(Guid deviceId, byte level)
        {
            // Unlike the scene, thermostat and power helpers, setDeviceLevel is called without the
            // password.
            getWcfHost().zWaveServiceSingleton.setDeviceLevel(deviceId, level);
        }

        /// <summary>
        /// Sets the power status of a device
        /// </summary>
        /// <param name="deviceId">the device id of the device</param>
        /// <param name="powered">the power state to switch to</param>
        public void setPower(Guid deviceId, bool powered)
        {
            getWcfHost().zWaveServiceSingleton.setDevicePower(DBSettings.password, deviceId, powered);
        }

        /// <summary>
        /// Activates a particular scene of devices
        /// </summary>
        /// <param name="sceneId">the scene to activate</param>
        public void activateScene(Guid sceneId)
        {
            getWcfHost().zWaveServiceSingleton.activateSceneByGuid(DBSettings.password, sceneId, true);
        }



        /// <summary>
        /// EsContinuous together with EsSystemRequired keeps the system from sleeping until the
        /// execution state is set again; allowSleep passes EsContinuous alone to clear the
        /// requirement.
        /// </summary>
        public static void preventSleep()
        {
            SetThreadExecutionState(ExecutionState.EsContinuous | ExecutionState.EsSystemRequired);
        }

        public static void allowSleep()
        {
            SetThreadExecutionState(ExecutionState.EsContinuous);
        }


        #region Service And Form Methods
        /// <summary>
        /// ServiceName comes from the same setting that ZWaveServiceInstaller registers, so the
        /// installed service and the running instance share one name.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = SELNERIO.Common.Settings.serviceName;
        }
        #endregion


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }



}
