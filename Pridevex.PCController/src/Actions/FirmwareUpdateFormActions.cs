/*
 * Drives a Windows Forms firmware-update dialog for the selected Z-Wave node by calling a
 * ControllerViewActions object and writing its events back into the form. A Get request checks
 * that the node lists the Firmware Update Meta Data command class and then asks for its meta data.
 * The version 2 or version 3 report handler fills the form and records which version Update will
 * use. Update reads an Intel hex file, computes its CRC16 and passes the image, IDs and checksum
 * to the matching update action, while progress and completion events drive the progress bar and
 * buttons. After completion a poll timer probes the node until a transmission succeeds, and Cancel
 * stops both the transfer and that probing.
 */
using Pridevex.Framework;
using Pridevex.ZWave;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.ZWaveHAL.Actions;
using Pridevex.ZWave.ZWaveXml.Generated;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pridevex.PCController.Classes;
using Pridevex.PCController.Controllers;
using Pridevex.PCController.Properties;

namespace Pridevex.PCController.Actions
{
  public class FirmwareUpdateFormActions : BaseAction
  {
    /// <summary>
    /// Object taken from CustomLoader; every request and every event in this class goes through it.
    /// </summary>
    private ControllerViewActions ControllerHAL;
    /// <summary>
    /// Command class version that OnUpdateButtonClick uses to choose UpdateV2 or UpdateV3; it
    /// starts at 2 and is overwritten by whichever meta data report handler runs last.
    /// </summary>
    private byte fwUpdateCmdClassVersion = 2;
    /// <summary>
    /// Moment from which PollTimerTick counts WaitTime seconds before probing the node;
    /// DateTime.MinValue means no probe is pending.
    /// </summary>
    public DateTime FwUpdateCompleteTime = DateTime.MinValue;
    /// <summary>
    /// Set by Cancel and cleared by Update; while set, PollTimerTick does nothing and the
    /// completion handler skips its immediate send.
    /// </summary>
    private bool isCanceled;
    /// <summary>
    /// Duration passed to FirmwareUpdateForm.ShowMessage together with the queued-request notice.
    /// </summary>
    private int msgInterval = 3000;
    /// <summary>
    /// Seconds PollTimerTick waits after FwUpdateCompleteTime; taken from the completion event and
    /// reset to 5 after a failed probe.
    /// </summary>
    public int WaitTime;

    public FirmwareUpdateFormActions(ControllerManager controller)
      : base(controller)
    {
      ControllerHAL = CustomLoader.ControllerViewActions;
      // The object must be initialized with the manager's log, exception and XML services before
      // any action is requested through it.
      ControllerHAL.Initialize(controller.LogManager, controller.ExceptionManager, controller.XmlDataManager);
      // Handlers are attached once, here; the ones that touch the form queue their work with
      // BeginInvoke, so they work from whatever thread raises the event.
      ControllerHAL.FirmwareMetaDataGetActionCompleted += new EventHandler<FirmwareMDGetEventArgs>(ControllerHAL_FirmwareMetaDataGetActionCompleted);
      ControllerHAL.FirmwareMetaDataGetV3ActionCompleted += new EventHandler<FirmwareMDGetV3EventArgs>(ControllerHAL_FirmwareMetaDataGetV3ActionCompleted);
      ControllerHAL.FirmwareMetaDataUpdateProgressChanged += new EventHandler<FirmwareMDUpdateProgressChangedEventArgs>(ControllerHAL_FirmwareMetaDataUpdateProgressChanged);
      ControllerHAL.FirmwareMetaDataUpdateCompleted += new EventHandler<FirmwareMDUpdateCompletedEventArgs>(ControllerHAL_FirmwareMetaDataUpdateCompleted);
      ControllerHAL.FirmwareMetaDataErrorReceived += new EventHandler<FirmwareMetaDataErrorReceivedEventArgs>(ControllerHAL_FirmwareMetaDataErrorReceived);
      // The same instance is also stored in the BaseAction member ActionsHAL.
      ActionsHAL = ControllerHAL;
    }

    public void OnFormLoad(object sender, EventArgs e)
    {
      // The version is 2 here unless a version 3 report has already arrived.
      ControllerManager.FirmwareUpdateForm.EnableControls(fwUpdateCmdClassVersion);
    }

