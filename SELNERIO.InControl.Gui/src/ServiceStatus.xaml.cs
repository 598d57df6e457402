/*
 * On load, the window runs a startup check on a background thread. It first asks the service
 * helper to check the service, then polls the web service test until the test succeeds or a
 * 15-second watchdog thread clears the loop flag. Label and window changes go through the
 * Dispatcher because the worker is not the UI thread. On success the window closes with
 * DialogResult true. On failure the user can retry, which starts a new worker, or close the
 * window.
 */
using System;
using System.Windows;
using SELNERIO.Common;
using SELNERIO.InControl.Gui.HaProxy;

namespace SELNERIO.InControl.Gui
{
    /// <summary>
    ///     Interaction logic for ServiceStatus.xaml
    /// </summary>
    public partial class ServiceStatus : Window
    {
        public ServiceStatus()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            doServiceTest();
        }

        private void doServiceTest()
        {
            Dispatcher.BeginInvoke(new Action(() => { lblStatus.Content = "Starting InControl server..."; }));

            var worker = new System.Threading.Thread(delegate()
            {
                try
                {
                    // A failure here is only logged, so the connection check still runs.
                    ZWaveServiceHelper.checkService();
                }
                catch (Exception e)
                {
                    Logger.writeLog("Error during checkService()", e);
                }

                Dispatcher.BeginInvoke(new Action(() => { lblStatus.Content = "Verifying Connection..."; }));

                // need to watchdog the test here because it will sometimes block forever
                var result = false;
                var check = true;
                // After 15000 ms the watchdog sets check to false, which ends the polling loop
                // whether or not the test succeeded.
                var watchdog = new System.Threading.Thread(delegate() {
			                System.Threading.Thread.Sleep(15000);
			                check = false;});

                watchdog.Start();
                // Calls testService back to back until one call returns true or the watchdog
                // clears check.
                while (check)
                {
                    if (WebServiceProxy.testService())
                    {
                        result = true;
                        check = false;
                    }
                }

                if (result)
                {
                    PhoneHome.log("ServiceStatus: Server responding!");
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // DialogResult true tells the caller that showed this as a dialog that the
                        // server answered.
                        DialogResult = true;
                        Close();
                    }));
                    return;
                }
                PhoneHome.log("ServiceStatus: Server not responding");
                if (MessageBox.Show(
                    "Unable to connect to InControl server. Would you like to try again?",
                    "Server Timeout", MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Yes starts a fresh worker thread and a fresh watchdog, and this worker then
                    // ends.
                    doServiceTest();
                }
                else
                {
                    // No closes the window without setting DialogResult.
                    Dispatcher.BeginInvoke(new Action(() => { Close(); }));
                }
            });
            worker.Start();
        }
    }
}
