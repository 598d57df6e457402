using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using SELNERIO.Common;
using SELNERIO.InControl.Gui.HaProxy;

namespace SELNERIO.InControl.Gui.Main
{
    /// <summary>
    /// The device's communication log (service getDeviceLogs), newest first.
    /// </summary>
    public partial class DeviceLogs : Window
    {
        private readonly Guid deviceId;

        public DeviceLogs(Guid deviceId)
        {
            InitializeComponent();
            this.deviceId = deviceId;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            loadLogs();
        }

        private void loadLogs()
        {
            lblStatus.Text = "Loading...";
            // Loaded off the UI thread, with the result posted back through the dispatcher.
            // Overlapping refreshes each post their own result, so the one that finishes last is
            // shown.
            Task.Factory.StartNew(() =>
            {
                DeviceLogDto[] logs = null;
                try
                {
                    logs = WebServiceProxy.getHaServiceProxy().getDeviceLogs(deviceId);
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Error getting device logs", ex);
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Null only when the call failed or the service sent nothing. An empty array
                    // shows "0 entries".
                    if (logs == null)
                    {
                        lblStatus.Text = "The logs could not be loaded from the service.";
                        return;
                    }
                    // The list is a sorted copy of the array, so the count below still matches it.
                    lvLogs.ItemsSource = logs.OrderByDescending(l => l.logDate).ToList();
                    lblStatus.Text = string.Format("{0} entries", logs.Length);
                }));
            });
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            loadLogs();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