    public void OnFirmwareTargetsListBoxSelectedIndexChanged(object sender, EventArgs e)
    {
      // An empty selection, or a list item that is not a FirmwareIdWrapper, leaves the update
      // field unchanged.
      if (ControllerManager.FirmwareUpdateForm.FirmwareTargetsListBox.SelectedItem == null || !(ControllerManager.FirmwareUpdateForm.FirmwareTargetsListBox.SelectedItem is FirmwareIdWrapper))
        return;
      FirmwareIdWrapper selectedItem = ControllerManager.FirmwareUpdateForm.FirmwareTargetsListBox.SelectedItem as FirmwareIdWrapper;
      // The hex text written here is what UpdateV2 and UpdateV3 later parse back into exactly two
      // bytes.
      ControllerManager.FirmwareUpdateForm.FirmwareIdUpdateTextBox.Text = Tools.GetHex(selectedItem.FirmwareId);
    }

    private void ControllerHAL_FirmwareMetaDataGetV3ActionCompleted(object sender, FirmwareMDGetV3EventArgs e)
    {
      // The version is recorded before the form check, so a later Update click uses UpdateV3 even
      // if the form was closed when the report arrived.
      fwUpdateCmdClassVersion = (byte) 3;
      if (ControllerManager.FirmwareUpdateForm == null || ControllerManager.FirmwareUpdateForm.IsDisposed)
        return;
      // All form changes are queued onto the form's UI thread, because the report comes in as an
      // event.
      ControllerManager.FirmwareUpdateForm.BeginInvoke((MethodInvoker) (() =>
      {
        ControllerManager.FirmwareUpdateForm.LabelInfo.Text = "Command Class Firmware Update Meta Data: supported version 3";
        ControllerManager.FirmwareUpdateForm.LabelInfo.ForeColor = Color.Black;
        ControllerManager.FirmwareUpdateForm.LabelInfo.Visible = true;
        ControllerManager.FirmwareUpdateForm.CurrentFwGroupBox1.Visible = true;
        ControllerManager.FirmwareUpdateForm.ManufacturerIdTextBox.Text = Tools.GetHex(e.ManufacturerId);
        ControllerManager.FirmwareUpdateForm.FirmawareIdTextBox.Text = Tools.GetHex(e.FirmwareId);
        ControllerManager.FirmwareUpdateForm.ChecksumTextBox.Text = Tools.GetHex(e.Checksum);
        ControllerManager.FirmwareUpdateForm.FwUpgradableCheckBox1.Checked = e.FirmwareUpgradable;
        if (e.FirmwareUpgradable)
          ControllerManager.FirmwareUpdateForm.FwUpgradableLabel.Text = "Firmware Upgradable: Yes";
        else if (!e.FirmwareUpgradable)
          ControllerManager.FirmwareUpdateForm.FwUpgradableLabel.Text = "Firmware Upgradable: No";
        else
          ControllerManager.FirmwareUpdateForm.FwUpgradableLabel.Text = "Firmware Upgradable: <none>";
        ControllerManager.FirmwareUpdateForm.NumOfTargetsTextBox.Text = Tools.GetHex(e.NumOfFirmwareTargets);
        // This line reads both size bytes only when the field holds exactly two bytes.
        if (e.MaxFragmentSize != null && e.MaxFragmentSize.Length == 2)
          ControllerManager.FirmwareUpdateForm.MaxFragmentSizeTextBox.Text = (((int) e.MaxFragmentSize[0] << 8) + (int) e.MaxFragmentSize[1]).ToString();
        // The reported maximum is copied into the fragment size control only if it lies within
        // that control's Minimum and Maximum. For example, bytes 0x00 0x28 give 40. Any other
        // value leaves the control's value as it was.
        if (e.MaxFragmentSize != null && e.MaxFragmentSize.Length == 2)
        {
          int num = ((int) e.MaxFragmentSize[0] << 8) + (int) e.MaxFragmentSize[1];
          if ((Decimal) num <= ControllerManager.FirmwareUpdateForm.FragmentSizeNumericUpDown.Maximum && (Decimal) num >= ControllerManager.FirmwareUpdateForm.FragmentSizeNumericUpDown.Minimum)
            ControllerManager.FirmwareUpdateForm.FragmentSizeNumericUpDown.Value = (Decimal) (((int) e.MaxFragmentSize[0] << 8) + (int) e.MaxFragmentSize[1]);
        }
        // The target list is rebuilt from scratch: target 0 is the node's main firmware ID and is
        // selected, so an Update click with no other choice uses it.
        ControllerManager.FirmwareUpdateForm.FirmwareTargetsListBox.Items.Clear();
        ControllerManager.FirmwareUpdateForm.FirmwareTargetsListBox.Items.Add((object) new FirmwareIdWrapper(0, e.FirmwareId));
        ControllerManager.FirmwareUpdateForm.FirmwareTargetsListBox.SelectedIndex = 0;
        // Each extra firmware ID becomes target index + 1 and is also joined, as hex, into one
        // comma-separated field; with no extra IDs that field keeps its old text.
        if (e.FirmwareIds != null)
        {
          string[] strArray = new string[e.FirmwareIds.Count];
          for (int index = 0; index < e.FirmwareIds.Count; ++index)
          {
            strArray[index] = Tools.GetHex(e.FirmwareIds[index]);
            ControllerManager.FirmwareUpdateForm.FirmwareTargetsListBox.Items.Add((object) new FirmwareIdWrapper(index + 1, e.FirmwareIds[index]));
          }
          ControllerManager.FirmwareUpdateForm.FirmwareIdsTextBox.Text = string.Join(", ", strArray);
        }
        ControllerManager.FirmwareUpdateForm.FwUpdateGroupBox.Visible = true;
        ControllerManager.FirmwareUpdateForm.EnableControls(fwUpdateCmdClassVersion);
      }));
    }

