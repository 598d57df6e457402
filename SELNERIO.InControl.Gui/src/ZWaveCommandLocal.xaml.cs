/*
 * Runs one Z-Wave controller command directly against a controller attached to a local COM port:
 * add, network-wide add, remove, heal, primary-role transfer or reset. When the window loads, a
 * background thread connects with the stored key and retries on failure. Once connected,
 * startCommand runs the chosen operation on another background thread and hands its boolean
 * outcome to commandComplete. commandComplete reports the outcome on the UI thread and, for add
 * and remove, can start the same command again. The window also receives heal progress and
 * metadata calls, and it cancels and disconnects when closed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Threading.Tasks;
using SELNERIO.ZWave.Common;
using InControlZWaveController;
using SELNERIO.ZWave.BusinessObjects;
using System.ComponentModel;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.ZWave.Data;

namespace SELNERIO.InControl.Gui
{
    /// <summary>
    /// Interaction logic for ZWaveCommandLocal.xaml
    /// </summary>
    public partial class ZWaveCommandLocal : Window, IHealNetworkStatusUpdates, IDataAccessor
    {
        /// <summary>
        /// The single operation this window performs, fixed at construction; every branch in
        /// startCommand, commandComplete and both cleanup paths switches on it.
        /// </summary>
        ZWaveCommand command;
        /// <summary>
        /// Null until the lock thread connects. It is then used from worker threads, the UI thread
        /// and a thread-pool task, and the cleanup paths call it inside catch-all blocks that also
        /// absorb the null case.
        /// </summary>
        Controller zcon = null;

        public ZWaveCommandLocal(ZWaveCommand command)
        {
            InitializeComponent();
            this.command = command;

            // Connecting waits until the window has loaded; the handler then starts the lock
            // sequence at attempt 0.
            this.Loaded += new RoutedEventHandler(ZWaveCommandLocal_Loaded);

            this.Closing += new CancelEventHandler(ZWaveCommandLocal_Closing);
        }

        void ZWaveCommandLocal_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only errors raised while creating or starting the lock thread reach this catch;
                // failures inside the thread go through its own retry logic.
                waitForControllerLock(0);
            }
            catch (Exception ex)
            {
                SELNERIO.Common.Logger.writeLog("Error with ZWaveCommandLocal", ex);
                MessageBox.Show(string.Format("There was a problem starting the command. Please see logfile.txt for more details.\r\n\r\n{0}", ex.Message),
                    "Error starting z-wave command", MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
            }
        }

        /// <summary>
        /// Each call starts a fresh background thread that connects, and on failure that thread
        /// calls this method again with attempts incremented. Starting from 0, failures at attempts
        /// 0 through 3 retry and a failure at attempt 4 gives up, so there are at most five
        /// connection attempts before the "Go offline" message.
        /// </summary>
        private void waitForControllerLock(int attempts)
        {
            updateInstructions(string.Format("Waiting for controller lock ({0})...", attempts));

            Thread controllerLockThread = new Thread(new ThreadStart(() =>
            {
                try
                {
                    //get key
                    string key = SELNERIO.ZWave.BusinessObjects.DBSettings.getZwKey();

                    // When no key is stored, a fixed fallback key string is passed to connect
                    // instead.
                    if (key == null)
                    {
                        key = "00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00";
                    }

                    // The port name joins "COM" with the stored port setting, so a stored 3 gives
                    // "COM3".
                    zcon = new InControlZWaveController.Controller("COM" + DBSettings.openZWaveComPort);
                    this.zcon.connect(false, key);

                    // Registers this window as the controller's IDataAccessor, whose metadata
                    // methods below forward to DeviceMetaData.
                    zcon.dataAccessor = this;

                    updateInstructions("Locked... setting up command...");
                    // This pause runs on the background thread, so the window stays responsive
                    // while waiting.
                    Thread.Sleep(3000);

                    this.startCommand();
                }
                catch (Exception ex)
                {
                    SELNERIO.Common.Logger.writeLog("Error getting controller lock for local zwave command", ex);

                    if (attempts <= 3)
                        waitForControllerLock(++attempts);
                    else
                        updateInstructions("Unable to get a lock on controller. Go offline then try again.");
                }
            }))
            {
                // A background thread does not keep the process alive after the application exits.
                IsBackground = true
            };

            controllerLockThread.Start();
        }

        /// <summary>
        /// The if blocks are independent, but command never changes, so only one of them runs. Each
        /// block posts instructions and then makes the blocking controller call on its own
        /// background thread. commandComplete also calls this method again on the UI thread when
        /// the user asks to add or remove another device.
        /// </summary>
        private void startCommand()
        {
            if (command == ZWaveCommand.Add)
            {
                updateInstructions("Press the z-wave button on your device to be added...");
                
                Thread zwThread = new Thread(new ThreadStart(() =>
                {
                    byte nodeId;
                    // The node id from the out parameter is not passed on; only the success flag
                    // reaches commandComplete.
                    commandComplete(zcon.addNodeAlternate(out nodeId));
                }))
                {
                    IsBackground = true
                };
                zwThread.Start();
            }

            if (command == ZWaveCommand.addNW)
            {
                updateInstructions("Press the z-wave button on your device...");

                Thread zwThread = new Thread(new ThreadStart(() =>
                {
                    // Success means the controller returned a value; a null result counts as
                    // failure.
                    commandComplete(zcon.addNodeNetworkWide().HasValue);

                }))
                {
                    IsBackground = true
                };

                zwThread.Start();
            }

            if (command == ZWaveCommand.Remove)
            {
                updateInstructions("Press the z-wave button on your device to be removed...");

                Thread zwThread = new Thread(new ThreadStart(() =>
                {
                    commandComplete(zcon.removeNode());
                }))
                {
                    IsBackground = true
                };
                zwThread.Start();

            }

            if (command == ZWaveCommand.HealNetwork)
            {
                updateInstructions("Please wait while network is healed...");

                Thread zwThread = new Thread(new ThreadStart(() =>
                {
                    // Passing this window lets statusUpdate receive progress while the heal runs.
                    commandComplete(zcon.healNetwork(this));

                }))
                {
                    IsBackground = true
                };

                zwThread.Start();
            }

            if (command == ZWaveCommand.TransferPrimaryRole)
            {
                updateInstructions("Please put your new controller into include mode...");

                Thread zwThread = new Thread(new ThreadStart(() =>
                {
                    commandComplete(zcon.transferPrimaryRole());

                }))
                {
                    IsBackground = true
                };

                zwThread.Start();
            }

            if (command == ZWaveCommand.Reset)
            {
                updateInstructions("Resetting USB stick...");

                Thread zwThread = new Thread(new ThreadStart(() =>
                {
                    commandComplete(zcon.hardReset());

                }))
                {
                    IsBackground = true
                };

                zwThread.Start();
            }


        }

        /// <summary>
        /// BeginInvoke queues the text change on the UI thread without waiting, so worker threads
        /// can call this without blocking.
        /// </summary>
        private void updateInstructions(string info)
        {
            txtInstructions.Dispatcher.BeginInvoke(new Action(() =>
                {
                    txtInstructions.Text = info;
                }));
        }

        /// <summary>
        /// Called from a worker thread. Dispatcher.Invoke blocks that thread until the result
        /// dialog is dismissed and any repeat command has been launched.
        /// </summary>
        private void commandComplete(Boolean success)
        {
            updateInstructions("Ready to close.");

            this.Dispatcher.Invoke(new Action(() =>
                {
                    if (command == ZWaveCommand.Add)
                    {
                        if (success)
                        {
                            // Yes starts another add on the same open connection; No leaves the
                            // window showing "Ready to close."
                            if (MessageBox.Show("Device has been added! Add another device?", "Device Added", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                            {
                                startCommand();
                            }
                        }
                        else
                        {
                            MessageBox.Show("Unable to add new device!", "Device not Added", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }

                    if (command == ZWaveCommand.addNW)
                    {
                        if (success)
                        {
                            MessageBox.Show("Device has been added!", "Device Added", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            MessageBox.Show("Unable to add new device!", "Device not Added", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }

                    if (command == ZWaveCommand.Remove)
                    {
                        if (success)
                        {
                            // Yes starts another removal on the same connection, as for add.
                            if (MessageBox.Show("Device has been removed! Remove another device?", "Device Removed", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                            {
                                startCommand();
                            }
                        }
                        else
                        {
                            MessageBox.Show("Unable to remove device!", "Device not Removed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }

                    if (command == ZWaveCommand.HealNetwork)
                    {
                        if (success)
                        {
                            MessageBox.Show("Network heal complete!", "Network Healed", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            MessageBox.Show("Network heal did not complete!", "Network Not Healed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }

                    if (command == ZWaveCommand.TransferPrimaryRole)
                    {
                        if (success)
                        {
                            MessageBox.Show("Transfer complete! Please remove your old USB stick and insert your new one. You will need to visit Tools/Options to configure the new COM port.", "Network Healed", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            MessageBox.Show("Transfer failed!", "Primary Controller Transfer Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }

                    if (command == ZWaveCommand.Reset)
                    {
                        if (success)
                        {
                            MessageBox.Show("Reset complete.", "Reset USB Stick", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            MessageBox.Show("Reset failed.", "Reset USB Stick", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }

                }));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Disabling the button prevents a second click from repeating the cleanup.
            this.btnClose.IsEnabled = false;

            updateInstructions("Finishing command...");

            cleanUp();

            // The five-second pause and Close run inside a synchronous dispatcher call; the
            // disconnect task started by cleanUp runs on the thread pool meanwhile.
            this.Dispatcher.Invoke(new Action(() =>
            {
                Thread.Sleep(5000);
                Close();
            }));
        }

        /// <summary>
        /// Cancels a pending add, network-wide add or remove, then disconnects on a thread-pool
        /// task so the caller does not wait. Exceptions thrown here, including the one when zcon is
        /// still null, are swallowed; an exception inside the task is not seen by this catch.
        /// </summary>
        private void cleanUp()
        {
            try
            {
                if (command == ZWaveCommand.Add) this.zcon.cancelAddOperation();
                if (command == ZWaveCommand.addNW) this.zcon.cancelAddOperation();
                if (command == ZWaveCommand.Remove) this.zcon.cancelRemoveOperation();

                Task.Factory.StartNew(new Action(() =>
                    {
                        this.zcon.disconnect();
                    }));

            }
            catch { }
        }

        /// <summary>
        /// Cancels only a plain add or remove, then disconnects on the closing thread. Errors are
        /// swallowed and e.Cancel is never set, so a controller failure does not keep the window
        /// open.
        /// </summary>
        void ZWaveCommandLocal_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (command == ZWaveCommand.Add) this.zcon.cancelAddOperation();
                else if (command == ZWaveCommand.Remove) this.zcon.cancelRemoveOperation();

                zcon.disconnect();
            }
            catch { }
        }

        /// <summary>
        /// Heal progress callback. It is queued through the dispatcher because healNetwork runs on
        /// a worker thread. The percentage comes first: status "Node 5" at 40 gives "40%: Node 5".
        /// </summary>
        public void statusUpdate(string status, int percentComplete)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    txtInstructions.Text = string.Format("{1}%: {0}", status, percentComplete);
                }));
        }

        public string getData(byte nodeId, string dataName)
        {
            //this method is not used.
            return null;
        }

        public void saveData(byte nodeId, string dataName, string dataValue)
        {
            //this method is not used.
        }

        /// <summary>
        /// Forwards to DeviceMetaData; any error is logged and returned to the caller as null.
        /// </summary>
        public string getDeviceMetaData(Guid deviceId, string dataName)
        {
            try
            {
                return DeviceMetaData.getDeviceMetaData(deviceId, dataName);
            }
            catch (Exception ex)
            {
                SELNERIO.Common.Logger.writeLog("Error with deviceMetaData retrieval", ex);
                return null;
            }
        }

        /// <summary>
        /// Errors are logged and swallowed, so the caller cannot tell a failed write from a
        /// successful one.
        /// </summary>
        public void setDeviceMetaData(Guid deviceId, string dataName, string dataValue)
        {
            try
            {
                DeviceMetaData.setDeviceMetaData(deviceId, dataName, dataValue);
            }
            catch (Exception ex)
            {
                SELNERIO.Common.Logger.writeLog("Error with deviceMetaData set", ex);
            }
        }

        /// <summary>
        /// Delegates to cleanUp, whose disconnect runs on a thread-pool task rather than on the
        /// closing thread.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            this.cleanUp();
        }

    }
}
