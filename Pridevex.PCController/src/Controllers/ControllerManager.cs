using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Pridevex.PCController.Classes;
using Pridevex.PCController.Models;
using Pridevex.ZWave;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.ZWave.ZWaveHAL.Actions;

namespace Pridevex.PCController.Controllers
{
    /// <summary>
    /// The application's single manager: it owns the document model, the actions, the XML command
    /// class data, the log and exception managers, and the queue of commands held for nodes that
    /// sleep. It runs with no window: the forms that 014's actions name are not part of this build,
    /// so the manager holds none (each form property stays null), and DoAction runs the action on
    /// the caller's thread with no progress dialog.
    /// </summary>
    public class ControllerManager
    {
        private static ControllerManager mInstance;
        private static readonly object mInstanceLock = new object();

        private readonly DocumentModel mDocumentModel;
        private readonly ActionCollection mActions;
        private readonly XmlDataManager mXmlDataManager;
        private readonly LogManager mLogManager;
        private readonly ExceptionManager mExceptionManager;
        private readonly ZWaveManager mZWaveManager;
        private readonly Dictionary<byte, Queue<QueueAction>> mFramesToSend = new Dictionary<byte, Queue<QueueAction>>();

        private ControllerManager()
        {
            mZWaveManager = new ZWaveManager();
            mXmlDataManager = new XmlDataManager();
            mLogManager = new LogManager();
            mExceptionManager = new ExceptionManager(delegate(Exception ex) { mLogManager.LogMessage(ex.Message); });
            mDocumentModel = new DocumentModel(new BindingContext());
            mActions = new ActionCollection(this);
        }

        /// <summary>
        /// The manager that Start made; null before the first Start.
        /// </summary>
        public static ControllerManager Instance
        {
            get { return mInstance; }
        }

        /// <summary>
        /// Makes the manager once; later calls keep it. The arguments are the program's command line
        /// (none here).
        /// </summary>
        public static void Start(string[] args)
        {
            lock (mInstanceLock)
            {
                if (mInstance == null)
                    mInstance = new ControllerManager();
            }
        }

        /// <summary>
        /// Closes the controller and drops the commands still held for sleeping nodes.
        /// </summary>
        public void stop()
        {
            lock (mFramesToSend)
                mFramesToSend.Clear();

            if (DocumentModel.Controller != null)
                DocumentModel.Controller.Close();
        }

        public DocumentModel DocumentModel
        {
            get { return mDocumentModel; }
        }

        public ActionCollection Actions
        {
            get { return mActions; }
        }

        public XmlDataManager XmlDataManager
        {
            get { return mXmlDataManager; }
        }

        public LogManager LogManager
        {
            get { return mLogManager; }
        }

        public ExceptionManager ExceptionManager
        {
            get { return mExceptionManager; }
        }

        public ZWaveManager ZWaveManager
        {
            get { return mZWaveManager; }
        }

        public string AppDataPath
        {
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }

        public string UserDataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PCController"); }
        }

        /// <summary>
        /// The commands held for each node that does not listen, sent when it wakes up.
        /// </summary>
        public Dictionary<byte, Queue<QueueAction>> FramesToSend
        {
            get { return mFramesToSend; }
        }

        #region Forms (none in this build)
        public dynamic MainForm { get; private set; }
        public dynamic NodeForm { get; private set; }
        public dynamic ControllerForm { get; private set; }
        public dynamic SetupRouteForm { get; private set; }
        #endregion

        /// <summary>
        /// Set by the progress dialog's cancel button; there is none here.
        /// </summary>
        public bool ProgressActionCanceled { get; set; }

        /// <summary>
        /// Holds the action until the node wakes up (ExecuteQueueCommand).
        /// </summary>
        public void AddQueueCommand(byte nodeId, QueueAction action)
        {
            lock (mFramesToSend)
            {
                if (!mFramesToSend.ContainsKey(nodeId))
                    mFramesToSend.Add(nodeId, new Queue<QueueAction>());
                mFramesToSend[nodeId].Enqueue(action);
            }
        }

        /// <summary>
        /// The node woke up: its held actions run in order, away from the thread that handles the
        /// incoming frames, and, when the wake-up notification asked for it, the node is told it
        /// may sleep again.
        /// </summary>
        public void ExecuteQueueCommand(byte nodeId, bool isWakeUpNoMoreInformationFrameNeeded)
        {
            Queue<QueueAction> queue = null;
            lock (mFramesToSend)
            {
                if (mFramesToSend.ContainsKey(nodeId))
                {
                    queue = mFramesToSend[nodeId];
                    mFramesToSend.Remove(nodeId);
                }
            }

            if (queue == null && !isWakeUpNoMoreInformationFrameNeeded)
                return;

            Task.Factory.StartNew(() =>
            {
                if (queue != null)
                {
                    foreach (QueueAction action in queue)
                    {
                        try
                        {
                            DoAction(action);
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.RegisterException(ex);
                        }
                    }
                }

                if (isWakeUpNoMoreInformationFrameNeeded && DocumentModel.Controller != null)
                {
                    try
                    {
                        CustomLoader.NodesViewActions.SendCommand(DocumentModel.Controller, nodeId,
                            XmlDataManager.FillCommand("COMMAND_CLASS_WAKE_UP", "WAKE_UP_NO_MORE_INFORMATION", null), SubstituteModes.NotRequired);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.RegisterException(ex);
                    }
                }
            });
        }

        /// <summary>
        /// Runs the action with its arguments and returns what it returns; an exception that the
        /// action throws leaves DoAction as it was thrown. The progress text goes to the log;
        /// canCancel and commandType (the request a cancel stops) serve the progress dialog's
        /// cancel button, which there is none of here.
        /// </summary>
        public object DoAction(Delegate action, object[] args, string progressInfo, bool canCancel = false, byte commandType = 0)
        {
            ProgressActionCanceled = false;
            if (!String.IsNullOrEmpty(progressInfo))
                LogManager.LogMessage(progressInfo);
            try
            {
                // An event handler (sender, EventArgs) is called without arguments.
                if (args == null && action.Method.GetParameters().Length == 2)
                    args = new object[] { this, EventArgs.Empty };
                return action.DynamicInvoke(args);
            }
            catch (TargetInvocationException ex)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        public object DoAction(QueueAction action)
        {
            return DoAction(action.ActionHandler, action.ActionHandlerParameters, action.ProgressInfo, action.CanCancel, action.CommandType);
        }

        public void ShowMessage(string message, bool isError)
        {
            LogManager.LogMessage(message);
        }
    }
}
