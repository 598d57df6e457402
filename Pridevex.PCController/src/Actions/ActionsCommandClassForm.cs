/*
 * Lets the user pick a command class and a command supported by the selected Z-Wave device, fill
 * in its parameters and send the resulting frame in one of three ways. Selecting a device rebuilds
 * the class list from the device's supported classes. Picking a class fills the command list, and
 * picking a command puts a fresh parameter collection into the property grid. The send handlers
 * read those three selections back, pack them into bytes and pass the HAL call to
 * ControllerManager.DoAction. OnDocumentModelStateChanged is rerun after each selection change so
 * that which controls are enabled follows the current selections.
 */
#region Using

using System;
using System.Windows.Forms;
using System.Collections.Generic;

using Pridevex.Framework.UI;
using Pridevex.Framework;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Application;
using Pridevex.ZWave.Enums;
using Pridevex.PCController.Controllers;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.ZWaveHAL.Actions;

using Pridevex.PCController.Classes;

using Pridevex.PCController.Properties;

#endregion

namespace Pridevex.PCController.Actions
{
    /// <summary>
    /// Event handlers for the command class form; the form is reached only through
    /// ControllerManager.CommandClassForm, which is cast on each access.
    /// </summary>
    public class CommandClassFormActions : BaseAction
    {
        /// <summary>
        /// HAL object that performs the sends; it is taken from CustomLoader and wired up in the
        /// constructor.
        /// </summary>
        public CommandClassViewActions CommandClassHAL;

        public CommandClassFormActions(ControllerManager controller)
            : base(controller)
        {
            // The HAL gets the controller's log, exception and XML data managers, and queued
            // commands are routed back through the controller's AddQueueCommand.
            CommandClassHAL = CustomLoader.CommandClassViewActions;
            CommandClassHAL.Initialize(controller.LogManager, controller.ExceptionManager, controller.XmlDataManager);
            CommandClassHAL.AddQueueCommandCallback = controller.AddQueueCommand;
        }

        /// <summary>
        /// Runs when the form loads: it selects the first send mode, shows the send-mode controls
        /// only when the HAL reports having them, and hooks device selection changes.
        /// </summary>
        public void OnFormLoad(object sender, EventArgs e)
        {
            ((CommandClassForm)ControllerManager.CommandClassForm).vcSendModeComboBox.SelectedIndex = 0;
            ((CommandClassForm)ControllerManager.CommandClassForm).vcSendModeComboBox.Visible = CommandClassHAL.HasSendModeControls();
            ((CommandClassForm)ControllerManager.CommandClassForm).vcSendModeLabel.Visible = CommandClassHAL.HasSendModeControls();

            // List, current-item and position changes of the device list all lead to a rebuild of
            // the class list, so the list follows the selected device.
            ControllerManager.DocumentModel.DevicesCurrencyManager.ListChanged += DevicesCollection_SelectedDeviceChanged;
            ControllerManager.DocumentModel.DevicesCurrencyManager.CurrentChanged += DevicesCollection_SelectedDeviceChanged;
            ControllerManager.DocumentModel.DevicesCurrencyManager.PositionChanged += DevicesCollection_SelectedDeviceChanged; 
            
            // Sets the initial enabled state; with no controller or no selected device, the class,
            // command and parameter controls and the three send buttons stay disabled.
            OnDocumentModelStateChanged();
        }

        public void OnCommandClassesComboBox_DropDown(object sender, EventArgs e)
        {
            // Builds the class list on first opening while it is still empty, for example when no
            // device change has triggered a rebuild yet.
            if (((CommandClassForm)ControllerManager.CommandClassForm).vcCommandClassesComboBox.Items.Count == 0)
            {
                ReBuildList();
            }
        }

        public void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            ((CommandClassForm)ControllerManager.CommandClassForm).Hide();
            // Closing is cancelled and the form is only hidden, so the same instance stays in
            // ControllerManager.CommandClassForm and can be shown again.
            e.Cancel = true;
        }

        #region DocumentModel Events

