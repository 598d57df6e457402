#region Using directives

using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

using Pridevex.Framework;
using Pridevex.ZWave.Enums;
using Pridevex.PCController.Classes;
using Pridevex.ZWave.Events;
using Pridevex.PCController.Properties;
using Pridevex.PCController.Controllers;
using PrefetchedObject = Pridevex.Framework.UI.Controls.PrefetchedObject;
using Pridevex.ZWave.Devices;
using Pridevex.Framework.UI.Controls;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.Application;
using Pridevex.ZWave.ZWaveHAL.Actions;
using Pridevex.Framework.UI;

#endregion

namespace Pridevex.PCController.Actions
{
    public class NodeFormActions:BaseAction
    {
        #region Fields

        ///<summary>
        /// List of node Ids that failed during inclusion process.
        ///</summary>
        private List<byte> nodesAddedFailedList = new List<byte>();

        NodesViewActions NodesHAL;

        #endregion Fields 

        #region Constructors (1) 

        ///<summary>
        /// Default constructor with controller as an input parameter.
        ///<param name="controller">ControllerManager object.</param>
        ///</summary>
        public NodeFormActions(ControllerManager controller):base(controller)
        {
            NodesHAL = CustomLoader.NodesViewActions;

            NodesHAL.Initialize(controller.LogManager, controller.ExceptionManager, controller.XmlDataManager);
            NodesHAL.AddQueueCommandCallback = controller.AddQueueCommand;
            NodesHAL.ExecuteQueueCommandCallback = controller.ExecuteQueueCommand;
            NodesHAL.ItemChanged += NodesHAL_ItemChanged;
            NodesHAL.NodeAdded += new EventHandler<NodeEventArgs>(NodesHAL_NodeAdded);

            ActionsHAL = NodesHAL;
        }

        void NodesHAL_NodeAdded(object sender, NodeEventArgs e)
        {
            AddControllerNode(e.Device);
        }

        #endregion Constructors 

        #region Methods

        private void NodesHAL_ItemChanged(object sender, EventArgs e)
        {
            // index counts the loop's steps, so it ends at the match's position; if no device
            // matches nothing is replaced.
            int index = -1;
            bool found = false;

            if (sender != null && sender is IDeviceInfo)
            {
                IDeviceInfo newDevice = (IDeviceInfo)sender;

                if (newDevice.SupportedCommandClasses != null && ControllerManager.DocumentModel.Controller.CommandClassesStore.IsSupported(newDevice.Id, ControllerManager.XmlDataManager.GetCommandClassKey("COMMAND_CLASS_ASSOCIATION")))
                {
                    // Remove-then-add keeps one association entry per Id, holding the newest
                    // device object.
                    ControllerManager.DocumentModel.RemoveAssociativeDevice(newDevice.Id);

                    ControllerManager.DocumentModel.AssociativeDevices.Add(newDevice);

                    ControllerManager.DocumentModel.SetDocumentModelStateChanged();
                }

                foreach (var device in ControllerManager.DocumentModel.Devices)
                {
                    index++;

                    if (device.Id == ((IDeviceInfo)sender).Id)
                    {
                        found = true;
                        break;
                    }
                }

                if (found && index > -1)
                {
                    // Replacing in place, not editing the old item, makes the bound grid and tree
                    // show the new object, and restoring Position keeps the selection on it.
                    ControllerManager.DocumentModel.Devices.RemoveAt(index);

                    ControllerManager.DocumentModel.Devices.Insert(index, newDevice);

                    if (ControllerManager.DocumentModel.DevicesCurrencyManager != null)
                    {
                        ControllerManager.DocumentModel.DevicesCurrencyManager.Position = index;
                    }
                }
            }
        }

