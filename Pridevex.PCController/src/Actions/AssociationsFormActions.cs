/*
 * Shows the devices that can hold associations and, for the selected one, its association groups
 * as a tree of groups with member node ids. It lets the user add the selected device to a group or
 * remove a node id from one. Selecting a device clears the groups and asks the HAL for that
 * device's associations, and each AssociationReport the HAL raises is merged into
 * DocumentModel.AssociativeGroups, to which the tree is bound. Create and remove requests go to
 * ControllerManager.DoAction along with the messages to show. OnDocumentModelStateChanged
 * recomputes which controls are enabled from the current controller, devices and group.
 */
#region Using

using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

using Pridevex.Framework;
using Pridevex.Framework.UI;
using Pridevex.Framework.UI.Controls;
using Pridevex.ZWave;
using Pridevex.PCController.Controllers;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.ZWaveHAL.Actions;
using Pridevex.ZWave.Application;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.Events;
using Pridevex.ZWave.Devices;

using Pridevex.PCController.Classes;

using Pridevex.PCController.Properties;

#endregion

namespace Pridevex.PCController.Actions
{
    /// <summary>
    /// Event handlers for the associations form, which is reached through
    /// ControllerManager.AssociationsForm.
    /// </summary>
    public class AssociationsFormActions : BaseAction
    {
        /// <summary>
        /// HAL object that requests, creates and removes associations; it is also stored as the
        /// base ActionsHAL.
        /// </summary>
        public AssociationsViewActions AssociationsHAL;

        public AssociationsFormActions(ControllerManager controller)
            : base(controller)
        {
            // The HAL gets the controller's managers and queue callback, and its reports are
            // subscribed to before this form can make any request.
            AssociationsHAL = CustomLoader.AssociationsViewActions;
            AssociationsHAL.Initialize(controller.LogManager, controller.ExceptionManager, controller.XmlDataManager);
            AssociationsHAL.AddQueueCommandCallback = controller.AddQueueCommand;
            AssociationsHAL.AssociationReport += AssociationsHAL_AssociationReport;
            ActionsHAL = AssociationsHAL;
        }

        /// <summary>
        /// Merges one association report into the document model. An existing group with the same
        /// id has its device list replaced; an unknown id is added beside the groups collected
        /// before it.
        /// </summary>
        private void AssociationsHAL_AssociationReport(object sender, AssociationReportEventArgs e)
        {
            AssociativeGroup ag = null;
            foreach (AssociativeGroup item in ControllerManager.DocumentModel.AssociativeGroups)
            {
                if (item.GroupId == e.Data.groupingIdentifier)
                {
                    ag = item;
                    // Clearing here keeps ids from an earlier report out of the refreshed list.
                    ag.DeviceIds.Clear();
                    break;
                }
            }

            if (ag == null)
            {
                ag = ControllerManager.DocumentModel.CreateAssociativeGroup();
                ControllerManager.DocumentModel.AssociativeGroups.Add(ag);
            }

            // Sets the id on a newly created group; for a group that was found, the value is
            // unchanged.
            ag.GroupId = e.Data.groupingIdentifier;
            // A report without node ids leaves the group empty.
            if (e.Data.nodeid != null)
            {
                foreach (var item in e.Data.nodeid)
                {
                    ag.DeviceIds.Add(item);
                }
            }
        }

