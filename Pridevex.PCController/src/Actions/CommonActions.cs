using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pridevex.Framework;
using Pridevex.PCController.Classes;
using Pridevex.PCController.Controllers;
using Pridevex.PCController.Properties;
using Pridevex.ZWave.Application;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.Enums;

using Pridevex.ZWave.ZWaveHAL;

namespace Pridevex.PCController.Actions
{
    public class CommonActions : BaseAction
    {
        private bool isStartUp = true;

        public CommonActions(ControllerManager controller)
            : base(controller)
        {
        }

        // Fill UI datasources with data get from Device
        // After Controller instance is initialized
        private void FillDataSources()
        {
            // Every collection is cleared first so a repeated SetUpController rebuilds the lists
            // from the controller instead of appending duplicates of devices already shown.
            ControllerManager.DocumentModel.Devices.Clear();
            ControllerManager.DocumentModel.PollDevices.Clear();
            ControllerManager.DocumentModel.AssociativeDevices.Clear();
            ControllerManager.DocumentModel.AssociativeGroups.Clear();

            ControllerManager.DocumentModel.RoutesCollection.ClearRoutes();

            GenericDevice genericDevice;

            foreach (IDeviceInfo item in ControllerManager.DocumentModel.Controller.IncludedNodes)
            {
                genericDevice = ControllerManager.XmlDataManager.FindGenericDevice(item.Generic);
                if (genericDevice != null)
                {
                    // Prefer the display text from the generic-device definition and fall back to
                    // its name when the text is null or empty.
                    item.Type = String.IsNullOrEmpty(genericDevice.Text) ? genericDevice.Name : genericDevice.Text;
                }
                else
                {
                    // Unknown generic class: label the device with its raw generic byte in hex so
                    // it still appears in the list.
                    item.Type = "Generic Device:" + Tools.GetHex(item.Generic);
                }

                // A known role type overrides the generic label set above; RoleTypeUnknown and any
                // role not listed keep that label.
                switch(item.RoleType)
                {
                    case RoleTypes.RoleTypeAlwaysOnSlave:
                        item.Type = "Switch ON/OFF (Z-Wave+, Role Type: AOS)";
                        break;
                    case RoleTypes.RoleTypeSleepingReportingSensor:
                        item.Type = "Sensor PIR (Z-Wave+, Role Type: RSS)";
                        break;
                    case RoleTypes.RoleTypeListeningDoorLockKeyPad:
                        item.Type = "DoorLock KeyPad (Z-Wave+, Role Type: LSS)";
                        break;
                    case RoleTypes.RoleTypeUnknown:
                        break;
                }

                // The device is added to the model before the association and route checks, so it
                // appears in the device list even when it fits neither.
                ControllerManager.DocumentModel.AddDevice(item);

                // Device that supports Association
                if (item.SupportedCommandClasses != null &&
                    ControllerManager.DocumentModel.Controller.CommandClassesStore
                        .IsSupported(item.Id, ControllerManager.XmlDataManager.GetCommandClassKey("COMMAND_CLASS_ASSOCIATION")))
                {
                    // The check needs both a non-null command class list on the device and the
                    // store reporting association support for its id.
                    ControllerManager.DocumentModel.AssociativeDevices.Add(item);
                }
                // Routes
                if (item.Generic == ControllerManager.XmlDataManager.GetGenericDeviceKey("GENERIC_TYPE_SENSOR_BINARY") ||
                    item.Generic == ControllerManager.XmlDataManager.GetGenericDeviceKey("GENERIC_TYPE_SENSOR_MULTILEVEL"))
                {
                    // Binary and multilevel sensors are offered as route sources.
                    ControllerManager.DocumentModel.RoutesCollection.AddSourceRoute(item);
                }
                // A device can be both source and destination if its generic key matches both
                // lists; these checks are independent, not else-if.
                if (item.Generic == ControllerManager.XmlDataManager.GetGenericDeviceKey("GENERIC_TYPE_SWITCH_BINARY") ||
                    item.Generic == ControllerManager.XmlDataManager.GetGenericDeviceKey("GENERIC_TYPE_SWITCH_MULTILEVEL") ||
                    item.Generic == ControllerManager.XmlDataManager.GetGenericDeviceKey("GENERIC_TYPE_STATIC_CONTROLLER") ||
                    item.Generic == ControllerManager.XmlDataManager.GetGenericDeviceKey("GENERIC_TYPE_GENERIC_CONTROLLER") ||
                    item.Generic == ControllerManager.XmlDataManager.GetGenericDeviceKey("GENERIC_TYPE_REPEATER_SLAVE") ||
                    item.Generic == ControllerManager.XmlDataManager.GetGenericDeviceKey("GENERIC_TYPE_ENTRY_CONTROL") ||
                    item.Generic == ControllerManager.XmlDataManager.GetGenericDeviceKey("GENERIC_TYPE_THERMOSTAT"))
                {
                    ControllerManager.DocumentModel.RoutesCollection.AddDestinationRoute(item);
                }
            }
        }

