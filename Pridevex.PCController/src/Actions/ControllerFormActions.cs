/*
 * Drives the controller view. It mirrors the controller's network role, library and device count
 * into the radio buttons, toolbar buttons and info tree, and turns clicks into HAL actions run
 * through ControllerManager.DoAction. Most click handlers end with CommonActions.SetUpController,
 * so the model is reloaded from the device after each change. The field enabledRole keeps the last
 * role requested through EnableSucSis and is combined with the role the controller reports.
 * Controller-update events go to a delegate run asynchronously, which adds or removes devices or
 * refreshes the controller's own role.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Pridevex.Framework;
using Pridevex.PCController.Classes;
using Pridevex.PCController.Controllers;
using Pridevex.PCController.Properties;
using Pridevex.ZWave;
using Pridevex.ZWave.Application;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave.Events;

using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.ZWaveHAL.Actions;

namespace Pridevex.PCController.Actions
{
    public class ControllerFormActions : BaseAction
    {
        /// <summary>
        /// Capability bytes sent by OnAssignNetworkRoleOptionClick: 0x00 when the SUC radio is
        /// checked, 0x01 when the SIS radio is checked.
        /// </summary>
        private const Int32 ZW_SUC_FUNC_BASIC_SUC = 0x00;
        private const Int32 ZW_SUC_FUNC_NODEID_SERVER = 0x01;

        /// <summary>
        /// Set once in the constructor from CustomLoader. It is also the object whose assembly
        /// version appears as the High Application Layer entry in the info tree.
        /// </summary>
        public ControllerViewActions ControllerHAL;

        /// <summary>
        /// Alias of the base ControllerManager property; the class uses both spellings for the same
        /// instance.
        /// </summary>
        private ControllerManager controllerManager { get { return ControllerManager; } }

        /// <summary>
        /// Last role passed to EnableSucSis, starting at RoleNone. It decides the radio state
        /// together with the role the controller reports.
        /// </summary>
        private ControllerRoles enabledRole = ControllerRoles.RoleNone;

        public ControllerFormActions(ControllerManager controller)
            : base(controller)
        {
            // The HAL view actions are initialized with the controller's managers before the queue
            // callback is attached.
            ControllerHAL = CustomLoader.ControllerViewActions;

            ControllerHAL.Initialize(controller.LogManager, controller.ExceptionManager, controller.XmlDataManager);

            // Commands the HAL wants queued are forwarded to the controller's AddQueueCommand.
            ControllerHAL.AddQueueCommandCallback = new ActionsHAL.AddQueueCommandDelegate(controller.AddQueueCommand);
        }

        // --- IDataAction interface methods ------------------------------------------
        public void OnFormLoad(object sender, EventArgs e)
        {
            // The image list is attached before FillTreeInfo runs, so the image indices 0, 1 and 2
            // used for tree nodes resolve.
            ControllerManager.ControllerForm.vcControllerInfoTreeView.ImageList = ControllerManager.ControllerForm.controllerViewControl.Images;

            OnDocumentModelStateChanged();
        }

        public void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            ControllerManager.ControllerForm.Hide();
            // Cancelling the close keeps the hidden form alive for reuse, so IsDisposed stays
            // false for later refreshes.
            e.Cancel = true;
        }

        public void OnDocumentModelStateChanged(object sender, EventArgs e)
        {
            OnDocumentModelStateChanged();
        }

        /// <summary>
        /// Signature used to re-post the refresh onto the form's UI thread.
        /// </summary>
        private delegate void OnDocumentModelStateChangedDelegate();

        private void OnDocumentModelStateChanged()
        {
            if (ControllerManager.ControllerForm != null && !ControllerManager.ControllerForm.IsDisposed)
            {
                // When called from a thread other than the form's, the refresh is queued with
                // BeginInvoke and this call returns. The queued call then passes the
                // InvokeRequired check and runs the body.
                if (ControllerManager.ControllerForm.InvokeRequired)
                {
                    ControllerManager.ControllerForm.BeginInvoke(new OnDocumentModelStateChangedDelegate(OnDocumentModelStateChanged));
                    return;
                }

                if (ControllerManager.DocumentModel.Controller != null)
                {
                    // The role is read once, and every radio and toolbar state below is derived
                    // from this snapshot.
                    ControllerRoles role = ControllerManager.DocumentModel.Controller.NetworkRole;

                    FillTreeInfo();

                    // Check to see if we already set enabledRole first
                    ControllerManager.ControllerForm.controllerViewControl.vcSisRadioButton.Checked =
                        (role & ControllerRoles.RoleSis) != 0 || enabledRole == ControllerRoles.RoleSis;
                    // SUC counts only when the SIS bit is absent. Example: role with both the SUC
                    // and SIS bits and enabledRole RoleNone gives SIS checked, SUC unchecked and
                    // None unchecked. None is checked only when there is no SUC bit and no role
                    // was requested.
                    ControllerManager.ControllerForm.controllerViewControl.vcSucRadioButton.Checked =
                        (role & ControllerRoles.RoleSis) == 0 && (role & ControllerRoles.RoleSuc) != 0 || enabledRole == ControllerRoles.RoleSuc;
                    ControllerManager.ControllerForm.controllerViewControl.vcNoneRadioButton.Checked =
                        (role & ControllerRoles.RoleSuc) == 0 && enabledRole == ControllerRoles.RoleNone;

                    ControllerManager.ControllerForm.vcControllerInfoTreeView.Enabled = true;

                    // Assigning and the SUC/SIS radios are enabled only on the slave library or
                    // when the model holds exactly one device.
                    ControllerManager.ControllerForm.vcCmdAssign.Enabled =
                                                        ControllerManager.DocumentModel.Controller.Version.Library == Libraries.SlaveLib 
                                                        || ControllerManager.DocumentModel.Devices.Count == 1;
                                                       
                    // The None option also needs the SUC bit to be clear, so a controller already
                    // acting as SUC cannot pick None here.
                    ControllerManager.ControllerForm.controllerViewControl.vcNoneRadioButton.Enabled =
                                                        (
                                                            ControllerManager.DocumentModel.Controller.Version.Library == Libraries.SlaveLib 
                                                            || ControllerManager.DocumentModel.Devices.Count == 1
                                                        ) 
                                                        && (role & ControllerRoles.RoleSuc) == 0;
                                                      

                    ControllerManager.ControllerForm.controllerViewControl.vcSucRadioButton.Enabled =
                                                        ControllerManager.DocumentModel.Controller.Version.Library == Libraries.SlaveLib 
                                                        || ControllerManager.DocumentModel.Devices.Count == 1;

                    ControllerManager.ControllerForm.controllerViewControl.vcSisRadioButton.Enabled =
                                                        ControllerManager.DocumentModel.Controller.Version.Library == Libraries.SlaveLib 
                                                        || ControllerManager.DocumentModel.Devices.Count == 1;

                    // Shift is offered only to a secondary controller that does not hold the SUC
                    // role.
                    ControllerManager.ControllerForm.vcShiftToolStripButton.Enabled =
                                                        (role & ControllerRoles.RoleSuc) == 0 &&
                                                        (role & ControllerRoles.RoleSecondary) != 0;

                    ControllerManager.ControllerForm.vcStartLearnModeToolStripButton.Enabled = true;

                    // Create New Primary needs the SUC bit without the SIS bit.
                    ControllerManager.ControllerForm.vcCreateNewPrimaryToolStripButton.Enabled =
                                                        (role & ControllerRoles.RoleSuc) != 0 &&
                                                        (role & ControllerRoles.RoleSis) == 0;

                    // Request Update needs a SUC node that is known and is another node. Example:
                    // SucNodeId 0x05 with Id 0x01 enables it; SucNodeId 0x01 with Id 0x01, or
                    // SucNodeId 0, disables it.
                    ControllerManager.ControllerForm.vcRequestUpdateToolStripButton.Enabled =
                                                        (
                                                            ControllerManager.DocumentModel.Controller.SucNodeId != 0
                                                            && ControllerManager.DocumentModel.Controller.SucNodeId != ControllerManager.DocumentModel.Controller.Id
                                                        );

                    ControllerManager.ControllerForm.vcResetToolStripButton.Enabled = true;
                }
                else
                {
                    // With no controller the tree is emptied inside a Begin/EndUpdate pair and
                    // every control is unchecked and disabled.
                    ControllerManager.ControllerForm.vcControllerInfoTreeView.BeginUpdate();
                    ControllerManager.ControllerForm.vcControllerInfoTreeView.Nodes.Clear();
                    ControllerManager.ControllerForm.vcControllerInfoTreeView.EndUpdate();

                    ControllerManager.ControllerForm.controllerViewControl.vcSisRadioButton.Checked = false;
                    ControllerManager.ControllerForm.controllerViewControl.vcSucRadioButton.Checked = false;
                    ControllerManager.ControllerForm.controllerViewControl.vcNoneRadioButton.Checked = false;
                    ControllerManager.ControllerForm.vcCmdAssign.Enabled = false;
                    ControllerManager.ControllerForm.vcControllerInfoTreeView.Enabled = false;
                    ControllerManager.ControllerForm.vcCreateNewPrimaryToolStripButton.Enabled = false;
                    ControllerManager.ControllerForm.controllerViewControl.vcNoneRadioButton.Enabled = false;
                    ControllerManager.ControllerForm.vcRequestUpdateToolStripButton.Enabled = false;
                    ControllerManager.ControllerForm.vcResetToolStripButton.Enabled = false;
                    ControllerManager.ControllerForm.vcShiftToolStripButton.Enabled = false;
                    ControllerManager.ControllerForm.controllerViewControl.vcSisRadioButton.Enabled = false;
                    ControllerManager.ControllerForm.vcStartLearnModeToolStripButton.Enabled = false;
                    ControllerManager.ControllerForm.controllerViewControl.vcSucRadioButton.Enabled = false;

                    // The visibility of the load/save buttons follows the external command-class
                    // storage setting and is set only in this branch.
                    ControllerManager.ControllerForm.controllerViewControl.vcBtnLoadCClassesFromDeviceMemory.Visible =
                        ControllerManager.ZWaveManager.ApplicationLayer.UseExternalCommandClassesStorage;

                    ControllerManager.ControllerForm.controllerViewControl.vcBtnSaveCClassesToDeviceMemory.Visible =
                        ControllerManager.ZWaveManager.ApplicationLayer.UseExternalCommandClassesStorage;
                }
            }
        }

        /// <summary>
        /// Reads the controller without a null check, so it relies on the caller having checked
        /// DocumentModel.Controller first.
        /// </summary>
        private void FillTreeInfo()
        {
            ControllerManager.ControllerForm.vcControllerInfoTreeView.BeginUpdate();
            ControllerManager.ControllerForm.vcControllerInfoTreeView.Nodes.Clear();


            // Root node with image 0; the property children use image 1 and the library entries
            // image 2.
            var node = new TreeNode(String.Format("Id: {0}", Tools.GetHex(controllerManager.DocumentModel.Controller.Id)), 0, 0);
            node.Nodes.Add("Home Id", String.Format("Home Id: {0}", Tools.GetHex(controllerManager.DocumentModel.Controller.HomeId)), 1, 1);
            node.Nodes.Add("Network Role", String.Format("Network Role: {0}",
                                controllerManager.DocumentModel.Controller.NetworkRole.ToString()), 1, 1);
            node.Nodes.Add("Serial Port", String.Format("Serial Port: {0}", controllerManager.DocumentModel.Controller.SerialPort), 1, 1);
            node.Nodes.Add("Z-Wave library", String.Format("Z-Wave library: {0}",
                                controllerManager.DocumentModel.Controller.Version.Library.ToString()), 1, 1);
            // The chip label is built from two zero-padded numbers. Example: ChipType 5 and
            // ChipRevision 0 give "ZW0500".
            node.Nodes.Add("Z-Wave device chip", String.Format("Z-Wave device chip: ZW{0}{1}", 
                                controllerManager.DocumentModel.Controller.ChipType.ToString("00"),
                                controllerManager.DocumentModel.Controller.ChipRevision.ToString("00")), 1, 1);
            node.Nodes.Add("Z-Wave device firmware", String.Format("Z-Wave device firmware: {0}",
                                controllerManager.DocumentModel.Controller.Version.Text), 1, 1);


            var subNode = new TreeNode("Libraries", 1, 1);
            // All library entries share the key "HAL", which TreeNodeCollection accepts, so a
            // lookup by that key finds only the first.
            subNode.Nodes.Add("HAL", String.Format("High Application Layer library: {0}", GetAssemblyVersionString(ControllerHAL)), 2, 2);
            
            subNode.Nodes.Add("HAL", String.Format("Application Layer library: {0}", GetAssemblyVersionString(controllerManager.ZWaveManager.ApplicationLayer)), 2, 2);
            // The session, frame and transport entries all read the ZWaveManager's assembly, so
            // the three show the same version.
            subNode.Nodes.Add("HAL", String.Format("Session Layer library: {0}", GetAssemblyVersionString(controllerManager.ZWaveManager)), 2, 2);
            subNode.Nodes.Add("HAL", String.Format("Frame Layer library: {0}", GetAssemblyVersionString(controllerManager.ZWaveManager)), 2, 2);
            subNode.Nodes.Add("HAL", String.Format("Transport Layer library: {0}", GetAssemblyVersionString(controllerManager.ZWaveManager)), 2, 2);

            node.Nodes.Add(subNode);
            
            ControllerManager.ControllerForm.vcControllerInfoTreeView.Nodes.Add(node);

            node.Expand();
            
            ControllerManager.ControllerForm.vcControllerInfoTreeView.EndUpdate();
        }

        /// <summary>
        /// Gets the Assembly Version as a string.
        /// </summary>
        /// <param name="instance">Object to get Version from.</param>
        private string GetAssemblyVersionString(object instance)
        {
            // Throws if instance is null.
            Type t = instance.GetType();
            // The version comes from the assembly that defines the runtime type, not from the
            // instance itself.
            return string.Format("ver. {0}", t.Assembly.GetName().Version.ToString());
        }

        // The methods that makes the magic begin here
        public void OnShiftControllerClick(object sender, EventArgs e)
        {
            // The returned device info is discarded; the model is rebuilt from the controller
            // afterwards.
            ControllerManager.DoAction(new FunctionCaller<IDeviceInfo, IController>(
                    CustomLoader.NodesViewActions.ShiftControllerAction),
                    new Object[] { controllerManager.DocumentModel.Controller }, Resources.MsgShiftController, true);

            // Blocks the calling thread for 300 ms before the reload starts.
            Thread.Sleep(300);
            ControllerManager.Actions.CommonActions.SetUpController();
        }

        public void OnResetControllerClick(object sender, EventArgs e)
        {
            // Reset is followed by an explicit request for the SIS role. SetUpController assigns
            // SIS automatically only on its first call, so without this a reset controller would
            // keep no role. It also sets enabledRole to RoleSis.
            ControllerManager.DoAction(new ProcedureCaller<IController>(
                CustomLoader.NodesViewActions.ResetControllerAction),
                new Object[] { controllerManager.DocumentModel.Controller }, Resources.MsgResetController, true);
            // Workaround for Projects were RoleTypeAllNonSis may be set
            EnableSucSis(ControllerRoles.RoleSis);
            ControllerManager.Actions.CommonActions.SetUpController();
        }

        public void OnStartLearnModeClick(object sender, EventArgs e)
        {
            LearnMode learnMode = LearnMode.Disable;

            byte nodeID = controllerManager.DocumentModel.Controller.Id;
            // DoAction's return value is cast to LearnMode. The extra command type argument is
            // passed to DoAction along with the action.
            learnMode =
                (LearnMode)
                ControllerManager.DoAction(
                    new FunctionCaller<LearnMode, IController>(
                        CustomLoader.NodesViewActions.SetLearnModeAction),
                    new Object[] { controllerManager.DocumentModel.Controller }, Resources.MsgStartLearnMode, true, (byte)CommandTypes.CmdZWaveSetLearnMode);
                 

            // Any result other than RoutingSelf shows the learn-mode error. The model is reloaded
            // in both cases.
            if (learnMode != LearnMode.RoutingSelf)
                ControllerManager.ShowMessage(Resources.ErrLearnMode, true);

            ControllerManager.Actions.CommonActions.SetUpController();
        }

        public void OnRequestNetworkUpdateClick(object sender, EventArgs e)
        {
            ControllerManager.DoAction(new ProcedureCaller<IController>(
                CustomLoader.NodesViewActions.RequestNetworkUpdateAction),
                new Object[] { controllerManager.DocumentModel.Controller }, Resources.MsgRequestNetworkUpdate, true);
            ControllerManager.Actions.CommonActions.SetUpController();
        }

        public void OnCreateNewPrimaryClick(object sender, EventArgs e)
        {
            ControllerManager.DoAction(new FunctionCaller<IDeviceInfo, IController>(
                CustomLoader.NodesViewActions.CreateNewPrimaryAction),
                new Object[] { controllerManager.DocumentModel.Controller }, Resources.MsgCreateNewPrimary, true);
            ControllerManager.Actions.CommonActions.SetUpController();
        }

        public void OnLoadCClassesFromDeviceMemory(object sender, EventArgs e)
        {
            ControllerManager.DoAction(new ProcedureCaller<IController>(
                               ControllerHAL.LoadCClassesFromDeviceMemory), new object[] { controllerManager.DocumentModel.Controller },
                               Resources.MsgControllerUpdate, true);

            // After loading, each device's command-class list is replaced from the store, so the
            // model matches what was read from device memory.
            foreach (IDeviceInfo device in ControllerManager.DocumentModel.Devices)
            {
                device.SupportedCommandClasses = ControllerManager.DocumentModel.Controller.CommandClassesStore.CmdClasses(device.Id);                
            }
        }

        public void OnSaveCClassesToDeviceMemory(object sender, EventArgs e)
        {
            // Saving does not reload the model; the device lists stay as they are.
            ControllerManager.DoAction(new ProcedureCaller<IController>(
                               ControllerHAL.SaveCClassesToDeviceMemory), new object[] { controllerManager.DocumentModel.Controller },
                               Resources.MsgControllerUpdate, true);
        }

        public void OnSISNetworkRoleOptionClick(object sender, EventArgs e)
        {
            EnableSucSis(ControllerRoles.RoleSis);
        }

        public void OnSUCNetworkRoleOptionClick(object sender, EventArgs e)
        {
            EnableSucSis(ControllerRoles.RoleSuc);
        }

        public void OnNoneNetworkRoleOptionClick(object sender, EventArgs e)
        {
            EnableSucSis(ControllerRoles.RoleNone);
        }

        public void OnAssignNetworkRoleOptionClick(object sender, EventArgs e)
        {
            // Neither radio checked sends enable false with capabilities 0. The SUC radio wins if
            // both were somehow checked, because it is tested first.
            bool enable = false;
            byte capabilities = 0;

            // Neither radio checked sends enable false with capabilities 0, which removes the
            // role.
            if (controllerManager.ControllerForm.controllerViewControl.vcSucRadioButton.Checked)
            {
                capabilities = ZW_SUC_FUNC_BASIC_SUC;
                enable = true;
            }
            else if (controllerManager.ControllerForm.controllerViewControl.vcSisRadioButton.Checked)
            {
                capabilities = ZW_SUC_FUNC_NODEID_SERVER;
                enable = true;
            }

            ControllerManager.DoAction(new ProcedureCaller<IController, bool, byte>
                (CustomLoader.ControllerViewActions.AssignNetworkRoleOptionAction),
                new Object[] { controllerManager.DocumentModel.Controller, enable, capabilities }, Resources.MsgAssignNetworkOption, true);

            ControllerManager.Actions.CommonActions.SetUpController();
        }

        /// <summary>
        /// Enables or disables Suc/Sis
        /// </summary>
        /// <param name="controllerRole">Role to enable: Suc, Sis or none</param>
        public void EnableSucSis(ControllerRoles controllerRole)
        {
            // With no controller nothing is sent to the device.
            if (controllerManager.DocumentModel.Controller != null)
            {
                ControllerManager.DoAction(new ProcedureCaller<IController, ControllerRoles>
                                       (CustomLoader.ControllerViewActions.EnableSucSisAction),
                                       new Object[] { controllerManager.DocumentModel.Controller, controllerRole }, Resources.MsgEnableSucSis, true);
            }
            // enabledRole is updated even when no controller exists, so the next refresh shows the
            // requested role.
            this.enabledRole = controllerRole;
        }

        public void ControllerUpdated(ControllerUpdatedEventArgs args)
        {
            // Events without a changed node are dropped.
            if (args.ChangedNode != null)
            {
                UpdateControllerDataDelegate del = new UpdateControllerDataDelegate(UpdateControllerData);
                // Delegate BeginInvoke runs UpdateControllerData on a thread-pool thread and
                // returns at once. The delegate itself is passed as state so the callback can
                // finish the call.
                del.BeginInvoke(args.ChangedNode, args.ChangedStatus, new AsyncCallback(UpdateControllerDataCallback), del);
            }
        }

        private delegate void UpdateControllerDataDelegate(IDeviceInfo node, ApplicationControllerUpdateStatuses changedStatus);

        /// <summary>
        /// Runs off the UI thread. For other nodes it adds or removes devices in the model. For the
        /// controller's own node, only a SUC id change is handled.
        /// </summary>
        private void UpdateControllerData(IDeviceInfo node, ApplicationControllerUpdateStatuses changedStatus)
        {
            // Excluded: Add node to Device collection
            if (node.Id != controllerManager.DocumentModel.Controller.Id)
            {
                if (changedStatus == ApplicationControllerUpdateStatuses.NewIdAssigned)
                {
                    // The port is reopened if needed because GetProtocolInfo talks to the
                    // controller.
                    if (controllerManager.DocumentModel.Controller.ConnectionStatus == ConnectionStatuses.Disconnected)
                        controllerManager.DocumentModel.Controller.Open(controllerManager.DocumentModel.Controller.SerialPort);
                    // Fixed 30.09.2006; problem adding second node
                    IDeviceInfo newNode = controllerManager.DocumentModel.Controller.GetProtocolInfo(node.Id, false);

                    // Only these three protocol fields are copied onto the node from the event;
                    // its other data stays as received.
                    node.Capability = newNode.Capability;
                    node.Security = newNode.Security;
                    node.Reserved = newNode.Reserved;

                    // The node's command classes are stored one at a time under its id before the
                    // node is added to the model.
                    if (node.SupportedCommandClasses != null)
                    {
                        foreach (byte cmd in node.SupportedCommandClasses)
                        {
                            controllerManager.DocumentModel.Controller.CommandClassesStore.Store(node.Id, cmd);
                        }
                    }

                    ControllerManager.DocumentModel.AddDevice(node);
                }
                else if (changedStatus == ApplicationControllerUpdateStatuses.DeleteDone)
                {
                    // Devices are removed from the model by id.
                    ControllerManager.DocumentModel.RemoveDevice(node.Id);
                }
                else if (changedStatus == ApplicationControllerUpdateStatuses.SucId)
                {
                }

            }
            else
            {
                // A SUC id change on the controller itself re-reads the capabilities, so
                // NetworkRole is current before the state-change signal.
                if (changedStatus == ApplicationControllerUpdateStatuses.SucId)
                {
                    // Get new Controller Role
                    controllerManager.DocumentModel.Controller.GetControllerCapabilities();
                    controllerManager.DocumentModel.SetDocumentModelStateChanged();
                }
            }
        }

        private void UpdateControllerDataCallback(IAsyncResult asyncResult)
        {
            UpdateControllerDataDelegate del = asyncResult.AsyncState as UpdateControllerDataDelegate;
            // EndInvoke completes the asynchronous call. It rethrows, on this callback thread, any
            // exception raised by UpdateControllerData.
            del.EndInvoke(asyncResult);
        }
    }
}