        ///<summary>
        /// Neccessary fuctions which are executed when the "MainForm" is loaded. 
        ///</summary>
        public void OnFormLoad(object sender, EventArgs e)
        {
            ControllerManager.NodeForm.nodeGridViewControl.btndSetSUC.Text = "Set SUC/SIS";

            
            DataGridViewColumn col0 = new DataGridViewTextBoxColumn();
            col0.Name = "colId";
            col0.HeaderText = "Id";
            col0.DataPropertyName = "Id";
            col0.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;

            DataGridViewColumn col1 = new DataGridViewTextBoxColumn();
            col1.Name = "colType";
            col1.HeaderText = "Type";
            col1.DataPropertyName = "Type";
            col1.MinimumWidth = 100;
            col1.FillWeight = 100;
            col1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            DataGridViewBitImageColumn col2 = new DataGridViewBitImageColumn();
            col2.Name = "colIsListening";
            col2.HeaderText = "Listening";
            col2.DataPropertyName = "IsListening";
            col2.Images = ControllerManager.NodeForm.nodeGridViewControl.Images;
            col2.TrueImageIndex = 0;
            col2.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            col2.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            col2.MinimumWidth = 30;

            DataGridViewCheckBoxColumn col3 = new DataGridViewCheckBoxColumn();
            col3.Name = "colCommandQueueOverrided";
            col3.HeaderText = "Queue Overrided";
            col3.DataPropertyName = "CommandQueueOverrided";
            col3.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            col3.HeaderCell.Style.WrapMode = DataGridViewTriState.False;
            col3.ThreeState = true;
            col3.MinimumWidth = 30;

            DataGridViewBitImageColumn col4 = new DataGridViewBitImageColumn();
            col4.Name = "colIsVirtual";
            col4.HeaderText = "Virtual";
            col4.DataPropertyName = "IsVirtual";
            col4.Images = ControllerManager.NodeForm.nodeGridViewControl.Images;
            col4.TrueImageIndex = 1;
            col4.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            col4.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            col4.MinimumWidth = 30;

            ControllerManager.NodeForm.nodeGridViewControl.nodesGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            ControllerManager.NodeForm.nodeGridViewControl.nodesGridView.AutoGenerateColumns = false;
            ControllerManager.NodeForm.nodeGridViewControl.nodesGridView.Columns.AddRange(new DataGridViewColumn[] { col0, col1, col2, col3, col4 });

            BindData();

            ControllerManager.NodeForm.vcNodeInfoTreeView.ImageList = ControllerManager.NodeForm.nodeGridViewControl.Images;
            ControllerManager.NodeForm.vcNodeInfoTreeView.DataSource = ControllerManager.DocumentModel.Devices;
            ControllerManager.NodeForm.vcNodeInfoTreeView.CreatePrefetchedObject = new Pridevex.Framework.UI.Controls.TreeInfoView.CreatePrefetchedObjectDelegate(CreatePrefetchedObject);
            // DevicesCurrencyManager must exist by now; it is dereferenced without a null check.
            ControllerManager.DocumentModel.DevicesCurrencyManager.CurrentChanged += DevicesCurrencyManager_CurrentChanged;

            OnDocumentModelStateChanged();
        }

        private void DevicesCurrencyManager_CurrentChanged(object sender, EventArgs e)
        {
            OnDocumentModelStateChanged();
        }

        public void CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Override queue
            if (e.ColumnIndex == 3 && !ControllerManager.DocumentModel.CurrentDevice.IsListening)
            {
                bool isOverrided = ControllerManager.DocumentModel.CurrentDevice.IsCommandQueueOverrided;
                ControllerManager.DocumentModel.CurrentDevice.CommandQueueOverrided = !isOverrided;
            }
        }

        ///<summary>
        /// Binds the device collection synchronization context and datasource to nodes list.
        ///</summary>
        private void BindData()
        {
            // Devices captures the UI thread's context here, so this must run on the UI thread,
            // before the grid is bound.
#if FORMS // ThreadedBindingList (013) takes the context of the thread that makes it.
            ControllerManager.DocumentModel.Devices.Ctx = SynchronizationContext.Current;
#endif
            ControllerManager.NodeForm.nodeGridViewControl.nodesGridView.DataSource = ControllerManager.DocumentModel.Devices;
        }

        ///<summary>
        /// CreatePrefetchedObject used by TreeInfoView to create a structure of PrefetchedObject from device properties.
        ///</summary>
        private PrefetchedObject CreatePrefetchedObject(object currentObject)
        {
            IDeviceInfo currentDevice = (IDeviceInfo)currentObject;
            List<ParamValue> nodeInfoPayloadList = GetNodeInfoPayloadValues(currentDevice);

            PrefetchedObject prefetchedNode = new PrefetchedObject();
            prefetchedNode.Text = string.Format("Id: {0}; {1}", currentDevice.Id, currentDevice.Type);
            prefetchedNode.ImageIndex = 2;

            foreach (ParamValue item in nodeInfoPayloadList)
            {
                PrefetchedObject prefetchedItem = new PrefetchedObject();
                prefetchedItem.ImageIndex = 3;

                // One text value is shown inline. Several values show the raw bytes as hex with
                // each text as a child. With no text values only the hex is shown.
                if (item.TextValueList.Count == 1)
                {
                    prefetchedItem.Text = string.Format("{0}: {1}", item.ParamDefinition.Text, item.TextValueList[0]);
                }
                else if (item.TextValueList.Count > 1)
                {
                    prefetchedItem.Text = string.Format("{0}: {1}", item.ParamDefinition.Text, Tools.GetHex(item.ByteValueList.ToArray()));

                    foreach (string str in item.TextValueList)
                    {
                        PrefetchedObject prefetchedValue = new PrefetchedObject();
                        prefetchedValue.Text = str;
                        prefetchedValue.ImageIndex = 4;
                        prefetchedItem.Children.Add(prefetchedValue);
                    }
                }
                else
                {
                    prefetchedItem.Text = string.Format("{0}: {1}", item.ParamDefinition.Text, Tools.GetHex(item.ByteValueList.ToArray()));
                }

                // Items sharing a GroupName go under one group node, created the first time that
                // group is seen, in payload order.
                if (!string.IsNullOrEmpty(item.ParamDefinition.GroupName))
                {
                    PrefetchedObject groupItem = FindPrefetchedObject(prefetchedNode, item.ParamDefinition.GroupName);

                    if (groupItem != null)
                    {
                        groupItem.Children.Add(prefetchedItem);
                    }
                    else
                    {
                        groupItem = new PrefetchedObject();
                        groupItem.ImageIndex = 3;
                        groupItem.Text = item.ParamDefinition.GroupName;
                        groupItem.Children.Add(prefetchedItem);
                        prefetchedNode.Children.Add(groupItem);
                    }
                }
                else
                {
                    prefetchedNode.Children.Add(prefetchedItem);
                }
            }

            return prefetchedNode;
        }

