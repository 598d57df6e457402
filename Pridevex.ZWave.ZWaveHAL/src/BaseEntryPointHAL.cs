using System.Windows.Forms;
using Pridevex.ZWave;
using Pridevex.ZWave.Actions;
using Pridevex.ZWave.Application;
using Pridevex.ZWave.ZWaveHAL.Operations;
using Pridevex.ZWave.ZWaveHAL.Tasks;
using Pridevex.ZWave.ZWaveHAL.Threading;
using Pridevex.ZWave.Events;
using Pridevex.ZWave.Logging;
using Pridevex.ZWave.Devices;

using Pridevex.ZWave.ZWaveXml.Generated;
using WeifenLuo.WinFormsUI.Docking;

namespace Pridevex.ZWave.ZWaveHAL
{
    /// <summary>
    /// This class is the base implementation of various Entry Point functions; this class is derived by the Custom HAL
    /// in order to customize the behavior.	
    /// </summary>
    public class BaseEntryPointHAL
    {
        #region Events

        #region OnProcessApplicationCommandHandler

        /// <summary>
        /// Raised last, after all four view-action handlers have processed the command, on the
        /// ProcessACH thread that delivered it.
        /// </summary>
        public event DeviceAppCommandHandlerEventHandler OnProcessApplicationCommandHandler;

        #endregion

        #region onCommandAborted

        public event SendDataPool.CommandAbortedEventHandler onCommandAborted;

        private void SendDataPool_onCommandAborted(byte nodeId)
        {
            if (onCommandAborted != null)
                onCommandAborted(nodeId);
        }

        #endregion

        #endregion

        #region Instance Data

        private Form mMainForm = null;
        private GetSelectedNodes mGetSelectedNodesCallback = null;

        protected LogManager mLogManager = null;
        protected ExceptionManager mExceptionManager = null;
        protected XmlDataManager mXmlDataManager = null;
        protected string mPortName = null;

        /// <summary>
        /// This single pool is reused across Initialize calls. Initialize stops it before starting
        /// it again.
        /// </summary>
        private SendDataPool SendDataPool = new SendDataPool();

        /// <summary>
        /// Two separate queues mean a security nonce request is not held behind other incoming
        /// commands waiting in processACH.
        /// </summary>
        private ProcessACH processACH_NonceGet = null, processACH = null;

        public BasicGetToggleTestTask BasicGetToggleTestTask = null;

        public IController Controller = null;
        #endregion

        #region Properties
        /// <summary>
        /// Gets / sets the MainForm used by the dialogs, this property will be set internally so there is no need to set this.
        /// </summary>
        public Form MainForm
        {
            get { return mMainForm; }
            set { mMainForm = value; }
        }
        /// <summary>
        /// Gets / sets the GetSelectedNodesCallback used to get the UI selected nodes, this property will be set internally so there is no need to set this.
        /// </summary>
        public GetSelectedNodes GetSelectedNodesCallback
        {
            get { return mGetSelectedNodesCallback; }
            set { mGetSelectedNodesCallback = value; }
        }

        #endregion

        #region Public methods
        /// <summary>
        /// This method is called after the SerialController has been initialized
        /// </summary>            
        public virtual void Initialize(
            IController connectedDevice,
            string portName,
            LogManager logManager,
            ExceptionManager exceptionManager,
            XmlDataManager xmlDataManager,
            string networkkey)
        {
            // Store arguments for later use
            mPortName = portName;
            // These are stored before the node information is set, because
            // SetNodeInformationInternal reads mXmlDataManager.
            mLogManager = logManager;
            mExceptionManager = exceptionManager;
            mXmlDataManager = xmlDataManager;
            Controller = connectedDevice;

            // Update ACH handler
            if (Controller != null)
                Controller.ApplicationCommandHandlerEvent += ControllerApplicationCommandHandlerEvent;


            // connectedDevice is used from here on without a null check, unlike the event
            // subscription above.
            SetNodeInformationInternal(connectedDevice);

            // ACH Callback for RequestData operation
            RequestDataOperation.CreateACHandler = connectedDevice.CreateACHandler;
            RequestDataOperation.GetACHandlerData = connectedDevice.GetACHandlerData;

            // Any task left from an earlier Initialize is stopped before being replaced.
            if (BasicGetToggleTestTask != null)
                BasicGetToggleTestTask.Stop();

            BasicGetToggleTestTask = new BasicGetToggleTestTask(connectedDevice, mLogManager, mXmlDataManager);

            // The ACH queues are created only once. Later Initialize calls reuse them, because
            // Close does not dispose them.
            StartProcessACH();

            // Stopping first lets a repeated Initialize restart the pool with the new controller.
            SendDataPool.Stop();
            SendDataPool.Start(Controller, mLogManager, mXmlDataManager, 100, 65000, 10000);
            SendDataPool.onCommandAborted -= new SendDataPool.CommandAbortedEventHandler(SendDataPool_onCommandAborted);
            SendDataPool.onCommandAborted += new SendDataPool.CommandAbortedEventHandler(SendDataPool_onCommandAborted);
        }