        /// <summary>
        /// Defines the device grid columns by hand, binds the grid, and wires the group tree to the
        /// model.
        /// </summary>
        public void OnFormLoad(object sender, EventArgs e)
        {
            // Four columns are bound by DataPropertyName to the device properties Id, Type,
            // IsListening and IsVirtual; AutoGenerateColumns is turned off below, so no other
            // property gets a column.
            DataGridViewColumn cs = new DataGridViewTextBoxColumn();
            DataGridViewColumn c1 = new DataGridViewTextBoxColumn();
            DataGridViewColumn c2 = new DataGridViewBitImageColumn();
            DataGridViewColumn c3 = new DataGridViewBitImageColumn();

            cs.Name = "colId";
            cs.HeaderText = "Id";
            cs.DataPropertyName = "Id";
            cs.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;

            c1.Name = "colType";
            c1.HeaderText = "Type";
            c1.DataPropertyName = "Type";
            c1.MinimumWidth = 100;
            c1.FillWeight = 100;

            c2.Name = "colIsListening";
            c2.HeaderText = "Listening";
            c2.DataPropertyName = "IsListening";
            ((DataGridViewBitImageColumn)c2).Images = ((AssociationsForm)ControllerManager.AssociationsForm).associationGridViewControl.Images;
            ((DataGridViewBitImageColumn)c2).TrueImageIndex = 0;
            c2.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;

            c3.Name = "colIsVirtual";
            c3.HeaderText = "Virtual";
            c3.DataPropertyName = "IsVirtual";
            ((DataGridViewBitImageColumn)c3).Images = ((AssociationsForm)ControllerManager.AssociationsForm).associationGridViewControl.Images;
            ((DataGridViewBitImageColumn)c3).TrueImageIndex = 1;
            c3.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;

            ((AssociationsForm)ControllerManager.AssociationsForm).vcSourceListView.AutoGenerateColumns = false;
            ((AssociationsForm)ControllerManager.AssociationsForm).vcSourceListView.Columns.AddRange(new DataGridViewColumn[] { cs, c1, c2, c3 });

            // The device grid is bound before the tree gets its image list and callbacks, and the
            // tree's DataSource is assigned last, so the callbacks are in place when the data
            // source is set.
            BindData();

            ((AssociationsForm)ControllerManager.AssociationsForm).vcGroupsTreeView.ImageList = ((AssociationsForm)ControllerManager.AssociationsForm).associationGridViewControl.Images;
            ((AssociationsForm)ControllerManager.AssociationsForm).vcGroupsTreeView.CreatePrefetchedObject = new TreeView2D.CreatePrefetchedObjectDelegate(CreatePrefetchedObject);
            ((AssociationsForm)ControllerManager.AssociationsForm).vcGroupsTreeView.GetInnerCurrencyManager = new TreeView2D.GetInnerCurrencyManagerDelegate(GetInnerCurrencyManager);
            ((AssociationsForm)ControllerManager.AssociationsForm).vcGroupsTreeView.GetInnerDataSource = new TreeView2D.GetInnerDataSourceDelegate(GetInnerDataSource);
            ((AssociationsForm)ControllerManager.AssociationsForm).vcGroupsTreeView.DataSource = ControllerManager.DocumentModel.AssociativeGroups;

            OnDocumentModelStateChanged();
        }

        /// <summary>
        /// Gives the tree the text and image for one entry. A byte is a member node id shown as
        /// "Node: n" with image 1, and a group is shown as "Group: n" with image 2. Any other
        /// object gets a PrefetchedObject left as newly constructed.
        /// </summary>
        private PrefetchedObject CreatePrefetchedObject(object obj)
        {
            PrefetchedObject prefetchedObject = new PrefetchedObject();
            if (obj is byte)
            {
                prefetchedObject.Text = String.Format("Node: {0}", ((byte)obj).ToString());
                prefetchedObject.ImageIndex = 1;
            }
            else if (obj is AssociativeGroup)
            {
                prefetchedObject.Text = String.Format("Group: {0}", ((AssociativeGroup)obj).GroupId.ToString());
                prefetchedObject.ImageIndex = 2;
            }

            return prefetchedObject;
        }

        /// <summary>
        /// Returns a group's DeviceIdsCurrencyManager; any other object, such as a node id byte,
        /// yields null.
        /// </summary>
        private CurrencyManager GetInnerCurrencyManager(object obj)
        {
            CurrencyManager currencyManager = null;
            
            if (obj is AssociativeGroup)
            {
                currencyManager = ((AssociativeGroup)obj).DeviceIdsCurrencyManager;
            }
            
            return currencyManager;
        }

        /// <summary>
        /// Companion of GetInnerCurrencyManager: it returns a group's DeviceIds list, and null for
        /// anything else.
        /// </summary>
        private IBindingList GetInnerDataSource(object obj)
        {
            IBindingList bindingList = null;
            
            if (obj is AssociativeGroup)
            {
                bindingList = ((AssociativeGroup)obj).DeviceIds;
            }
            
            return bindingList;
        }

