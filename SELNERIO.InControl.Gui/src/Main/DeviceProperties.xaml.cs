using System;
using System.Threading.Tasks;
using System.Windows;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.InControl.Gui.HaProxy;

namespace SELNERIO.InControl.Gui.Main
{
    /// <summary>
    /// Edits one device's settings. It shows the proxy device's name and type and the service's
    /// getDeviceDetails; OK sends only what was changed (renameDevice, setDeviceType,
    /// setDevicePollingEnabled, setDevicePollTime, setDeviceReporting, setMobileHidden).
    /// </summary>
    public partial class DeviceProperties : Window
    {
        private readonly Guid deviceId;
        private HaProxyDevice device;
        private HaDeviceDetails details;

        public DeviceProperties(Guid deviceId)
        {
            InitializeComponent();
            this.deviceId = deviceId;
            cboType.ItemsSource = Enum.GetValues(typeof(DeviceType));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WebServiceProxy proxy = WebServiceProxy.getHaServiceProxy();
            // Fetched synchronously. When it is null, the name and type stay empty and OK is never
            // enabled.
            device = proxy.getDevice(deviceId);
            if (device != null)
            {
                Title = device.deviceName + " Properties";
                txtName.Text = device.deviceName;
                cboType.SelectedItem = device.deviceType;
            }
            Task.Factory.StartNew(() =>
            {
                HaDeviceDetails d = null;
                try
                {
                    d = proxy.getDeviceDetails(deviceId);
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Error getting device details", ex);
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Stored even when it is null.
                    details = d;
                    if (d == null)
                    {
                        lblStatus.Text = "The device's settings could not be loaded from the service.";
                        return;
                    }
                    txtPollSeconds.Text = d.pollTimeSeconds.ToString();
                    chkPoll.IsChecked = d.pollDevice;
                    chkReporting.IsChecked = d.enableReporting;
                    chkMobileHidden.IsChecked = d.mobileHidden;
                    // OK becomes enabled only once both device and details are loaded, because
                    // btnOk_Click compares against both.
                    btnOk.IsEnabled = device != null;
                }));
            });
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            int pollSeconds;
            // Checked before any call is made. Zero is accepted; a negative number or non-number
            // is not.
            if (!int.TryParse(txtPollSeconds.Text, out pollSeconds) || pollSeconds < 0)
            {
                MessageBox.Show("Enter the poll time as a whole number of seconds.", "Poll Time", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            try
            {
                // Each change is a separate call. If one throws, the earlier ones have already
                // been applied and the window stays open.
                WebServiceProxy proxy = WebServiceProxy.getHaServiceProxy();
                string name = txtName.Text.Trim();
                // An empty or all-space name is never sent.
                if (name.Length > 0 && name != device.deviceName)
                    proxy.renameDevice(deviceId, name);
                if (cboType.SelectedItem != null && (DeviceType)cboType.SelectedItem != device.deviceType)
                    proxy.setDeviceType(deviceId, (DeviceType)cboType.SelectedItem);
                // This reads as (IsChecked == true) != pollDevice, so an indeterminate box counts
                // as unchecked.
                if (chkPoll.IsChecked == true != details.pollDevice)
                    proxy.setDevicePollingEnabled(deviceId, chkPoll.IsChecked == true);
                if (pollSeconds != details.pollTimeSeconds)
                    proxy.setDevicePollTime(deviceId, pollSeconds);
                if (chkReporting.IsChecked == true != details.enableReporting)
                    proxy.setDeviceReporting(deviceId, chkReporting.IsChecked == true);
                if (chkMobileHidden.IsChecked == true != details.mobileHidden)
                    proxy.setMobileHidden(deviceId, chkMobileHidden.IsChecked == true);
                // Setting DialogResult closes the dialog and returns true to ShowDialog.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error saving device properties", ex);
                lblStatus.Text = "The service could not save the settings: " + ex.Message;
            }
        }
    }
}