        /// <summary>
        /// Event-signature entry point for document model changes; it forwards to the private
        /// overload.
        /// </summary>
        public void OnDocumentModelStateChanged(object sender, EventArgs e)
        {
            OnDocumentModelStateChanged();
        }

        private delegate void OnDocumentModelStateChangedDelegate();
        /// <summary>
        /// Recomputes which controls are enabled. Class, command and parameter controls need a
        /// controller and a selected device (Position above -1). The send button also needs a class
        /// and a command selected, and the meta and CRC16 buttons copy its state. Nothing changes
        /// when the form is missing or disposed.
        /// </summary>
        private void OnDocumentModelStateChanged()
        {
            if ((ControllerManager.CommandClassForm != null) && (!((CommandClassForm)ControllerManager.CommandClassForm).IsDisposed))
            {
                // A call from a thread other than the form's is re-posted with BeginInvoke and
                // returns at once; the work then runs on the form's thread.
                if (((CommandClassForm)ControllerManager.CommandClassForm).InvokeRequired)
                {
                    ((CommandClassForm)ControllerManager.CommandClassForm).BeginInvoke(new OnDocumentModelStateChangedDelegate(OnDocumentModelStateChanged));
                }
                else
                {
                    ((CommandClassForm)ControllerManager.CommandClassForm).vcCommandClassesComboBox.Enabled = (ControllerManager.DocumentModel.Controller != null) && (ControllerManager.DocumentModel.DevicesCurrencyManager.Position > -1);
                    ((CommandClassForm)ControllerManager.CommandClassForm).vcCommandNameComboBox.Enabled = (ControllerManager.DocumentModel.Controller != null) && (ControllerManager.DocumentModel.DevicesCurrencyManager.Position > -1);
                    ((CommandClassForm)ControllerManager.CommandClassForm).vcParametersGrid.Enabled = (ControllerManager.DocumentModel.Controller != null) && (ControllerManager.DocumentModel.DevicesCurrencyManager.Position > -1);

                    ((CommandClassForm)ControllerManager.CommandClassForm).vcSendButton.Enabled = (ControllerManager.DocumentModel.Controller != null) && 
                        (ControllerManager.DocumentModel.DevicesCurrencyManager.Position > -1) &&
                        (((CommandClassForm)ControllerManager.CommandClassForm).vcCommandClassesComboBox.SelectedItem != null) &&
                        (((CommandClassForm)ControllerManager.CommandClassForm).vcCommandNameComboBox.SelectedItem != null);

                    ((CommandClassForm)ControllerManager.CommandClassForm).vcSendMetaButton.Enabled = ((CommandClassForm)ControllerManager.CommandClassForm).vcSendButton.Enabled;
                    ((CommandClassForm)ControllerManager.CommandClassForm).vcSendCRC16Button.Enabled = ((CommandClassForm)ControllerManager.CommandClassForm).vcSendButton.Enabled;
                }
            }
        }

        public void OnSendModeSelectedIndexChanged(object sender, EventArgs e)
        {
            // Stores the selected index as the HAL's send mode; index 0 is selected at load.
            CommandClassHAL.SendMode = ((CommandClassForm)ControllerManager.CommandClassForm).vcSendModeComboBox.SelectedIndex;
        }

        /// <summary>
        /// Replaces the command list with the commands of the selected class. The command list and
        /// parameter grid are cleared first, so no command or parameters from the previous class
        /// stay selected.
        /// </summary>
        public void OnCommandClassesSelectedIndexChanged(object sender, EventArgs e)
        {
            ((CommandClassForm)ControllerManager.CommandClassForm).vcCommandNameComboBox.Items.Clear();
            ((CommandClassForm)ControllerManager.CommandClassForm).vcParametersGrid.SelectedObject = null;
            if (((CommandClassForm)ControllerManager.CommandClassForm).vcCommandClassesComboBox.SelectedItem != null &&
                ((CommandClassForm)ControllerManager.CommandClassForm).vcCommandClassesComboBox.SelectedItem is CommandClass)
            {
                CommandClass commandClass = ((CommandClassForm)ControllerManager.CommandClassForm).vcCommandClassesComboBox.SelectedItem as CommandClass;
                // A class without commands leaves the command list empty.
                if (commandClass.Command != null)
                {
                    foreach (Command command in commandClass.Command)
                    {
                        ((CommandClassForm)ControllerManager.CommandClassForm).vcCommandNameComboBox.Items.Add(command);
                    }
                }
            }

            // The send buttons depend on the selections just changed, so enabling is recomputed.
            OnDocumentModelStateChanged();
        }

