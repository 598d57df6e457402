/*
 * Lists the unread alerts when the window loads and lets the user mark them read, either all at
 * once or by selecting one to view its message.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELNERIO.Common;
using SELNERIO.ZWave.BusinessObjects;
using System.Threading;

namespace SELNERIO.InControl.Gui.Main
{
    /// <summary>
    /// Interaction logic for viewalerts.xaml
    /// </summary>
    public partial class ViewAlerts : Window
    {
        public ViewAlerts()
        {
            InitializeComponent();
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            // The list is filled only once; marking alerts read later does not remove them from
            // it.
            List<AlertDto> alerts = Alerts.getUnreadAlerts();
            lstAlerts.ItemsSource = alerts;

        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void lstAlerts_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        private void btnClearAlerts(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (Object o in lstAlerts.Items)
                {
                    AlertDto alert = o as AlertDto;
                    // Each alert is marked on its own background thread, so the click returns at
                    // once and the threads do not keep the process alive.
                    Thread markThread = new Thread(delegate()
                    {
                        SELNERIO.ZWave.BusinessObjects.Alerts.markRead(alert.alertId);
                    });
                    markThread.IsBackground = true;
                    markThread.Start();
                }

            }
            catch
            {
            }
        }

        private void lstAlerts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AlertDto selectedAlert = lstAlerts.SelectedItem as AlertDto;
            // Selecting an alert marks it read on the UI thread before its message is shown; the
            // null check covers a cleared selection.
            if (selectedAlert != null)
            {
                SELNERIO.ZWave.BusinessObjects.Alerts.markRead(selectedAlert.alertId);
                MessageBox.Show(selectedAlert.message, "Alert Details", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

    }
}