        public void nodesGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Clicking a cell in the device grid requests the associations of the selected device
            // again.
            AssociativeDevicesCurrencyManager_PositionChanged(sender, EventArgs.Empty);
        }

        public void nodesGridView_KeyUp(object sender, KeyEventArgs e)
        {
            // Only navigation keys move the selected row, so only they trigger a new request.
            if ((e.KeyCode == Keys.Up) || (e.KeyCode == Keys.Down) || (e.KeyCode == Keys.PageUp) || (e.KeyCode == Keys.PageDown))
            {
                AssociativeDevicesCurrencyManager_PositionChanged(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Empties the group collection and starts a request for the current associative device's
        /// groups; the report handler then fills the emptied collection. Nothing happens when no
        /// device is selected.
        /// </summary>
        private void AssociativeDevicesCurrencyManager_PositionChanged(object sender, EventArgs e)
        {
            if (ControllerManager.DocumentModel.CurrentAssociativeDevice != null)
            {
                ControllerManager.DocumentModel.AssociativeGroups.Clear();
                // Arguments follow the ProcedureCaller type parameters: controller, device, then
                // the message passed to the HAL.
                ControllerManager.DoAction(new ProcedureCaller<IController, IDeviceInfo, string>(AssociationsHAL.RequestAssociationsAction), new object[] { ControllerManager.DocumentModel.Controller, ControllerManager.DocumentModel.CurrentAssociativeDevice, Resources.MsgGetGroupingsFrame }, Resources.MsgGetGroupingsFrame, true, (byte)19);
            }
        }

        private void BindData()
        {
            // Stores the current SynchronizationContext on the device collection before it becomes
            // the grid's data source; because this runs from OnFormLoad, it is the form's thread
            // context.
            ControllerManager.DocumentModel.AssociativeDevices.Ctx = SynchronizationContext.Current;
            ((AssociationsForm)ControllerManager.AssociationsForm).vcSourceListView.DataSource = ControllerManager.DocumentModel.AssociativeDevices;
        }

        public void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            ((AssociationsForm)ControllerManager.AssociationsForm).Hide();
            // Closing is cancelled and the form is hidden, so ControllerManager.AssociationsForm
            // keeps a usable instance.
            e.Cancel = true;
        }

        #region DocumentModel Members

        public void OnDocumentModelStateChanged(object sender, EventArgs e)
        {
            OnDocumentModelStateChanged();
        }

        /// <summary>
        /// A new tree selection can change the current group, and the toolbar buttons depend on
        /// that group.
        /// </summary>
        public void groupTreeView_AfterSelect(object sender, EventArgs e)
        {
            OnDocumentModelStateChanged();
        }

        private delegate void OnDocumentModelStateChangedDelegate();
        /// <summary>
        /// Recomputes enabled states while the form exists and is not disposed, posting to the
        /// form's thread with BeginInvoke when needed. Each control needs a controller. The assign
        /// box also needs a current device and group, and Create additionally needs a selected row
        /// in the main device list. The tree needs only a current device, Remove needs a current
        /// group whose current device id is not 0, and the source grid needs only the controller.
        /// </summary>
        private void OnDocumentModelStateChanged()
        {
            if ((ControllerManager.AssociationsForm != null) && (!((AssociationsForm)ControllerManager.AssociationsForm).IsDisposed))
            {
                if (((AssociationsForm)ControllerManager.AssociationsForm).InvokeRequired)
                {
                    ((AssociationsForm)ControllerManager.AssociationsForm).BeginInvoke(new OnDocumentModelStateChangedDelegate(OnDocumentModelStateChanged));
                }
                else
                {
                    ((AssociationsForm)ControllerManager.AssociationsForm).vcAssignCheckBox.Enabled = (ControllerManager.DocumentModel.Controller != null) && 
                                                                                                      ControllerManager.DocumentModel.CurrentAssociativeDevice != null &&
                                                                                                      ControllerManager.DocumentModel.CurrentAssociativeGroup != null;
                    
                    ((AssociationsForm)ControllerManager.AssociationsForm).vcCreateToolStripButton.Enabled = (ControllerManager.DocumentModel.Controller != null) && 
                                                                                                             ControllerManager.DocumentModel.DevicesCurrencyManager.Position > -1 &&
                                                                                                             ControllerManager.DocumentModel.CurrentAssociativeDevice != null &&
                                                                                                             ControllerManager.DocumentModel.CurrentAssociativeGroup != null;

                    ((AssociationsForm)ControllerManager.AssociationsForm).vcGroupsTreeView.Enabled = (ControllerManager.DocumentModel.Controller != null) &&
                                                                                                       ControllerManager.DocumentModel.CurrentAssociativeDevice != null;
                    
                    ((AssociationsForm)ControllerManager.AssociationsForm).vcRemoveToolStripButton.Enabled = (ControllerManager.DocumentModel.Controller != null) &&
                                                                                                             ControllerManager.DocumentModel.CurrentAssociativeDevice != null &&
                                                                                                             ControllerManager.DocumentModel.CurrentAssociativeGroup != null &&
                                                                                                             ControllerManager.DocumentModel.CurrentAssociativeGroup.CurrentDeviceId != 0;

                    ((AssociationsForm)ControllerManager.AssociationsForm).vcSourceListView.Enabled = (ControllerManager.DocumentModel.Controller != null);
                }
            }
        }

        #endregion

        #region Toolbar

        /// <summary>
        /// Asks the HAL to add the main current device to the current group of the current
        /// associative device, passing the assign check box's state along; the selections that
        /// enable the button are checked again here.
        /// </summary>
        public void OnCreateToolStripButtonClick(object sender, EventArgs e)
        {
            if ((ControllerManager.DocumentModel.DevicesCurrencyManager.Position > -1) &&
                (ControllerManager.DocumentModel.CurrentAssociativeDevice != null) && 
                (ControllerManager.DocumentModel.CurrentAssociativeGroup != null))
            {
                // Arguments follow the ProcedureCaller type parameters: controller, associative
                // device, group, device to add, assign flag, then two messages.
                ControllerManager.DoAction(new ProcedureCaller<IController, IDeviceInfo, AssociativeGroup, IDeviceInfo, bool, string, string>(AssociationsHAL.CreateAssociationAction), new object[] { ControllerManager.DocumentModel.Controller, ControllerManager.DocumentModel.CurrentAssociativeDevice, ControllerManager.DocumentModel.CurrentAssociativeGroup, ControllerManager.DocumentModel.CurrentDevice, ((AssociationsForm)ControllerManager.AssociationsForm).vcAssignCheckBox.Checked, Resources.MsgCreateAssociation, Resources.MsgGetGroupingsFrame }, Resources.MsgCreateAssociation, true, (byte)19);
            }
        }

        /// <summary>
        /// Asks the HAL to remove the group's current device id from the current associative
        /// device; a device id or group id of 0 counts as nothing selected.
        /// </summary>
        public void OnRemoveToolStripButtonClick(object sender, EventArgs e)
        {
            if ((ControllerManager.DocumentModel.CurrentAssociativeGroup.CurrentDeviceId != 0) &&
                (ControllerManager.DocumentModel.CurrentAssociativeDevice != null) &&
                (ControllerManager.DocumentModel.CurrentAssociativeGroup.GroupId != 0))
            {
                ControllerManager.DoAction(new ProcedureCaller<IController, IDeviceInfo, AssociativeGroup, bool, string, string>(AssociationsHAL.RemoveAssociationAction), new object[] { ControllerManager.DocumentModel.Controller, ControllerManager.DocumentModel.CurrentAssociativeDevice, ControllerManager.DocumentModel.CurrentAssociativeGroup, ((AssociationsForm)ControllerManager.AssociationsForm).vcAssignCheckBox.Checked, Resources.MsgRemoveAssociation, Resources.MsgGetGroupingsFrame }, Resources.MsgRemoveAssociation, true, (byte)19);
            }
        }

        #endregion
    }
}