        // --- Interface IDataAction methods ------------------------------------------
        public void SetUpController()
        {
            // A null network key is passed on unchanged to the HAL initialization.
            SetUpController(null);
        }

        public void SetUpController(string networkKey)
        {
            // Initialize log file
            ControllerManager.LogManager.CreateLogFile(ControllerManager.DocumentModel.Controller.SerialPort,
                                                       ControllerManager.AppDataPath,
                                                       ControllerManager.UserDataPath);

            // Pause ACH to block processing multiple events while this function is running
            CustomLoader.Instance.PauseProcessACH();
            try
            {

            // Load Nodes
            ControllerManager.DoAction(new EventHandler(
                delegate
                {
                    // A failure while connecting or querying is registered, then leaves
                    // SetUpController, so the later steps don't run on stale controller state.
                    try
                    {
                        // Connect to the controller
                        if (ControllerManager.DocumentModel.Controller.ConnectionStatus == ConnectionStatuses.Disconnected)
                            ControllerManager.DocumentModel.Controller.Open(ControllerManager.DocumentModel.Controller.SerialPort);

                        // 3.61 Load Nodes should connect to the controller at the start
                        // 3.65 Enable API commands after "Soft Reset" of Controller
                        ControllerManager.DocumentModel.Controller.CommandClassesStore.Load();
                        // Both stores are loaded before GetNodes, so the included nodes that
                        // follow are read with their command classes and role types available.
                        ControllerManager.DocumentModel.Controller.RoleTypesStore.Load();

                        ControllerManager.DocumentModel.Controller.GetNodes();

                        // Get Controller information
                        ControllerManager.DocumentModel.Controller.GetCapabilities();
                        // GetControllerCapabilities fills NetworkRole, which the SIS check right
                        // after this action reads.
                        ControllerManager.DocumentModel.Controller.GetControllerCapabilities();
                        ControllerManager.DocumentModel.Controller.Memory.GetId();
                        // The SUC node id read here drives whether the controller form enables
                        // Request Update.
                        ControllerManager.DocumentModel.Controller.GetSUCNodeID();
                    }
                    catch (Exception ex)
                    {
                        ControllerManager.ExceptionManager.RegisterException(ex);
                        throw;
                    }
                }
            ), null, Resources.MsgLoadingNodes);
            
            // Figure out if anything is included in the controller, if yes, then Enable Sis
            if ((ControllerManager.DocumentModel.Controller.NetworkRole & ControllerRoles.RoleSuc) == 0
                && ControllerManager.DocumentModel.Controller.IncludedNodes != null
                && ControllerManager.DocumentModel.Controller.IncludedNodes.Count < 2
                && isStartUp == true)
            {
                // Only on the first call: if the controller is not yet SUC and has fewer than two
                // included nodes, make it the SIS. Later calls never change the role
                // automatically.
                ControllerManager.Actions.ControllerFormActions.EnableSucSis(ControllerRoles.RoleSis);
            }
            if(isStartUp == true)
            {
                // Cleared after the first call whether or not SIS was enabled, so a reset or learn
                // mode later does not re-run the automatic SIS assignment.
                isStartUp = false;
            }

            ControllerManager.LogManager.LogMessage("Controller Network Role: " + ControllerManager.DocumentModel.Controller.NetworkRole.ToString());

            // Initialize EntryPoint HAL Layer after settings received from Device or Controller
            InitializeEntryPointHAL(networkKey);

            // The data sources are filled after the HAL is initialized, and event processing
            // resumes only after that, so queued async events see a fully built model.
            FillDataSources();
            // The ERTT view is told about the controller after the device lists are rebuilt.
#if FORMS
            ControllerManager.Actions.ErttFormActions.OnControllerChanged();
#endif

            }
            finally
            {
                // Resume processing queue of Async callbacks - events
                CustomLoader.Instance.ResumeProcessACH();
            }
        }