        /// <summary>
        /// Builds a parameter collection for the selected command and shows it in the property
        /// grid.
        /// </summary>
        public void OnCommandSelectedIndexChanged(object sender, EventArgs e)
        {
            // A collection is created even when no command or no parameter exists, and the grid
            // receives it in every case. PrepareCommandData requires the grid to hold a
            // ParameterWrapperCollection, so commands without parameters can still be sent.
            ParameterWrapperCollection pwc = new ParameterWrapperCollection();
            ((CommandClassForm)ControllerManager.CommandClassForm).vcParametersGrid.SelectedObject = null;
            if (((CommandClassForm)ControllerManager.CommandClassForm).vcCommandNameComboBox.SelectedItem != null && ((CommandClassForm)ControllerManager.CommandClassForm).vcCommandNameComboBox.SelectedItem is Command)
            {
                Command command = ((CommandClassForm)ControllerManager.CommandClassForm).vcCommandNameComboBox.SelectedItem as Command;
                if (command.Param != null)
                {
                    foreach (Param param in command.Param)
                    {
                        // Each parameter definition becomes an editable value through
                        // ParamValue.CreateParamValue, added in the order of the command's
                        // definitions.
                        pwc.Add(ParamValue.CreateParamValue(param));
                    }
                }
            }

            ((CommandClassForm)ControllerManager.CommandClassForm).vcParametersGrid.SelectedObject = pwc;
            OnDocumentModelStateChanged();
        }

        /// <summary>
        /// Reloads the XML definitions and rebuilds the class list so that it shows entries from
        /// the reloaded data.
        /// </summary>
        public void OnCommandReloadXmlClick(object sender, EventArgs e)
        {
            ControllerManager.ReloadXml();
            ReBuildList();
        }
        
        /// <summary>
        /// Sends the selected command through the HAL's SendDataWrapper; nothing is sent unless a
        /// class, a command and a current device are present.
        /// </summary>
        public void OnCommandSendClick(object sender, EventArgs e)
        {
            CommandClass cmdClass;
            Command cmd;
            List<ParamValue> paraValues;
            PrepareCommandData(out cmdClass, out cmd, out paraValues);
            if (cmdClass != null && cmd != null && ControllerManager.DocumentModel.CurrentDevice != null)
            {
                byte[] data = FillCommandData(cmdClass, cmd, paraValues);
                // The argument array lists controller, device, frame and send mode in the order of
                // the FunctionCaller's type parameters.
                ControllerManager.DoAction(new FunctionCaller<bool, IController, IDeviceInfo, byte[], SubstituteModes>(CommandClassHAL.SendDataWrapper), new object[] { ControllerManager.DocumentModel.Controller, ControllerManager.DocumentModel.CurrentDevice, data, SubstituteModes.SEND_MODE_AUTO }, Resources.MsgSendCommand, true, (byte)19);
            }
        }

    
        /// <summary>
        /// Packs a frame as class key, then command key, then the parameter bytes from
        /// FillParameters. Example: class key 0x20, command key 0x01 and parameter bytes {0xFF}
        /// give {0x20, 0x01, 0xFF}. When FillParameters returns null, the frame is just {0x20,
        /// 0x01}.
        /// </summary>
        private byte[] FillCommandData(CommandClass cmdClass, Command cmd, List<ParamValue> parameterValues)
        {
            byte[] returnValue = null;
            byte[] parameters = ControllerManager.XmlDataManager.FillParameters(parameterValues);
            if (parameters != null)
            {
                returnValue = new byte[2 + parameters.Length];
                returnValue[0] = cmdClass.KeyId;
                returnValue[1] = cmd.KeyId;

                Array.Copy(parameters, 0, returnValue, 2, parameters.Length);
            }
            else
            {
                returnValue = new byte[2] { cmdClass.KeyId, cmd.KeyId };
            }

            return returnValue;
        }

