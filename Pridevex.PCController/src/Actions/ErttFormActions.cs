/*
 * Drives the reliability test form: it fills the form's choices, starts and stops test runs on a
 * manager object, and copies that manager's counters back into the form. OnFormLoad must run
 * first, because it creates the manager that the start handler and the poll timer use. A start
 * reads the node list and the transmit settings from the form and hands them to the manager. When
 * the module controls transmission, results come back through the controller's serial API test
 * event instead. PollTimerTick then shows the manager's counters in the form's labels and grid
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Pridevex.PCController.Actions;
using Pridevex.PCController.Classes;
using Pridevex.PCController.Controllers;

using Pridevex.ZWave;

using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.Events;

namespace Pridevex.PCController.Actions
{
    /// <summary>
    /// Handles the test form's events for the controller manager passed to the base class.
    /// </summary>
    public class ErttFormActions : BaseAction
    {
        /// <summary>
        /// Created on the first form load and kept afterwards, so later loads of the form reuse the
        /// same manager and its results.
        /// </summary>
        private ErttManager ErttManager;

        public ErttFormActions(ControllerManager controller)
            : base(controller)
        {
            // Do nothing
        }


        /// <summary>
        /// Sets the default options, checks the controller's abilities and creates the manager if
        /// it does not exist yet.
        /// </summary>
        public void OnFormLoad(object sender, EventArgs e)
        {
            this.ControllerManager.ErttForm.RetransmissionCheckBox.Checked = true;
            this.ControllerManager.ErttForm.CbTestCmd.Items.Clear();
            this.ControllerManager.ErttForm.CbTestCmd.Items.Add("sendData ");
            this.ControllerManager.ErttForm.CbTestCmd.Items.Add("sendDataMeta ");
            this.ControllerManager.ErttForm.CbTestCmd.Items.Add("sendData with Basic Set toggle ON/OFF between rounds ");
            this.ControllerManager.ErttForm.CbTestCmd.Items.Add("sendDataMeta with Basic Set toggle ON/OFF between rounds ");
            this.ControllerManager.ErttForm.CbTestCmd.Items.Add("sendData with one group result frame (serial) at every round end ");
            this.ControllerManager.ErttForm.CbTestCmd.Items.Add("sendDataMeta with one group result frame (serial) at every round end ");
            this.ControllerManager.ErttForm.CbTestCmd.Items.Add("sendData with Basic Set toggle ON/OFF and one group result frame (serial) between rounds ");
            this.ControllerManager.ErttForm.CbTestCmd.Items.Add("sendDataMeta with Basic Set toggle ON/OFF and one group result frame (serial) between rounds ");
            // Index 2 is the third entry, the sendData toggle test; OnStartClick sends
            // SelectedIndex + 1, so this default reaches the manager as command 3.
            this.ControllerManager.ErttForm.CbTestCmd.SelectedIndex = 2;
            this.OnControllerChanged();

            if (this.ErttManager == null)
            {
                this.ErttManager = new ErttManager(this.ControllerManager.LogManager, this.ControllerManager.ExceptionManager);
            }

        }

        /// <summary>
        /// The delay, packet length and test command fields apply only when the module controls
        /// transmission, so they are enabled only while that box is checked.
        /// </summary>
        public void TxControlledByModuleCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.ControllerManager.ErttForm.TxDelayNumericUpDown.Enabled = this.ControllerManager.ErttForm.TxControlledByModuleCheckBox.Checked;
            this.ControllerManager.ErttForm.PLengthNumericUpDown2.Enabled = this.ControllerManager.ErttForm.TxControlledByModuleCheckBox.Checked;
            this.ControllerManager.ErttForm.CbTestCmd.Enabled = this.ControllerManager.ErttForm.TxControlledByModuleCheckBox.Checked;
        }

        /// <summary>
        /// The same button starts a run when none is active and stops the current one otherwise.
        /// </summary>
        public void OnStartClick(object sender, EventArgs e)
        {
            // ErttManager is not null-checked here; it relies on OnFormLoad having run first.
            if (this.ErttManager.IsRunning == false)
            {
                // A run without retransmission needs the user to confirm the warning; Cancel
                // leaves the form as it was.
                if (this.ControllerManager.ErttForm.RetransmissionCheckBox.Checked == false)
                {
                    DialogResult disableRetransmissionResult = DialogResult.OK;

                    disableRetransmissionResult = MessageBox.Show(this.ControllerManager.MainForm,
                        "WARNING: By disabling re-transmission you are about to make simulations of your Z-Wave " +
                        "communication\n\n" +
                        "that differs from the way an operational Z-Wave Network functions. \n\n" +
                        "Only serialapi_controller_static_single library must be used in this configuration.\n\n" +
                        "In an ordinary Z-Wave Network" + "\n\n" +
                        "every command is re-transmitted up to 2 times if necessary. Please consult " +
                        "the User's Guide to the" + "\n\n" +
                        "Z-Wave Reliability Test Tool for more information. Press OK to continue\n\n",
                        "Enhanced Reliability Test Tool",
                        MessageBoxButtons.OKCancel);

                    if (disableRetransmissionResult == DialogResult.Cancel)
                    {
                        return;
                    }
                }

                // The grid and error label are cleared before the connection check, so they are
                // reset even if no run starts.
                this.ControllerManager.ErttForm.ReportDataGridView.Rows.Clear();
                this.ControllerManager.ErttForm.UartErrorsLabel.Text = "0";

                if (this.ControllerManager.DocumentModel != null && 
                    this.ControllerManager.DocumentModel.Controller != null && 
                    ((IDevice)this.ControllerManager.DocumentModel.Controller).ConnectionStatus == ConnectionStatuses.Connected)
                {

                    // Selected devices are used when any are selected; otherwise every node
                    // included in the controller is tested.
                    List<IDeviceInfo> nodeList = ControllerManager.Actions.CommonActions.GetSelectedDevices(true);

                    if (nodeList.Count == 0)
                    {
                        nodeList = ControllerManager.DocumentModel.Controller.IncludedNodes;
                    }

                    // If neither list has nodes, the array is empty and Start gets no node IDs.
                    byte[] nodeIdArray = new byte[nodeList.Count];

                    for (int index = 0; index < nodeIdArray.Length; index++)
                    {
                        nodeIdArray[index] = nodeList[index].Id;
                        // Columns are node ID, type, last state and errors; for example, node 5
                        // shows as "005", and both result columns start at 0.
                        this.ControllerManager.ErttForm.ReportDataGridView.Rows.Add(
                            new object[] { nodeIdArray[index].ToString("000"),nodeList[index].Type,0,0 });
                        // The raw node ID is kept in the row's Tag, so PollTimerTick can find this
                        // row's results without parsing the padded text.
                        this.ControllerManager.ErttForm.ReportDataGridView.Rows[this.ControllerManager.ErttForm.ReportDataGridView.Rows.Count - 1].Tag = nodeIdArray[index];
                    }

                    // 0, 1 and 2 match the value 0, value 255 and alternating 0/255 radio buttons;
                    // if none is checked, the value stays 0.
                    int testSetState = 0;
                    if (this.ControllerManager.ErttForm.BasicSetVal0RadioButton.Checked == true)
                    {
                        testSetState = 0;
                    }
                    else if (this.ControllerManager.ErttForm.BasicSetVal255RadioButton.Checked == true)
                    {
                        testSetState = 1;
                    }
                    else if (this.ControllerManager.ErttForm.BasicSetVal0255RadioButton.Checked == true)
                    {
                        testSetState = 2;
                    }

                    // Acknowledge is always set; retransmission chooses between AutoRoute and
                    // NoRetransmission, and LowPower is added on top when it is checked.
                    TransmitOptions txOptions = TransmitOptions.Acknowledge;
                    if (this.ControllerManager.ErttForm.RetransmissionCheckBox.Checked == true)
                    {
                        txOptions |= TransmitOptions.AutoRoute;
                    }
                    else
                    {
                        txOptions |= TransmitOptions.NoRetransmission;
                    }
                    if (this.ControllerManager.ErttForm.LowPowerCheckBox.Checked == true)
                    {
                        txOptions |= TransmitOptions.LowPower;
                    }

                    int testIterations = (int)this.ControllerManager.ErttForm.TestIterationsNumericUpDown.Value;
                    // Run forever is expressed as int.MaxValue iterations rather than as a
                    // separate flag.
                    if (this.ControllerManager.ErttForm.RunForewerCheckBox.Checked == true)
                    {
                        testIterations = int.MaxValue;
                    }

                    if(this.ControllerManager.ErttForm.TxControlledByModuleCheckBox.Checked == true)
                    {
                        // Removing the handler before adding it keeps one subscription across
                        // repeated starts; delegate equality compares the target and the method,
                        // so the removal matches the earlier handler.
                        this.ControllerManager.DocumentModel.Controller.SerialApiTestEvent -= new SerialApiTestEventHandler(Controller_SerialApiTestEvent);
                        this.ControllerManager.DocumentModel.Controller.SerialApiTestEvent += new SerialApiTestEventHandler(Controller_SerialApiTestEvent);
                    }

                    this.ErttManager.Start(this.ControllerManager.DocumentModel.Controller, 
                        nodeIdArray, 
                        testSetState, 
                        txOptions, 
                        testIterations,
                        this.ControllerManager.ErttForm.StopOnErrorCheckBox.Checked,
                        this.ControllerManager.ErttForm.TxControlledByModuleCheckBox.Checked,
                        (byte)(this.ControllerManager.ErttForm.CbTestCmd.SelectedIndex +1),
                        (int)this.ControllerManager.ErttForm.TxDelayNumericUpDown.Value,
                        (int)this.ControllerManager.ErttForm.PLengthNumericUpDown2.Value
                        );
                }
            }



            else
            {
                // When the module controls transmission, a test command with all-zero arguments is
                // sent instead of calling Stop, and errors from that send are ignored. Stop is
                // then left to Controller_SerialApiTestEvent, which calls it for any state other
                // than 2.
                if(this.ErttManager.IsTxControlledByModule == true)
                {
                    try
                    {
                        ((IDevice)this.ControllerManager.DocumentModel.Controller).SendZWaveTest(0x00, 0, 0x00, 0, 0, 0, new Byte[] { });
                    }
                    catch(Exception)
                    {
                        // Do nothing
                    }
                }
                else
                {
                    ErttManager.Stop();
                }
            }
        }


        /// <summary>
        /// Passes module test reports to the manager: state 2 carries results, and any other state
        /// ends the run.
        /// </summary>
        void Controller_SerialApiTestEvent(SerialApiTestEventArgs args)
        {
            if (this.ErttManager != null)
            {
                if (args.TestState == 2)
                {
                    // A round report carries all nodes that failed in that round; other reports
                    // carry one node's transmit status.
                    if (args.IsRoundReport == true)
                    {
                        // Results are added on the thread that raised the event, without
                        // marshalling to the form.
                        this.ErttManager.AddTestResult(args.RoundFailedNodes);
                    }
                    else
                    {
                        this.ErttManager.AddTestResult(args.TestNodeId, args.TxStatus);
                    }

                }
                else
                {
                    // A closed or disposed form is skipped, because BeginInvoke on it cannot run.
                    if ((this.ControllerManager.ErttForm != null) && 
                        (this.ControllerManager.ErttForm.IsDisposed == false))
                    {
                        // Stop runs on the form's UI thread through BeginInvoke, not on the thread
                        // that raised the event.
                        this.ControllerManager.ErttForm.BeginInvoke(
                           (EventHandler)((x, y) =>
                               {
                                   this.ErttManager.Stop();
                               }));
                    }
                }
            }
        }

        
        /// <summary>
        /// Runs on each poll timer tick; it does nothing until OnFormLoad has created the manager.
        /// </summary>
        internal void PollTimerTick()
        {
            if (this.ErttManager != null)
            {
                // The setup panel and the stop-on-error option are locked while a run is active,
                // so its settings cannot change during the run.
                this.ControllerManager.ErttForm.SetupPanel.Enabled = !this.ErttManager.IsRunning;
                this.ControllerManager.ErttForm.StopOnErrorCheckBox.Enabled = !this.ErttManager.IsRunning;

                this.ControllerManager.ErttForm.UartErrorsLabel.Text = this.ErttManager.PacketUARTErrors.ToString();
                this.ControllerManager.ErttForm.PacketReceivedLabel.Text = this.ErttManager.PacketSendSuccess.ToString();
                this.ControllerManager.ErttForm.PacketSentLabel.Text = this.ErttManager.PacketsSend.ToString();

                foreach (DataGridViewRow row in this.ControllerManager.ErttForm.ReportDataGridView.Rows)
                {
                    // Only rows that OnStartClick tagged with a byte node ID are updated.
                    if((row.Tag != null) && (row.Tag is byte))
                    {
                        byte nodeId = (byte)row.Tag;
                        TestRes res = this.ErttManager.GetTestRes(nodeId);

                        row.Cells[2].Value = res.LastState.ToString();
                        row.Cells[3].Value = res.Errors.ToString();
                    }
                }

            }
        }

        /// <summary>
        /// Shows or hides the transmission control group according to whether the connected
        /// controller supports serial API command 0x95. If no controller is connected, the group is
        /// left as it was.
        /// </summary>
        internal void OnControllerChanged()
        {
            if (this.ControllerManager.ErttForm != null && this.ControllerManager.DocumentModel != null)
            {
                if (this.ControllerManager.DocumentModel.Controller != null && ((IDevice)this.ControllerManager.DocumentModel.Controller).ConnectionStatus == ConnectionStatuses.Connected)
                {

                    if (((IDevice)this.ControllerManager.DocumentModel.Controller).IsSupportedSerialApiCommand(0x95) == true)
                    {
                        this.ControllerManager.ErttForm.TxControlGroup(true);
                    }
                    else
                    {
                        this.ControllerManager.ErttForm.TxControlGroup(false);
                    }

                }
            }

        }
    }
}