    private void ControllerHAL_FirmwareMetaDataUpdateProgressChanged(object sender, FirmwareMDUpdateProgressChangedEventArgs e)
    {
      if (ControllerManager.FirmwareUpdateForm == null || ControllerManager.FirmwareUpdateForm.IsDisposed)
        return;
      ControllerManager.FirmwareUpdateForm.BeginInvoke((MethodInvoker) (() =>
      {
        // Minimum and Maximum are set before Value so the new value is checked against the new
        // range.
        ControllerManager.FirmwareUpdateForm.FwuProgressBar.Minimum = e.Minimum;
        ControllerManager.FirmwareUpdateForm.FwuProgressBar.Maximum = e.Maximum;
        ControllerManager.FirmwareUpdateForm.FwuProgressBar.Value = e.Current;
      }));
    }

    private void ControllerHAL_FirmwareMetaDataUpdateCompleted(object sender, FirmwareMDUpdateCompletedEventArgs e)
    {
      // WaitTime is stored even when no restart check is scheduled.
      WaitTime = e.WaitTime;
      // A wait of zero, or of exactly ushort.MaxValue, schedules no restart check.
      if (e.WaitTime > 0 && e.WaitTime != (int) ushort.MaxValue)
      {
        if (ControllerManager.DocumentModel.CurrentDevice.IsListening || ControllerManager.DocumentModel.CurrentDevice.IsCommandQueueOverrided || ((int) ControllerManager.DocumentModel.CurrentDevice.Security & 32) != 0 || ((int) ControllerManager.DocumentModel.CurrentDevice.Security & 64) != 0)
        {
          // Listening nodes, nodes whose command queue is overridden, and nodes with either of the
          // two Security bits tested here are probed later by PollTimerTick, counting from now.
          FwUpdateCompleteTime = DateTime.Now;
        }
        else
        {
          // Any other node gets a one-byte command at once, unless the update was cancelled, and
          // no timed probe is scheduled.
          FwUpdateCompleteTime = DateTime.MinValue;
          if (!isCanceled)
            ControllerHAL.SendDataWrapper(ControllerManager.DocumentModel.Controller, (IDeviceInfo) ControllerManager.DocumentModel.CurrentDevice, new byte[1], SubstituteModes.None);
        }
      }
      else
        FwUpdateCompleteTime = DateTime.MinValue;
      // Both buttons are re-enabled whatever the status, so the user can start again.
      if (ControllerManager.FirmwareUpdateForm != null && !ControllerManager.FirmwareUpdateForm.IsDisposed)
        ControllerManager.FirmwareUpdateForm.BeginInvoke((MethodInvoker) (() =>
        {
          ControllerManager.FirmwareUpdateForm.UpdateButton.Enabled = true;
          ControllerManager.FirmwareUpdateForm.FwuCancelButton.Enabled = true;
        }));
      // The status is prefixed in two-digit hex; for example, a status of 255 gives "[0xFF] "
      // before the message.
      ControllerManager.ShowMessage("[0x" + e.Status.ToString("X2") + "] " + e.Message, false);
    }