        /// <summary>
        /// Reads class, command and parameter values from the form. All three outputs start as
        /// null. They are set only when the class list holds a CommandClass, the command list a
        /// Command and the grid a ParameterWrapperCollection, and callers test for null to skip
        /// sending.
        /// </summary>
        private void PrepareCommandData(out CommandClass cmdClass, out Command cmd, out List<ParamValue> parameterValues)
        {
            cmdClass = null;
            cmd = null;
            parameterValues = null;
            ParameterWrapperCollection parameter = null;
            if (((CommandClassForm)ControllerManager.CommandClassForm).vcCommandClassesComboBox.SelectedItem != null &&
                ((CommandClassForm)ControllerManager.CommandClassForm).vcCommandClassesComboBox.SelectedItem is CommandClass &&
                ((CommandClassForm)ControllerManager.CommandClassForm).vcCommandNameComboBox.SelectedItem != null &&
                ((CommandClassForm)ControllerManager.CommandClassForm).vcCommandNameComboBox.SelectedItem is Command &&
                ((CommandClassForm)ControllerManager.CommandClassForm).vcParametersGrid.SelectedObject != null &&
                ((CommandClassForm)ControllerManager.CommandClassForm).vcParametersGrid.SelectedObject is ParameterWrapperCollection)
            {
                cmdClass = (CommandClass)((CommandClassForm)ControllerManager.CommandClassForm).vcCommandClassesComboBox.SelectedItem;
                cmd = (Command)((CommandClassForm)ControllerManager.CommandClassForm).vcCommandNameComboBox.SelectedItem;
                parameter = (ParameterWrapperCollection)((CommandClassForm)ControllerManager.CommandClassForm).vcParametersGrid.SelectedObject;
                if (parameter != null)
                {
                    parameterValues = parameter.ToParamValueList();
                }
            }
        }

    
        /// <summary>
        /// Same selection checks and frame as OnCommandSendClick, but sends through the HAL's
        /// SendMetaCommand.
        /// </summary>
        public void OnCommandSendMetaClick(object sender, EventArgs e)
        {
            CommandClass cmdClass;
            Command cmd;
            List<ParamValue> paraValues;
            PrepareCommandData(out cmdClass, out cmd, out paraValues);
            if (cmdClass != null && cmd != null && ControllerManager.DocumentModel.CurrentDevice != null)
            {
                byte[] data = FillCommandData(cmdClass, cmd, paraValues);
                ControllerManager.DoAction(new FunctionCaller<TransmitStatuses, IController, IDeviceInfo, byte[]>(CommandClassHAL.SendMetaCommand), new object[] { ControllerManager.DocumentModel.Controller, ControllerManager.DocumentModel.CurrentDevice, data }, Resources.MsgSendCommand, true, (byte)24);
            }
        }

