/*
 * Handles the main window's events for a Z-Wave PC controller: it reconnects to the last used
 * device on load, saves state on close, toggles the docked views and the settings dialog, and runs
 * a local firmware update from an Intel hex file. Device detection and flashing run inside
 * ControllerManager.DoAction with a progress message. Each handler writes its result into a
 * captured local variable and reads it as soon as DoAction returns. All handlers share
 * Settings.Default.LastUsedDevice as the key under which each device's
 * ExternalCommandClassesStorage is saved and restored through StoragePerPort.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using WeifenLuo.WinFormsUI.Docking;

using Pridevex.Framework;
using Pridevex.ZWave.SerialPortTransport;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.ZWaveHAL.Polling;

using Pridevex.PCController.Controllers;
using Pridevex.PCController.Classes;
using Pridevex.PCController.Layout;
using Pridevex.PCController.Properties;
using System.Data;
using System.Threading;

namespace Pridevex.PCController.Actions
{
    /// <summary>
    /// Actions for MainForm.
    /// </summary>
    public class MainFormActions : BaseAction
    {
        #region Fields
        #endregion

        #region Constructors and destructor
        /// <summary> 
        /// Constructor for Action None.
        /// </summary> 
        public MainFormActions(ControllerManager controller) : base(controller) { }
        #endregion

        #region Public methods        
        #endregion

        #region Private methods

        /// <summary>
        /// Refreshes the status bar and the local firmware menu item from DocumentModel.Controller.
        /// HomeId is shown in hex, and the node id is shown as three digits, so an Id of 1 shows as
        /// "001". With no controller, both labels are blanked and the menu item is disabled.
        /// </summary>
        private void DocumentModel_ControllerChanged(object sender, EventArgs e)
        {
            // The status text is cleared in both branches, so it never keeps a message from the
            // previous controller.
            this.ControllerManager.MainForm.LabelStatusText = "";
            if (this.ControllerManager.DocumentModel.Controller != null)
            {
                this.ControllerManager.MainForm.LabelHomeIdText = Tools.GetHex(this.ControllerManager.DocumentModel.Controller.HomeId);
                this.ControllerManager.MainForm.LabelNodeIdText = this.ControllerManager.DocumentModel.Controller.Id.ToString("000");
                this.ControllerManager.MainForm.LocalFirmwareUpdateToolStripMenuItem.Enabled = true;
            }
            else
            {
                this.ControllerManager.MainForm.LabelHomeIdText = "";
                this.ControllerManager.MainForm.LabelNodeIdText = "";
                this.ControllerManager.MainForm.LocalFirmwareUpdateToolStripMenuItem.Enabled = false;
            }
        }
        
        // Form1 events
        public void OnFormLoad(Object sender, EventArgs e)
        {
            // Reload settings.
            Settings.Default.Reload();

            // Settings reloaded.
            LayoutManager.OnLoad(this.ControllerManager, this.DeserializeDockContent);

            // Load and select last used device if exists.
            if (!String.IsNullOrEmpty(Settings.Default.LastUsedDevice))
            {
                // GetData fills the storage by reference from the stored blob for this device key.
                // When it reports no saved entry, a fresh 2000-byte buffer is used instead.
                if (!StoragePerPort.GetData(Settings.Default.CommandClassesStore, Settings.Default.LastUsedDevice, ref this.ControllerManager.DocumentModel.ExternalCommandClassesStorage))
                {
                    this.ControllerManager.DocumentModel.ExternalCommandClassesStorage = new byte[2000];
                }
                
                // Declared outside the delegate so the detection inside DoAction can hand the
                // controller back to this method.
                IController controller = null;
                this.ControllerManager.DoAction(new EventHandler(
                    delegate
                    {
                        // Try to detect previous device.

                        controller = this.ControllerManager.Actions.CommonActions.DetectDevice(Settings.Default.LastUsedDevice, Settings.Default.LastUsedDevice.StartsWith("socket:///"));
                    }), null, Resources.MsgSettingsDetectInterface, false, 0x00);
                // The device must both answer detection and report a controller library; otherwise
                // no controller is set up and local firmware update stays disabled.
                if (controller != null && IsControllerLibrary(controller.Version.Library))
                {
                    // The document model receives the controller before
                    // CommonActions.SetUpController runs the remaining initialization.
                    this.ControllerManager.DocumentModel.SetUpController(controller);

                    //do all things needed for Controler initialization
                    this.ControllerManager.Actions.CommonActions.SetUpController();
                    this.ControllerManager.MainForm.LocalFirmwareUpdateToolStripMenuItem.Enabled = true;
                }
                else
                {
                    this.ControllerManager.MainForm.LocalFirmwareUpdateToolStripMenuItem.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Shuts down in a fixed order: the ERTT window first, then the controller and the
        /// per-device storage, then the HAL and the layout. Settings.Default.Save runs last, after
        /// CommandClassesStore has been updated, so that value is persisted.
        /// </summary>
        public void OnFormClosing(Object sender, EventArgs e)
        {
            //Check if ERTT form is still open
            if (this.ControllerManager.ErttForm != null)
            {
                this.ControllerManager.ErttForm.Close();
            }

            if (this.ControllerManager.DocumentModel.Controller != null &&
                this.ControllerManager.DocumentModel.Controller.ConnectionStatus == ConnectionStatuses.Disconnected)
            {
                this.ControllerManager.DocumentModel.Controller.Close();
            }

            // Save last used device storage
            if (this.ControllerManager.DocumentModel.ExternalCommandClassesStorage != null &&
                Settings.Default.LastUsedDevice != null)
            {
                // StoreData returns the whole updated store with this device's bytes under the
                // LastUsedDevice key, and the result replaces the setting.
                Settings.Default.CommandClassesStore =
                    StoragePerPort.StoreData(Settings.Default.CommandClassesStore, Settings.Default.LastUsedDevice,
                                             this.ControllerManager.DocumentModel.ExternalCommandClassesStorage);
            }

            this.ControllerManager.Actions.CommonActions.FinalizeEntryPointHAL();

            LayoutManager.OnClose(this.ControllerManager);

            Settings.Default.Save();
        }
        
        /// <summary>
        /// Ctrl+E is the keyboard shortcut for the same ERTT view the ERTT menu command opens.
        /// </summary>
        public void OnKeyUp(Object sender, KeyEventArgs e)
        {
            // Process main window hot-keys.
            if (e.Control && e.KeyCode == Keys.E)
                this.ControllerManager.ShowView(typeof(ErttForm), true);
        }

        public void OnErttClick(Object sender, EventArgs e)
        {
            this.ControllerManager.ShowView(typeof(ErttForm), true);
        }

        public void OnTopologyMapToolStripMenuItemClick(Object sender, EventArgs e)
        {
            // Each view toggle passes its menu item's current Checked state to ShowView together
            // with the form type.
            this.ControllerManager.ShowView(typeof(RoutingTableForm),
                ControllerManager.MainForm.TopologyMapToolStripMenuItem.Checked);
        }

        public void OnPollToolStripMenuItemClick(Object sender, EventArgs e)
        {
            this.ControllerManager.ShowView(typeof(PollForm),
                ControllerManager.MainForm.PollToolStripMenuItem.Checked);
        }
		public void OnFirmwareUpdateToolStripMenuItemClick(Object sender, EventArgs e)
        {
            this.ControllerManager.ShowView(typeof(FirmwareUpdateForm),
                ControllerManager.MainForm.FirmwareUpdateToolStripMenuItem.Checked);
        }
        public void  OnLocalFirmwareUpdateToolStripMenuItemClick(Object sender, EventArgs e)
        {
            // An empty name or a path that no longer exists skips the update entirely, so nothing
            // is written to the controller.
            string fileName = this.ControllerManager.Actions.CommonActions.BrowseFile();

            if(!String.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                // Local Firmware Update started.
                this.ControllerManager.DoAction(new Action<IController, string>(this.OnLocalFirmwareUpdate), new object[] { this.ControllerManager.DocumentModel.Controller, fileName },
                    "Please wait until the Local Firmware Update completed...", false, 0x00);

                // Local Firmware Update completed.
                IController controller = null;
                // The update closes and drops the controller, so this step reconnects through
                // LastUsedDevice. It tries up to 5 times with a 1-second pause after each failed
                // attempt, which can take roughly five seconds plus the detection time.
                this.ControllerManager.DoAction(new EventHandler(
                    delegate
                    {
                        int attemptsNumber = 5;
                        for (int i = 0; i < attemptsNumber; i++)
                            {
                            // Try to detect previous device.
                            controller = this.ControllerManager.Actions.CommonActions.DetectDevice(Settings.Default.LastUsedDevice, Settings.Default.LastUsedDevice.StartsWith("socket:///"));
                            // The counter is shown as i + 1, so the first pass reads "attempt 1 of
                            // 5".
                            this.ControllerManager.ChangeProgressInfo(String.Format("Connecting to device...\nattempt {0} of 5...", (i+1).ToString()));
                            if (controller != null)
                            {
                                break;
                            }

                            Thread.Sleep(1000);
                        }
                    }), null, Resources.MsgSettingsDetectInterface, false, 0x00);
                if (controller != null && IsControllerLibrary(controller.Version.Library))
                {
                    this.ControllerManager.DocumentModel.SetUpController(controller);

                    //do all things needed for Controler initialization
                    this.ControllerManager.Actions.CommonActions.SetUpController();
                    this.ControllerManager.MainForm.LocalFirmwareUpdateToolStripMenuItem.Enabled = true;
                }
                else
                {
                    this.ControllerManager.MainForm.LocalFirmwareUpdateToolStripMenuItem.Enabled = false;
                    this.ControllerManager.ShowMessage(Resources.MsgNoControllerDevice, false);
                }
                // Raised whether or not the reconnect succeeded, so views refresh after the
                // devices, groups and routes were cleared.
                this.ControllerManager.DocumentModel.SetDocumentModelStateChanged();
            }
        }

        /// <summary>
        /// Runs inside DoAction with the controller and the hex file name. Nothing happens unless
        /// the controller is connected and FirmwareUpdateNvmInit succeeds. The image is written in
        /// fragments between a FirmwareUpdateNvmSetNewImage(false) and a
        /// FirmwareUpdateNvmSetNewImage(true) call, and then the controller is reset and released.
        /// </summary>
        public void OnLocalFirmwareUpdate(IController controller, string fileName)
        {
            if (controller != null && controller.ConnectionStatus == ConnectionStatuses.Connected)
            {
                // Prepare for update.
                if (controller.FirmwareUpdateNvmInit())
                {
                    this.ControllerManager.LogManager.LogMessage("Local Firmware Update started...");

                    // Called with false before any fragment is written; the call with true comes
                    // only after every write has returned without an exception.
                    controller.FirmwareUpdateNvmSetNewImage(false);

                    // Create complete bin dataset.
                    SortedList<short, List<byte>> intelHexList = HexFileHelper.ReadIntelHexFile(fileName, 0xff);
                    // The hex records are flattened into a 0x20000-byte request filled with 0xff
                    // where the file has no data. At 128 bytes per fragment, a 0x20000-byte image
                    // makes 1024 writes.
                    byte[] binData = HexFileHelper.GetBytes(intelHexList, 0x20000, 0xff);

                    // Generate packets.
                    List<byte[]> fragments = GenerateOutput(binData, 0);
                    // NVM offset of the current fragment. GenerateOutput was called with size 0,
                    // so the fragment size stays at its current value and the offsets match the
                    // fragments.
                    int binPckPos = 0;
                    for (int i = 0; i < fragments.Count; ++i)
                    {
                        this.ControllerManager.ChangeProgressInfo("Please wait until the Local Firmware Update completed...\n" +
                            string.Format("packet# {0} of {1} written...", (i + 1).ToString(), fragments.Count));
                        // A failed write aborts the whole update.
                        // FirmwareUpdateNvmSetNewImage(true) and the soft reset are never reached.
                        try
                        {
                            // The fragment length is cast to short, which holds any fragment
                            // produced at the 128-byte size.
                            controller.FirmwareUpdateNvmWrite(binPckPos, (short)fragments[i].Length, fragments[i]);
                        }
                        catch (Exception ex)
                        {
                            // On failure the document model's controller is closed, disposed and
                            // cleared, and every device, poll, association and route collection is
                            // emptied before returning.
                            this.ControllerManager.LogManager.LogMessage("Local Firmware Update failed: " + ex.Message);
                            this.ControllerManager.DocumentModel.Controller.Close();
                            this.ControllerManager.DocumentModel.Controller.Dispose();
                            this.ControllerManager.DocumentModel.Controller = null;
                            this.ControllerManager.DocumentModel.Devices.Clear();
                            this.ControllerManager.DocumentModel.PollDevices.Clear();
                            this.ControllerManager.DocumentModel.AssociativeDevices.Clear();
                            this.ControllerManager.DocumentModel.AssociativeGroups.Clear();
                            this.ControllerManager.DocumentModel.RoutesCollection.ClearRoutes();
                            return;
                        }

                        // Offsets step by the field value, so with 128 bytes the third fragment is
                        // written at offset 256. Only the last fragment may be shorter than the
                        // step.
                        binPckPos += LOCAL_FIRMWARE_FRAGMENT_SIZE;
                    }

                    // Local Firmware Update completed.
                    controller.FirmwareUpdateNvmSetNewImage(true);
                    // The reset follows the write of the true image flag. The half-second pause
                    // comes before the connection is torn down.
                    controller.SoftReset();
                    Thread.Sleep(500);

                    this.ControllerManager.LogManager.LogMessage("Local Firmware Update completed... Please wait some time for Bootloader to take over...");

                    // The model lets go of the controller and its node data here, so the caller's
                    // reconnect loop starts from an empty model.
                    this.ControllerManager.DocumentModel.Controller.Close();
                    this.ControllerManager.DocumentModel.Controller.Dispose();
                    this.ControllerManager.DocumentModel.Controller = null;
                    this.ControllerManager.ChangeProgressInfo("Disconnecting...");
                    this.ControllerManager.DocumentModel.Devices.Clear();
                    this.ControllerManager.DocumentModel.PollDevices.Clear();
                    this.ControllerManager.DocumentModel.AssociativeDevices.Clear();
                    this.ControllerManager.DocumentModel.AssociativeGroups.Clear();
                    this.ControllerManager.DocumentModel.RoutesCollection.ClearRoutes();
                    // The extra 1.5-second wait delays the start of the caller's reconnect
                    // attempts.
                    Thread.Sleep(1500);
                }
            }
        }

        #region Local Firmware Update

        /// <summary>
        /// Not a constant. GenerateOutput overwrites it when given a non-zero size, and the write
        /// loop reads it to step NVM offsets, so both always use the same value.
        /// </summary>
        private int LOCAL_FIRMWARE_FRAGMENT_SIZE = 128;

        /// <summary>
        /// Splits data into consecutive fragments of at most LOCAL_FIRMWARE_FRAGMENT_SIZE bytes. A
        /// non-zero fragmentSize first replaces the shared field. Data no longer than one fragment,
        /// including an empty array, comes back as a single entry that is the same array object.
        /// </summary>
        private List<byte[]> GenerateOutput(byte[] data, int fragmentSize)
        {
            if (fragmentSize != 0) LOCAL_FIRMWARE_FRAGMENT_SIZE = fragmentSize;
            List<byte[]> result = new List<byte[]>();
            if (data.Length <= LOCAL_FIRMWARE_FRAGMENT_SIZE)
                result.Add(data);
            else
            {
                // split in packages not exceeding the fragment size
                for (int srcPos = 0; srcPos < data.Length; srcPos = srcPos + LOCAL_FIRMWARE_FRAGMENT_SIZE)
                {
                    // For 300 bytes at size 128, srcPos 0 and 128 are below 172 and copy full
                    // fragments. srcPos 256 takes the tail branch and copies 44 bytes. When the
                    // length is an exact multiple, the last fragment goes through the tail branch
                    // with a full 128 bytes.
                    byte[] dest = new byte[LOCAL_FIRMWARE_FRAGMENT_SIZE];
                    if (srcPos < (data.Length - LOCAL_FIRMWARE_FRAGMENT_SIZE))
                    {
                        Buffer.BlockCopy(data, srcPos, dest, 0, LOCAL_FIRMWARE_FRAGMENT_SIZE);
                    }
                    else
                    {
                        // Replaces the full-size buffer allocated above with one sized to the
                        // bytes that remain.
                        dest = new byte[data.Length - srcPos];
                        Buffer.BlockCopy(data, srcPos, dest, 0, dest.Length);
                    }
                    result.Add(dest);
                }
            }

            return result;
        }

        #endregion // Local Firmware Update

        /// <summary>
        /// Recreates a docked form from the type name saved in the layout and stores it in the
        /// matching ControllerManager property for later use. Names not listed here, such as the
        /// topology, poll or ERTT forms, return null.
        /// </summary>
        private WeifenLuo.WinFormsUI.Docking.IDockContent DeserializeDockContent(string stringId)
        {
            WeifenLuo.WinFormsUI.Docking.IDockContent result = null;

            if (stringId == typeof(NodeForm).FullName)
            {
                this.ControllerManager.NodeForm = new NodeForm();
                result = this.ControllerManager.NodeForm;
            }
            else if (stringId == typeof(ControllerForm).FullName)
            {
                this.ControllerManager.ControllerForm = new ControllerForm();
                result = this.ControllerManager.ControllerForm;
            }
			else if (stringId == typeof(CommandClassForm).FullName)
            {
                this.ControllerManager.CommandClassForm = new CommandClassForm();
                result = this.ControllerManager.CommandClassForm;
            }
            else if (stringId == typeof(AssociationsForm).FullName)
            {
                this.ControllerManager.AssociationsForm = new AssociationsForm();
                result = this.ControllerManager.AssociationsForm;
            }
            else if (stringId == typeof(SetupRouteForm).FullName)
            {
                this.ControllerManager.SetupRouteForm = new SetupRouteForm();
                result = this.ControllerManager.SetupRouteForm;
            }
            else if (stringId == typeof(LogForm).FullName)
            {
                this.ControllerManager.LogForm = new LogForm();
                result = this.ControllerManager.LogForm;
            }
            else if (stringId == typeof(FirmwareUpdateForm).FullName)
            {
                this.ControllerManager.FirmwareUpdateForm = new FirmwareUpdateForm();
                result = this.ControllerManager.FirmwareUpdateForm;
            }

            return result;
        }

        public void OnAboutToolStripMenuItemClick(Object sender, EventArgs e)
        {
            // Shown modally with no owner set, so the main window waits until it closes.
            AboutBox aboutBox = new AboutBox();
            aboutBox.ShowDialog();
        }
        
        public void OnIndexToolStripMenuItemClick(Object sender, EventArgs e)
        {
        }

        public void OnSearchToolStripMenuItemClick(Object sender, EventArgs e)
        {
        }

        public void OnContentsToolStripMenuItemClick(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each of these view toggles passes its menu item's Checked state and its form type to
        /// ShowView, the same way the topology and poll items do.
        /// </summary>
        public void OnAssociationsToolStripMenuItemClick(Object sender, EventArgs e)
        {
            this.ControllerManager.ShowView(typeof(AssociationsForm), this.ControllerManager.MainForm.AssociationsToolStripMenuItem.Checked);
        }

        public void OnCmdClassToolStripMenuItemClick(Object sender, EventArgs e)
        {
            this.ControllerManager.ShowView(typeof(CommandClassForm), this.ControllerManager.MainForm.CmdClassToolStripMenuItem.Checked);
        }

        public void OnControllerToolStripMenuItemClick(Object sender, EventArgs e)
        {
            this.ControllerManager.ShowView(typeof(ControllerForm), this.ControllerManager.MainForm.ControllerToolStripMenuItem.Checked);
        }

        public void OnNodeToolStripMenuItemClick(Object sender, EventArgs e)
        {
            this.ControllerManager.ShowView(typeof(NodeForm), this.ControllerManager.MainForm.NodeToolStripMenuItem.Checked);
        }

        public void OnSetupRouteToolStripMenuItemClick(Object sender, EventArgs e)
        {
            this.ControllerManager.ShowView(typeof(SetupRouteForm), this.ControllerManager.MainForm.SetupRouteToolStripMenuItem.Checked);
        }

        public void OnLogToolStripMenuItemClick(Object sender, EventArgs e)
        {
            this.ControllerManager.ShowView(typeof(LogForm), this.ControllerManager.MainForm.LogToolStripMenuItem.Checked);
        }

        public void OnExitToolStripMenuItemClick(Object sender, EventArgs e)
        {
            // Application.Exit asks all open forms to close and ends the message loops.
            Application.Exit();
        }

        /// <summary>
        /// Opens the settings dialog with the last remote URI and the delay value filled in. On OK
        /// it saves the current device's storage, releases the HAL and the controller, and detects
        /// the chosen interface. It then sets up a controller, or clears LastUsedDevice and
        /// explains why not. Cancel changes nothing.
        /// </summary>
        public void OnSettingsToolStripMenuItemClick(Object sender, EventArgs e)
        {
            IController controller = null;

            // Both events are subscribed before the dialog is shown so that its load and detect
            // requests reach SettingsOnLoadInterfaces and SettingsOnDetectInterface.
            SettingsForm settingsForm = new SettingsForm();
            settingsForm.OnLoadInterfaces += new EventHandler(SettingsOnLoadInterfaces);
            settingsForm.OnDetectInterface += new EventHandler(SettingsOnDetectInterface);

            // check saved settings
            if (!String.IsNullOrEmpty(Settings.Default.LastUsedDevice) && Settings.Default.LastUsedDevice.StartsWith("socket:///"))
            {
                settingsForm.UriTextBox.Text = Settings.Default.LastUsedDevice;
                settingsForm.CbIsRemoteSerialApi.Checked = true;
            }
            else
            {
                settingsForm.UriTextBox.Text = "";
                settingsForm.CbIsRemoteSerialApi.Checked = false;
            }
            // Set delay toggle basic get from last value
            settingsForm.DelayToggleBasicGetNumericUpDown.Value = Settings.Default.DelayToggleBasicGet;

            // Owned by the main form, so the dialog stays on top of it while open.
            if (settingsForm.ShowDialog(this.ControllerManager.MainForm) == DialogResult.OK)
            {
                // Get delay toggle basic get
                Settings.Default.DelayToggleBasicGet = (int)settingsForm.DelayToggleBasicGetNumericUpDown.Value;

                // Save last used device storage
                if (this.ControllerManager.DocumentModel.ExternalCommandClassesStorage != null &&
                    Settings.Default.LastUsedDevice != null)
                {
                    Settings.Default.CommandClassesStore =
                        StoragePerPort.StoreData(Settings.Default.CommandClassesStore, Settings.Default.LastUsedDevice,
                                                 this.ControllerManager.DocumentModel.ExternalCommandClassesStorage);
                }

                // Finalize first
                this.ControllerManager.Actions.CommonActions.FinalizeEntryPointHAL();

                // The old controller is closed, disposed and cleared only after its storage has
                // been saved and the HAL finalized.
                if (this.ControllerManager.DocumentModel.Controller != null)
                {
                    this.ControllerManager.DocumentModel.Controller.Close();
                    this.ControllerManager.DocumentModel.Controller.Dispose();
                    this.ControllerManager.DocumentModel.Controller = null;
                }

                // Configure ComPort.
                this.ControllerManager.DoAction(new EventHandler(
                    delegate
                    {
                        try
                        {
                            #region Configure ComPort

                            if (this.ControllerManager.DocumentModel.Controller != null) this.ControllerManager.DocumentModel.Controller.Close();

                            // Selection priority: a socket URI is used only when no device is
                            // selected, then a selected device id, then a USB entry in the
                            // interfaces list.
                            if (settingsForm.SelectedDeviceId == null &&
                                !string.IsNullOrEmpty(settingsForm.UriTextBox.Text) &&
                                settingsForm.UriTextBox.Text.Contains("socket:///"))
                            {
                                controller = this.ControllerManager.Actions.CommonActions.DetectDevice(settingsForm.UriTextBox.Text, settingsForm.CbIsRemoteSerialApi.Checked);
                            }
                            else if (settingsForm.SelectedDeviceId != null)
                            {
                                controller = this.ControllerManager.Actions.CommonActions.DetectDevice(settingsForm.SelectedDeviceId, false);
                            }
                            else if((settingsForm.InterfacesListBox.SelectedItem != null) &&
                                     settingsForm.InterfacesListBox.SelectedItem.ToString().Contains("\\\\?\\usb#vid_"))
                            {
                                controller = this.ControllerManager.Actions.CommonActions.DetectDevice(settingsForm.InterfacesListBox.SelectedItem.ToString(), false);
                            }

                            if (controller != null)
                            {
                                // Invoke runs the menu change on the main form's UI thread,
                                // because this code runs inside the DoAction delegate.
                                this.ControllerManager.MainForm.Invoke(new EventHandler(
                                    delegate
                                    {
                                        this.ControllerManager.MainForm.LocalFirmwareUpdateToolStripMenuItem.Enabled = true;
                                    }));
                            }
                            else
                            {
                                this.ControllerManager.MainForm.Invoke(new EventHandler(
                                    delegate
                                    {
                                        this.ControllerManager.MainForm.LocalFirmwareUpdateToolStripMenuItem.Enabled = false;
                                    }));
                            }

                            #endregion
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }


                    }), null, Resources.MsgSettingsDetectInterface, false, 0x00);

                // Reads the controller captured by the delegate after DoAction returns; a device
                // without a controller library is treated separately from no device at all.
                if (controller != null && IsControllerLibrary(controller.Version.Library))
                {
                    //set the "Last used device" string
                    Settings.Default.LastUsedDevice = controller.SerialPort;

                    // LastUsedDevice has just been set to the new port, so the storage is loaded
                    // under the new device's key, with a fresh 2000-byte buffer when it has no
                    // entry.
                    if (!StoragePerPort.GetData(Settings.Default.CommandClassesStore, Settings.Default.LastUsedDevice, ref this.ControllerManager.DocumentModel.ExternalCommandClassesStorage))
                    {
                        this.ControllerManager.DocumentModel.ExternalCommandClassesStorage = new byte[2000];
                    }

                    this.ControllerManager.DocumentModel.SetUpController(controller);

                    //do all things needed for Controller initialization
                    this.ControllerManager.Actions.CommonActions.SetUpController();
                }
                else if (controller != null){
                    // Cleared so the next start does not try to reconnect to a device that failed
                    // here.
                    Settings.Default.LastUsedDevice = null;
                    MessageBox.Show(Resources.MsgNoControllerLibrary, Resources.CaptionZWaveController);
                }
                else
                {
                    Settings.Default.LastUsedDevice = null;
                    MessageBox.Show(Resources.MsgNoControllerDevice, Resources.CaptionZWaveController);
                }
            }
        }

        public void OnSecurityTestSchemaClick(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shows the actions queued for non-listening nodes, with one tree node per node id and one
        /// child per queued action. Each tree node keeps its Queue or QueueAction in Tag. A click
        /// with an empty FramesToSend does nothing.
        /// </summary>
        public void OnCommandQueueStatusLabelClick(Object sender, EventArgs e)
        {
            // If there are commands in queue
            if (this.ControllerManager.FramesToSend.Count > 0)
            {
                // Fill queue info
                this.ControllerManager.QueueActionsForm = new QueueActionsForm();
                // A new QueueActionsForm is created on each click and replaces the one held by
                // ControllerManager.
                this.ControllerManager.QueueActionsForm.TreeViewActions.Nodes.Clear();

                TreeNode node;
                Queue<QueueAction> queue;
                TreeNode subNode;
                foreach (byte nodeId in this.ControllerManager.FramesToSend.Keys)
                {
                    // Node ids are padded to three digits, so node 5 appears as "Non-listening
                    // Node: 005".
                    node = this.ControllerManager.QueueActionsForm.TreeViewActions.Nodes.Add("Non-listening Node: " + nodeId.ToString().PadLeft(3, '0'));
                    queue = this.ControllerManager.FramesToSend[nodeId];
                    node.Tag = queue;
                    foreach (QueueAction action in queue)
                    {
                        subNode = node.Nodes.Add("Action: " + action.ActionName);
                        subNode.Tag = action;
                    }
                }

                this.ControllerManager.QueueActionsForm.ShowDialog(this.ControllerManager.MainForm);
            }
        }

        /// <summary>
        /// Scans every serial PnP device and keeps those on which DetectDevice returns a
        /// controller, keyed by DeviceID. It then redraws the interface list with that detection
        /// result attached to each entry.
        /// </summary>
        private void SettingsOnDetectInterface(object sender, EventArgs e)
        {
            if (sender is SettingsForm)
            {
                SettingsForm form = sender as SettingsForm;
                IController controller = null;
                SortedList<string, IController> detectedControllers = new SortedList<string, IController>();

                this.ControllerManager.DoAction(new EventHandler(delegate
                {
                    try
                    {
                        // Only Close is called on the current controller, so the document model
                        // still holds its reference.
                        if (this.ControllerManager.DocumentModel.Controller != null) this.ControllerManager.DocumentModel.Controller.Close();

                        List<Win32PnPEntityClass> devices = ComputerSystemHardwareHelper.GetWin32PnPEntityClassSerialPortDevices();

                        foreach (Win32PnPEntityClass device in devices)
                        {
                            controller = this.ControllerManager.Actions.CommonActions.DetectDevice(device.DeviceID, false);
                            if (controller != null)
                            {
                                // SortedList.Add throws ArgumentException if the same DeviceID is
                                // added twice.
                                detectedControllers.Add(device.DeviceID, controller);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }

                }), null, Resources.MsgSettingsDetectInterface, false, 0x00);

                LoadInterfaces(form, detectedControllers);
            }
        }

        /// <summary>
        /// Fills the interface list without probing any device, by passing an empty map of detected
        /// controllers.
        /// </summary>
        private void SettingsOnLoadInterfaces(object sender, EventArgs e)
        {
            if (sender is SettingsForm)
            {
                SettingsForm form = sender as SettingsForm;
                LoadInterfaces(form, new SortedList<string, IController>());
            }
        }

        /// <summary>
        /// Rebuilds the dialog's interface list from a fresh query of serial PnP devices. Each
        /// device is wrapped with its detected controller or null, and the device used by the
        /// current controller is preselected. With no serial devices the list is disabled and a
        /// message is shown.
        /// </summary>
        private void LoadInterfaces(SettingsForm form, SortedList<string, IController> detectedControllers)
        {
            List<Win32PnPEntityClass> devices = ComputerSystemHardwareHelper.GetWin32PnPEntityClassSerialPortDevices();

            form.InterfacesListBox.Items.Clear();
            form.InterfacesListBox.Enabled = true;
            form.NoCommInterfacesLabel.Text = "";

            if ((devices != null) && (devices.Count > 0))
            {
                foreach (Win32PnPEntityClass device in devices)
                {
                    IController id = null;
                    if (detectedControllers.ContainsKey(device.DeviceID))
                    {
                        id = detectedControllers[device.DeviceID];
                    }
                    
                    // When more than one entry matches the current controller's port, the last
                    // match stays selected.
                    int i = form.InterfacesListBox.Items.Add(new DeviceWrapper(device, id));
                    if (this.ControllerManager.DocumentModel.Controller != null &&
                        this.ControllerManager.DocumentModel.Controller.SerialPort == device.DeviceID)
                    {
                        form.InterfacesListBox.SelectedIndex = i;
                    }
                }
            }
            else
            {
                form.InterfacesListBox.Enabled = false;
                form.NoCommInterfacesLabel.Text = Resources.MsgNoCommInterfaces;
            }

            // USB port names are appended in every case, after any serial entries, as plain
            // strings rather than DeviceWrapper objects.
            form.InterfacesListBox.Items.AddRange(UsbPort.GetPortNames());
        }
        #endregion
    }
}
