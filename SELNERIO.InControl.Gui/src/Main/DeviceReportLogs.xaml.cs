using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using SELNERIO.Common;
using SELNERIO.InControl.Gui.HaProxy;

namespace SELNERIO.InControl.Gui.Main
{
    /// <summary>
    /// The levels the device reported between two dates (service getDeviceLevelLogs); it opens
    /// on the last seven days.
    /// </summary>
    public partial class DeviceReportLogs : Window
    {
        private readonly Guid deviceId;

        public DeviceReportLogs(Guid deviceId)
        {
            InitializeComponent();
            this.deviceId = deviceId;
            // The dialog opens on the last seven days.
            dpEnd.SelectedDate = DateTime.Today;
            dpStart.SelectedDate = DateTime.Today.AddDays(-7);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            loadLevels();
        }

        private void loadLevels()
        {
            // A cleared picker falls back to the same defaults. Both dates are midnights, so with
            // start and end on the same day the range spans 24 hours.
            DateTime start = dpStart.SelectedDate ?? DateTime.Today.AddDays(-7);
            // the end date counts as a whole day
            DateTime end = (dpEnd.SelectedDate ?? DateTime.Today).AddDays(1);
            lblStatus.Text = "Loading...";
            // Loaded off the UI thread. A failure is logged and shown in the status line.
            Task.Factory.StartNew(() =>
            {
                LevelLogDto[] levels = null;
                try
                {
                    levels = WebServiceProxy.getHaServiceProxy().getDeviceLevelLogs(deviceId, start, end);
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Error getting device level logs", ex);
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (levels == null)
                    {
                        lblStatus.Text = "The level report could not be loaded from the service.";
                        return;
                    }
                    // Sorted oldest first, unlike the communication log.
                    lvLevels.ItemsSource = levels.OrderBy(l => l.logDate).ToList();
                    lblStatus.Text = string.Format("{0} reports", levels.Length);
                }));
            });
        }

        private void btnShow_Click(object sender, RoutedEventArgs e)
        {
            loadLevels();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
