/*
 * Walks the user through choosing home-automation controllers and testing them, using the selected
 * tab index as the wizard step. The public properties read and write the static DBSettings
 * directly, so choices made here change the shared settings at once. The z-wave test runs on a
 * background thread and can go through three stages: it looks up the stick's COM port by device
 * caption, offers a driver install that restarts the search, then sweeps the current settings, a
 * ControlThink stick and COM1 to COM20, probing each through the service proxy. The Clipsal test
 * makes a single proxy call, and closing the window restarts the z-wave service.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SELNERIO.Common;
using System.Threading;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.InControl.Gui.HaProxy;
using SELNERIO.ZWave.BusinessObjects;
using System.IO.Ports;
using Pridevex.Framework;
using System.Net;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Linq;
using System.Windows.Shapes;
using ComboBox = System.Windows.Controls.ComboBox;
using MessageBox = System.Windows.MessageBox;
using System.Threading.Tasks;
using TextBox = System.Windows.Controls.TextBox;

namespace SELNERIO.InControl.Gui
{
    /// <summary>
    /// Interaction logic for ControllerSetupGuide.xaml
    /// </summary>
    public partial class ControllerSetupGuide : Window
    {
        /// <summary>
        /// Each of these properties forwards straight to the static DBSettings, and nothing else in
        /// this class stores their values.
        /// </summary>
        public bool useZWaveController
        {
            get { return DBSettings.useZWaveController; }
            set { DBSettings.useZWaveController = value; }
        }

        public bool useClipsalController
        {
            get { return DBSettings.useClipsalController; }
            set { DBSettings.useClipsalController = value; }
        }

        public bool useSonosController
        {
            get { return DBSettings.useSonosController; }
            set { DBSettings.useSonosController = value; }
        }

        public string clipsalIp
        {
            get
            {
                return DBSettings.clipsalHostAddress.ToString();
            }
            set
            {
                IPAddress ip;
                // Text that does not parse as an IP address shows a warning and leaves the stored
                // address unchanged.
                if (IPAddress.TryParse(value, out ip))
                {
                    DBSettings.clipsalHostAddress = ip;
                }
                else
                {
                    MessageBox.Show("Invalid IP Address.", "Invalid IP", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        public int clipsalControlPort
        {
            get { return DBSettings.clipsalControlPort; }
            set { DBSettings.clipsalControlPort = value; }
        }

        public int clipsalEventPort
        {
            get { return DBSettings.clipsalEventPort; }
            set { DBSettings.clipsalEventPort=value; }
        }

        public int clipsalStatusPort
        {
            get { return DBSettings.clipsalStatusPort; }
            set { DBSettings.clipsalStatusPort = value; }
        }

        public string clipsalProjectAddress
        {
            get { return DBSettings.clipsalProjectAddress; }
            set { DBSettings.clipsalProjectAddress = value; }
        }
        
        

        public ControllerSetupGuide()
        {
            InitializeComponent();
            // Binding against the window itself lets data bindings reach the DBSettings-backed
            // properties above.
            this.DataContext = this;
        }
        /// <summary>
        /// Tab 0 is the welcome page, and tab 1 is where controllers are chosen.
        /// </summary>
        private void btnWelcomeContinue_Click(object sender, RoutedEventArgs e)
        {
            tab.SelectedIndex = 1;
        }

        /// <summary>
        /// Sends the user to the first tab that applies: tab 2 for z-wave, tab 3 for Clipsal, tab 4
        /// for finished. Z-wave has priority, and choosing only Sonos goes straight to tab 4.
        /// </summary>
        private void btnControlContinue_Click(object sender, RoutedEventArgs e)
        {
            if (useClipsalController || useZWaveController || useSonosController)
            {
                if (useZWaveController)
                {
                    tab.SelectedIndex = 2;//move to zwave
                }
                else if (useClipsalController)
                {
                    tab.SelectedIndex = 3;//move to clipsal if no zwave
                }
                else
                {
                    tab.SelectedIndex = 4;//move to finished
                }
            }
            else
            {
                MessageBox.Show("At least one controller must be selected to be able to continue.", "Select Controller", MessageBoxButton.OK, MessageBoxImage.Information);
            }        
        }

        private void btnZWaveConnect_Click(object sender, RoutedEventArgs e)
        {
            // Traced through the sweep below: count 1 retests the current settings, count 2 tries
            // ControlThink, and counts 3 to 22 try COM1 to COM20.
            int testCount = 22; //COM1 - 20 ports, plus uzb = 22 tests

            lblZWaveControllerTestStatus.Text = "Please wait, searching for USB controller...";
            pbZWaveControllerTest.Visibility = Visibility.Visible;
            // The button stays disabled until the background search ends, and every exit path of
            // the search re-enables it.
            btnZWaveConnect.IsEnabled = false;

            int comPort = 1;
            // A numeric COM port typed by the user becomes the starting serial setting, and sweep
            // step 1 tests it. If the text does not parse, the stored settings are left alone.
            if (int.TryParse(txtComPort.Text, out comPort))
            {
                DBSettings.usbStickType = UsbStickType.Serial;
                DBSettings.openZWaveComPort = comPort;
            }

            int selectedStickType;
            // If no item is selected, or its Tag is not an integer, TryParse leaves 0, which picks
            // the UZB caption.
            int.TryParse(cboUsbStickType.SelectedItem != null ? ((ComboBoxItem)cboUsbStickType.SelectedItem).Tag.ToString() : "", out selectedStickType);

            string portName = "";
            // Values other than 0 to 3 leave portName empty, which skips caption detection and
            // goes straight to the sweep.
            switch (selectedStickType)
            {
                case 0:
                case 2:
                    portName = "UZB";
                    break;
                case 1:
                    portName = "Silicon Labs";
                    break;
                case 3:
                    portName = "HUBZ Z-Wave Com Port";
                    break;
            }

            // Runs on the thread started at the end of this method, so every control change is
            // queued through a Dispatcher.
            Action act = () =>
            {
                Logger.writeLog("ControllerGuide: Starting USB controller search");

                // Captured before any probing, so the failure path can put back the port that was
                // configured when the search began.
                int oldPort = DBSettings.openZWaveComPort;
                bool gotOne = false;

                if (portName != "")
                {
                    Logger.writeLog("ControllerGuide: Looking for ");
                    // Matches by caption substring, not by COM number. A result of 0 means no
                    // matching serial device was found.
                    int detectedPort = detectComOfType(portName);
                    if (detectedPort > 0)
                    {
                        Logger.writeLog("ControllerGuide: detected port");
                        DBSettings.usbStickType = UsbStickType.Serial;
                        DBSettings.openZWaveComPort = detectedPort;
                        DBSettings.usePridevexZWave = true;

                        ControllerTestResult detectedResult = doZWaveControllerTest();
                        // A failure whose message contains "denied" is also accepted as found, so
                        // the detected port stays configured.
                        if (detectedResult.result || (detectedResult.message != null && detectedResult.message.ToLower().Contains("denied")))
                        {
                            showZWaveControllerStatusMessage("Congratulations! Your z-wave controller has been found and configured.");
                            this.lblZWaveControllerTestStatus.Dispatcher.BeginInvoke(
                                new Action(() =>
                                {
                                    this.btnZWaveConnect.IsEnabled = true;
                                    this.btnZwaveNext.IsEnabled = true;
                                    pbZWaveControllerTest.Visibility = Visibility.Hidden;
                                }));
                            // If the detected port fails its test, gotOne stays false and the
                            // sweep runs. Its first step retests that same detected port.
                            gotOne = true;
                        }
                    }
                    else
                    {
                        Logger.writeLog("ControllerGuide: No port found");
                        // The prompt runs on the UI thread. Only a Yes starts installDrivers, on a
                        // task.
                        this.Dispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                if (MessageBox.Show("Your USB stick could not be detected. Would you like InControl to attempt to install drivers for it?", "Install Drivers", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    Task.Factory.StartNew(() =>
                                    {
                                        Logger.writeLog("ControllerGuide: installing driver ");
                                        if (installDrivers(selectedStickType))
                                        {
                                            Logger.writeLog("ControllerGuide: restartDetection");
                                            // A true result restarts the whole search with the
                                            // original sender and event args. installDrivers
                                            // returns false for UZB sticks and schedules its own
                                            // restart after re-insertion.
                                            this.Dispatcher.BeginInvoke(new Action(() => btnZWaveConnect_Click(sender, e)));
                                        }
                                        else
                                        {
                                            Logger.writeLog("ControllerGuide: no restartDetection");
                                        }
                                    });
                                }
                            }));
                        this.Dispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                lblZWaveControllerTestStatus.Text = "Please wait, searching for USB controller...";
                                pbZWaveControllerTest.Visibility = Visibility.Hidden;
                                btnZWaveConnect.IsEnabled = true;
                            }));
                        // Ends the thread here, so the COM sweep never runs when caption detection
                        // finds nothing.
                        return;
                    }
                }

                if (!gotOne)
                {
                    // Stops at the first probe that succeeds, so settings from later steps never
                    // overwrite a working configuration.
                    for (int count = 1; count <= testCount; count++)
                    {
                        ControllerTestResult controllerTestResult = new ControllerTestResult();
                        controllerTestResult.result = false;

                        // Step 1 changes nothing and tests whatever settings are current.
                        if (count != 1)
                        {
                            if (count == 2)
                            {
                                showZWaveControllerStatusMessage(String.Format("Looking for a ControlThink USB stick..."));
                                DBSettings.usbStickType = UsbStickType.ControlThink;
                                DBSettings.usePridevexZWave = false;
                            }
                            else
                            {
                                // For example, count 3 gives COM1 and count 22 gives COM20.
                                int newPort = (count - 2);
                                showZWaveControllerStatusMessage(String.Format("Looking for a USB stick on COM port {0}...", newPort));
                                DBSettings.usbStickType = UsbStickType.Serial;
                                DBSettings.openZWaveComPort = newPort;
                            }
                        }
                        // Each probe blocks this background thread until the service call returns
                        // or throws.
                        controllerTestResult = doZWaveControllerTest();
                        if (controllerTestResult.result)
                        {
                            showZWaveControllerStatusMessage("Congratulations! Your z-wave controller has been found and configured.");
                            this.lblZWaveControllerTestStatus.Dispatcher.BeginInvoke(
                                new Action(() =>
                                {
                                    this.btnZWaveConnect.IsEnabled = true;
                                    this.btnZwaveNext.IsEnabled = true;
                                    pbZWaveControllerTest.Visibility = Visibility.Hidden;
                                }));
                            gotOne = true;
                            break;
                        }
                    }
                }
                if(!gotOne)
                {
                    showZWaveControllerStatusMessage("Unfortunately, your z-wave controller could not be found. Please make sure it's NOT being used by another application and try again.");
                    // Restores the port that was configured before the search, because the sweep
                    // overwrote openZWaveComPort on every attempt. usbStickType and usePridevexZWave
                    // are left at whatever the last probe set.
                    DBSettings.openZWaveComPort = oldPort;

                    // Next stays disabled after a failed search, so the wizard cannot move past
                    // the z-wave tab until a probe succeeds.
                    this.lblZWaveControllerTestStatus.Dispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                this.btnZwaveNext.IsEnabled = false;
                                this.btnZWaveConnect.IsEnabled = true;
                                pbZWaveControllerTest.Visibility = Visibility.Hidden;
                            }));
                }
            };

            // A plain foreground thread keeps the window responsive during the slow sweep.
            Thread th = new Thread(new ThreadStart(act));
            th.Start();
        }

        /// <summary>
        /// Installs drivers for the chosen stick type. A true result tells the caller to restart
        /// detection immediately. False means either no restart, or a restart this method has
        /// already scheduled.
        /// </summary>
        private bool installDrivers(int selectedStickType)
        {
            // This is called from a task, so status updates are queued to the UI thread.
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    lblZWaveControllerTestStatus.Text = "Please wait, installing USB drivers...";
                    pbZWaveControllerTest.Visibility = Visibility.Visible;
                }));

            // Set before any install, because both the UZB and HUBZ paths rely on the Pridevex
            // driver stack.
            DBSettings.usePridevexZWave = true;

            // Driver files are looked up in a drivers folder next to the running assembly.
            string appFolder = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            switch (selectedStickType)
            {
                case 0:
                case 2:
                    string infPath = System.IO.Path.Combine(appFolder, "drivers", "uzb", "uzb.inf");
                    Logger.writeLog("ControllerGuide: path: " + infPath);
                    // The result is only logged. Whether or not the install succeeds, this case
                    // returns false.
                    bool installed = DriverInstaller.setupDrivers(infPath);
                    Logger.writeLog("ControllerGuide: setupDrivers: " + installed.ToString());
                    if (installed)
                    {
                        this.Dispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                MessageBox.Show("Please remove your USB stick and re-insert it again, then press OK to attempt to connect to it.", "Remove USB Stick", MessageBoxButton.OK, MessageBoxImage.Information);
                                lblZWaveControllerTestStatus.Text = "Finalizing USB driver install...";
                                pbZWaveControllerTest.Visibility = Visibility.Visible;

                                // After the user confirms re-insertion, it polls once per second
                                // for up to 15 extra tries, about 15 seconds, for a port whose
                                // caption contains "uzb". The case-insensitive match makes this
                                // the same as "UZB".
                                Task.Factory.StartNew(() =>
                                {
                                    int port = detectComOfType("uzb");
                                    int tries = 0;
                                    while (port == 0 && tries < 15)
                                    {
                                        Thread.Sleep(1000);
                                        tries++;
                                        port = detectComOfType("uzb");
                                    }

                                    // Detection restarts even if polling never found a port. The
                                    // null event args are fine because the handler does not read
                                    // them.
                                    this.Dispatcher.BeginInvoke(new Action(() => btnZWaveConnect_Click(this, null)));
                                });
                            }));
                    }
                    return false;

                case 3:
                    string installerPath = System.IO.Path.Combine(appFolder, "drivers", "hubz",
                        Environment.Is64BitOperatingSystem ? "HUBZ_VCP_Installer_x64.exe" : "HUBZ_VCP_Installer_x86.exe");
                    try
                    {
                        // Runs the 64-bit or 32-bit installer to match the operating system.
                        Process installer = Process.Start(installerPath);
                        DriverInstaller.activateProcess(installer);
                        // Brings the installer to the front again every 30 seconds until it exits.
                        while (!installer.WaitForExit(30000))
                        {
                            DriverInstaller.activateProcess(installer);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.writeLog("Error installing HubZ drivers", ex);
                    }
                    // Returns true even if starting the installer threw, so the caller restarts
                    // detection either way.
                    return true;

                // Stick type 1 has no installer here, but true still makes the caller restart
                // detection.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Safe to call from the background search, because the label update is queued to the UI
        /// thread.
        /// </summary>
        private void showZWaveControllerStatusMessage(string message)
        {
            lblZWaveControllerTestStatus.Dispatcher.BeginInvoke(
            new Action(() =>
            {
                this.lblZWaveControllerTestStatus.Text = message;
            }));
        }

        /// <summary>
        /// Asks the service to test the z-wave controller using the settings currently in
        /// DBSettings. After the first exception it runs ZWaveServiceHelper.checkService and tries
        /// once more.
        /// </summary>
        private ControllerTestResult doZWaveControllerTest()
        {
            ControllerTestResult ret = new ControllerTestResult() { result = false };
            try
            {
                ret = SELNERIO.InControl.Gui.HaProxy.WebServiceProxy.getHaServiceProxy().testController(DeviceProviderTypes.ZWave);
            }
            catch (Exception)
            {
                ZWaveServiceHelper.checkService();
                try
                {
                    ret = SELNERIO.InControl.Gui.HaProxy.WebServiceProxy.getHaServiceProxy().testController(DeviceProviderTypes.ZWave);
                }
                catch
                {
                    // After a second failure the initial object is returned, with result false and
                    // no message.
                    ret.result = false;
                }
            }

            return ret;
        }

        /// <summary>
        /// Skips the Clipsal tab when Clipsal was not chosen.
        /// </summary>
        private void btnZwaveNext_Click(object sender, RoutedEventArgs e)
        {
            if (useClipsalController)
            {
                tab.SelectedIndex = 3;
            }
            else
            {
                tab.SelectedIndex = 4;
            }
        }

        /// <summary>
        /// Returns the number of the first serial device whose caption contains comName, ignoring
        /// case, or 0 when none matches.
        /// </summary>
        public static int detectComOfType(string comName)
        {
            List<Win32PnPEntityClass> devices = ComputerSystemHardwareHelper.GetWin32PnPEntityClassSerialPortDevices();
            if (devices != null && devices.Count > 0)
            {
                foreach (Win32PnPEntityClass device in devices)
                {
                    if (device.Caption.ToLower().Contains(comName.ToLower()))
                    {
                        int port = 0;
                        // A DeviceID of COM4 becomes 4. A matching device whose ID does not parse
                        // is skipped, and the search moves on to the next one.
                        if (int.TryParse(device.DeviceID.Replace("COM", ""), out port))
                        {
                            return port;
                        }
                    }
                }
            }
            return 0;
        }
    
        /// <summary>
        /// Tests the C-Gate connection on a background thread, with the connect button disabled
        /// while it runs.
        /// </summary>
        private void btnClipsalConnect_Click(object sender, RoutedEventArgs e)
        {
            btnClipsalConnect.IsEnabled = false;
            lblClipsalControllerTestStatus.Visibility = Visibility.Visible;
            lblClipsalControllerTestStatus.Text = "Testing connection to C-Gate...";
            pbClipsalControllerTest.Visibility = Visibility.Visible;

            Action act = () =>
            {
                try
                {
                    ControllerTestResult ret = new ControllerTestResult() { result = false };
                    // Unlike the z-wave test, there is no retry. The settings bound above are used
                    // as they stand.
                    ret = SELNERIO.InControl.Gui.HaProxy.WebServiceProxy.getHaServiceProxy().testController(DeviceProviderTypes.Clipsal);
                    if (ret.result)
                    {
                        lblClipsalControllerTestStatus.Dispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                lblClipsalControllerTestStatus.Text = "Connection successful!";
                                btnClipsalNext.IsEnabled = true;
                                pbClipsalControllerTest.Visibility = Visibility.Hidden;
                            }));
                    }
                    else
                    {
                        lblClipsalControllerTestStatus.Dispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                lblClipsalControllerTestStatus.Text = "Unable to connect to C-Gate. Please check your settings and try again.";
                                pbClipsalControllerTest.Visibility = Visibility.Hidden;
                                btnClipsalConnect.IsEnabled = true;
                            }));
                    }
                }
                catch (Exception)
                {
                    ZWaveServiceHelper.checkService();
                    // Invoke, not BeginInvoke, so the thread waits until the user dismisses the
                    // message box.
                    this.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show("There was a problem testing your controller. Please close this wizard and verify that the InControl service is running. \r\n\r\n", "Test Failed");
                        }));
                }
            };

            Thread th = new Thread(new ThreadStart(act));
            th.Start();
        }

        /// <summary>
        /// Clipsal is the last controller tab, so Next always goes to the finished tab.
        /// </summary>
        private void btnClipsalNext_Click(object sender, RoutedEventArgs e)
        {
            tab.SelectedIndex = 4;
        }

        /// <summary>
        /// Restarts the z-wave service by stopping and starting it, then closes the window.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            ZWaveServiceHelper.stopZWaveService(null, true);
            ZWaveServiceHelper.startZWaveService();
            this.Close();
        }


    }

    
}
