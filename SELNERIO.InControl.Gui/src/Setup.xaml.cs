/*
 * Runs a page-by-page wizard that sets up a Z-Wave USB stick: the user picks a stick type,
 * optionally enters a COM port, tests the stick, scans the network, and then reaches a page of
 * extra functions. The current step is held in currentPage. Navigation handlers change it and then
 * call initStep, which shows that step's panel and, on the test and scan steps, starts the
 * background work. The test and scan calls run on new threads and hand their results back to the
 * UI thread through the Dispatcher. Results are stored in DBSettings and ZDevice.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.IO.Ports;
using SELNERIO.ZWave.BusinessObjects;
using System.ComponentModel;
using System.Threading;
using SELNERIO.ZWave.Controller;
using SELNERIO.ZWave.Controller.Controllers;
using System.Diagnostics;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;

namespace SELNERIO.InControl.Gui
{
	public partial class Setup : System.Windows.Window
	{
		/// <summary>
		/// The wizard step on screen. Handlers change it first and then call initStep to redraw.
		/// </summary>
		private Setup.Pages currentPage;

		/// <summary>
		/// Loaded from settings on open and overwritten by each USB test result. It decides whether
		/// Next works on the test page, whether Welcome jumps straight to FunctionChoices, and
		/// whether the extra-functions button is enabled.
		/// </summary>
		private bool foundUsbStick;

		/// <summary>
		/// Set by btnAutoDetectComClick to sweep COM ports. While it is true, each failed test
		/// moves to the next port and tests again.
		/// </summary>
		private bool tryAutoDetect;

		public Setup()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The health check and service stop sit in their own try, so a failure there is ignored
		/// and the saved settings below still load.
		/// </summary>
		private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				DBHealth.checkHealth();
				ZWaveServiceHelper.stopZWaveService(null, true);
			}
			catch
			{
			}
			try
			{
				this.foundUsbStick = DBSettings.usbStickConfirmedFound;
				// The saved choice is restored only for a stick that was confirmed earlier, so a
				// rerun of the wizard starts from the last working setup.
				if (this.foundUsbStick)
				{
					this.rdoControlThink.IsChecked = new bool?(DBSettings.usbStickType == UsbStickType.ControlThink);
					this.rdoOtherUsbStick.IsChecked = new bool?(DBSettings.usbStickType == UsbStickType.Serial);
					this.txtComPort.Text = DBSettings.openZWaveComPort.ToString();
				}
			}
			catch
			{
			}
			// The wizard always opens on Welcome, whatever was loaded.
			this.currentPage = Setup.Pages.Welcome;
			this.initStep();
		}

		/// <summary>
		/// Every panel is hidden and both buttons are re-enabled first, so each case below only
		/// turns on what differs for its page.
		/// </summary>
		private void initStep()
		{
			this.page1.Visibility = System.Windows.Visibility.Hidden;
			this.page1_com.Visibility = System.Windows.Visibility.Hidden;
			this.pageUsbTest.Visibility = System.Windows.Visibility.Hidden;
			this.pageComAutoDetect.Visibility = System.Windows.Visibility.Hidden;
			this.pageDeviceScan.Visibility = System.Windows.Visibility.Hidden;
			this.pageFunctionChoices.Visibility = System.Windows.Visibility.Hidden;
			this.pageWelcome.Visibility = System.Windows.Visibility.Hidden;
			this.btnBack.IsEnabled = true;
			this.btnNext.IsEnabled = true;
			switch (this.currentPage)
			{
			case Setup.Pages.Welcome:
				this.lblTitle.Content = "Welcome - InControl USB Stick Wizard";
				this.pageWelcome.Visibility = System.Windows.Visibility.Visible;
				// Extra functions are offered only once a stick is known to work.
				this.btnExtraFunctions.IsEnabled = this.foundUsbStick;
				this.btnBack.IsEnabled = false;
				break;
			case Setup.Pages.UsbStickSelection:
				this.lblTitle.Content = "Choose your USB stick";
				this.page1.Visibility = System.Windows.Visibility.Visible;
				break;
			case Setup.Pages.ComPortEntry:
				this.lblTitle.Content = "Enter USB COM Port";
				this.page1_com.Visibility = System.Windows.Visibility.Visible;
				break;
			case Setup.Pages.UsbStickTest:
				this.lblTitle.Content = "Testing USB stick";
				this.lblUsbTestResult.Text = "Please wait, looking for USB stick...";
				this.pageUsbTest.Visibility = System.Windows.Visibility.Visible;
				this.pbStickTest.Visibility = System.Windows.Visibility.Visible;
				// This shows the previous result only briefly, because startUsbTest disables Next
				// again until the new test finishes.
				this.btnNext.IsEnabled = this.foundUsbStick;
				this.startUsbTest();
				break;
			case Setup.Pages.DeviceScan:
				this.pageDeviceScan.Visibility = System.Windows.Visibility.Visible;
				this.lblTitle.Content = "Scan Z-Wave network";
				this.pbScanDevices.Visibility = System.Windows.Visibility.Visible;
				// The scan starts each time this page is shown, so coming back to it scans again.
				this.startUsbDeviceScan();
				break;
			case Setup.Pages.FunctionChoices:
				this.lblTitle.Content = "Extra Functionality";
				this.pageFunctionChoices.Visibility = System.Windows.Visibility.Visible;
				// Both navigation buttons are off here, so leaving this page depends on the
				// handlers that set currentPage directly.
				this.btnNext.IsEnabled = false;
				this.btnBack.IsEnabled = false;
				break;
			case Setup.Pages.Finish:
				break;
			}
		}

		/// <summary>
		/// Reruns the test on the current page without changing the step.
		/// </summary>
		private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.startUsbTest();
		}

		/// <summary>
		/// Disables navigation, works out the port, and runs ControllerFactory.testController on a
		/// worker thread. It then waits on Dispatcher.Invoke while the UI thread shows the result
		/// and saves it to DBSettings. A port of 0 stands for the ControlThink stick.
		/// </summary>
		private void startUsbTest()
		{
			this.btnNext.IsEnabled = false;
			this.btnBack.IsEnabled = false;
			this.pbStickTest.Visibility = System.Windows.Visibility.Visible;
			this.btnRetryTest.Visibility = System.Windows.Visibility.Hidden;
			this.lblTitle.Content = "Testing USB stick";
			bool? isChecked = this.rdoOtherUsbStick.IsChecked;
			if ((isChecked.GetValueOrDefault() == true && isChecked.HasValue))
			{
				this.lblUsbTestResult.Text = string.Format("Please wait, looking for USB stick on COM {0}...", this.txtComPort.Text);
			}
			else
			{
				this.lblUsbTestResult.Text = string.Format("Please wait, looking for USB stick...", new object[0]);
			}
			int port = 0;
			if ((isChecked.GetValueOrDefault() == true && isChecked.HasValue))
			{
				// If the text does not parse, port stays 0, so a success is saved as ControlThink.
				// The ComPortEntry check normally blocks such text before this point.
				int.TryParse(this.txtComPort.Text, out port);
			}
			else
			{
				// The built-in stick has no ports to sweep.
				this.tryAutoDetect = false;
			}
			// foundUsbStick is written on the worker thread, before the UI delegate reads it.
			Thread thread = new Thread(() =>
			{
				bool success = ControllerFactory.testController(true, port);
				this.foundUsbStick = success;
				Action showResult = delegate
				{
					this.pbStickTest.Visibility = System.Windows.Visibility.Hidden;
					if (success)
					{
						this.lblUsbTestResult.Text = "Success! Your USB Stick has been found and is ready to use with InControl.";
						DBSettings.usbStickType = UsbStickType.ControlThink;
						DBSettings.usbStickConfirmedFound = true;
						// The saved type follows the port. For example, port 3 is saved as Serial
						// on COM 3, and port 0 is saved as ControlThink with port 0.
						if (port > 0)
						{
							DBSettings.usbStickType = UsbStickType.Serial;
							DBSettings.openZWaveComPort = port;
						}
						else
						{
							DBSettings.usbStickType = UsbStickType.ControlThink;
							DBSettings.openZWaveComPort = 0;
						}
					}
					else
					{
						DBSettings.usbStickConfirmedFound = false;
						this.lblUsbTestResult.Text = "InControl was not able to find a compatible USB stick. Please note that only one application can use a USB stick at a time. Please make sure no other ZWave apps are using your USB stick.";
					}
					this.btnNext.IsEnabled = this.foundUsbStick;
					this.btnBack.IsEnabled = true;
					this.btnRetryTest.Visibility = System.Windows.Visibility.Visible;
					// Sweep example: a failure on port 4 writes "5" into the box, and startUsbTest
					// reads it back for the next try. A failure on port 15 writes "16" but clears
					// the flag, so port 16 is never tested.
					if (this.tryAutoDetect && !this.foundUsbStick)
					{
						this.txtComPort.Text = (port + 1).ToString();
						if (port >= 15)
						{
							this.tryAutoDetect = false;
						}
						else
						{
							// This runs on the UI thread, and each try starts its own new worker
							// thread.
							this.startUsbTest();
						}
					}
				};
				this.Dispatcher.Invoke(showResult, new object[0]);
			});
			thread.Start();
		}

		/// <summary>
		/// Hooks controller_onDeviceFound and runs getDevices on a worker thread. Once it returns,
		/// a summary is posted to the UI thread. The total comes from ZDevice.getDeviceCount, not
		/// from the events counted in this scan.
		/// </summary>
		private void startUsbDeviceScan()
		{
			this.btnNext.IsEnabled = false;
			this.btnBack.IsEnabled = false;
			this.lblDeviceScanCount.Text = "";
			Thread thread = new Thread(() =>
			{
				ControllerFactory controller = ControllerFactory.getController();
				// Removed first, so a repeated scan on the same controller reports each device once.
				controller.onDeviceFound -= new DeviceFoundEventHandler(this.controller_onDeviceFound);
				controller.onDeviceFound += new DeviceFoundEventHandler(this.controller_onDeviceFound);
				controller.getDevices();
				base.Dispatcher.BeginInvoke(new Action(delegate
				{
					this.pbScanDevices.Visibility = System.Windows.Visibility.Hidden;
					this.lblDeviceScan.Text = "Scan complete.";
					int deviceCount = ZDevice.getDeviceCount();
					// "s" is added only when deviceCount > 1, so 0 shows "0 device found."
					this.lblDeviceScanCount.Text = string.Format("{0} device{1} found.", deviceCount, (deviceCount > 1) ? "s" : "");
					this.btnNext.IsEnabled = true;
					this.btnBack.IsEnabled = true;
				}));
			});
			thread.Start();
		}

		/// <summary>
		/// Called by the controller for each device found. The label update and the save are posted
		/// to the UI thread. The name is passed as both names, and a failed save is ignored so the
		/// scan continues.
		/// </summary>
		private void controller_onDeviceFound(byte nodeId, string deviceName)
		{
			base.Dispatcher.BeginInvoke(new Action(delegate
			{
				this.lblDeviceScanCount.Text = string.Format("Found device {0}: {1}", nodeId, deviceName);
				try
				{
					ZDevice.saveDevice(nodeId, deviceName, deviceName, DeviceProviderTypes.ZWave);
				}
				catch
				{
				}
			}));
		}

		/// <summary>
		/// Only changes currentPage, so callers must call initStep afterwards. The UsbStickTest
		/// case with no stick stays on the same page, and initStep then runs the test again.
		/// </summary>
		private void setNextPage()
		{
			switch (this.currentPage)
			{
			case Setup.Pages.Welcome:
				if (this.foundUsbStick)
				{
					this.currentPage = Setup.Pages.FunctionChoices;
				}
				else
				{
					this.currentPage = Setup.Pages.UsbStickSelection;
				}
				break;
			case Setup.Pages.UsbStickSelection:
			{
				bool? isChecked = this.rdoControlThink.IsChecked;
				// ControlThink skips the COM port page; any other choice goes to it.
				if ((isChecked.GetValueOrDefault() == true && isChecked.HasValue))
				{
					this.currentPage = Setup.Pages.UsbStickTest;
				}
				else
				{
					this.currentPage = Setup.Pages.ComPortEntry;
				}
				break;
			}
			case Setup.Pages.ComPortEntry:
				this.currentPage = Setup.Pages.UsbStickTest;
				break;
			case Setup.Pages.UsbStickTest:
				if (this.foundUsbStick)
				{
					this.currentPage = Setup.Pages.DeviceScan;
				}
				else
				{
					this.currentPage = Setup.Pages.UsbStickTest;
				}
				break;
			case Setup.Pages.DeviceScan:
				this.currentPage = Setup.Pages.FunctionChoices;
				break;
			case Setup.Pages.FunctionChoices:
			case Setup.Pages.Finish:
				break;
			}
		}

		/// <summary>
		/// The reverse of setNextPage. From the test or scan page, Back returns to whichever page
		/// the radio choice leads through: stick selection or COM entry.
		/// </summary>
		private void setPriorPage()
		{
			switch (this.currentPage)
			{
			case Setup.Pages.UsbStickSelection:
				this.currentPage = Setup.Pages.Welcome;
				break;
			case Setup.Pages.ComPortEntry:
				this.currentPage = Setup.Pages.UsbStickSelection;
				break;
			case Setup.Pages.UsbStickTest:
			case Setup.Pages.DeviceScan:
			{
				bool? isChecked = this.rdoControlThink.IsChecked;
				if ((isChecked.GetValueOrDefault() == true && isChecked.HasValue))
				{
					this.currentPage = Setup.Pages.UsbStickSelection;
				}
				else
				{
					this.currentPage = Setup.Pages.ComPortEntry;
				}
				break;
			}
			case Setup.Pages.FunctionChoices:
				this.currentPage = Setup.Pages.Welcome;
				break;
			case Setup.Pages.Finish:
				break;
			}
		}

		private void deviceManager_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				// Close frees the process handle; it does not shut down Device Manager.
				using (System.Diagnostics.Process process = System.Diagnostics.Process.Start("devmgmt.msc"))
				{
					process.Close();
				}
			}
			catch
			{
				System.Windows.MessageBox.Show("Unable to open Device Manager.");
			}
		}

		/// <summary>
		/// Passes when either radio button is checked; otherwise it warns the user and blocks Next.
		/// </summary>
		private bool validatePage1Entry()
		{
			bool? isChecked = this.rdoControlThink.IsChecked;
			if ((isChecked.GetValueOrDefault() != true || !isChecked.HasValue))
			{
				isChecked = this.rdoOtherUsbStick.IsChecked;
				if ((isChecked.GetValueOrDefault() != true || !isChecked.HasValue))
				{
					System.Windows.MessageBox.Show("Please select a USB stick.", "Select USB Stick", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Only checks that the text is an integer, so 0 or negative numbers pass.
		/// </summary>
		private bool validatePage1ComEntry()
		{
			int port;
			if (!int.TryParse(this.txtComPort.Text, out port))
			{
				System.Windows.MessageBox.Show("The COM port you entered is not valid. Please only enter numbers", "Invalid COM Port Entry", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Starts a port sweep at COM 1. From ComPortEntry, setNextPage moves to UsbStickTest, and
		/// initStep then starts the first test. Page validation is skipped.
		/// </summary>
		private void btnAutoDetectComClick(object sender, System.Windows.RoutedEventArgs e)
		{
			this.tryAutoDetect = true;
			this.txtComPort.Text = "1";
			this.setNextPage();
			this.initStep();
		}

		/// <summary>
		/// Jumps straight to a step without the checks in isPageValid.
		/// </summary>
		private void btnSetupWizard_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.currentPage = Setup.Pages.UsbStickSelection;
			this.initStep();
		}

		private void btnExtraFunctions_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.currentPage = Setup.Pages.FunctionChoices;
			this.initStep();
		}

		private void btnLaunchInControl_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			try
			{
				using (System.Diagnostics.Process process = System.Diagnostics.Process.Start("SELNERIO.ZWave.Gui.exe"))
				{
					process.Close();
				}
				// The wizard exits only if starting the console did not throw.
				System.Windows.Application.Current.Shutdown();
			}
			catch (System.Exception ex)
			{
				System.Windows.MessageBox.Show("Unable to launch InControl console: " + ex.Message, "Launch InControl", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
			}
		}

		private void btnAddDevices_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Opens as a modal dialog, so the wizard waits until it closes.
			AddZDevice addDevice = new AddZDevice(ZDeviceAddMode.Add);
			addDevice.ShowDialog();
		}

		private void btnRemoveDevice_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			AddZDevice addDevice = new AddZDevice(ZDeviceAddMode.Remove);
			addDevice.ShowDialog();
		}

		private void btScanDevices_click(object s, System.Windows.RoutedEventArgs e)
		{
			this.currentPage = Setup.Pages.DeviceScan;
			this.initStep();
		}

		/// <summary>
		/// Gates Next. Any page not listed here always passes.
		/// </summary>
		private bool isPageValid()
		{
			switch (this.currentPage)
			{
			case Setup.Pages.UsbStickSelection:
				return this.validatePage1Entry();
			case Setup.Pages.ComPortEntry:
				return this.validatePage1ComEntry();
			case Setup.Pages.UsbStickTest:
				return this.foundUsbStick;
			}
			return true;
		}

		private void btnNext_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.isPageValid())
			{
				this.setNextPage();
				this.initStep();
			}
		}

		/// <summary>
		/// Back does no validation.
		/// </summary>
		private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.setPriorPage();
			this.initStep();
		}
	}
}