        /// <summary>
        /// Depth-first search by Text, returning the first match. The root itself can match, so an
        /// item whose group name equals the root's text is added under the root.
        /// </summary>
        private PrefetchedObject FindPrefetchedObject(PrefetchedObject node, string name)
        {
            PrefetchedObject retVal = null;

            if (node.Text == name)
            {
                return node;
            }

            if (node.Children != null && node.Children.Count > 0)
            {
                foreach (PrefetchedObject item in node.Children)
                {
                    retVal = FindPrefetchedObject(item, name);
                    if (retVal != null)
                    {
                        break;
                    }
                }
            }

            return retVal;
        }

        private List<ParamValue> GetNodeInfoPayloadValues(IDeviceInfo device)
        {
            CommandClass commandClass = ControllerManager.XmlDataManager.FindCommandClass("ZWAVE_CMD_CLASS", 0x01);
            Command command = ControllerManager.XmlDataManager.FindCommand("ZWAVE_CMD_CLASS", 0x01, "NODE_INFO");

            // Rebuilds a node info frame from stored fields: class key, command key, then
            // capability, security, reserved, generic, specific, then the supported classes, so
            // the XML parser can decode it into labelled values.
            List<byte> applicationCommand = new List<byte>();
            applicationCommand.Add(commandClass.KeyId);
            applicationCommand.Add(command.KeyId);
            applicationCommand.AddRange(new byte[] { device.Capability, device.Security, device.Reserved, device.Generic, device.Specific });
            if (device.SupportedCommandClasses != null)
                applicationCommand.AddRange(device.SupportedCommandClasses);

            CommandClassValue[] parsedValues = null;
            ControllerManager.XmlDataManager.ParseApplicationObject(applicationCommand.ToArray(), out parsedValues);

            // Only the first parsed command is used. An empty list is returned when nothing was
            // parsed.
            if (parsedValues != null && parsedValues.Length > 0)
            {
                return parsedValues[0].CommandValue.ParamValues ?? new List<ParamValue>();
            }
            else
            {
                return new List<ParamValue>();
            }
        }

        ///<summary>
        /// Neccessary fuctions which are executed when the "MainForm" closes. 
        ///</summary>
        public void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            ControllerManager.MainForm.NodeToolStripMenuItem.Checked = false;

            ControllerManager.NodeForm.Hide();