    private void ControllerHAL_FirmwareMetaDataErrorReceived(object sender, FirmwareMetaDataErrorReceivedEventArgs e)
    {
      // Errors are shown with the second argument set to true, unlike the completion message.
      ControllerManager.ShowMessage(e.Message, true);
    }

    private void ControllerHAL_FirmwareMetaDataGetActionCompleted(object sender, FirmwareMDGetEventArgs e)
    {
      // A version 2 report resets the version, so Update uses UpdateV2 even after an earlier
      // version 3 report.
      fwUpdateCmdClassVersion = (byte) 2;
      if (ControllerManager.FirmwareUpdateForm == null || ControllerManager.FirmwareUpdateForm.IsDisposed)
        return;
      ControllerManager.FirmwareUpdateForm.BeginInvoke((MethodInvoker) (() =>
      {
        ControllerManager.FirmwareUpdateForm.LabelInfo.Text = "Command Class Firmware Update Meta Data: supported version 2";
        ControllerManager.FirmwareUpdateForm.LabelInfo.ForeColor = Color.Black;
        ControllerManager.FirmwareUpdateForm.LabelInfo.Visible = true;
        ControllerManager.FirmwareUpdateForm.CurrentFwGroupBox1.Visible = true;
        ControllerManager.FirmwareUpdateForm.ManufacturerIdTextBox.Text = Tools.GetHex(e.ManufacturerId);
        ControllerManager.FirmwareUpdateForm.FirmawareIdTextBox.Text = Tools.GetHex(e.FirmwareId);
        ControllerManager.FirmwareUpdateForm.ChecksumTextBox.Text = Tools.GetHex(e.Checksum);
        // The list holds only target 0 here, and the fields that only the version 3 handler fills
        // are left as they were.
        ControllerManager.FirmwareUpdateForm.FirmwareTargetsListBox.Items.Clear();
        ControllerManager.FirmwareUpdateForm.FirmwareTargetsListBox.Items.Add((object) new FirmwareIdWrapper(0, e.FirmwareId));
        ControllerManager.FirmwareUpdateForm.FirmwareTargetsListBox.SelectedIndex = 0;
        ControllerManager.FirmwareUpdateForm.FwUpdateGroupBox.Visible = true;
        ControllerManager.FirmwareUpdateForm.EnableControls(fwUpdateCmdClassVersion);
      }));
    }

    public void GetFirmwareUpdateMdInfo()
    {
      // When the node's supported command class list is null, nothing happens, not even a label
      // change.
      if (ControllerManager.DocumentModel.CurrentDevice.SupportedCommandClasses == null)
        return;
      bool flag = false;
      // The loop stops at the first byte equal to the version 2 Firmware Update Meta Data command
      // class ID.
      foreach (byte supportedCommandClass in ControllerManager.DocumentModel.CurrentDevice.SupportedCommandClasses)
      {
        if ((int) supportedCommandClass == (int) COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.ID)
        {
          flag = true;
          break;
        }
      }
      // The not-supported label is queued in every case; when the class is supported, a report
      // handler that runs later overwrites it.
      if (ControllerManager.FirmwareUpdateForm != null && !ControllerManager.FirmwareUpdateForm.IsDisposed)
        ControllerManager.FirmwareUpdateForm.BeginInvoke((MethodInvoker) (() =>
        {
          ControllerManager.FirmwareUpdateForm.LabelInfo.Text = "Command Class Firmware Update Meta Data: is not supported";
          ControllerManager.FirmwareUpdateForm.LabelInfo.ForeColor = Color.Red;
          ControllerManager.FirmwareUpdateForm.LabelInfo.Visible = true;
          ControllerManager.FirmwareUpdateForm.FwUpdateGroupBox.Visible = false;
        }));
      if (!flag)
        return;
      // The request goes through ControllerManager.DoAction with the meta-data-get message text,
      // and its result comes back through the report events, not here.
      ControllerManager.DoAction((Delegate) new ProcedureCaller<IController, IDeviceInfo>(ControllerHAL.FirmwareMetaDataGetAction), new object[2]
      {
        (object) ControllerManager.DocumentModel.Controller,
        (object) ControllerManager.DocumentModel.CurrentDevice
      }, Resources.MsgFirmwareMetaDataGet, true, (byte) 0);
      // For nodes other than listening, queue-overridden or tested-Security-bit ones, the form
      // shows that the request was queued for that node.
      if (ControllerManager.DocumentModel.CurrentDevice.IsListening || ControllerManager.DocumentModel.CurrentDevice.IsCommandQueueOverrided || ((int) ControllerManager.DocumentModel.CurrentDevice.Security & 32) != 0 || ((int) ControllerManager.DocumentModel.CurrentDevice.Security & 64) != 0)
        return;
      ControllerManager.FirmwareUpdateForm.ShowMessage(string.Format("Selected Node is non-listenong. Request added to command queue for Node {0}.", (object) ControllerManager.DocumentModel.CurrentDevice.Id), this.msgInterval);
    }

