/*
 * Puts the Z-Wave controller into add or remove mode on a worker thread and records the result.
 * The mode is fixed at construction. The controller is fetched when the window loads and
 * disconnected when it closes, so Start only works between those two events. Start disables the
 * button and subscribes the found and removed handlers before asking the controller to begin.
 * Those handlers save or delete the device record, and the ready callback enables the button
 * again. Label changes made off the UI thread go through the window's Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.ZWave.Controller.Controllers;
using System.Threading;
using SELNERIO.ZWave.Controller;

namespace SELNERIO.InControl.Gui
{
    /// <summary>
    /// Interaction logic for AddZDevice.xaml
    /// </summary>
    public partial class AddZDevice : Window
    {

        /// <summary>
        /// Remove changes the title and texts and calls startRemoveDevice, Add calls
        /// startAddDevice, and any other value starts neither.
        /// </summary>
        private ZDeviceAddMode mode;

        private ControllerFactory controller;

        public AddZDevice(ZDeviceAddMode mode)
        {
            InitializeComponent();
            this.mode = mode;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            controller = ControllerFactory.getController();
            if (mode == ZDeviceAddMode.Remove)
            {
                this.Title = "Remove Z-Wave Device";
                lblSecondaryText.Text = "Please move to within a few inches of the device you wish to remove and click Start.";
            }
            pbStatus.Visibility = System.Windows.Visibility.Hidden;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            controller.disconnect();
        }

        /// <summary>
        /// The wait message and progress bar are set here on the UI thread before the worker
        /// starts, so they show while the worker calls the controller.
        /// </summary>
        private void btnStartAdd_click(object sender, RoutedEventArgs e)
        {
			ThreadStart ts = new ThreadStart(() =>
			{
					// Removing before adding keeps one subscription per handler when Start is
					// clicked again after the button is re-enabled, so each device event is
					// handled once.
					controller.onDeviceFound -= new DeviceFoundEventHandler(controller_onDeviceFound);
					controller.onDeviceRemoved -= new DeviceRemovedEventHandler(controller_onDeviceRemoved);
					controller.onDeviceFound += new DeviceFoundEventHandler(controller_onDeviceFound);
					controller.onDeviceRemoved += new DeviceRemovedEventHandler(controller_onDeviceRemoved);
                if (mode == ZDeviceAddMode.Remove)
                {
						controller.startRemoveDevice(new AsyncCallback(controllerReady));
                }
                else if (mode == ZDeviceAddMode.Add)
                {
						controller.startAddDevice(new AsyncCallback(controllerReady));
                }
					// Runs after the start call returns, hiding the progress bar and replacing the
					// wait message with the button instruction.
					this.Dispatcher.Invoke(new Action(() =>
					{
						pbStatus.Visibility = System.Windows.Visibility.Hidden;
                        if (mode == ZDeviceAddMode.Remove)
                        {
                            lblStatus.Text = "Move your USB stick to within a few inches of your device. Click your device's REMOVE button (try to toggle it on/off).";
                        }
                        else
                        {
                            lblStatus.Text = "Move your USB stick to within a few inches of your device. Click your device's ADD button (try to toggle it on/off).";
                        }
					}));
				});
            btnStartAddDevice.IsEnabled = false;
            pbStatus.Visibility = System.Windows.Visibility.Visible;
            if (mode == ZDeviceAddMode.Remove)
            {
                lblStatus.Text = "Please wait, putting your USB stick into Remove Device mode...";
            }
            else
            {
                lblStatus.Text = "Please wait, putting your USB stick into Add Device mode...";
            }
			Thread th = new Thread(ts);
			th.Start();

        }

        /// <summary>
        /// Called from the controller's side; the record is deleted there, and only the label
        /// change is marshalled to the UI thread.
        /// </summary>
        void controller_onDeviceRemoved(Byte nodeId)
        {
            ZDevice.deleteDevice(nodeId);
            this.Dispatcher.Invoke(new Action(() => { lblStatus.Text = "Device has been removed."; }));
        }

        void controller_onDeviceFound(Byte nodeId, string deviceName)
        {
            // deviceName is passed as both the second and third arguments.
            ZDevice.saveDevice(nodeId, deviceName, deviceName, SELNERIO.HA.DeviceController.Common.DeviceProviderTypes.ZWave);
			this.Dispatcher.Invoke(new Action(() => { lblStatus.Text = "Device has been added."; }));
        }

        /// <summary>
        /// Passed to the start call as its callback. A ControllerAsyncResult with an empty message
        /// leaves the status text as it was, while any other object, or null, shows a generic done
        /// text. In every case the button is enabled again so the user can retry.
        /// </summary>
        void controllerReady(object rawResult)
        {
			ControllerAsyncResult result = rawResult as ControllerAsyncResult;
			if (result != null)
			{
				this.Dispatcher.Invoke(new Action(() =>
				{
					if (!string.IsNullOrEmpty(result.message))
					{
						lblStatus.Text = result.message;
					}
				}));
			}
			else
			{
				this.Dispatcher.Invoke(new Action(() => { lblStatus.Text = "Done, with possible errors."; }));
			}
			this.Dispatcher.Invoke(new Action(() => { btnStartAddDevice.IsEnabled = true; }));
		}
    }
}
