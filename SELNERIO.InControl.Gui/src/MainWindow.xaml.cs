/*
 * Drives the main window of a home-automation desktop client. It routes selections from the
 * device, scene, rule and room lists into detail panes, and saves rule and room edits back through
 * WebServiceProxy as each property changes. Z-wave commands split on DBSettings.usbStickType: with
 * a serial stick the service is stopped, a local command dialog runs, and the service is started
 * again; other sticks use a service-side ZWaveCommands dialog. Window_Loaded starts the background
 * work for plugin installs and downloads, application update checks, a title and notification
 * refresher and file association. The cached license in lic is shared by setTitle, updateCheck and
 * the startup checks.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using InControl.SocketClient;
using SELNERIO.Common;
using SELNERIO.InControl.Gui.Scenes;
using SELNERIO.InControl.Gui.Rooms;
using SELNERIO.InControl.Gui.Rules;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.InControl.Gui.HaProxy;
using SELNERIO.HA.DeviceController.Common.Gui;
using SELNERIO.InControl.Gui.InControlPhoneHomeService;


#endregion

namespace SELNERIO.InControl.Gui
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Tag sent to the home service together with the license order id in updateCheck to choose
		/// which release line is offered.
		/// </summary>
		const string versionTag = "LOCK_BETA";
		/// <summary>
		/// Time lic last read the key; mnuActivate_Click moves it back to force a fresh read.
		/// </summary>
		DateTime lastRead;
		SELNERIO.Common.License _lic;
		/// <summary>
		/// Reapplies big-button and recovery-button visibility from DBSettings on every activation,
		/// so settings changed in another dialog, or recovery mode being toggled, take effect once
		/// focus returns here. Errors reading settings are swallowed so activation never throws.
		/// </summary>
		private void MainWindow_Activated(object sender, EventArgs e)
		{
			try
			{
				spBigButtons.Visibility = DBSettings.bigButtons ? Visibility.Visible : Visibility.Collapsed;
				btnExitRecovery.Visibility = DBSettings.recoveryMode ? Visibility.Visible : Visibility.Collapsed;
				btnRecoveryDevices.Visibility = DBSettings.recoveryMode ? Visibility.Visible : Visibility.Collapsed;
			}
			catch
			{
			}
		}
		/// <summary>
		/// Cached license, read by License.readKey on first use and again once the cached copy is
		/// more than 500 seconds old. For example, a read at 0 s serves every call until 500 s, and
		/// the first call after that reads the key again.
		/// </summary>
		public SELNERIO.Common.License lic
		{
			get
			{
				if (_lic == null || (DateTime.Now - lastRead).TotalSeconds > 500)
				{
					_lic = SELNERIO.Common.License.readKey();
					lastRead = DateTime.Now;
				}
				return _lic;
			}
		}
		/// <summary>
		/// Device last chosen in the device list; set together with the details pane's DataContext.
		/// </summary>
		private HaProxyDevice selectedDevice;
		public MainWindow()
		{
			InitializeComponent();

			// Hooked after InitializeComponent so the named controls exist when the handler runs.
			this.Activated += new EventHandler(MainWindow_Activated);

		}



		private void DeviceList_DeviceSelected(Guid deviceId, HaProxyDevice proxyDevice)
		{
			// Set selected device, and load details for it
			this.selectedDevice = proxyDevice;
			deviceDetails.DataContext = proxyDevice;
		}

		private void SceneList_SceneSelected(SceneProxy scene)
		{
			// Clearing DataContext first makes the pane rebind even when the same scene object is
			// picked again, since assigning an identical value raises no change.
			this.sceneDetails.DataContext = null;
			this.sceneDetails.DataContext = scene;
		}

		private void btnNewScene_Click(object sender, RoutedEventArgs e)
		{
			EditScene winNewScene = new EditScene(null);
			winNewScene.Owner = this;
			winNewScene.WindowStartupLocation = WindowStartupLocation.CenterOwner;

			winNewScene.ShowDialog();
			// The new scene is selected whenever the dialog left a sceneId, whatever the dialog
			// result was.
			if (winNewScene.sceneId != null)
			{
				this.lstScenes.setSelectedScene((Guid)winNewScene.sceneId);
			}
		}

		private void btnDeleteScene_Click(object sender, RoutedEventArgs e)
		{
			// Short-circuit keeps the confirmation box from appearing when no scene is selected.
			if (lstScenes.selectedScene != null && MessageBox.Show("Are you sure you wish to delete the selected scene?", "Delete Scene", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				WebServiceProxy.deleteScene(lstScenes.selectedScene.sceneId);
			}
		}

		/// <summary>
		/// Shows the rule in the detail pane and subscribes to its PropertyChanged so every edit is
		/// saved at once by rule_PropertyChanged. Removing the handler first keeps a rule that is
		/// selected repeatedly from gaining a second subscription, which would save twice per
		/// change; removing a handler that was never added does nothing.
		/// </summary>
		private void ruleSelected(RulesDTO rule)
		{
			this.rdRuleDetail.DataContext = rule;
			try
			{
				rule.PropertyChanged -= rule_PropertyChanged;
			}
			catch
			{
			}
			// And now we add it, or redundancy, so we never add 2 event handlers.
			rule.PropertyChanged += new PropertyChangedEventHandler(rule_PropertyChanged);
		}

		private void btnNewRule_Click(object sender, RoutedEventArgs e)
		{
			NewRule winNewRule = new NewRule();
			winNewRule.Owner = this;
			winNewRule.WindowStartupLocation = WindowStartupLocation.CenterOwner;

			// The new rule is selected only when the dialog returns true and reports an id;
			// refresh runs first so the list already holds the new rule when selectRule looks for
			// it.
			if (winNewRule.ShowDialog() == true)
			{
				if (winNewRule.ruleId != null)
				{
					lstRules.refresh();
					this.lstRules.selectRule((Guid)winNewRule.ruleId);
				}
			}
		}

		private void btnDeleteRule_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Nothing happens without a selected rule; any exception from the delete or
				// refresh is logged and reported in a message box.
				if (this.lstRules != null && this.lstRules.selectedRule != null)
				{
					if (MessageBox.Show("Are you sure you wish to delete the selected rule?", "Delete Rule", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
					{
						WebServiceProxy.deleteRule(this.lstRules.selectedRule.ruleId);
						lstRules.refresh();
					}
				}
			}
			catch (Exception ex)
			{
				Logger.writeLog("Error with btnDeleteRule_click", ex);
				MessageBox.Show("Something strange happened while deleting the rule. If you continue to have problems, please report this to support@zwave-vendor.example.", "Problem", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// Saves every field of the rule on any single property change, so each edit in the detail
		/// pane costs one service call.
		/// </summary>
		private void rule_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{

			Console.WriteLine("Rule property changed. Kicking off a save.");
			RulesDTO rule = sender as RulesDTO;
			if (rule != null)
			{
				Console.WriteLine("\tRule Name {0}", rule.ruleName);
				WebServiceProxy.saveRule(rule.ruleId, rule.ruleName, rule.description, rule.active, rule.enableLogging, rule.scriptName, rule.ruleTriggerId);


			}
		}

		/// <summary>
		/// Opened modeless with Show, so the main window stays usable while it is open.
		/// </summary>
		private void mnuSmartPhoneSetup_Click(object sender, RoutedEventArgs e)
		{
			new SELNERIO.InControl.Gui.Main.CloudRegister()
			{
				Owner = this,
				WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
			}.Show();

		}

		private void mnuSetupWizard_Click(object sender, RoutedEventArgs e)
		{
			Setup frmSetup = new Setup();
			frmSetup.Owner = this;
			frmSetup.ShowDialog();
		}


		private void mnuControllerSetup_Click(object sender, RoutedEventArgs e)
		{
			new ControllerSetupGuide()
			{
				Owner = this,
				WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
			}.ShowDialog();
		}

		private void mnuOptions_Click(object sender, RoutedEventArgs e)
		{
			new Options()
			{
				Owner = this,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			}.ShowDialog();
		}



		/// <summary>
		/// Errors from launching the browser are ignored.
		/// </summary>
		private void mnuDocumentation_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start("http://docs.homeautomation.example/home/screen-reference");
			}
			catch
			{
			}
		}

		private void mnuFeatureRequest_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start("http://feedback.homeautomation.example");
			}
			catch
			{
			}
		}

		private void mnuOpenLogfile_click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The log file is looked for beside the executing assembly; when it is missing
				// nothing opens.
				string logFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "logfile.txt");
				if (File.Exists(logFile))
				{
					// The /select switch makes Explorer open the containing folder with the log
					// file highlighted; the quotes keep paths with spaces intact.
					string argument = "/select,\"" + logFile + "\"";
					System.Diagnostics.Process.Start("explorer.exe", argument);
				}

			}
			catch (Exception ex)
			{
			}

		}
		private void mnuAbout_Click(object sender, RoutedEventArgs e)
		{
		}

		private void mnuActivate_Click(object sender, RoutedEventArgs e)
		{
			new Activate()
			{
				Owner = this,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			}.ShowDialog();
			// Moves the read time ten minutes back, past the 500-second cache window in lic, so
			// setTitle reads the key again and shows the new activation at once.
			lastRead = DateTime.Now.AddMinutes(-10);
			setTitle();
		}

		private void mnuExit_Click(object sender, RoutedEventArgs e)
		{
			// Saves position and size before shutting the application down with exit code 0.
			saveWindowState();
			Application.Current.Shutdown(0);
		}

		private void mnuTopology_click(object sender, RoutedEventArgs e)
		{
			new SELNERIO.InControl.Gui.Main.Topology()
			{
				Owner = this,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			}.Show();
		}


		private void mnuViewHidden_Click(object s, RoutedEventArgs e)
		{
			new SELNERIO.InControl.Gui.Main.HiddenDevices()
			{
				Owner = this,
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			}.ShowDialog();
		}

		private void mnuBackup_click(object s, RoutedEventArgs e)
		{
			// Asks the service to back up to a fixed folder path.
			WebServiceProxy.getHaServiceProxy().backupServer("c:\\incontrol");
		}

		private void mnuRestore_click(object s, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Primary-role transfer runs only with a serial stick. The service is stopped while the
		/// local dialog runs and started again after it closes; errors are logged and shown with
		/// the exception message.
		/// </summary>
		private void mnuTransfer_click(object sender, RoutedEventArgs e)
		{
			if (DBSettings.usbStickType == UsbStickType.Serial)
			{
				try
				{
					// Kill z-wave service
					ZWaveServiceHelper.stopZWaveService();

					new ZWaveCommandLocal(ZWaveCommand.TransferPrimaryRole)
					{
						WindowStartupLocation = WindowStartupLocation.CenterOwner,
						Owner = this,
					}.ShowDialog();

					// Restart z-wave service
					ZWaveServiceHelper.startZWaveService();
				}
				catch (Exception ex)
				{
					Logger.writeLog("Error adding a new node with PrideVex library", ex);
					MessageBox.Show("There was a problem adding a new node. Please see the logs for more details.\r\n\r\n" + ex.Message, "AddNode Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
			else
			{
				MessageBox.Show("Role transfer not supported for your usb stick.");
			}
		}


		/// <summary>
		/// Adds a node: with a serial stick through the local Add command between stopping and
		/// restarting the service, otherwise through the service-side StartAddDevice dialog.
		/// btnAddDevice_Click reuses this handler.
		/// </summary>
		private void mnuAddDevice_Click(object sender, RoutedEventArgs e)
		{
			if (DBSettings.usbStickType == UsbStickType.Serial)
			{
				try
				{
					// Kill z-wave service
					ZWaveServiceHelper.stopZWaveService();

					// Add node with local control
					new ZWaveCommandLocal(ZWaveCommand.Add)
					{
						WindowStartupLocation = WindowStartupLocation.CenterOwner,
						Owner = this,
					}.ShowDialog();

					// Restart z-wave service
					ZWaveServiceHelper.startZWaveService();
				}
				catch (Exception ex)
				{
					Logger.writeLog("Error adding a new node with PrideVex library", ex);
					MessageBox.Show("There was a problem adding a new node. Please see the logs for more details.\r\n\r\n" + ex.Message, "AddNode Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}

			}
			else
			{
				new ZWaveCommands(ZWaveControllerCommandType.StartAddDevice)
				{
					Owner = this,
					WindowStartupLocation = WindowStartupLocation.CenterOwner,
				}.ShowDialog();
			}
		}
		/// <summary>
		/// Same as mnuAddDevice_Click but runs the local addNW command; non-serial sticks get the
		/// same StartAddDevice dialog as a plain add.
		/// </summary>
		private void mnuAddNWDevice_Click(object sender, RoutedEventArgs e)
		{
			if (DBSettings.usbStickType == UsbStickType.Serial)
			{
				try
				{
					// Kill z-wave service
					ZWaveServiceHelper.stopZWaveService();

					// Add node with local control
					new ZWaveCommandLocal(ZWaveCommand.addNW)
					{
						WindowStartupLocation = WindowStartupLocation.CenterOwner,
						Owner = this,
					}.ShowDialog();

					// Restart z-wave service
					ZWaveServiceHelper.startZWaveService();
				}
				catch (Exception ex)
				{
					Logger.writeLog("Error adding a new node with PrideVex library", ex);
					MessageBox.Show("There was a problem adding a new node. Please see the logs for more details.\r\n\r\n" + ex.Message, "AddNode Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}

			}
			else
			{
				new ZWaveCommands(ZWaveControllerCommandType.StartAddDevice)
				{
					Owner = this,
					WindowStartupLocation = WindowStartupLocation.CenterOwner,
				}.ShowDialog();
			}
		}
		/// <summary>
		/// Only serial sticks can heal; the user confirms first because the dialog may run a long
		/// time on a large network. Other stick types get an explanatory message and nothing is
		/// sent.
		/// </summary>
		private void mnuHealNetwork_Click(object s, RoutedEventArgs e)
		{
			if (DBSettings.usbStickType == UsbStickType.Serial)
			{
				if (MessageBox.Show("Do you want to heal your network? This process could take a long time depending on the size of your network.", "Heal Network", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
				{
					try
					{
						// Kill z-wave service
						ZWaveServiceHelper.stopZWaveService();

						new ZWaveCommandLocal(ZWaveCommand.HealNetwork)
						{
							WindowStartupLocation = WindowStartupLocation.CenterOwner,
							Owner = this,
						}.ShowDialog();

						// Restart z-wave service
						ZWaveServiceHelper.startZWaveService();;
					}
					catch (Exception ex)
					{
						Logger.writeLog("Error healing the network", ex);
						MessageBox.Show("We were unable to heal your z-wave network. Detailed logs have been written to logfile.txt. Please try again later.", "Error Healing", MessageBoxButton.OK, MessageBoxImage.Error);
					}
				}
			}
			else
			{
				MessageBox.Show("This command is only supported when using the Beta Z-Wave Controller.");
			}
		}

		/// <summary>
		/// Mirrors mnuAddDevice_Click with the Remove and StartRemoveDevice commands;
		/// btnRemoveDevice_Click also routes here.
		/// </summary>
		private void mnuRemoveDevice_Click(object sender, RoutedEventArgs e)
		{
			if (DBSettings.usbStickType == UsbStickType.Serial)
			{
				try
				{
					// Kill z-wave service
					ZWaveServiceHelper.stopZWaveService();

					new ZWaveCommandLocal(ZWaveCommand.Remove)
					{
						WindowStartupLocation = WindowStartupLocation.CenterOwner,
						Owner = this,
					}.ShowDialog();

					// Restart z-wave service
					ZWaveServiceHelper.startZWaveService();
				}
				catch (Exception ex)
				{
					Logger.writeLog("Error adding a new node with PrideVex library", ex);
					MessageBox.Show("There was a problem adding a new node. Please see the logs for more details.\r\n\r\n" + ex.Message, "AddNode Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}

			}
			else
			{
				new ZWaveCommands(ZWaveControllerCommandType.StartRemoveDevice)
				{
					Owner = this,
					WindowStartupLocation = WindowStartupLocation.CenterOwner,
				}.ShowDialog();

			}
		}

		/// <summary>
		/// The confirmation lives here, so resetZwaveUsbStick itself runs without asking.
		/// </summary>
		private void mnuResetUsbStick_Click(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show("This will delete all devices from your USB stick and reset it back to factory. Are you sure you wish to continue?", "Reset USB Stick", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
			{
				resetZwaveUsbStick();

			}
		}
		/// <summary>
		/// Factory reset of the stick, split between serial and other sticks the same way as the
		/// node commands.
		/// </summary>
		private void resetZwaveUsbStick()
		{
			if (DBSettings.usbStickType == UsbStickType.Serial)
			{
				try
				{
					// Kill z-wave service
					ZWaveServiceHelper.stopZWaveService();

					new ZWaveCommandLocal(ZWaveCommand.Reset)
					{
						WindowStartupLocation = WindowStartupLocation.CenterOwner,
						Owner = this,
					}.ShowDialog();

					// Restart z-wave service
					ZWaveServiceHelper.startZWaveService();
				}
				catch (Exception ex)
				{
					Logger.writeLog("Error resetting USB stick with PrideVex library", ex);
					MessageBox.Show("There was a problem resetting the USB Stick. Please see the logs for more details.\r\n\r\n" + ex.Message, "Reset Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}

			}
			else
			{
				new ZWaveCommands(ZWaveControllerCommandType.StartResetController)
				{
					Owner = this,
					WindowStartupLocation = WindowStartupLocation.CenterOwner,
				}.ShowDialog();

			}
		}
		/// <summary>
		/// Sending network updates always goes through the service dialog, whatever the stick type.
		/// </summary>
		private void mnuSendNetworkUpdates_Click(object sender, RoutedEventArgs e)
		{
			new ZWaveCommands(ZWaveControllerCommandType.StartSendNetwork)
			{
				Owner = this,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
			}.ShowDialog();

		}

		/// <summary>
		/// With a serial stick only an information box appears; other sticks open the
		/// StartReceiveNetwork service dialog.
		/// </summary>
		private void mnuReceiveNetworkUpdates_Click(object sender, RoutedEventArgs e)
		{

			if (DBSettings.usbStickType == UsbStickType.Serial)
			{
				try
				{
					MessageBox.Show("This function hasn't been implemented yet. ", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
				}
				catch (Exception ex)
				{
					Logger.writeLog("Error adding a new node with PrideVex library", ex);
					MessageBox.Show("There was a problem adding a new node. Please see the logs for more details.\r\n\r\n" + ex.Message, "AddNode Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}

			}
			else
			{
				new ZWaveCommands(ZWaveControllerCommandType.StartReceiveNetwork)
				{
					Owner = this,
					WindowStartupLocation = WindowStartupLocation.CenterOwner,
				}.ShowDialog();
			}
		}


		/// <summary>
		/// An empty roomId clears the room pane and skips subscribing. Otherwise the room is bound
		/// and its handler is removed and then added, so repeated selection leaves one
		/// subscription.
		/// </summary>
		private void RoomList_RoomSelected(Guid roomId, ProxyRoom room)
		{
			if (roomId == default(Guid))
			{
				this.rmDetails.DataContext = null;
				return;
			}
			this.rmDetails.DataContext = room;
			try
			{
				room.PropertyChanged -= room_PropertyChanged;
			}
			catch
			{
			}
			// And now we add it, or redundancy, so we never add 2 event handlers.
			room.PropertyChanged += new PropertyChangedEventHandler(room_PropertyChanged);
		}

		/// <summary>
		/// Saves the room id and name after every property change except the occupancy countdown,
		/// matched by the property name exactly as spelled here, so updates to that value trigger
		/// no save.
		/// </summary>
		private void room_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ProxyRoom room = sender as ProxyRoom;
			if (room != null)
			{
				if (e.PropertyName != "occupanyTimeLeft")
					WebServiceProxy.saveRoom(room.roomId, room.roomName);

			}

		}

		private void btnNewRoom_Click(object sender, RoutedEventArgs e)
		{
			NewRoom winNewRoom = new NewRoom();
			winNewRoom.Owner = this;
			winNewRoom.WindowStartupLocation = WindowStartupLocation.CenterOwner;

			// Like btnNewRule_Click: refresh first, then select the new room, and only when the
			// dialog returned true with an id.
			if (winNewRoom.ShowDialog() == true)
			{
				if (winNewRoom.roomId != null)
				{
					lstRooms.refresh();
					this.lstRooms.selectRoom((Guid)winNewRoom.roomId);
				}
			}

		}

		private void btnDeleteRoom_Click(object sender, RoutedEventArgs e)
		{
			// Refresh follows the delete so the removed room leaves the list.
			if (lstRooms.selectedRoom != null && MessageBox.Show("Are you sure you wish to delete the selected room?", "Delete Room", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				WebServiceProxy.deleteRoom(lstRooms.selectedRoom.roomId);
				lstRooms.refresh();
			}
		}

		/// <summary>
		/// Startup sequence. An .iha argument is handed to FileAssociator and the application is
		/// asked to shut down. Pending pupdate*.msi files are installed first and plugins load only
		/// afterwards; otherwise plugins load at once. Background threads then start for the
		/// controller guide, the cloud dialog, update checks, the title and notification refresher
		/// and file association, and service events are wired last.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{

			var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

			bool pluginUpdatesPending = false;


			try
			{
				string[] args = Environment.GetCommandLineArgs();
				// Every argument is checked, including the executable path at index 0; any one
				// containing .iha is read as a license file.
				if (args.Length >= 1)
				{
					foreach (string s in args)
					{
						if (s != null)
						{
							if (s.Contains(".iha"))
							{
								FileAssociator.readFile(s, this.Dispatcher);
								Application.Current.Shutdown(0);
							}
						}
					}
				}
			}
			catch { }


			// Look for new versions...
			if (Directory.EnumerateFiles(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "pupdate*.msi").Count() > 0)
			{
				// Updates r enecessary
				pluginUpdatesPending = true;


				// Installing runs on a pool thread so the window stays responsive; UI changes
				// inside it go through Dispatcher.Invoke.
				Task.Factory.StartNew(() =>
				{
					try
					{
						this.Dispatcher.Invoke((Action)(() =>
						{
							lblStatus.Visibility = Visibility.Visible;
							lblStatus.Text = "Installing plugin updates...";
							serviceMonitorStatusPanel.goOffline();

						}));

						// Enusre that the control has been closed

						int retries = 0;
						// The service must be gone before the installers run. Each pass stops it
						// and waits 5 seconds; after the sixth pass, about 30 seconds, retries
						// exceeds 5, the user is told to install the files by hand, and the task
						// ends without loading plugins.
						while (WebServiceProxy.testService())
						{
							ZWaveServiceHelper.stopZWaveService();
							Thread.Sleep(5000);
							retries++;
							if (retries > 5)
							{
								this.Dispatcher.Invoke((Action)(() =>
								{
								try
								{

									MessageBox.Show("Unable to shut down service. Please manually install update files found in Axial Server folder.");
								}
								catch (Exception ex)
								{
								}

								}));
								return;
							}
						}




						// Go!
						int fileCount = 0;
						// fileCount counts files already attempted, whether they succeeded or not,
						// and feeds the percentage.
						foreach (string file in Directory.EnumerateFiles(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "pupdate*.msi"))
						{
							try
							{
								this.Dispatcher.Invoke((Action)(() =>
								{
								try
								{
									// Percent is fileCount times 100 over the number of pupdate
									// files present when this line runs, in integer arithmetic.
									// Invoke is synchronous, so fileCount is read before the
									// increment below.
									pbStatus.Value = (fileCount * 100 / Directory.EnumerateFiles(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "pupdate*.msi").Count());
									pbStatus.Visibility = Visibility.Visible;
									lblStatus.Visibility = Visibility.Visible;
									lblStatus.Text = "Installing updates (" + (fileCount * 100 / Directory.EnumerateFiles(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "pupdate*.msi").Count()) + "%)...";
								}
								catch (Exception)
								{
								}

								}));

								// Installers whose name contains multi-user start with no
								// arguments, so their own interface shows; all others run with
								// /quiet. Each is given up to 60 seconds and then deleted, so a
								// later startup does not install it again.
								if (file.ToLower().Contains("multi-user"))
								{
									using (var myProcess = Process.Start(file, ""))
									{
										try
										{
											myProcess.WaitForExit(60000);
											myProcess.Close();
											File.Delete(file);
										}
										catch
										{
										}

									}
								}
								else
								{

									using (var myProcess = Process.Start(file, "/quiet"))
									{
										myProcess.WaitForExit(60000);
										myProcess.Close();
										File.Delete(file);

									}
								}
							}
							catch { }
							fileCount++;
						}
						// After the loop the progress UI is hidden, a restart is requested, and
						// plugins are loaded on the UI thread.
						this.Dispatcher.Invoke((Action)(() =>
						{
						try
						{



							// And, we're done
							pbStatus.Visibility = Visibility.Collapsed;
							lblStatus.Visibility = Visibility.Collapsed;
							MessageBox.Show("Updates are completed. Please restart Axial Server.", "Restart Axial Server", MessageBoxButton.OK);

							// Call the plugins
							processPlugins();
						}
						catch (Exception)
						{
						}

						}));
					}
					catch (Exception ex)
					{
						Logger.writeLog("Unable to check for updates and/or start plugins.", ex);
					}
				});


			}
			else
			{
				// Start the plugins, no updates needed...//
				processPlugins();
			}








			// Set title of window
			try
			{
				// Appends the assembly version to the current title; setTitle later replaces the
				// whole title.
				this.Title = this.Title + " " + version.ToString();
			}
			catch { }


			// With no controller type enabled, the setup guide opens about a second after load,
			// dispatched back to the UI thread.
			if (!DBSettings.useClipsalController && !DBSettings.useSonosController && !DBSettings.useZWaveController)
			{
				new Thread(() =>
				{
					Thread.Sleep(1000);
					this.Dispatcher.Invoke((Action)(() =>
					{
						new ControllerSetupGuide()
						{
							Owner = this,
							WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
						}.ShowDialog();
					}));
				})
				{ IsBackground = true }.Start();
			}

			// Only show this is we want it to show
			if (DBSettings.showSetupDialog)
			{
				// The cloud window is created here on the UI thread; the background thread only
				// decides when to show it.
				SELNERIO.InControl.Gui.Main.CloudRegister cloudWindow = new SELNERIO.InControl.Gui.Main.CloudRegister();
				new Thread(() =>
				{
					// Have to wait for the other window to load before being able to check its content...
					displayWindowIfNoOtherIsLoaded(cloudWindow);
				})
				{ IsBackground = true }.Start();
			}

			try
			{
				// A license other than ControllerNoInstall with no order id cannot be matched for
				// updates, so the user is asked to re-activate.
				if (lic != null && lic.productType != LicenseType.ControllerNoInstall)
				{
					if (lic.orderGuid == default(Guid))
					{
						MessageBox.Show("In order to check for updates, you need to re-activate your software. Once you do this, you will no longer need to activate your software again. Please contact support@homeautomation.example if you have lost your registration code.", "Auto-Update Activation Needed", MessageBoxButton.OK, MessageBoxImage.Asterisk);

					}
				}
			}
			catch
			{ }
			// Started even when the license lacks an order id; updateCheck returns early in that
			// case.
			new Thread(new ThreadStart(updateCheck)) { IsBackground = true }.Start();
			// Plugin downloads start only when no installers were found at startup.
			if (!pluginUpdatesPending)
			{
				Task.Factory.StartNew(() =>
				{
					updatePlugins();
				});
			}

			licenseCheck();

			// Phone home about launching...
			try
			{
				PhoneHome.log(string.Format("Starting up version {0}.", version));
			}
			catch { }



			try
			{
				// wire up the layout designer events
				fpLayoutDetails.backgroundChanged += new EventHandler(fpLayoutDetails_backgroundChanged);
				// Connects the layout details panel and the floor plan both ways: additions,
				// removals and background changes in the panel update the plan, and selections on
				// the plan update the panel.
				fpLayoutDetails.deviceAdded += new SELNERIO.InControl.Gui.FloorLayout.LayoutDetails.FloorPlanDeviceAddedEventHandler(fpLayoutDetails_deviceAdded);
				fpLayout.deviceSelected += new SELNERIO.InControl.Gui.FloorLayout.FloorPlan.DeviceSelectedEventHandler(fpLayout_deviceSelected);
				fpLayoutDetails.deviceRemoved += new SELNERIO.InControl.Gui.FloorLayout.LayoutDeviceProperties.DeviceRemovedHandler(fpLayoutDetails_deviceRemoved);
			}
			catch
			{ }

			// Two seconds after load, and then every 60 seconds, refreshes the title and the
			// remaining notification count in the status bar. The client is rebuilt from the
			// stored cloud credentials whenever it is not authenticated or returns no notification
			// info, so changed credentials are picked up on the next pass.
			new Thread(() =>
			{
				try
				{
					Thread.Sleep(2000);
					InControlHaComWebClient client = new InControlHaComWebClient(DBSettings.cloudUserName, DBSettings.cloudPassword);

					for (; ; )
					{
						setTitle();
						try
						{
							if (client.isAuthenticated)
							{
								var notificationInfo = client.getNotificationInfo();
								if (notificationInfo != null)
								{
									this.Dispatcher.Invoke((Action)(() =>
									{
										this.lblNotifications.Text = String.Format("Notifications: " + notificationInfo.remainingNotifications);
									}));
								}
								else
								{
									client = new InControlHaComWebClient(DBSettings.cloudUserName, DBSettings.cloudPassword);
								}
							}
							else
							{
								client = new InControlHaComWebClient(DBSettings.cloudUserName, DBSettings.cloudPassword);
							}
						}
						catch (Exception ex)
						{
						}
						Thread.Sleep(60000);
					}
				}
				catch
				{
				}
			})
			{ IsBackground = true }.Start();


			// Registers the .iha extension with this executable and its icon on a background
			// thread; failures are ignored.
			new Thread(() =>
			{
				try
				{
					var exe = System.Reflection.Assembly.GetExecutingAssembly().Location;
					var icon = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(exe), "images", "InControlHa.ico");
					FileAssociator.Associate(".iha", "InControlHa", "InControl Home Automation License File", icon, exe);
				}
				catch
				{
				}

			})
			{ IsBackground = true }.Start();

			// Recovery-mode and status events from the service proxy drive the status bar through
			// the handlers below.
			WebServiceProxy.getHaServiceProxy().onRecoveryModeStarted += new WebServiceProxy.RecoveryModeStartedEventHandler(MainWindow_onRecoveryModeStarted);
			WebServiceProxy.getHaServiceProxy().onStatusUpdate += new WebServiceProxy.StatusUpdateEventHandler(MainWindow_onStatusUpdate);


		}

		/// <summary>
		/// Shows the message with the percent rounded to a whole number when showPercent is set;
		/// for example, Healing with 42.6 gives Healing (43%). When showStatus is false the label
		/// is emptied but stays visible.
		/// </summary>
		void MainWindow_onStatusUpdate(Guid? deviceId, string message, double percent, bool showPercent, bool showStatus)
		{
			if (showStatus)
			{
				string displayMessage = message;
				if (showPercent)
				{
					displayMessage = String.Format("{0} ({1:N0}%)", message, percent);
				}
				setStatusMessage(displayMessage);
			}
			else
			{
				setStatusMessage("");
			}
		}

		/// <summary>
		/// The build date is version.Build days after a fixed base date. A warning shows only when
		/// all three hold: the build is newer than the maintenance expiry, an expiry is set (not
		/// MinValue), and the license covers only a lower major version than this one. A license
		/// valid through the current major version never warns.
		/// </summary>
		private void licenseCheck()
		{
			Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			DateTime buildDate = new DateTime(2000, 1, 1).AddDays(version.Build);
			// Maintenance license
			SELNERIO.Common.License license = SELNERIO.Common.License.readKey();
			if (buildDate > license.maintExpireDate && license.maintExpireDate != DateTime.MinValue && license.validThroughMajorVersion < version.Major)
			{
				//License has expired and is invalid
				MessageBox.Show("Your license has expired and is not valid with this version of Axial Control. If you feel this is a mistake, please email support@homeautomation.example for help.", "Activation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
			}
		}

		/// <summary>
		/// Loads every dll in the plugins folder beside the executable. For each exported type
		/// implementing IPluginMenuItem with a public parameterless constructor, it creates one
		/// instance and adds a top-level menu under mainMenuPlugins with its sub-menus. A plugin
		/// that fails to load is logged and skipped while the rest still load.
		/// </summary>
		private void processPlugins()
		{
			//Set global callback helper for plugin gui base
			PluginGuiWindow.setWebServiceProxyCallback(new PluginCallbackHelper());

			// Load Plugins
			try
			{
				var directory = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "plugins"));
				foreach (var file in directory.EnumerateFiles("*.dll"))
				{
					bool logged = false;
					try
					{
						var asTypeLibrary = System.Reflection.Assembly.LoadFrom(file.FullName);
						foreach (var classType in asTypeLibrary.GetExportedTypes())
						{
							foreach (var iface in classType.GetInterfaces())
							{
								if (iface == (typeof(IPluginMenuItem)))
								{
									// Found GUI interface...
									var constructor = classType.GetConstructor(Type.EmptyTypes);
									if (constructor != null && constructor.IsPublic)
									{
										var ip = constructor.Invoke(null) as IPluginMenuItem;
										if (ip != null)
										{
											logged = true;
											MenuItem mainMenu = new MenuItem();
											mainMenu.Header = ip.mainMenuName();
											mainMenuPlugins.Items.Add(mainMenu);
											if (ip.subMenus() != null)
											{
												foreach (var subMenu in ip.subMenus())
												{
													MenuItem m = new MenuItem();
													m.Header = subMenu.menuName;
													// Each sub-menu item carries its PluginSubMenuItem
													// in Tag, so pluginSubMenu_Click finds it without a
													// lookup table.
													m.Click += new RoutedEventHandler(pluginSubMenu_Click);
													m.Tag = subMenu;
													mainMenu.Items.Add(m);

												}
											}


										}

									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						Logger.writeLog("Error loading plugin " + file.FullName, ex);
						logged = false;
					}
				}

			}
			catch (Exception ex)
			{
				Logger.writeLog("Error while loading GUI plugins: ", ex);
			}
		}



		/// <summary>
		/// Hands the click to the plugin's sub-menu object, passing this window.
		/// </summary>
		void pluginSubMenu_Click(object sender, RoutedEventArgs e)
		{
			MenuItem mnu = sender as MenuItem;
			if (mnu != null)
			{
				PluginSubMenuItem psmi = mnu.Tag as PluginSubMenuItem;
				if (psmi != null)
				{
					psmi.raiseMenuClicked(this);
				}

			}
		}

		/// <summary>
		/// Checks every 6 seconds to see if other windows are open, then displays the provided window.
		/// Threaded so it doesn't block the main thread
		/// </summary>
		/// <param name="windowToDisplay"></param>
		private void displayWindowIfNoOtherIsLoaded(Window windowToDisplay)
		{
			Thread.Sleep(6000);
			// Starts at 1 so that if counting fails, the dialog is still shown.
			int currentWindowCount = 1;
			this.Dispatcher.Invoke((Action)(() =>
			{
				try
				{
					// Counted on the UI thread because Application.Current.Windows belongs to it.
					currentWindowCount = Application.Current.Windows.Cast<Window>().Count(w => w.IsVisible);
				}
				catch { }
			}));
			// Only the main window visible means no other dialog is open; otherwise a new thread
			// repeats the 6-second wait and the check until that holds.
			if (currentWindowCount <= 1)
			{
				this.Dispatcher.Invoke((Action)(() =>
				{
					windowToDisplay.Owner = this;
					windowToDisplay.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
					windowToDisplay.ShowDialog();
				}));
			}
			else
			{
				new Thread(() =>
				{
					displayWindowIfNoOtherIsLoaded(windowToDisplay);
				})
				{ IsBackground = true }.Start();
			}
		}

		private void fpLayoutDetails_deviceAdded(Guid deviceId)
		{
			this.fpLayout.addDevice(deviceId);
		}

		private void fpLayoutDetails_deviceRemoved(SELNERIO.InControl.Gui.FloorLayout.FloorPlan.FloorPlanDisplayDevice device)
		{
			fpLayout.removeDevice(device);
		}

		private void fpLayoutDetails_backgroundChanged(object sender, EventArgs e)
		{
			fpLayout.reloadBackground();
		}

		private void fpLayout_deviceSelected(SELNERIO.InControl.Gui.FloorLayout.FloorPlan.FloorPlanDisplayDevice selectedDevice)
		{
			this.fpLayoutDetails.setSelectedDevice(selectedDevice);

		}

		/// <summary>
		/// Asks the cloud service for current plugin versions and compares each by major and minor
		/// with the FileVersion of its master file in the plugins folder. Build and revision are
		/// ignored, so local 1.2.9 against remote 1.2.0 needs no update while 1.2 against 1.3 does.
		/// Needed updates are saved beside the executable as pupdate_name_version.msi, which
		/// Window_Loaded installs on the next start.
		/// </summary>
		private void updatePlugins()
		{
			try
			{
				var client = new InControlHaComWebClient(DBSettings.cloudUserName, DBSettings.cloudPassword);
				InControlaHaPlugins plugins = client.checkPluginUpdates();
				string pluginDirectory = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "plugins");

				List<InControlHaPlugin> updated = new List<InControlHaPlugin>();

				foreach (InControlHaPlugin plugin in plugins.plugins)
				{
					try
					{
						// Plugins with no master file name are skipped entirely.
						if (!String.IsNullOrEmpty(plugin.masterFileName))
						{


							// Try to check local version of files for both zwave and gui versions, set needupdate accordingly
							string guiFile = Path.Combine(pluginDirectory, plugin.masterFileName);
							bool needUpdate = false;


							if (File.Exists(guiFile))
							{
								Version v = new Version(FileVersionInfo.GetVersionInfo(guiFile).FileVersion);
								needUpdate = v.Major < plugin.version.Major || (v.Major == plugin.version.Major && v.Minor < plugin.version.Minor);
								Logger.writeLog(String.Format("PluginUpdate: {0} update needed because {2} is < {1}", plugin.pluginName, plugin.version, v));
							}
							else
							{
								Logger.writeLog("PluginUpdate: " + plugin.pluginName + ": Plugin update needed because file " + guiFile + " does not exist.");
								// A missing master file always counts as needing an update.
								needUpdate = true;
							}

							// If need, download and set a flag!
							if (needUpdate)
							{
								WebClient wc = new WebClient();
								try
								{

									var updateDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
									var localFilename = Path.Combine(updateDirectory, String.Format("pupdate_{1}_{0}.msi", plugin.version.ToString(), plugin.pluginName));

									// Rejects names that would place the file anywhere but
									// directly in the executable folder, such as a plugin name
									// containing a directory separator.
									if (!isDirectlyInDirectory(localFilename, updateDirectory))
									{
										Logger.writeLog("PluginUpdate: " + plugin.pluginName + ": Skipping update because the plugin name is not a valid file name.");
									}
									else
									{
										try
										{
											wc.DownloadFile(plugin.downloadUrl, localFilename);
											// downloadUrl is replaced by the local path once the
											// file is saved.
											plugin.downloadUrl = localFilename;
											updated.Add(plugin);
										}
										catch (Exception ex)
										{
											Logger.writeLog("PluginUpdate: Unable to download update", ex);
										}
									}


								}
								finally
								{
									wc.Dispose();
								}
							}
						}
					}
					catch (Exception ex)
					{
					}
				}


				if (updated.Count > 0)
				{
					// print messagebox on UI thread...
					string updatedPlugins = "";
					foreach (var u in updated)
					{
						// Lists major.minor only, matching the comparison above.
						updatedPlugins += String.Format("    {0} - Version {1}.{2}\r\n", u.pluginName, u.version.Major, u.version.Minor);
					}
					// BeginInvoke queues the message on the UI thread without blocking this pool
					// thread.
					this.Dispatcher.BeginInvoke((Action)(() => MessageBox.Show("There are updates available for the following plugins. They will be installed next time Axial Server is restarted. \r\n\r" + updatedPlugins, "Updated Plugins", MessageBoxButton.OK, MessageBoxImage.Information)));

				}

			}
			catch (Exception ex)
			{
				Logger.writeLog("Unable to check for plugin updates", ex);
			}
		}

		/// <summary>
		/// Resolves filePath to a full path and compares its parent folder with directory, ignoring
		/// case and trailing separators. For directory C:\app, C:\app\x.msi passes while
		/// C:\app\sub\x.msi fails.
		/// </summary>
		private static bool isDirectlyInDirectory(string filePath, string directory)
		{
			string fileDirectory = Path.GetDirectoryName(Path.GetFullPath(filePath));
			string baseDirectory = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			return fileDirectory != null && String.Equals(fileDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), baseDirectory, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Runs on a background thread and returns silently if the license has no order id, if the
		/// service has no version for versionTag and that id, or on any error. A version newer than
		/// this assembly leads to a prompt on the UI thread; on Yes the installer downloads
		/// asynchronously to update_version.exe beside the executable, with that file name passed
		/// as UserState.
		/// </summary>
		private void updateCheck()
		{
			try
			{
				InControlClient homeService = InControlHomeService.getInControlHomeService();

				if (lic.orderGuid == default(Guid))
				{
					// Software has not been activated
					return;
				}

				VersionDto version = homeService.getLatestVersionByTagRegCode(versionTag, lic.orderGuid);

				if (version == null)
				{
					// No versions for this tag,regcode
					return;
				}

				var latestVersion = new Version(version.versionString);
				string downloadUrl = version.downloadUrl;
				var myVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
				if (myVersion < latestVersion)
				{
					this.Dispatcher.BeginInvoke((Action)(() =>
					{
						if (System.Windows.MessageBox.Show("There is a new version of Axial Server. Would you like to download it now?", "New Version", MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == MessageBoxResult.Yes)
						{
							WebClient webClient = new WebClient();
							webClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(webClient_DownloadFileCompleted);
							webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(webClient_DownloadProgressChanged);
							var localFilename = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "update_" + latestVersion.ToString() + ".exe");
							webClient.DownloadFileAsync(new Uri(downloadUrl), localFilename, localFilename);
						}
					}));

				}
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>
		/// Download progress is pushed to the status bar through the Dispatcher.
		/// </summary>
		void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			try
			{
				this.Dispatcher.Invoke((Action)(() =>
				{
					try
					{
						pbStatus.Value = e.ProgressPercentage;
						pbStatus.Visibility = Visibility.Visible;
						lblStatus.Visibility = Visibility.Visible;
						lblStatus.Text = "Downloading (" + e.ProgressPercentage + "%)...";
					}
					catch (Exception)
					{
					}

				}));
			}
			catch
			{
			}
		}
		/// <summary>
		/// On success launches the downloaded installer, stops the service and shuts the
		/// application down; on error reports the message; a cancelled download only hides the
		/// progress bar.
		/// </summary>
		void webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			if (!e.Cancelled)
			{
				if (e.Error != null)
				{
					System.Windows.MessageBox.Show(String.Format("The update was unable to be downloaded: {0}", e.Error.Message), "Update Failed", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

				}
				else
				{
					System.Windows.MessageBox.Show("The update has finished downloading. Axial Server will now exit and the update will start.", "Update", MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
					string localFilename = e.UserState as string;
					if (localFilename != null)
					{
						using (var myProcess = Process.Start(localFilename))
						{
							myProcess.Close();
						}
						try
						{
							ZWaveServiceHelper.stopZWaveService();
						}
						catch { }
						Application.Current.Shutdown(0);
					}
				}

			}

			pbStatus.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Saves the layout, stops the service console, then kills this process outright, which
		/// also ends every background thread started in Window_Loaded.
		/// </summary>
		private void Window_Closed(object sender, EventArgs e)
		{
			saveWindowState();
			ZWaveServiceHelper.stopServiceConsole();
			Process.GetCurrentProcess().Kill();
		}

		private void btnVideo_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Process.Start("http://youtu.be/pO5urgFyJeg");
			}
			catch
			{
				MessageBox.Show("Unable to start browser. Please view video online at http://youtu.be/pO5urgFyJeg");
			}
		}

		/// <summary>
		/// Stores position, size and state as strings in DBSettings for Window_SourceInitialized_1
		/// to restore.
		/// </summary>
		private void saveWindowState()
		{
			try
			{
				DBSettings.setSetting("WindowLeft", this.Left.ToString());
				DBSettings.setSetting("WindowTop", this.Top.ToString());
				DBSettings.setSetting("WindowWidth", this.Width.ToString());
				DBSettings.setSetting("WindowHeight", this.Height.ToString());
				DBSettings.setSetting("WindowState", this.WindowState.ToString());
			}
			catch
			{
			}
		}
		/// <summary>
		/// Restores saved bounds before the window is shown. They apply only when all four parse to
		/// non-zero integers, so a window saved at left 0 is not restored, and a value saved with a
		/// fraction fails to parse and stays 0. A missing or unreadable state becomes Normal, the
		/// enum default that TryParse assigns on failure.
		/// </summary>
		private void Window_SourceInitialized_1(object sender, EventArgs e)
		{
			try
			{

				int left, top, width, height;
				WindowState state = this.WindowState;
				int.TryParse(DBSettings.getSetting("WindowLeft"), out left);
				int.TryParse(DBSettings.getSetting("WindowTop"), out top);
				int.TryParse(DBSettings.getSetting("WindowWidth"), out width);
				int.TryParse(DBSettings.getSetting("WindowHeight"), out height);
				Enum.TryParse(DBSettings.getSetting("WindowState"), out state);
				if (left != 0 && top != 0 && width != 0 && height != 0)
				{
					this.Left = left;
					this.Top = top;
					this.Width = width;
					this.Height = height;
					this.WindowState = state;
				}
			}
			catch
			{
			}

		}

		private void Window_KeyUp(object sender, KeyEventArgs e)
		{
			// F1 opens the rooms help page on tab index 3 and the general screen reference on any
			// other tab.
			if (e.Key == Key.F1)
			{
				int tabIndex = this.tabControl1.SelectedIndex;
				if (tabIndex == 3)
				{
					Util.launchBrowser("http://docs.homeautomation.example/home/rooms");
				}
				else
				{
					Util.launchBrowser("http://docs.homeautomation.example/home/screen-reference");
				}
			}
		}
		/// <summary>
		/// When the rules notice last showed; starts at DateTime.MinValue, so the first visit shows
		/// it.
		/// </summary>
		private DateTime lastDisplayDate;

		private void tabControl1_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Tab index 4 shows the rules notice at most once every 10 minutes.
			if (tabControl1.SelectedIndex == 4)
			{
				if ((DateTime.Now - lastDisplayDate).TotalMinutes > 10)
				{
					lastDisplayDate = DateTime.Now;
					System.Windows.MessageBox.Show("NOTE: PLEASE READ THIS!\r\n\rRules have been replaced with scene triggers and conditions. Please consider using them instead of rules, as support for rules will be ending soon.", "Rules are going away", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
				}
			}
		}

		private void btnAddDevice_Click(object sender, RoutedEventArgs e)
		{
			mnuAddDevice_Click(sender, e);
		}

		private void btnRemoveDevice_Click(object sender, RoutedEventArgs e)
		{
			mnuRemoveDevice_Click(sender, e);
		}



		/// <summary>
		/// Marshals onto the UI thread with Invoke, so any thread may call it; the caller blocks
		/// until the label is updated.
		/// </summary>
		private void setStatusMessage(string message)
		{
			this.Dispatcher.Invoke((Action)(() =>
			{
				lblStatus.Visibility = Visibility.Visible;
				lblStatus.Text = message;

			}));

		}

		/// <summary>
		/// After confirmation, asks the service to enter recovery mode and stores the flag that
		/// MainWindow_Activated reads to show the recovery buttons.
		/// MainWindow_onRecoveryModeStarted reacts to the service's recovery event.
		/// </summary>
		private void mnuStartRecovery_click(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show("This will reset your USB stick and put your controller into recovery mode!\r\n\r\nAre you sure you wish to enter recovery mode?", "Recovery Mode", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
			{
				this.setStatusMessage("Please wait, entering recovery mode...");
				WebServiceProxy.getHaServiceProxy().setRecoveryMode(true);
				DBSettings.recoveryMode = true;
			}
		}

		/// <summary>
		/// true clears the status, marks the service panel offline and tells the user to reset the
		/// stick and re-add devices. false shows a restart message and marks the panel offline,
		/// then after 10 seconds on a pool thread marks it online again and clears the status.
		/// </summary>
		void MainWindow_onRecoveryModeStarted(bool started)
		{
			if (started)
			{
				setStatusMessage("");
				this.Dispatcher.Invoke((Action)(() =>
				{
					serviceMonitorStatusPanel.goOffline();
					MessageBox.Show("Please reset your USB stick, then add each device in to recover it.", "Recovery Mode", MessageBoxButton.OK, MessageBoxImage.Information);
				}));
			}
			else
			{

				setStatusMessage("Restarting server...");

				serviceMonitorStatusPanel.goOffline();
				Task.Factory.StartNew(() =>
				{
					Thread.Sleep(10000);
					serviceMonitorStatusPanel.goOnline();
					setStatusMessage("");

				});
			}

		}

		/// <summary>
		/// Menu route to btnRecoveryDevices_Click.
		/// </summary>
		private void mnuMatchRecovery_click(object sender, RoutedEventArgs e)
		{
			this.btnRecoveryDevices_Click(sender, e);
		}

		/// <summary>
		/// Counterpart of mnuStartRecovery_click: confirms, tells the service to leave recovery
		/// mode and clears the stored flag.
		/// </summary>
		private void mnuExitRecovery_click(object sender, RoutedEventArgs e)
		{

			if (MessageBox.Show("Are you sure you wish to exit recovery mode?", "Recovery Mode", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				this.setStatusMessage("Ending recovery mode.");
				WebServiceProxy.getHaServiceProxy().setRecoveryMode(false);
				DBSettings.recoveryMode = false;

			}
		}
		/// <summary>
		/// Builds the title from the assembly version plus the license edition. A license whose
		/// expireDate lies in the future counts as a trial and shows the days left, so 3.2 days
		/// gives 3 days remaining; otherwise the productType name is shown. It is also called from
		/// the notification thread, so the title is set through Dispatcher.Invoke.
		/// </summary>
		private void setTitle()
		{
			try
			{
				var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
				string totalTitle = "Axial Server " + version.ToString();
				if (this.lic.expireDate != null && this.lic.expireDate > DateTime.Now)
				{
					this.Dispatcher.Invoke((Action)(() =>
					{
						try
						{
							var days = new TimeSpan(lic.expireDate.Value.Ticks - DateTime.Now.Ticks).TotalDays;
							this.Title = totalTitle + String.Format(" - Trial Edition {0:0} day{1} remaining.", days, (days >= 2) ? "s" : "");
						}
						catch
						{
						}
					}));
				}
				else
				{
					this.Dispatcher.Invoke((Action)(() =>
					{
						try
						{

							this.Title = totalTitle + String.Format(" - {0} Edition", lic.productType);
						}
						catch
						{
						}

					}));
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Pairs each newly included device with an old device flagged for recovery. For each new
		/// device, Yes opens MatchOldDevice, No skips to the next, and Cancel stops the whole pass.
		/// A confirmed match is sent to the service, both devices lose their recovery flags in this
		/// client so they are not offered again, and the new device is hidden.
		/// </summary>
		private void btnRecoveryDevices_Click(object sender, RoutedEventArgs e)
		{
			List<HaProxyDevice> newDevices = WebServiceProxy.getHaServiceProxy().devices.Where(d => d.haDevice.isNewRecoveryDevice).ToList();
			List<HaProxyDevice> oldDevices = WebServiceProxy.getHaServiceProxy().devices.Where(d => d.haDevice.isOldRecoveryDevice).ToList();

			if (newDevices.Count == 0)
			{
				MessageBox.Show("You do not have any newly included z-wave devices.", "Nothing to Match", MessageBoxButton.OK, MessageBoxImage.Information);
				return;

			}

			foreach (HaProxyDevice newDevice in newDevices)
			{
				MessageBoxResult result = MessageBox.Show(String.Format("Would you like to match new device '{0}' to an old device now?", newDevice.deviceName), "Match Device", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
				if (result == MessageBoxResult.Yes)
				{
					// Dialog with list of old devices
					var w = new SELNERIO.InControl.Gui.Main.MatchOldDevice();
					w.oldDevices = oldDevices;
					w.Owner = this;
					w.newDevice = newDevice.haDevice;
					w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
					w.Title = String.Format("Find original device for {0}", newDevice.deviceName);
					w.ShowDialog();



					if (w.DialogResult == true)
					{
						// Find the actual device
						var actualDevice = w.chosenDeviceId;
						// Send the event that the matching was done...
						WebServiceProxy.getHaServiceProxy().sendMatchRecoveryDevice(newDevice.deviceId, actualDevice);

						// Set the recovery messages true so we don't try to match these again...
						HaProxyDevice selectedDevice = oldDevices.Where(d => d.deviceId == w.chosenDeviceId).FirstOrDefault();
						selectedDevice.haDevice.isOldRecoveryDevice = false;
						newDevice.haDevice.isNewRecoveryDevice = false;

						// Set this one to hidden
						WebServiceProxy.setDeviceVisibility(newDevice.deviceId, false);

					}

				}
				else if (result == MessageBoxResult.Cancel)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Same confirmation and steps as the exit-recovery menu item.
		/// </summary>
		private void btnExitRecovery_Click(object sender, RoutedEventArgs e)
		{
			mnuExitRecovery_click(sender, e);
		}

	}
}
