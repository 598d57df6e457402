/*
 * Runs a polling window that repeatedly queries nodes and counts how each one answers. OnFormLoad
 * builds the grid columns and binds them to the document's PollDevices list. Start hands that list
 * to a PollManager together with NodePollCallback, which sends a request to one node through the
 * poll HAL and waits up to the node's report time for a reply. Each result is passed to the main
 * form's UI thread, where OnNodePolled updates that node's counters and repaints the grid. Stop
 * and form closing both halt the manager, and the grid stays read-only while polling runs so the
 * times cannot be edited.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pridevex.Framework;
using Pridevex.PCController.Controllers;
using Pridevex.PCController.Classes;
using Pridevex.ZWave.Actions;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.ZWaveHAL.Actions;
using Pridevex.ZWave.ZWaveHAL.Polling;
using System.Windows.Forms.Design;
using Pridevex.PCController.Properties;
using Pridevex.PCController.Models;
using System.Reflection;

namespace Pridevex.PCController.Actions
{
    /// <summary>
    /// Connects the poll form's buttons and grid to a PollManager and to the poll HAL that sends
    /// requests.
    /// </summary>
    public class PollFormActions : BaseAction
    {
        /// <summary>
        /// Comes from CustomLoader and is initialized in the constructor before anything else uses
        /// it.
        /// </summary>
        private PollViewActions PollHAL;
        /// <summary>
        /// Each instance of this class creates its own manager, so Start and Stop only affect the
        /// polling this form began.
        /// </summary>
        private PollManager PollManager;
        #region Constructors and Destructor

        public PollFormActions(ControllerManager controller)
            : base(controller)
        {
            PollManager = new PollManager();
            PollHAL = CustomLoader.PollViewActions;
            // The HAL gets the controller's log, exception and XML data managers here, before it
            // is published through ActionsHAL below.
            PollHAL.Initialize(controller.LogManager,
                            controller.ExceptionManager,
                            controller.XmlDataManager);

            // The base class sees the same HAL instance through ActionsHAL.
            ActionsHAL = PollHAL;
        }
        #endregion
        #region Actions methods
        /// <summary>
        /// PollManager calls this once for each node poll, possibly off the UI thread. The call
        /// blocks until the request finishes or times out, and then hands the result to
        /// OnNodePolled.
        /// </summary>
        private void NodePollCallback(PollDeviceInfo node)
        {
            Tools._writeDebugDiagnosticMessage(string.Format("start poll node: {0:00}", node.Id));
            string currentDateTime = Tools.CurrentDateTime;
            // The first byte array is sent and the second is the report being waited for. The
            // timeout is ReportTime in seconds converted to milliseconds and truncated by the int
            // cast: for example 2.5 s gives 2500 ms, and 0.0004 s gives 0.
            ActionResult result = PollHAL.RequestData(ControllerManager.DocumentModel.Controller, node.Id, new byte[] { 0x20, 0x02 }, new byte[] { 0x20, 0x03 }, (TransmitOptions.Ack | TransmitOptions.AutoRoute | TransmitOptions.Explore), (int)(node.ReportTime * 1000));
            Tools._writeDebugDiagnosticMessage(string.Format("stop poll node: {0:00}", node.Id));
         
            // OnNodePolled changes objects bound to the grid and refreshes the grid, so it must
            // run on the UI thread. BeginInvoke queues it there without making the polling thread
            // wait.
            if (ControllerManager.MainForm.InvokeRequired)
                ControllerManager.MainForm.BeginInvoke(new ProcedureCaller<ActionResult, PollDeviceInfo>(OnNodePolled),
                                    new object[] {
							result,
							node
						}
                                );
            else
                OnNodePolled(result, node);
        }

        /// <summary>
        /// Every poll adds one to Requests, whatever its outcome. The other counters only record
        /// outcomes that were not normal.
        /// </summary>
        private void OnNodePolled(ActionResult result, PollDeviceInfo node)
        {
            node.Requests++;
            // Keeps the slowest command seen so far. If the stored value is 120 and this poll took
            // 85 ms, the value stays 120.
            node.MaxCommandTime = Math.Max(node.MaxCommandTime, result.CommandTimeMs);
            switch (result.State)
            {
                // An incomplete request counts as a missing report and not as a failure.
                case ActionStates.Incomplete:
                    node.MissingReports++;
                    break;

                case ActionStates.Fail:
                    node.Failures++;
                    break;

                // A completed poll adds nothing beyond Requests and MaxCommandTime. Any state that
                // is not listed is handled the same way.
                case ActionStates.Complete:
                  
                    break;
            }
            // Repaints the grid so the changed counters appear.
            ControllerManager.PollForm.PollDataGridView.Refresh();
        }
        #endregion

        #region Events
        /// <summary>
        /// Builds the grid when the form opens, binds the data and leaves only Start available.
        /// </summary>
        public void OnFormLoad(object sender, EventArgs e)
        {
            ControllerManager.MainForm.PollToolStripMenuItem.Checked = true;

            // The columns are built in code, and DataPropertyName ties each one to a property of
            // the bound poll device items.
            DataGridViewColumn colId = new DataGridViewTextBoxColumn();
            DataGridViewColumn colType = new DataGridViewTextBoxColumn();
            DataGridViewColumn colPollTime = new DataGridViewTextBoxColumn();
            DataGridViewColumn colReportTime = new DataGridViewTextBoxColumn();
            DataGridViewColumn colRequests = new DataGridViewTextBoxColumn();
            DataGridViewColumn colFailures = new DataGridViewTextBoxColumn();
            DataGridViewColumn colMissingReports = new DataGridViewTextBoxColumn();
            DataGridViewColumn colMaxCommandTime = new DataGridViewTextBoxColumn();

            colId.Name = "colId";
            colId.HeaderText = "Id";
            colId.DataPropertyName = "Id";
            colId.ReadOnly = true;
            colId.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;

            colType.Name = "colType";
            colType.HeaderText = "Type";
            colType.DataPropertyName = "Type";
            colType.MinimumWidth = 150;
            colType.FillWeight = 150;
            colType.ReadOnly = true;
            colType.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            
            // Poll Time and Report Time are the only columns not marked ReadOnly. They are the
            // values the user types in before starting.
            colPollTime.Name = "colPollTime";
            colPollTime.HeaderText = "Poll Time, sec.";
            colPollTime.DataPropertyName = "PollTime";
            colPollTime.MinimumWidth = 120;
            colPollTime.FillWeight = 120;
            colPollTime.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            colReportTime.Name = "colReportTime";
            colReportTime.HeaderText = "Report Time, sec.";
            colReportTime.DataPropertyName = "ReportTime";
            colReportTime.MinimumWidth = 130;
            colReportTime.FillWeight = 130;
            colReportTime.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            colRequests.Name = "colRequests";
            colRequests.HeaderText = "Requests";
            colRequests.DataPropertyName = "Requests";
            colRequests.MinimumWidth = 80;
            colRequests.FillWeight = 80;
            colRequests.ReadOnly = true;
            colRequests.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            colFailures.Name = "colFailures";
            colFailures.HeaderText = "Failures";
            colFailures.DataPropertyName = "Failures";
            colFailures.MinimumWidth = 80;
            colFailures.FillWeight = 80;
            colFailures.ReadOnly = true;
            colFailures.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            colMissingReports.Name = "colMissingReports";
            colMissingReports.HeaderText = "Missing Reports";
            colMissingReports.DataPropertyName = "MissingReports";
            colMissingReports.MinimumWidth = 150;
            colMissingReports.FillWeight = 150;
            colMissingReports.ReadOnly = true;
            colMissingReports.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            colMaxCommandTime.Name = "colMaxCommandTime";
            colMaxCommandTime.HeaderText = "Max Command Time, ms.";
            colMaxCommandTime.DataPropertyName = "MaxCommandTime";
            colMaxCommandTime.MinimumWidth = 190;
            colMaxCommandTime.FillWeight = 190;
            colMaxCommandTime.ReadOnly = true;
            colMaxCommandTime.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            ControllerManager.PollForm.PollDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            // Without this setting, binding would add extra columns for the bound items' other
            // properties.
            ControllerManager.PollForm.PollDataGridView.AutoGenerateColumns = false;
            ControllerManager.PollForm.PollDataGridView.Columns.AddRange(new DataGridViewColumn[] {colId, 
                                                                                                    colType, 
                                                                                                    colPollTime,
                                                                                                    colReportTime,
                                                                                                    colRequests,
                                                                                                    colFailures,
                                                                                                    colMissingReports,
                                                                                                    colMaxCommandTime});
            // The grid starts out editable so the times can be entered. OnStartClick makes it
            // read-only.
            ControllerManager.PollForm.PollDataGridView.ReadOnly = false;
            ControllerManager.PollForm.PollDataGridView.DataError += new DataGridViewDataErrorEventHandler(PollDataGridView_DataError);
            BindData();
            ControllerManager.PollForm.StopButton.Enabled = false;

        }

        /// <summary>
        /// Stops the grid from throwing when an edited cell value cannot be pushed to the bound
        /// item, for example letters typed into Poll Time.
        /// </summary>
        private void PollDataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.ThrowException = false;
        }

        /// <summary>
        /// Stores the caller's SynchronizationContext on the collection before binding it. It is
        /// called from OnFormLoad, so that context is the UI thread's.
        /// </summary>
        private void BindData()
        {
            ControllerManager.DocumentModel.PollDevices.Ctx = System.Threading.SynchronizationContext.Current;
            ControllerManager.PollForm.PollDataGridView.DataSource = ControllerManager.DocumentModel.PollDevices;

        }

        /// <summary>
        /// Stops polling so that no more callbacks reach a form that is closing.
        /// </summary>
        public void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            PollManager.Stop();
        }

        /// <summary>
        /// Start returns false when it will not poll. The message then tells the user that at least
        /// one node needs both times above zero.
        /// </summary>
        public void OnStartClick(object sender, EventArgs e)
        {
            if (PollManager.Start(ControllerManager.DocumentModel.PollDevices, NodePollCallback))
            {
                // While polling runs, the times cannot be edited and only Stop is active.
                ControllerManager.PollForm.PollDataGridView.ReadOnly = true;
                ControllerManager.PollForm.StopButton.Enabled = true;
                ControllerManager.PollForm.StartButton.Enabled = false;
            }
            else
                ControllerManager.ShowMessage("At least one node should have Poll Time and Report Time more than zero. Double click on cell to enter value.", false);
        }

        /// <summary>
        /// Restores the editing state first and then stops the manager. This reverses what
        /// OnStartClick did.
        /// </summary>
        public void OnStopClick(object sender, EventArgs e)
        {
            ControllerManager.PollForm.PollDataGridView.ReadOnly = false;
            ControllerManager.PollForm.StopButton.Enabled = false;
            ControllerManager.PollForm.StartButton.Enabled = true;
            PollManager.Stop();
        }
        #endregion
    }
}