        private void InitializeEntryPointHAL(string networkKey)
        {
            // Update nodes - this function can be used directly after NodeInfo retrieval
            // because NodeInfo is not get through the Application Layer
            ControllerManager.DoAction(new EventHandler(
                delegate
                {
                    try
                    {
                        CustomLoader.Instance.Initialize(ControllerManager.DocumentModel.Controller,
                                                  Settings.Default.LastUsedDevice,
                                                  ControllerManager.LogManager,
                                                  ControllerManager.ExceptionManager,
                                                  ControllerManager.XmlDataManager,
                                                  networkKey);
                        // The HAL pulls the current grid selection through this callback, so it
                        // reads the UI state when it needs it rather than a copy made now.
                        CustomLoader.Instance.GetSelectedNodesCallback = GetSelectedDevices;
                    }
                    catch (Exception ex)
                    {
                        // throw ex resets the stack trace to this line; the exception still leaves
                        // the action.
                        throw ex;
                    }
                }
            ), null, Resources.MsgLoadingNodes);
        }

        public void FinalizeEntryPointHAL()
        {
            // Update nodes - this function can be used directly after NodeInfo retrieval
            // because NodeInfo is not get through the Application Layer
            ControllerManager.DoAction(new EventHandler(
                delegate
                {
                    try
                    {
                        // Closes the HAL layer; any failure is rethrown.
                        CustomLoader.Instance.Close();

                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            ), null, Resources.MsgLoadingNodes);
        }

        public IController DetectDevice(String deviceId, bool isRemoteSerialApi)
        {
            string errorMessage = "";
            // Convenience overload that discards the error text.
            return DetectDevice(deviceId, isRemoteSerialApi, out errorMessage);
        }

        public IController DetectDevice(String deviceId, bool isRemoteSerialApi, out string errorMessage)
        {
            // The out parameter stays empty unless opening the port throws.
            errorMessage = "";

            bool isErrorFound = false;
            IController controller = null;

            // Create ZWave controller to get Controller Version information
            controller = ControllerManager.ZWaveManager.ApplicationLayer.CreateController();

            // Only a failure to open the port counts as a detection error; GetVersion failures are
            // ignored below.
            try
            {
                controller.Open(deviceId);
                try
                {
                    // We only need actually chip type so it does not matter if call fails - just try it
                    controller.GetVersion();
                }
                catch
                {
                    // just try chip version - don't react to fails
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                isErrorFound = true;
            }
            finally
            {
                // The port is closed on every path, so a controller returned here is closed and
                // must be reopened before use.
                if(controller != null)
                    controller.Close();
            }

            // Null means the device could not be opened and errorMessage holds the reason.
            return isErrorFound ? null : controller;
        }

        public List<IDeviceInfo> GetSelectedDevices(bool excludeConnectedDevice)
        {
            List<IDeviceInfo> list = new List<IDeviceInfo>();
            IDeviceInfo device;

            //Rows
            foreach (DataGridViewRow row in ControllerManager.NodeForm.nodeGridViewControl.nodesGridView.SelectedRows)
            {
                // Rows whose bound item is not an IDeviceInfo are skipped.
                device = row.DataBoundItem as IDeviceInfo;
                if (device != null)
                {
                    // if excludeConnectedDevice is false we take all the found devices
                    // if excludeConnectedDevice is true we take all the found devices except the connected device
                    if (excludeConnectedDevice == false || device.Id != ControllerManager.DocumentModel.Controller.Id)
                    {
                        list.Add(device);
                    }
                }
            }
            // Returns an empty list, never null, when nothing usable is selected.
            return list;
        }

        public String BrowseFile()
        {
            String strFileName = "";
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Intel hex files (*.hex)|*.hex|All files (*.*)|*.*";
                // FilterIndex is 1-based, so 1 preselects the hex filter.
                dialog.FilterIndex = 1;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    strFileName = dialog.FileName;
                }
            }
            // An empty string means the dialog was cancelled.
            return strFileName;
        }
    }
}
