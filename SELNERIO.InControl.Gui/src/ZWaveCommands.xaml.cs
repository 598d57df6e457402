/*
 * Runs a Z-Wave controller command through the web service proxy and shows its progress. Pressing
 * Start asks the service to begin the command asynchronously, passing this window as the callback.
 * startCommandCompleted then shows the first message and polls the service once a second, by
 * command id, until it reports completion or returns nothing. UI changes from that path go through
 * the dispatcher, and the Start button reappears whenever a run ends, so the command can be
 * retried.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

using SELNERIO.InControl.Gui.HaProxy;
using SELNERIO.Common;

namespace SELNERIO.InControl.Gui
{
    /// <summary>
    /// Interaction logic for ZWaveCommands.xaml
    /// </summary>
    public partial class ZWaveCommands : Window, WebServiceProxy.StartZWaveCommandCallback
    {
        private ZWaveControllerCommandType commandType;
        /// <summary>
        /// Set from the start result; its commandId is the key checkCommandStatus polls with.
        /// </summary>
        private ZwaveCommandResult commandResult;

        public ZWaveCommands(ZWaveControllerCommandType commandType)
        {
            this.commandType = commandType;

            InitializeComponent();

            txtStatus.Text = "Press start when you are ready to begin.";

            this.btnStart.Visibility = System.Windows.Visibility.Visible;
            this.stProgress.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void startCommand()
        {
            this.txtStatus.Text = "Setting up USB stick to receive commands. Please wait...";

            // Returns before the command starts; the outcome arrives later through
            // startCommandCompleted.
            WebServiceProxy.startZWaveCommandAsync(this.commandType, this);

            this.stProgress.Visibility = System.Windows.Visibility.Visible;
            this.btnStart.Visibility = System.Windows.Visibility.Collapsed;

        }

        /// <summary>
        /// A null result means the service could not start the command, so the Start button comes
        /// back. Otherwise polling runs on this callback's own thread and blocks it until the
        /// command finishes.
        /// </summary>
        public void startCommandCompleted(ZwaveCommandResult result)
        {

            if (result != null)
            {
                this.commandResult = result;

                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.stProgress.Visibility = System.Windows.Visibility.Collapsed;
                        this.txtStatus.Text = result.message;
                    }));

                checkCommandStatus();

            }
            else
            {

                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.stProgress.Visibility = System.Windows.Visibility.Collapsed;
                        this.txtStatus.Text = "Unable to start command at this time.";
                        this.btnStart.Visibility = System.Windows.Visibility.Visible;
                    }));

            }
        }

        /// <summary>
        /// Polls once per second with no attempt limit. The loop ends only when the service returns
        /// null or marks the command completed, and the final message and Start button are then
        /// posted to the UI thread.
        /// </summary>
        private void checkCommandStatus()
        {
            while (true)
            {
                ZwaveCommandResult newStatus = SELNERIO.InControl.Gui.HaProxy.WebServiceProxy.checkCommandStatus(commandResult.commandId);

                if (newStatus == null || newStatus.commandCompleted)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (newStatus != null)
                            {
                                this.txtStatus.Text = newStatus.message;
                            }
                            else
                            {
                                this.txtStatus.Text = "A problem occured. Please try again.";
                            }
                            this.btnStart.Visibility = System.Windows.Visibility.Visible;
                        }));
                    break;
                }

                Thread.Sleep(1000);
            }

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            startCommand();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window without sending anything to the service.
            Close();
        }

    }

}
