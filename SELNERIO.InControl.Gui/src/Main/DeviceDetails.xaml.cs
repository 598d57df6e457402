using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.InControl.Gui.HaProxy;

namespace SELNERIO.InControl.Gui.Main
{
    /// <summary>
    /// The Devices tab's detail pane for the selected device: the proxy's own fields by binding,
    /// and the service's getDeviceDetails (last communication, polling, queued commands) fetched
    /// each time another device is selected.
    /// </summary>
    public partial class DeviceDetails : UserControl
    {
        public DeviceDetails()
        {
            InitializeComponent();
        }

        private HaProxyDevice device
        {
            get { return DataContext as HaProxyDevice; }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            HaProxyDevice selected = device;
            // Hidden keeps the pane's layout space when no device is selected, unlike Collapsed.
            spDetails.Visibility = selected == null ? Visibility.Hidden : Visibility.Visible;
            // The labels are cleared first, so the previous device's values never show beside the
            // new one while loading.
            lblLastCommunication.Text = "";
            lblPolling.Text = "";
            lblQueued.Text = "";
            if (selected == null)
                return;

            // Copied before the task starts, so the reply can be checked against the device that
            // was selected when it was requested.
            Guid deviceId = selected.deviceId;
            // Fetched off the UI thread. A failure is logged and leaves the labels blank.
            Task.Factory.StartNew(() =>
            {
                HaDeviceDetails details = null;
                try
                {
                    details = WebServiceProxy.getHaServiceProxy().getDeviceDetails(deviceId);
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Error getting device details", ex);
                }
                // The labels can only be set on the UI thread.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // a later selection wins over a late answer
                    if (details != null && device != null && device.deviceId == deviceId)
                        showDetails(details);
                }));
            });
        }

        private void showDetails(HaDeviceDetails details)
        {
            // default(DateTime) stands for no communication yet. "g" is the short date and time in
            // the current culture.
            lblLastCommunication.Text = "Last communication: " + (details.lastCommunication == default(DateTime) ? "never" : details.lastCommunication.ToString("g"))
                                        + (details.isSleeping ? " (sleeping)" : "");
            lblPolling.Text = details.pollDevice ? string.Format("Polled every {0} seconds", details.pollTimeSeconds) : "Not polled";
            lblQueued.Text = string.Format("Queued commands: {0}", details.queuedCommandCount);
        }

        /// <summary>
        /// Modal and centred on the window holding this control, with no taskbar entry of its own.
        /// </summary>
        private void showDialog(Window window)
        {
            window.Owner = Window.GetWindow(this);
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowInTaskbar = false;
            window.ShowDialog();
        }

        private void btnProperties_Click(object sender, RoutedEventArgs e)
        {
            // With no device selected, the buttons do nothing.
            if (device != null)
                showDialog(new DeviceProperties(device.deviceId));
        }

        private void btnLogs_Click(object sender, RoutedEventArgs e)
        {
            if (device != null)
                showDialog(new DeviceLogs(device.deviceId));
        }

        private void btnLevelReport_Click(object sender, RoutedEventArgs e)
        {
            if (device != null)
                showDialog(new DeviceReportLogs(device.deviceId));
        }
    }
}