        /// <summary>
        /// Same as the meta send, but through the HAL's SendCRC16Command.
        /// </summary>
        public void OnCommandSendCRC16Click(object sender, EventArgs e)
        {
            CommandClass cmdClass;
            Command cmd;
            List<ParamValue> paraValues;
            PrepareCommandData(out cmdClass, out cmd, out paraValues);
            if (cmdClass != null && cmd != null && ControllerManager.DocumentModel.CurrentDevice != null)
            {
                byte[] data = FillCommandData(cmdClass, cmd, paraValues);
                ControllerManager.DoAction(new FunctionCaller<TransmitStatuses, IController, IDeviceInfo, byte[]>(CommandClassHAL.SendCRC16Command), new object[] { ControllerManager.DocumentModel.Controller, ControllerManager.DocumentModel.CurrentDevice, data }, Resources.MsgSendCommand, true, (byte)19);
            }
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Rebuilds the class list whenever the device list's contents, current item or position
        /// change.
        /// </summary>
        private void DevicesCollection_SelectedDeviceChanged(object sender, EventArgs e)
        {
            ReBuildList();
        }

        #endregion

        #region Methods

        private delegate void ReBuildListDelegate();
        /// <summary>
        /// When called off the form's thread, the rebuild is posted with BeginInvoke, because
        /// BuildList touches the combo boxes directly.
        /// </summary>
        private void ReBuildList()
        {
            if (((CommandClassForm)ControllerManager.CommandClassForm).InvokeRequired)
            {
                ((CommandClassForm)ControllerManager.CommandClassForm).BeginInvoke(new ReBuildListDelegate(ReBuildList));
            }
            else
            {
                BuildList();
            }
        }

        /// <summary>
        /// Clears the class, command and parameter selections, then lists the command classes the
        /// current device supports; with no current device or no supported list, the lists stay
        /// empty.
        /// </summary>
        private void BuildList()
        {
            ((CommandClassForm)ControllerManager.CommandClassForm).vcCommandClassesComboBox.Items.Clear();
            ((CommandClassForm)ControllerManager.CommandClassForm).vcCommandNameComboBox.Items.Clear();
            ((CommandClassForm)ControllerManager.CommandClassForm).vcParametersGrid.SelectedObject = null;
            if (ControllerManager.DocumentModel.CurrentDevice != null && ControllerManager.DocumentModel.CurrentDevice.SupportedCommandClasses != null)
            {
                byte nodeId = ControllerManager.DocumentModel.CurrentDevice.Id;
                // Looks up the key of the Basic command class in the XML data.
                byte basicKey = ControllerManager.XmlDataManager.GetCommandClassKey("COMMAND_CLASS_BASIC");
                // If the controller's command class store does not record Basic as supported for
                // this node, Basic's entries are listed first, ahead of the device's own classes.
                if (!ControllerManager.DocumentModel.Controller.CommandClassesStore.IsSupported(nodeId, basicKey))
                {
                    FillCC(ControllerManager.DocumentModel.CurrentDevice.SupportedCommandClasses, basicKey);
                }
                else
                {
                    FillCC(ControllerManager.DocumentModel.CurrentDevice.SupportedCommandClasses);
                }
            }
        }

        /// <summary>
        /// Adds to the class combo box the XML definitions for each extra key, then for each key in
        /// cmdClasses. Keys of zero are skipped. FindCommandClasses may return several definitions
        /// for one key, and all of them are added. A key for which it returns null adds nothing. A
        /// key present in both arrays is added once per array.
        /// </summary>
        private void FillCC(byte[] cmdClasses, params byte[] addCmdClasses)
        {
            if (addCmdClasses != null && addCmdClasses.Length > 0)
            {
                List<CommandClass> existCmdClasses;
                foreach (byte addCmdClass in addCmdClasses)
                {
                    if (addCmdClass > 0)
                    {
                        existCmdClasses = ControllerManager.XmlDataManager.FindCommandClasses(addCmdClass);
                        if (existCmdClasses != null)
                        {
                            foreach (CommandClass cmdClass in existCmdClasses)
                            {
                                ((CommandClassForm)ControllerManager.CommandClassForm).vcCommandClassesComboBox.Items.Add(cmdClass);
                            }
                        }
                    }
                }
            }

            List<CommandClass> cmdClass_;
            foreach (byte cmdClass in cmdClasses)
            {
                if (cmdClass > 0)
                {
                    cmdClass_ = ControllerManager.XmlDataManager.FindCommandClasses(cmdClass);
                    if (cmdClass_ != null)
                    {
                        foreach (CommandClass item in cmdClass_)
                        {
                            ((CommandClassForm)ControllerManager.CommandClassForm).vcCommandClassesComboBox.Items.Add(item);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