    public void OnGetButtonClick(object sender, EventArgs e)
    {
      GetFirmwareUpdateMdInfo();
    }

    public void OnBrowseButtonClick(object sender, EventArgs e)
    {
      if (ControllerManager.FirmwareUpdateForm == null || ControllerManager.FirmwareUpdateForm.IsDisposed)
        return;
      // If the dialog is cancelled, path stays empty, File.Exists returns false, and the file name
      // box is cleared.
      string path = "";
      using (OpenFileDialog openFileDialog = new OpenFileDialog())
      {
        openFileDialog.Filter = "Intel hex files (*.hex)|*.hex|All files (*.*)|*.*";
        openFileDialog.FilterIndex = 1;
        if (openFileDialog.ShowDialog() == DialogResult.OK)
          path = openFileDialog.FileName;
      }
      if (File.Exists(path))
      {
        // The file is flattened to a byte image and its CRC16 is shown, computed the same way as
        // in UpdateV2 and UpdateV3.
        byte[] bytes = HexFileHelper.GetBytes(HexFileHelper.ReadIntelHexFile(path, byte.MaxValue), byte.MaxValue);
        short num = ControllerHAL.CalcCrc16(new List<byte>((IEnumerable<byte>) bytes));
        // CalcCrc16 returns a short, so it is reinterpreted as ushort for display; for example,
        // -21555 becomes 0xABCD.
        ControllerManager.FirmwareUpdateForm.ChecksumUpdateTextBox.Text = Tools.ToHexString((ushort) num);
      }
      ControllerManager.FirmwareUpdateForm.FileNameTextBox.Text = path;
    }

    public void OnUpdateButtonClick(object sender, EventArgs e)
    {
      // The flag is cleared first, so a new update brings back the completion send and poll
      // probing after an earlier cancel.
      isCanceled = false;
      if (ControllerManager.FirmwareUpdateForm == null || ControllerManager.FirmwareUpdateForm.IsDisposed)
        return;
      // Any other version value sends nothing, but the queued notice below can still appear.
      if ((int) fwUpdateCmdClassVersion == 2)
        UpdateV2();
      else if ((int) fwUpdateCmdClassVersion == 3)
        UpdateV3();
      if (ControllerManager.DocumentModel.CurrentDevice.IsListening || ControllerManager.DocumentModel.CurrentDevice.IsCommandQueueOverrided || ((int) ControllerManager.DocumentModel.CurrentDevice.Security & 32) != 0 || ((int) ControllerManager.DocumentModel.CurrentDevice.Security & 64) != 0)
        return;
      ControllerManager.FirmwareUpdateForm.ShowMessage(string.Format("Selected Node is non-listenong. Request added to command queue for Node {0}.", (object) ControllerManager.DocumentModel.CurrentDevice.Id), this.msgInterval);
    }

