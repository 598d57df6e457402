/*
 * Gives a WPF options window that reads and writes application settings by binding its own
 * properties as the DataContext. Most properties pass straight through to the static DBSettings
 * store, so each binding update is saved at once rather than on a save button. Some setters
 * validate input, confirm with the user, or raise change notifications for related radio-style
 * properties. Button handlers install or uninstall a service, test SMTP and cloud credentials, and
 * manage registered push devices. Push-device calls go through the service proxy with this window
 * as the callback target, whose completion methods refresh the list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SELNERIO.ZWave.BusinessObjects;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using SELNERIO.Common;
using SELNERIO.InControl.Gui.HaProxy;
using SELNERIO.HA.DeviceController.Common;
using System.Net.Mail;
using SELNERIO.InControl.Gui.Scenes;
using System.ComponentModel;

namespace SELNERIO.InControl.Gui
{
    /// <summary>
    /// Interaction logic for Options.xaml
    /// </summary>
    public partial class Options : System.Windows.Window, INotifyPropertyChanged, WebServiceProxy.IPushDeviceCallback
    {
        /// <summary>
        /// Raised only by the temperature and stick-type setters so that related radio buttons and
        /// checkboxes re-read their values; the other properties never raise it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the event into a local first is not done here, so the null check and the
        /// invocation read the field separately.
        /// </summary>
        private void onPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Rebuilt on every read by enumerating the machine's network interfaces, so the list
        /// reflects interfaces at the moment the binding asks. Only Ethernet and Wi-Fi adapters
        /// that are up contribute, and only their IPv4 addresses; a machine with none of these
        /// yields an empty list.
        /// </summary>
        public List<string> localIps
        {
            get
            {
                List<string> ret = new List<string>();

                foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (n.NetworkInterfaceType == NetworkInterfaceType.Ethernet || n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                    {
                        if (n.OperationalStatus == OperationalStatus.Up)
                        {
                            foreach (UnicastIPAddressInformation ip in n.GetIPProperties().UnicastAddresses)
                            {
                                if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                                {
                                    ret.Add(ip.Address.ToString());
                                }
                            }
                        }
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Stored as the generic ServerBindAddress string setting, normally one of the addresses
        /// offered by localIps.
        /// </summary>
        public string selectedLocalIp
        {
            get { return DBSettings.getSetting(SettingType.ServerBindAddress); }
            set { DBSettings.setSetting(SettingType.ServerBindAddress, value); }
        }

        public bool passwordRequired
        {
            get { return DBSettings.requiresPassword; }
            // The flag is saved before the warning is shown, so the setting takes effect whatever
            // the user does with the dialog; the warning appears each time it is set to true.
            set
            {
                DBSettings.requiresPassword = value;

                if (value)
                {
                    MessageBox.Show("Please note that version 2 mobile apps for Android and iPhone will not function properly when Requires Password is checked.", "Version 2 Mobile Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        public string serverPassword
        {
            get { return DBSettings.password; }
            set { DBSettings.password = value; }
        }

        public int directConnectPort
        {
            get { return DBSettings.directConnectPort; }
            set { DBSettings.directConnectPort = value; }
        }

        public int serverPort
        {
            get { return DBSettings.serverBindPort; }
            set { DBSettings.serverBindPort = value; }
        }

        public int resendDelay
        {
            get { return DBSettings.resendDelay; }
            set { DBSettings.resendDelay = value; }
        }

        public int resendAttempts
        {
            get { return DBSettings.resendAttempts; }
            set { DBSettings.resendAttempts = value; }
        }

        public bool resendOnFailure
        {
            get { return DBSettings.resendOnFailure; }
            set { DBSettings.resendOnFailure = value; }
        }

        public bool enableBigButtons
        {
            get { return DBSettings.bigButtons; }
            set { DBSettings.bigButtons = value; }
        }

        public bool recoveryMode
        {
            get { return DBSettings.recoveryMode; }
            // Turning the mode on asks for confirmation; answering No rewrites value to false so
            // false is stored and the proxy is not called. Turning it off calls the proxy with no
            // prompt. In both paths the local setting is written last, after any proxy call.
            set
            {
                if (value)
                {
                    if (System.Windows.MessageBox.Show("Are you sure you wish to enter recovery mode?", "Recovery Mode", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        WebServiceProxy.getHaServiceProxy().setRecoveryMode(value);
                    }
                    else
                    {
                        value = false;
                    }
                }
                else
                {
                    WebServiceProxy.getHaServiceProxy().setRecoveryMode(false);
                }
                DBSettings.recoveryMode = value;
            }
        }

        public bool isCelsius
        {
            get { return DBSettings.temperaturePreference == TemperaturePreferance.Celsius; }
            // Radio-style: the incoming value is ignored and Celsius is always selected; both
            // temperature properties are raised so the Fahrenheit button clears.
            set
            {
                DBSettings.temperaturePreference = TemperaturePreferance.Celsius;
                onPropertyChanged("isFahrenheit");
                onPropertyChanged("isCelsius");
            }
        }

        public bool isFahrenheit
        {
            get { return DBSettings.temperaturePreference == TemperaturePreferance.Fahrenheit; }
            // Mirror of isCelsius, always selecting Fahrenheit and raising both properties.
            set
            {
                DBSettings.temperaturePreference = TemperaturePreferance.Fahrenheit;
                onPropertyChanged("isFahrenheit");
                onPropertyChanged("isCelsius");
            }
        }

        public bool usePridevexController
        {
            get { return DBSettings.usePridevexZWave; }
            set { DBSettings.usePridevexZWave = value; }
        }

        /// <summary>
        /// Binds the UI to the DBSettings member getShouldDisableAfterFailedPolls, which is used
        /// here as a read/write setting.
        /// </summary>
        public bool disableAfterFailedPolls
        {
            get { return DBSettings.getShouldDisableAfterFailedPolls; }
            set { DBSettings.getShouldDisableAfterFailedPolls = value; }
        }
        
        public double latitude
        {
            get { return DBSettings.latitude; }
            set { DBSettings.latitude = value; }
        }

        public double longitude
        {
            get { return DBSettings.longitude; }
            set { DBSettings.longitude = value; }
        }

        public int updateFrequency
        {
            get { return DBSettings.guiUpdateFrequency; }
            set { DBSettings.guiUpdateFrequency = value;}
        }

        public bool runAsService
        {
            get { return DBSettings.runAsService; }
            set { DBSettings.runAsService = value; }
        }

        public string smtpServer
        {
            get { return DBSettings.smtpServer; }
            set { DBSettings.smtpServer = value; }
        }

        public int smtpPort
        {
            get { return DBSettings.smtpPort; }
            set   { DBSettings.smtpPort = value; }
        }   
    
        public string smtpUser
        {
            get { return DBSettings.smtpUserName; }
            set  {  DBSettings.smtpUserName = value;  }    
        }    
   
        public string smtpPassword
        {
            get { return DBSettings.smtpPassword; }
            set { DBSettings.smtpPassword = value; }
        }
          
        public bool smptUseSsl
        {
            get { return DBSettings.smtpUseSsl; }
            set { DBSettings.smtpUseSsl = value; }
        }

        public string fromAddress
        {
            get { return DBSettings.smtpFromAddress; }
            set { DBSettings.smtpFromAddress = value; }
        }

        public string toAddress
        {
            get { return DBSettings.smtpToAddress; }
            set { DBSettings.smtpToAddress = value; }
        }

        public int comPort
        {
            get { return DBSettings.openZWaveComPort; }
            set { DBSettings.openZWaveComPort = value; }
        }

        public string securityKey
        {
            get
            {
                return DBSettings.getZwKey();
            }
            // Two independent checks run, so one input can produce two error dialogs, and the key
            // is stored only if both pass.
            set
            {
                bool keyValid = true;
                // Spaces are in the allowed set so a key can be typed in space-separated groups.
                string chars = "01234567890ABCDEF ";

                // Each character is upper-cased before the lookup, so lower-case letters pass the
                // check; the loop stops at the first bad character.
                foreach (char c in value)
                {
                    if (!chars.Contains(c.ToString().ToUpper()))
                    {
                        keyValid = false;
                        MessageBox.Show("Characters must be numerical 0-9 and/or letters A-F", "Invalid key", MessageBoxButton.OK, MessageBoxImage.Error);
                        break;
                    }
                }

                // Length is counted after removing spaces. For example, sixteen two-character
                // groups separated by fifteen spaces are 47 characters long but count as 32 and
                // pass; an empty string counts as 0 and is rejected.
                if (value.Replace(" ", "").Length != 32)
                {
                    keyValid = false;
                    MessageBox.Show("Key should be 32 characters in length. Your key is at " + value.Replace(" ", "").Length + " characters.", "Invalid key", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                // The value is stored as typed, spaces included; stripping happens only for the
                // length test.
                if (keyValid)
                    DBSettings.setZwKey(value);
            }
        }

        /// <summary>
        /// Radio-style setter. The incoming value is ignored and this stick type is always
        /// selected. All three stick properties are raised so the other radio buttons clear.
        /// Choosing this type also forces usePridevexZWave on and raises usePridevexController so that
        /// checkbox follows.
        /// </summary>
        public bool isZWaveCom
        {
            // Selected when the stored stick type is Serial.
            get { return DBSettings.usbStickType == UsbStickType.Serial; }
            set
            {
                DBSettings.usbStickType = UsbStickType.Serial;
                DBSettings.usePridevexZWave = true;
                onPropertyChanged("isZWaveCom");
                onPropertyChanged("isZWaveThinkStick");
                onPropertyChanged("isZWaveGateway");
                onPropertyChanged("usePridevexController");
            }
        }

        /// <summary>
        /// Same radio pattern, but this stick type forces usePridevexZWave off.
        /// </summary>
        public bool isZWaveThinkStick
        {
            // Selected when the stored stick type is ControlThink.
            get { return DBSettings.usbStickType == UsbStickType.ControlThink; }
            set
            {
                DBSettings.usbStickType = UsbStickType.ControlThink;
                DBSettings.usePridevexZWave = false;
                onPropertyChanged("isZWaveCom");
                onPropertyChanged("isZWaveThinkStick");
                onPropertyChanged("isZWaveGateway");
                onPropertyChanged("usePridevexController");
            }
        }

        /// <summary>
        /// Unlike the other two stick types, this one leaves usePridevexZWave unchanged, so
        /// usePridevexController is not raised.
        /// </summary>
        public bool isZWaveGateway
        {
            // Selected when the stored stick type is OpenZwaveHttpGateway.
            get { return DBSettings.usbStickType == UsbStickType.OpenZwaveHttpGateway; }
            set
            {
                DBSettings.usbStickType = UsbStickType.OpenZwaveHttpGateway;
                onPropertyChanged("isZWaveCom");
                onPropertyChanged("isZWaveThinkStick");
                onPropertyChanged("isZWaveGateway");
            }
        }

        public int zwaveGatewayPort
        {
            get { return DBSettings.zwaveGatewayPort; }
            set
            {
                DBSettings.zwaveGatewayPort = value;
            }
        }

        public string zwaveGatewayIp
        {
            get { return DBSettings.zwaveGatewayIp; }
            // Only text that IPAddress.TryParse accepts is stored; anything else, such as a host
            // name, is dropped without a message and the getter keeps returning the previous
            // address.
            set
            {
                IPAddress ipAddr;
                if (IPAddress.TryParse(value, out ipAddr))
                {
                    DBSettings.zwaveGatewayIp = value;
                }
            }
        }

        public string cloudUserName
        {
            get { return DBSettings.cloudUserName; }
            set { DBSettings.cloudUserName = value; }
        }

        public string cloudPassword
        {
            get { return DBSettings.cloudPassword; }
            set { DBSettings.cloudPassword = value; }
        }

        public bool logSceneData
        {
            get { return DBSettings.logSceneData; }
            set { DBSettings.logSceneData = value; }
        }

        /// <summary>
        /// Filled by deviceListComplete when the service answers; it is null until the first answer
        /// arrives.
        /// </summary>
        public List<RegisteredPushDeviceDto> registeredPushDevices { get; set; }

        public Options()
        {
            InitializeComponent();
            // Makes every property of this class the binding source for the XAML, which is how the
            // pass-through properties above get read and written.
            this.DataContext = this;
            // PasswordBox.Password is not bindable in WPF, so both passwords are copied in by
            // hand; any exception while reading them is swallowed and the boxes stay empty.
            try
            {
                txtCloudPassword.Password = DBSettings.cloudPassword;
                txtSmtpPassword.Password = DBSettings.smtpPassword;
            }
            catch
            { }
            // The push-device list is requested on Loaded, once the window and its list control
            // exist, instead of in the constructor.
            this.Loaded += new RoutedEventHandler(Options_Loaded);
        }

        void Options_Loaded(object sender, RoutedEventArgs e)
        {
            refreshRegisteredDevices();
        }

        /// <summary>
        /// The SMTP password box is not bound, so its text is saved here before the window closes.
        /// The service is installed or uninstalled according to the stored runAsService flag, and a
        /// modal status window is shown before this window closes.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DBSettings.smtpPassword = txtSmtpPassword.Password;
            if (DBSettings.runAsService)
            {
                //Install as service
                ZWaveServiceHelper.stopServiceConsole();
                ZWaveServiceHelper.installService();

                new ServiceStatus() { Owner = this, WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner }.ShowDialog();
            }
            else
            {
                ZWaveServiceHelper.unInstallService();

                new ServiceStatus() { Owner = this, WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner }.ShowDialog();
            }
            this.Close();
        }

        /// <summary>
        /// Opens a web page for looking up coordinates; if the shell cannot start it, the address
        /// is shown to the user instead.
        /// </summary>
        private void TextBlock_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://itouchmap.com/latlong.html");
            }
            catch
            {
                MessageBox.Show("Please visit http://itouchmap.com/latlong.html in your browser!");
            }
        }

        /// <summary>
        /// The typed password is saved before authenticating, so it stays stored even when the
        /// login is rejected or the server cannot be reached.
        /// </summary>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            DBSettings.cloudPassword = txtCloudPassword.Password;
            try
            {
                // A false result means the credentials were refused, while an exception means the
                // server could not be reached; the two cases get different messages and only the
                // exception is logged.
                if (!PhoneHome.authenticateCloudLogin(DBSettings.cloudUserName, DBSettings.cloudPassword))
                {
                    MessageBox.Show("Your username or password is incorrect. ", "Invalid Cloud Account", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show("Your copy of InControl has been linked to the cloud server.", "Login Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }

            }
            catch (Exception ex)
            {
                Logger.writeLog("Error with cloud authenticate.", ex);
                MessageBox.Show("We were unable to communicate with the server. Please verify that your firewall is not blocking the communication and try again. We have logged the details to logfile.txt.", "Invalid Cloud Account", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// After the registration dialog closes, the stored user name and password are read back
        /// into this window so any account created there shows up.
        /// </summary>
        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            new Main.CloudRegister() { WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = this }.ShowDialog();
            cloudUserName = DBSettings.cloudUserName;
            txtCloudPassword.Password = DBSettings.cloudPassword;
        }

        /// <summary>
        /// The send runs on a background thread so the UI does not freeze while the SMTP server
        /// responds. The background flag lets the application exit without waiting for it.
        /// </summary>
        private void btnTestEmail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saved first because the thread reads the password from DBSettings, not from the
                // box.
                DBSettings.smtpPassword = txtSmtpPassword.Password;
                new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                    {
                        try
                        {
                            // All SMTP values are read inside the thread at send time, so they
                            // reflect what was saved when the button was pressed.
                            SmtpClient smtp = new SmtpClient()
                            {
                                Credentials = new NetworkCredential(DBSettings.smtpUserName, DBSettings.smtpPassword)
                            };

                            smtp.EnableSsl = DBSettings.smtpUseSsl;
                            smtp.Port = DBSettings.smtpPort;
                            smtp.Host = DBSettings.smtpServer;

                            MailMessage email = new MailMessage();
                            email.To.Add(toAddress);
                            // The from address is used as both the address and its display name.
                            email.From = new MailAddress(DBSettings.smtpFromAddress, DBSettings.smtpFromAddress, System.Text.Encoding.UTF8);
                            email.Subject = "Test email from InControl";
                            email.SubjectEncoding = System.Text.Encoding.UTF8;
                            email.Body = "This is a test email from InControl. If you got it, your email settings are correct!";
                            email.BodyEncoding = System.Text.Encoding.UTF8;
                            email.IsBodyHtml = true;
                            smtp.Send(email);

                            // Success is reported through the dispatcher so the dialog is created
                            // on the UI thread.
                            this.Dispatcher.BeginInvoke(new System.Action(() =>
                                {
                                    MessageBox.Show("Your email has been sent. Please verify that your email was received correctly.", "Test successful", MessageBoxButton.OK, MessageBoxImage.Information);
                                }));
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("There was a problem sending the test email.\r\n\r\n" + ex.Message, "Unsuccessful Test", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    })) { IsBackground = true }.Start();
                // Shown right after the thread starts, so the result dialog can appear before or
                // after the user dismisses this one.
                MessageBox.Show("Please wait, sending your test email. You'll receive another message with the results of the test.", "Email Test", MessageBoxButton.OK, MessageBoxImage.Information);

            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// A new device is saved only if the dialog returns true. Passing this window as the
        /// callback leads to pushDeviceOperationComplete, which reloads the list.
        /// </summary>
        private void btnAddPushDevice_Click(object sender, RoutedEventArgs e)
        {
            EditPushId epid = new EditPushId();
            epid.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            epid.Owner = this;
            if (epid.ShowDialog() == true)
            {
                WebServiceProxy.getHaServiceProxy().savePushId(epid.pushId, epid.deviceName, this);
            }
        }

        /// <summary>
        /// Double-clicking a row opens the same editor prefilled with that device's id and name;
        /// nothing happens when no device is selected.
        /// </summary>
        private void lstPushDevices_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            RegisteredPushDeviceDto registeredPushDevice = lstPushDevices.SelectedItem as RegisteredPushDeviceDto;
            if (registeredPushDevice != null)
            {
                EditPushId epid = new EditPushId();
                epid.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                epid.pushId = registeredPushDevice.pushId;
                epid.deviceName = registeredPushDevice.deviceName;
                epid.Owner = this;
                if (epid.ShowDialog() == true)
                {
                    WebServiceProxy.getHaServiceProxy().savePushId(epid.pushId, epid.deviceName, this);
                }
            }
        }

        /// <summary>
        /// Each selected device is removed with its own service call, and each completion triggers
        /// its own refresh; removing three devices requests the list three times.
        /// </summary>
        private void btnRemovePushDevice_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Are you sure you wish to remove the selected devices?", "Remove Registered Device", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                foreach (object selectedItem in lstPushDevices.SelectedItems)
                {
                    RegisteredPushDeviceDto registeredPushDevice = selectedItem as RegisteredPushDeviceDto;
                    if (registeredPushDevice != null)
                    {
                        WebServiceProxy.getHaServiceProxy().removeRegisteredPushDevice(registeredPushDevice.pushDeviceId, this);
                    }
                }
            }
        }

        /// <summary>
        /// Only starts the request; the result arrives later through deviceListComplete.
        /// </summary>
        private void refreshRegisteredDevices()
        {
            WebServiceProxy.getHaServiceProxy().getRegisteredPushDevices(this);
        }

        /// <summary>
        /// Marshalled to the UI thread before touching the list control. ItemsSource is cleared
        /// before being reassigned because a plain List raises no change notifications, and
        /// reassigning the same reference would not rebuild the rows.
        /// </summary>
        public void deviceListComplete(List<RegisteredPushDeviceDto> devices)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                registeredPushDevices = devices;
                lstPushDevices.ItemsSource = null;
                lstPushDevices.ItemsSource = registeredPushDevices;
            }));
        }

        /// <summary>
        /// The list is reloaded whether the operation succeeded or not, so the window shows
        /// whatever the service now holds.
        /// </summary>
        public void pushDeviceOperationComplete(bool success)
        {
            refreshRegisteredDevices();
        }
    }
}