        /// <summary>
        /// This method is called when the serial port gets closed, should be used to shutdown the HAL gracefully
        /// </summary>
        public virtual void Close()
        {
            // Stops sending before detaching, so no pooled operation runs without the
            // incoming-command handler attached.
            SendDataPool.Stop();

            if (Controller != null)
                Controller.ApplicationCommandHandlerEvent -= ControllerApplicationCommandHandlerEvent;
        }

        private void StartProcessACH()
        {
            if (processACH == null)
            {
                processACH = new ProcessACH();
                processACH.Open(ProcessACHInternal);
            }

            if (processACH_NonceGet == null)
            {
                processACH_NonceGet = new ProcessACH();
                processACH_NonceGet.Open(ProcessACHInternal);
            }
        }

        /// <summary>
        /// Pausing affects both queues, nonce requests included.
        /// </summary>
        public void PauseProcessACH()
        {
            if (processACH != null)
                processACH.Pause();

            if (processACH_NonceGet != null)
                processACH_NonceGet.Pause();
        }

        public void ResumeProcessACH()
        {
            if (processACH != null)
                processACH.Resume();

            if (processACH_NonceGet != null)
                processACH_NonceGet.Resume();
        }

        private void ProcessACHInternal(DeviceAppCommandHandlerEventArgs args)
        {
            // Security nonce and encapsulation frames are not logged
            if (args.CommandClassKey != COMMAND_CLASS_SECURITY.ID ||
                (args.CommandKey != COMMAND_CLASS_SECURITY.SECURITY_NONCE_GET.ID &&
                 args.CommandKey != COMMAND_CLASS_SECURITY.SECURITY_NONCE_REPORT.ID &&
                 args.CommandKey != COMMAND_CLASS_SECURITY.SECURITY_MESSAGE_ENCAPSULATION.ID &&
                 args.CommandKey != COMMAND_CLASS_SECURITY.SECURITY_MESSAGE_ENCAPSULATION_NONCE_GET.ID))
            {
                // Substituted frames are logged with an "[S]" prefix. The node id is padded to
                // three digits, so node 5 prints as "005".
                if (args.IsSubstituted)
                {
                    mLogManager.LogMessage(string.Format("[S]Received: {0:000} - {1}", args.SourceNodeId, mXmlDataManager.ToString(args.CommandClassKey, args.CommandKey, args.CommandBuffer)));
                }
                else
                {
                    mLogManager.LogMessage(string.Format("Received: {0:000} - {1}", args.SourceNodeId, mXmlDataManager.ToString(args.CommandClassKey, args.CommandKey, args.CommandBuffer)));
                }
            }

            CustomLoader.AssociationsViewActions.ProcessApplicationCommandHandler(Controller, args); // This must be first
            CustomLoader.NodesViewActions.ProcessApplicationCommandHandler(Controller, args); // This must be second
            CustomLoader.PollViewActions.ProcessApplicationCommandHandler(Controller, args);
            CustomLoader.ControllerViewActions.ProcessApplicationCommandHandler(Controller, args);

            // The event is raised for every frame, including the security frames that were not
            // logged above.
            if (OnProcessApplicationCommandHandler != null)
                OnProcessApplicationCommandHandler(args);
        }
        /// <summary>
        /// This method is registered to the controller (SerialController), so this method
        /// get called when an incoming command occurs
        /// </summary>
        public void ControllerApplicationCommandHandlerEvent(DeviceAppCommandHandlerEventArgs args)
        {
            // workaround not to handle send data response came from nodeId 0
            if (args.SourceNodeId != 0)
            {
                // Both queues must already exist, so this handler relies on Initialize having run.
                if (args.CommandClassKey == COMMAND_CLASS_SECURITY.ID && args.CommandKey == COMMAND_CLASS_SECURITY.SECURITY_NONCE_GET.ID)
                {
                    // Both queues run the same ProcessACHInternal. Only the queue, and therefore
                    // the ordering, differs.
                    processACH_NonceGet.Add(args);
                }
                else
                {
                    processACH.Add(args);
                }
            }
        }