            // Closing only hides the form and unchecks its menu item, so the form and its bindings
            // stay alive to be reopened.
            e.Cancel = true;
        }

        ///<summary>
        ///"DocumentModelStateChanged" event handler which is usually called when there is a change in the document model state.
        ///</summary>
        public void OnDocumentModelStateChanged(object sender, EventArgs e)
        {
            OnDocumentModelStateChanged();
        }

        private delegate void OnDocumentModelStateChangedDelegate();
        private void OnDocumentModelStateChanged()
        {
            // Skipped entirely once the form is gone, so late events after disposal do nothing.
            if (ControllerManager.NodeForm != null && !ControllerManager.NodeForm.IsDisposed)
            {
                // Model-state changes can arrive off the UI thread, so the update is re-posted to
                // the form's thread with BeginInvoke and the current call returns without touching
                // controls.
                if (ControllerManager.NodeForm.InvokeRequired)
                {
                    ControllerManager.NodeForm.BeginInvoke(new OnDocumentModelStateChangedDelegate(OnDocumentModelStateChanged));
                    return;
                }

                ControllerManager.NodeForm.vcSetSucSisToolStripButton.Visible = true;
                // The same role test gates add, network-wide add, remove, remove-failed and
                // replace-failed: allowed when NetworkRole bit 8 is clear, or when bit 16 is set.
                // A null controller disables them all.
                ControllerManager.NodeForm.vcAddNodeToolStripButton.Enabled = (ControllerManager.DocumentModel.Controller != null) && ((((int)ControllerManager.DocumentModel.Controller.NetworkRole & 8) == 0)
                                                                                                              || (((int)ControllerManager.DocumentModel.Controller.NetworkRole & 16) != 0));
                ControllerManager.NodeForm.vcAddNodeNetworkWideToolStripButton.Enabled = (ControllerManager.DocumentModel.Controller != null) && ((((int)ControllerManager.DocumentModel.Controller.NetworkRole & 8) == 0)
                                                                                                                       || (((int)ControllerManager.DocumentModel.Controller.NetworkRole & 16) != 0));
                ControllerManager.NodeForm.vcRemoveNodeToolStripButton.Enabled = (ControllerManager.DocumentModel.Controller != null) && ((((int)ControllerManager.DocumentModel.Controller.NetworkRole & 8) == 0)
                                                                                                                 || (((int)ControllerManager.DocumentModel.Controller.NetworkRole & 16) != 0));
                ControllerManager.NodeForm.vcNodesListView.Enabled = !(ControllerManager.DocumentModel.Controller == null);
                ControllerManager.NodeForm.vcNodeInfoTreeView.Enabled = !(ControllerManager.DocumentModel.Controller == null);
                // Failed-node commands also need a selected row; Position is -1 when the list is
                // empty or nothing is selected.
                ControllerManager.NodeForm.vcRemoveFailedNodeToolStripButton.Enabled = (ControllerManager.DocumentModel.Controller != null) && ((((int)ControllerManager.DocumentModel.Controller.NetworkRole & 8) == 0)
                                                                                                                             || (((int)ControllerManager.DocumentModel.Controller.NetworkRole & 16) != 0))
                                                                                                                             && ControllerManager.DocumentModel.DevicesCurrencyManager.Position > -1;
                ControllerManager.NodeForm.vcIsFailedNodeToolStripButton.Enabled = (ControllerManager.DocumentModel.Controller != null) && ControllerManager.DocumentModel.DevicesCurrencyManager.Position > -1;
                ControllerManager.NodeForm.vcReplaceFailedNodeToolStripButton.Enabled = (ControllerManager.DocumentModel.Controller != null) && ((((int)ControllerManager.DocumentModel.Controller.NetworkRole & 8) == 0)
                                                                                                                                || (((int)ControllerManager.DocumentModel.Controller.NetworkRole & 16) != 0))
                                                                                                                                && ControllerManager.DocumentModel.DevicesCurrencyManager.Position > -1;


                ControllerManager.NodeForm.vcSetAllOffToolStripButton.Enabled = !(ControllerManager.DocumentModel.Controller == null);
                ControllerManager.NodeForm.vcSetAllOnToolStripButton.Enabled = !(ControllerManager.DocumentModel.Controller == null);
                ControllerManager.NodeForm.vcSetOffToolStripButton.Enabled = (ControllerManager.DocumentModel.Controller != null) && ControllerManager.DocumentModel.DevicesCurrencyManager.Position > -1;
                ControllerManager.NodeForm.vcSetOnToolStripButton.Enabled = (ControllerManager.DocumentModel.Controller != null) && ControllerManager.DocumentModel.DevicesCurrencyManager.Position > -1;

                ControllerManager.NodeForm.vcToolStripMain.Enabled = !(ControllerManager.DocumentModel.Controller == null);
            }
        }

        ///<summary>
        ///RequestNeighborUpdate action which requests the controller to update it's route tables.
        /// </summary>
        public void OnRequestNodeNeighborUpdateClick(object sender, EventArgs e)
        {
            ControllerManager.DoAction(new EventHandler((param0, param1) =>
            {
                if (ControllerManager.DocumentModel.Controller != null)
                {
                    // A connection in the Error state is reopened on the same serial port before
                    // the request.
                    if (ControllerManager.DocumentModel.Controller.ConnectionStatus == ConnectionStatuses.Failed)
                    {
                        ControllerManager.DocumentModel.Controller.Open(ControllerManager.DocumentModel.Controller.SerialPort);
                    }
                    // The controller cannot request a neighbour update for itself, so its own row
                    // gets a message instead.
                    if (ControllerManager.DocumentModel.CurrentDevice != null && ControllerManager.DocumentModel.CurrentDevice.Id != ControllerManager.DocumentModel.Controller.Id)
                    {
                        RequestNeighborUpdateStatuses returnVal = ControllerManager.DocumentModel.Controller.RequestNodeNeighborUpdate(ControllerManager.DocumentModel.CurrentDevice.Id);

                        switch (returnVal)
                        {
                            // Started shows no message; the result comes later.
                            case RequestNeighborUpdateStatuses.Started:
                                break;
                            case RequestNeighborUpdateStatuses.Done:
                                ControllerManager.ShowMessage("Request Neighbors Update Done", false);
                                break;
                            case RequestNeighborUpdateStatuses.Failed:
                                ControllerManager.ShowMessage("Request Neighbor Update Failed", false);
                                break;
                            default:
                                ControllerManager.ShowMessage("Request Neighbor Update Failed", false);
                                break;
                        }
                    }
                    else
                    {
                        ControllerManager.ShowMessage("Cannot perform 'Request Neighbor Update' to the selected node. Please select another Node in the Node list.", true);
                    }
                }
            }), null, "Requesting Neighbor Update...", false, 0);
        }

        ///<summary>
        /// AddNode function is used to instruct the controller to go into Normal inclusion mode.
        ///</summary>
        public void OnAddNodeClick(object sender, EventArgs e)
        {
            // Only the Failed statuses from this inclusion should block adding a node.
            nodesAddedFailedList.Clear();

            ControllerManager.DoAction(new FunctionCaller<IDeviceInfo, IController>(NodesHAL.AddNodeAction), new object[] { ControllerManager.DocumentModel.Controller }, Resources.MsgAddNode, true, (byte)CommandTypes.CmdZWaveAddNodeToNetwork);
        }

        ///<summary>
        /// NetworkWideInclusion or also known as AddNodeNetworkWide function is used to instruct the controller to go into NWI inclusion mode.
        ///</summary>
        public void OnNetworkWideInclusionClick(object sender, EventArgs e)
        {
            ControllerManager.DoAction(new Action<IController>(OnNetworkWideInclusionInner), new object[] { ControllerManager.DocumentModel.Controller }, Resources.MsgAddNodeNWI, true, (byte)CommandTypes.CmdZWaveAddNodeToNetwork);
        }

        public void OnNetworkWideInclusionInner(IController controller)
        {
            nodesAddedFailedList.Clear();

            ControllerManager.ProgressActionCanceled = false;
            // Inclusion repeats back-to-back until the progress dialog sets
            // ProgressActionCanceled, so several nodes can be added in one run. The flag is reset
            // first so a cancel from an earlier action does not end this one at once.
            while (!ControllerManager.ProgressActionCanceled)
            {
                // Uses the document model's controller, not the controller argument passed in.
                NodesHAL.NetworkWideInclusionAction(ControllerManager.DocumentModel.Controller);
            }
        }

        ///<summary>
        /// RemoveNode function is used to instruct the controller to go into Normal exclusion mode.
        ///</summary>
        public void OnRemoveNodeClick(object sender, EventArgs e)
        {
            byte excludedId = (byte)ControllerManager.DoAction(new FunctionCaller<byte, IController>(NodesHAL.RemoveNodeAction), new object[] { ControllerManager.DocumentModel.Controller }, Resources.MsgRemoveNode, true, (byte)CommandTypes.CmdZWaveRemoveNodeFromNetwork);
            // Id 0 means no node was excluded, so the model is left untouched.
            if (excludedId > 0)
            {
                RemoveControllerNodeInternal(excludedId);
            }
        }

        ///<summary>
        ///"GetNodeInfo" action which requests the device at the specified node Id to transmit its Node Info Frame.
        ///</summary>
        public void OnNodeInfoClick(object sender, EventArgs e)
        {
            IDeviceInfo testDevice = ControllerManager.DocumentModel.CurrentDevice;

            QueueAction action = new QueueAction(new FunctionCaller<IDeviceInfo, IController, byte, IDeviceInfo>(NodesHAL.NodeInfoAction), new object[] { ControllerManager.DocumentModel.Controller, testDevice.Id, testDevice }, Resources.MsgGetNodeReport, true, (byte)CommandTypes.CmdZWaveRequestNodeInfo, "Request Node Information", 0);

            // A sleeping node only hears commands while awake, so the request runs at once only if
            // the node listens, its queue is overridden, or Security bit 0x20 or 0x40 is set;
            // otherwise it waits in the node's command queue until the node wakes.
            if (testDevice.IsListening || testDevice.IsCommandQueueOverrided || (testDevice.Security & 0x20) != 0 || (testDevice.Security & 0x40) != 0)
            {
                ControllerManager.DoAction(action);
            }
            else
            {
                ControllerManager.AddQueueCommand(testDevice.Id, action);
                ControllerManager.LogManager.LogMessage(string.Format("{0} added to command queue for Node {1}.", "Request Node Information", testDevice.Id));
            }
        }

        ///<summary>
        ///"SetOn/SetOff" function which instructs an end device by setting it's switch on/off,
        /// either by using Switch On/Off command or the Basic On/Off command depending on 
        /// the set application mode in the program.
        /// As for Generic_Type_Switch_Offline, the Basic On/Off command is used.
        ///</summary>
        public void OnSetOnClick(object sender, EventArgs e)
        {
            SendBasicSetOnOff(true, GetSelectedDevices());
        }

        private List<IDeviceInfo> GetSelectedDevices()
        {
            return ControllerManager.Actions.CommonActions.GetSelectedDevices(false);
        }

        public void OnSetOffClick(object sender, EventArgs e)
        {
            SendBasicSetOnOff(false, GetSelectedDevices());
        }

        /// <summary>
        /// "All" on and off sends to every device in the model, not to the selection.
        /// </summary>
        public void OnSetAllOnClick(object sender, EventArgs e)
        {
            SendSwitchOnOff(true);
        }

        public void OnSetAllOffClick(object sender, EventArgs e)
        {
            SendSwitchOnOff(false);
        }

        ///<summary>
        ///"ReplaceFailedNode" action which is performed when needing to replace a failed node with a new replacement device.
        ///</summary>
        public void OnReplaceFailedNodeClick(object sender, EventArgs e)
        {
            if (ControllerManager.DocumentModel.DevicesCurrencyManager.Position > -1)
            {
                byte failedNodeId = ((IDeviceInfo)ControllerManager.DocumentModel.DevicesCurrencyManager.Current).Id;

                IDeviceInfo replacementDevice = (IDeviceInfo)ControllerManager.DoAction(new FunctionCaller<IDeviceInfo, IController, byte>(NodesHAL.ReplaceFailedNodeAction), new object[] { ControllerManager.DocumentModel.Controller, failedNodeId }, Resources.MsgReplaceFailedNode, true, 0);

                // A null result means nothing was replaced, so the failed mark stays.
                if (replacementDevice != null)
                {
                    ControllerManager.NodeForm.nodeGridViewControl.UnMarkFailedNode(replacementDevice.Id);
                    AddControllerNode(replacementDevice);
                }
            }
        }

        ///<summary>
        ///"IsFailedNode" action which is performed when needing to check if a specified node has failed.
        ///</summary>
        public void OnIsFailedNodeClick(object sender, EventArgs e)
        {
            if (ControllerManager.DocumentModel.DevicesCurrencyManager.Position > -1)
            {
                byte failedNodeId = ((IDeviceInfo)ControllerManager.DocumentModel.DevicesCurrencyManager.Current).Id;

                bool returnVal = (bool)ControllerManager.DoAction(new FunctionCaller<bool, IController, byte>(NodesHAL.IsFailedNodeAction), new object[] { ControllerManager.DocumentModel.Controller, failedNodeId }, Resources.MsgIsFailedNode, true, 0);

                // A node is only ever marked failed here, never unmarked; only a successful
                // replacement clears the mark.
                if (returnVal)
                {
                    ControllerManager.NodeForm.nodeGridViewControl.MarkFailedNode(failedNodeId);
                }
            }
        }

        ///<summary>
        ///"RemoveFailedNode" action which is performed when needing to remove a failed node from the network. 
        ///</summary>
        public void OnRemoveFailedNodeClick(object sender, EventArgs e)
        {
            if (ControllerManager.DocumentModel.DevicesCurrencyManager.Position > -1)
            {
                byte failedNodeId = ((IDeviceInfo)ControllerManager.DocumentModel.DevicesCurrencyManager.Current).Id;

                bool removed = (bool)ControllerManager.DoAction(new FunctionCaller<bool, IController, byte>(NodesHAL.RemoveFailedNodeAction), new object[] { ControllerManager.DocumentModel.Controller, failedNodeId }, Resources.MsgRemoveFailedNode, true, (byte)CommandTypes.CmdZWaveRemoveNodeFromNetwork);

                if (removed)
                {
                    RemoveControllerNodeInternal(failedNodeId);
                }
            }
        }

        ///<summary>
        ///"SetWakeUp" function sends a "WakeUpIntervalSet" command to the node which takes the specified Wake Up Interval value as an argument.
        ///</summary>
        public void OnSetWakeUpIntervalClick(object sender, EventArgs e)
        {
            int interval;
            // Intervals outside 0 to 279619 are ignored without any message; non-numeric text is
            // ignored the same way.
            if (int.TryParse(ControllerManager.NodeForm.vcWakeUpIntervalToolStripTextBox.Text, out interval) && interval >= 0 && interval < 279620)
            {
                QueueAction returnVal = (QueueAction)ControllerManager.DoAction(new FunctionCaller<QueueAction, IController, IDeviceInfo, string, int>(NodesHAL.SetWakeUpIntervalAction), new object[] { ControllerManager.DocumentModel.Controller, ControllerManager.DocumentModel.CurrentDevice, Resources.MsgSetWakeUpInterval, interval }, Resources.MsgSetWakeUpInterval, true, (byte)CommandTypes.CmdZWaveSendData);

                // The interval command is never sent directly: a returned action always goes into
                // the node's queue, to be sent when the node wakes.
                if (returnVal != null)
                {
                    ControllerManager.AddQueueCommand(ControllerManager.DocumentModel.CurrentDevice.Id, returnVal);
                    ControllerManager.LogManager.LogMessage(string.Format("{0} added to command queue for Node {1}.", "Set Wake Up Interval", ControllerManager.DocumentModel.CurrentDevice.Id));
                }
            }
        }

        ///<summary>
        ///"BasicToggle" event which takes a list of selected nodes and starts or stops the Basic toggle test.
        ///</summary>
        public void OnBasicToggleToolStripButtonClick(object sender, EventArgs e)
        {
            IList<IDeviceInfo> selectedList = ControllerManager.Actions.CommonActions.GetSelectedDevices(true);
            // The button's Checked state decides whether the toggle test starts or stops, and the
            // message depends on whether the test task is already open.
            ControllerManager.DoAction(new ProcedureCaller<IController, IList<IDeviceInfo>, bool, int>(NodesHAL.BasicGetAction), new object[] { ControllerManager.DocumentModel.Controller, selectedList, ControllerManager.NodeForm.vcBasicToggleToolStripButton.Checked, Pridevex.PCController.Properties.Settings.Default.DelayToggleBasicGet }, CustomLoader.Instance.BasicGetToggleTestTask.IsOpen ? "Finalizing toggle test" : "Starting toggle test", true, 0);
        }

        ///<summary>
        ///"SetSucNodeId" action used to setup this controller as a SUC Id server.
        /// </summary>
        public void OnSetSucToolStripMenuItemClick(object sender, EventArgs e)
        {
            ControllerManager.DoAction(new ProcedureCaller<IController, IDeviceInfo, byte>(NodesHAL.SetSucNodeId), new object[] { ControllerManager.DocumentModel.Controller,
                                        ControllerManager.DocumentModel.CurrentDevice, (byte)0 }, Resources.MsgEnableSucSis, true, (byte)CommandTypes.CmdZWaveSetSucNodeId);
            // After SUC (0) or SIS (1) is set, the controller setup is re-read so the UI matches
            // the new role.
            ControllerManager.Actions.CommonActions.SetUpController();
        }

        ///<summary>
        /// "SetSucNodeId" action used to setup this controller as a SIS Id server.
        /// </summary>
        public void OnSetSisToolStripMenuItemClick(object sender, EventArgs e)
        {
            ControllerManager.DoAction(new ProcedureCaller<IController, IDeviceInfo, byte>(NodesHAL.SetSucNodeId), new object[] { ControllerManager.DocumentModel.Controller,
                                        ControllerManager.DocumentModel.CurrentDevice, (byte)1 }, Resources.MsgEnableSucSis, true, (byte)CommandTypes.CmdZWaveSetSucNodeId);
            ControllerManager.Actions.CommonActions.SetUpController();
        }

        ///<summary>
        ///"NOP" action which sends "No Operation" command to the selected device.
        ///</summary>
        public void OnNopToolStripButtonClick(object sender, EventArgs e)
        {
            IDeviceInfo testDevice = null;
            byte nodeId = 0;

            // An unparsable, out-of-byte-range or zero Id in the box falls back to the selected
            // device; if nothing is selected either, nodeId stays 0 and nothing is sent.
            if (!byte.TryParse(ControllerManager.NodeForm.vcNopIDToolStripNumericTextBox.Text, out nodeId) || nodeId == 0)
            {
                if (ControllerManager.DocumentModel.DevicesCurrencyManager.Position > -1)
                {
                    nodeId = ControllerManager.DocumentModel.CurrentDevice.Id;
                    testDevice = ControllerManager.DocumentModel.CurrentDevice;
                }
            }
            else
            {
                foreach (IDeviceInfo device in ControllerManager.DocumentModel.Devices)
                {
                    if (device.Id == nodeId)
                    {
                        testDevice = device;
                        break;
                    }
                }

            }

            if (nodeId > 0)
            {
                QueueAction action = new QueueAction(new ProcedureCaller<IController, byte, string>(NodesHAL.NopAction), new object[] { ControllerManager.DocumentModel.Controller, nodeId, Resources.ErrNopSendFail }, Resources.MsgSendNop, true, (byte)CommandTypes.CmdZWaveSendData, "NOP", 0);
                // The same gate as for node info, but a null testDevice also sends at once: an Id
                // typed in the box that matches no listed device is sent without queueing, since
                // there is no listening flag to consult.
                if (testDevice == null || testDevice.IsListening || testDevice.IsCommandQueueOverrided || (testDevice.Security & 0x20) != 0 || (testDevice.Security & 0x40) != 0)
                {
                    ControllerManager.DoAction(action);
                }
                else
                {
                    ControllerManager.AddQueueCommand(testDevice.Id, action);
                    ControllerManager.LogManager.LogMessage(string.Format("{0} added to command queue for Node {1}.", "NOP", testDevice.Id));
                }
            }
        }

        public void RemoveControllerNode(byte removedNodeId)
        {
            RemoveControllerNodeInternal(removedNodeId);
        }

        private void RemoveControllerNodeInternal(byte removedNodeId)
        {
            // Id 0 is never a device and is ignored. Otherwise the node is removed from the toggle
            // test, the device list, associations and both route directions; association groups
            // are cleared only when the removed node is the one currently shown for associations.
            if (removedNodeId > 0)
            {
                CustomLoader.Instance.BasicGetToggleTestTask.RemoveNode(removedNodeId);
                ControllerManager.DocumentModel.RemoveDevice(removedNodeId);
                if (ControllerManager.DocumentModel.CurrentAssociativeDevice != null && ControllerManager.DocumentModel.CurrentAssociativeDevice.Id == removedNodeId)
                {
                    ControllerManager.DocumentModel.AssociativeGroups.Clear();
                }
                ControllerManager.DocumentModel.RemoveAssociativeDevice(removedNodeId);
                ControllerManager.DocumentModel.RoutesCollection.RemoveSourceRoute(removedNodeId);
                ControllerManager.DocumentModel.RoutesCollection.RemoveDestinationRoute(removedNodeId);
            }
        }

        ///<summary>
        /// Adds the newly included controller node to test list and device collection.
        ///</summary>
        public void AddControllerNode(IDeviceInfo addedNode)
        {
            if (addedNode != null)
            {
                // Removing first keeps a re-included Id from appearing twice in the device list.
                ControllerManager.DocumentModel.RemoveDevice(addedNode.Id);

                // Ids reported as Failed during inclusion are dropped from the model without being
                // re-added; the earlier RemoveDevice still runs, so a failed Id loses any previous
                // entry too.
                if (!nodesAddedFailedList.Contains(addedNode.Id))
                {
                    Pridevex.ZWave.Application.GenericDevice generic = ControllerManager.XmlDataManager.FindGenericDevice(addedNode.Generic);

                    if (generic != null)
                    {
                        if (string.IsNullOrEmpty(addedNode.Type))
                        {
                            addedNode.Type = string.IsNullOrEmpty(generic.Text) ? generic.Name : generic.Text;
                        }
                    }
                    else
                    {
                        addedNode.Type = "Generic Device:" + Tools.GetHex(addedNode.Generic);
                    }

                    // A known role type overwrites whatever Type was set just above, including a
                    // type derived from the generic device.
                    switch (addedNode.RoleType)
                    {
                        case RoleTypes.RoleTypeAlwaysOnSlave:
                            addedNode.Type = "Switch ON/OFF (Z-Wave+, Role Type: AOS)";
                            break;
                        case RoleTypes.RoleTypeSleepingReportingSensor:
                            addedNode.Type = "Sensor PIR (Z-Wave+, Role Type: RSS)";
                            break;
                        case RoleTypes.RoleTypeListeningDoorLockKeyPad:
                            addedNode.Type = "DoorLock KeyPad (Z-Wave+, Role Type: LSS)";
                            break;
                        case RoleTypes.RoleTypeUnknown:
                        default:
                            break;
                    }

                    ControllerManager.DocumentModel.AddDevice(addedNode);

                    if (addedNode.SupportedCommandClasses != null && ControllerManager.DocumentModel.Controller.CommandClassesStore.IsSupported(addedNode.Id, ControllerManager.XmlDataManager.GetCommandClassKey("COMMAND_CLASS_ASSOCIATION")))
                    {
                        ControllerManager.DocumentModel.AssociativeDevices.Add(addedNode);
                    }

                    // Binary and multilevel sensors and any node listing the Z-Wave Plus info
                    // class become route sources; the switch, controller, repeater and thermostat
                    // generics below become route destinations. A node can be both.
                    if (addedNode.Generic == ControllerManager.XmlDataManager.GetGenericDeviceKey("GENERIC_TYPE_SENSOR_BINARY") ||
                        addedNode.Generic == ControllerManager.XmlDataManager.GetGenericDeviceKey("GENERIC_TYPE_SENSOR_MULTILEVEL") ||
                        (addedNode.SupportedCommandClasses != null && Array.IndexOf(addedNode.SupportedCommandClasses, ControllerManager.XmlDataManager.GetCommandClassKey("COMMAND_CLASS_ZWAVEPLUS_INFO")) > -1))
                    {
                        ControllerManager.DocumentModel.RoutesCollection.AddSourceRoute(addedNode);
                    }
                    if (addedNode.Generic == ControllerManager.XmlDataManager.GetGenericDeviceKey("GENERIC_TYPE_SWITCH_BINARY") ||
                        addedNode.Generic == ControllerManager.XmlDataManager.GetGenericDeviceKey("GENERIC_TYPE_SWITCH_MULTILEVEL") ||
                        addedNode.Generic == ControllerManager.XmlDataManager.GetGenericDeviceKey("GENERIC_TYPE_STATIC_CONTROLLER") ||
                        addedNode.Generic == ControllerManager.XmlDataManager.GetGenericDeviceKey("GENERIC_TYPE_GENERIC_CONTROLLER") ||
                        addedNode.Generic == ControllerManager.XmlDataManager.GetGenericDeviceKey("GENERIC_TYPE_REPEATER_SLAVE") ||
                        (addedNode.Generic == ControllerManager.XmlDataManager.GetGenericDeviceKey("GENERIC_TYPE_THERMOSTAT")))
                    {
                        ControllerManager.DocumentModel.RoutesCollection.AddDestinationRoute(addedNode);
                    }
                }
            }

            // A null device, or one on the failed list, is logged as a failed add.
            if (addedNode != null && !nodesAddedFailedList.Contains(addedNode.Id))
            {
                ControllerManager.LogManager.LogMessage("Node added to the network...");
            }
            else
            {
                ControllerManager.LogManager.LogMessage("Add Node to the network failed...");
            }
        }

        private void SendSwitchOnOff(bool isOn)
        {
            ControllerManager.DoAction(new ProcedureCaller<IController, IList<IDeviceInfo>, bool>(NodesHAL.SendSwitchOnOffAction), new object[] { ControllerManager.DocumentModel.Controller, ControllerManager.DocumentModel.Devices, isOn }, Resources.MsgSetOn, true, (byte)CommandTypes.CmdZWaveSendData);
        }

        private void SendBasicSetOnOff(bool isOn, List<IDeviceInfo> selectedNodes)
        {
            ControllerManager.DoAction(new ProcedureCaller<IController, IList<IDeviceInfo>, bool>(NodesHAL.SendBasicSetOnOffAction), new object[] { ControllerManager.DocumentModel.Controller, selectedNodes, isOn }, Resources.MsgSetOn, true, (byte)CommandTypes.CmdZWaveSendData);
        }

        public void OnControllerNodeStatusChanged(NodeStatusChangedEventArgs args)
        {
            switch (args.Status)
            {
                case NodeStatuses.Failed:
                    ControllerManager.LogManager.LogOperationFailure(string.Format("NodesStatuses.Failed received Node:{0}...", args.SourceNodeId));
                    // Only Failed status is recorded; the list is cleared at the start of each
                    // normal or network-wide inclusion, so entries affect only the current
                    // inclusion run.
                    nodesAddedFailedList.Add(args.SourceNodeId);
                    break;
                default:
                    break;
            }
        }

        #endregion Methods 
    }
}