    private void UpdateV2()
    {
      // Requires an existing file and a firmware ID text of at least five characters, such as "01
      // 02"; the manufacturer ID is only checked when it is parsed below.
      bool enableUpdate = !string.IsNullOrEmpty(ControllerManager.FirmwareUpdateForm.FileNameTextBox.Text) && !string.IsNullOrEmpty(ControllerManager.FirmwareUpdateForm.FirmwareIdUpdateTextBox.Text) && (ControllerManager.FirmwareUpdateForm.FirmwareIdUpdateTextBox.Text.Length >= 5 && File.Exists(ControllerManager.FirmwareUpdateForm.FileNameTextBox.Text));
      if (!enableUpdate)
        return;
      ControllerManager.FirmwareUpdateForm.UpdateButton.Enabled = false;
      // Spaces are stripped before parsing; both IDs must decode to exactly two bytes, or nothing
      // is sent.
      byte[] bytes1 = Tools.FromHexString(ControllerManager.FirmwareUpdateForm.ManufacturerIdTextBox.Text.Replace(" ", ""));
      byte[] bytes2 = Tools.FromHexString(ControllerManager.FirmwareUpdateForm.FirmwareIdUpdateTextBox.Text.Replace(" ", ""));
      if (bytes1.Length != 2 || bytes2.Length != 2)
        return;
      // The CRC is recomputed from the file at this point, so the checksum sent matches the image
      // being sent even if the file changed after Browse.
      byte[] bytes3 = HexFileHelper.GetBytes(HexFileHelper.ReadIntelHexFile(ControllerManager.FirmwareUpdateForm.FileNameTextBox.Text, byte.MaxValue), byte.MaxValue);
      short num = ControllerHAL.CalcCrc16(new List<byte>((IEnumerable<byte>) bytes3));
      ControllerManager.FirmwareUpdateForm.ChecksumUpdateTextBox.Text = Tools.ToHexString((ushort) num);
      // Arguments are the controller, the node, the image, each ID as first then second byte, and
      // the CRC high then low byte. The high byte survives the short's sign: 0xABCD is -21555, as
      // uint it is 0xFFFFABCD, and shifting right by 8 and truncating gives 0xAB.
      ControllerManager.DoAction((Delegate) new ProcedureCaller<IController, IDeviceInfo, byte[], byte, byte, byte, byte, byte, byte>(ControllerHAL.FirmwareMetaDataUpdateAction), new object[9]
      {
        (object) ControllerManager.DocumentModel.Controller,
        (object) ControllerManager.DocumentModel.CurrentDevice,
        (object) bytes3,
        (object) bytes1[0],
        (object) bytes1[1],
        (object) bytes2[0],
        (object) bytes2[1],
        (object) (byte) ((uint) num >> 8),
        (object) (byte) num
      }, Resources.MsgFirmwareMetaDataUpdate, true, (byte) 0);
    }