        /// <summary>
        /// Called by Initialize, this method sets the node information of the controller (static PC controller)
        /// </summary>
        protected virtual void SetNodeInformationInternal(IController controller)
        {
            // Now Get the Generic and Specific Types from the xml.

            GenericDevice genericPCController = mXmlDataManager.FindGenericDevice("GENERIC_TYPE_STATIC_CONTROLLER");

            SpecificDevice portablePCController = mXmlDataManager.FindSpecificDevice(genericPCController, "SPECIFIC_TYPE_PC_CONTROLLER");

            // If the specific type is not found in the XML, the controller's node information is
            // left unchanged and no error is raised.
            if (portablePCController != null)
            {
                // Advertises exactly three command classes: controller replication, basic and
                // version.
                controller.SetNodeInformation(
                   true,
                   genericPCController.KeyId,
                   portablePCController.KeyId,
                   new byte[]{
                                mXmlDataManager.GetCommandClassKey("COMMAND_CLASS_CONTROLLER_REPLICATION"),
                                mXmlDataManager.GetCommandClassKey("COMMAND_CLASS_BASIC"),
                                mXmlDataManager.GetCommandClassKey("COMMAND_CLASS_VERSION") }
                );
            }
        }

        /// <summary>
        /// This method is called by the UI in order to determine whether or not to the specified Dialog should be visible
        /// return true if you want the dialog to be visible or false if you want it not to be visible
        /// </summary>
        /// <param name="name">The name of the control</param>
        public virtual bool IsControlVisible(string name)
        {
            // By default every dialog asked about is hidden unless a subclass overrides this.
            return false;
        }

        /// <summary>
        /// This method is used to inject UI added controls. The UI shell will call this method to give
        /// the HAL a chance to add its own elements to the Menu and/or add some dockable windows/panels
        /// </summary>
        /// <param name="menuBar"></param>
        /// <param name="parentPanel">The main DockPanel </param>
        public virtual void InjectUIControl(ToolStripMenuItem menuBar, DockPanel parentPanel)
        {

        }

        /// <summary>
        /// This property must be overrided in a subclass in order to be able to determine if the HAL is busy or not.
        /// When the HAL is busy the entire UI will be locked from user input.
        /// True or false depending on wether or not there is some activity ongoing.
        /// </summary>
        public virtual bool IsBusy
        {
            get
            {
                // By default the UI is never locked.
                return false;
            }
        }

        /// <summary>
        /// This method can be overrided in a subclass in order to add some custom reset handling
        /// </summary>
        public virtual void CustomReset()
        {

        }

        /// <summary>
        /// Blocks the caller until the pool signals completion or the wait fails.
        /// </summary>
        public ActionResult Execute(SendDataOperation operation)
        {
            SendDataPool.Add(operation);

            // A failed wait marks the result as ERROR. Any state already set by the pool is
            // overwritten.
            if (!operation.WaitForCompletedSignal())
                operation.Result.State = ActionStates.ERROR;

            // The signal is closed on both paths, so the operation cannot be waited on again after
            // this returns.
            operation.CloseCompletedSignal();
            return operation.Result;
        }

        #endregion
    }
}