    private void UpdateV3()
    {
      // Unlike UpdateV2, the manufacturer ID text must also be present with at least five
      // characters.
      bool enableUpdate = !string.IsNullOrEmpty(ControllerManager.FirmwareUpdateForm.FileNameTextBox.Text) && !string.IsNullOrEmpty(ControllerManager.FirmwareUpdateForm.FirmwareIdUpdateTextBox.Text) && !string.IsNullOrEmpty(ControllerManager.FirmwareUpdateForm.ManufacturerIdTextBox.Text) && (ControllerManager.FirmwareUpdateForm.ManufacturerIdTextBox.Text.Length >= 5 && ControllerManager.FirmwareUpdateForm.FirmwareIdUpdateTextBox.Text.Length >= 5) && File.Exists(ControllerManager.FirmwareUpdateForm.FileNameTextBox.Text);
      if (!enableUpdate)
        return;
      ControllerManager.FirmwareUpdateForm.UpdateButton.Enabled = false;
      byte[] bytes1 = Tools.FromHexString(ControllerManager.FirmwareUpdateForm.ManufacturerIdTextBox.Text.Replace(" ", ""));
      byte[] bytes2 = Tools.FromHexString(ControllerManager.FirmwareUpdateForm.FirmwareIdUpdateTextBox.Text.Replace(" ", ""));
      // This is a direct cast, so the selected item must be a FirmwareIdWrapper or null; null
      // stops the update below.
      FirmwareIdWrapper selectedItem = (FirmwareIdWrapper) ControllerManager.FirmwareUpdateForm.FirmwareTargetsListBox.SelectedItem;
      if (bytes1.Length != 2 || bytes2.Length != 2 || selectedItem == null)
        return;
      byte[] bytes3 = HexFileHelper.GetBytes(HexFileHelper.ReadIntelHexFile(ControllerManager.FirmwareUpdateForm.FileNameTextBox.Text, byte.MaxValue), byte.MaxValue);
      short num = ControllerHAL.CalcCrc16(new List<byte>((IEnumerable<byte>) bytes3));
      ControllerManager.FirmwareUpdateForm.ChecksumUpdateTextBox.Text = Tools.ToHexString((ushort) num);
      // Adds the target number and the fragment size to the version 2 arguments, both truncated to
      // bytes. The fragment size is split high byte first: 40 gives 0x00 then 0x28, and 1024 gives
      // 0x04 then 0x00.
      ControllerManager.DoAction((Delegate) new ProcedureCaller<IController, IDeviceInfo, byte[], byte, byte, byte, byte, byte, byte, byte, byte, byte>(ControllerHAL.FirmwareMetaDataUpdateV3Action), new object[12]
      {
        (object) ControllerManager.DocumentModel.Controller,
        (object) ControllerManager.DocumentModel.CurrentDevice,
        (object) bytes3,
        (object) bytes1[0],
        (object) bytes1[1],
        (object) bytes2[0],
        (object) bytes2[1],
        (object) (byte) ((uint) num >> 8),
        (object) (byte) num,
        (object) (byte) selectedItem.FirmwareTarget,
        (object) (byte) ((int) ControllerManager.FirmwareUpdateForm.FragmentSizeNumericUpDown.Value >> 8),
        (object) (byte) ((int) ControllerManager.FirmwareUpdateForm.FragmentSizeNumericUpDown.Value & 0xFF)
      }, Resources.MsgFirmwareMetaDataUpdate, true, (byte) 0);
    }

    public void OnCancelButtonClick(object sender, EventArgs e)
    {
      // Setting the flag stops PollTimerTick probing and the completion handler's immediate send.
      // The transfer is then told to stop, and Cancel stays disabled until the completion event
      // re-enables it.
      isCanceled = true;
      ControllerHAL.FirmwareMetaDataUpdateCancel();
      ControllerManager.FirmwareUpdateForm.BeginInvoke((MethodInvoker) (() => ControllerManager.FirmwareUpdateForm.FwuCancelButton.Enabled = false));
    }

    internal void PollTimerTick()
    {
      // Runs only when a probe is pending, the update was not cancelled, and at least WaitTime
      // seconds have passed. For example, a completion at time T with WaitTime 30 is first probed
      // on the first tick after T+30s.
      if (ControllerHAL == null || isCanceled || FwUpdateCompleteTime == DateTime.MinValue || (DateTime.Now - FwUpdateCompleteTime).TotalSeconds < (double) WaitTime)
        return;
      // Sends a one-byte command to the current node and keeps its transmit status.
      TransmitStatuses transmitStatuses = ControllerHAL.SendCommand(ControllerManager.DocumentModel.Controller, ControllerManager.DocumentModel.CurrentDevice.Id, new byte[1], SubstituteModes.None);
      if (transmitStatuses == TransmitStatuses.TRANSMIT_COMPLETE_OK)
      {
        // A successful transmission is logged as the restart, and clearing the time stops further
        // probes.
        ControllerManager.LogManager.LogMessage("Firmware Update Completed. The device restarted.");
        FwUpdateCompleteTime = DateTime.MinValue;
      }
      else
      {
        // A failed probe is retried 5 seconds after this tick, whatever the original wait was.
        FwUpdateCompleteTime = DateTime.Now;
        WaitTime = 5;
      }
    }

    /// <summary>
    /// List item that pairs a target number with its firmware ID; ToString gives the list text, for
    /// example "Target 1 -&gt; Firmware Id:" followed by the hex ID.
    /// </summary>
    private class FirmwareIdWrapper
    {
      public FirmwareIdWrapper(int firmwareTarget, byte[] firmwareId)
      {
        FirmwareTarget = firmwareTarget;
        FirmwareId = firmwareId;
      }

      public int FirmwareTarget { get; set; }

      public byte[] FirmwareId { get; set; }

      public override string ToString()
      {
        return "Target " + (object) FirmwareTarget + " -> Firmware Id:" + Tools.GetHex(FirmwareId);
      }
    }
  }
}
