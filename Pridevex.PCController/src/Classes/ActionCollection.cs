using Pridevex.PCController.Controllers;

namespace Pridevex.PCController.Classes
{
    /// <summary>
    /// The ActionCollection represents actions collection
    /// </summary>
    /// <remarks>
    /// The actions of the forms that are not in this build (014's forms are missing; README) stand
    /// under FORMS, which is not defined.
    /// </remarks>
    public class ActionCollection : BaseAction
    {
        #region Properties
        /// <summary>
        /// The lazy check is not locked, so it should be read on a single thread. Otherwise two
        /// instances could be made.
        /// </summary>
#if FORMS
        public Pridevex.PCController.Actions.RoutingTableFormActions RoutingTableFormActions
        {
            get
            {
                if (mRoutingTableFormActions == null)
                {
                    mRoutingTableFormActions = new Pridevex.PCController.Actions.RoutingTableFormActions(ControllerManager);
                }
                return mRoutingTableFormActions;
            }
        }
#endif
#if FORMS
        public Pridevex.PCController.Actions.FirmwareUpdateFormActions FirmwareUpdateFormActions
        {
            get
            {
                if (mFirmwareUpdateFormActions == null)
                {
                    mFirmwareUpdateFormActions = new Pridevex.PCController.Actions.FirmwareUpdateFormActions(ControllerManager);
                }
                return mFirmwareUpdateFormActions;
            }
        }
#endif
#if FORMS
        /// <summary>
        /// Gets the ErttFormActions
        /// </summary>
        public Pridevex.PCController.Actions.ErttFormActions ErttFormActions
        {
            get
            {
                if (mErttFormActions == null)
                {
                    mErttFormActions = new Pridevex.PCController.Actions.ErttFormActions(ControllerManager);
                }
                return mErttFormActions;
            }
        }
#endif
#if FORMS
        /// <summary>
        /// Gets the PollFormActions
        /// </summary>
        public Pridevex.PCController.Actions.PollFormActions PollFormActions
        {
            get
            {
                if (mPollFormActions == null)
                {
                    mPollFormActions = new Pridevex.PCController.Actions.PollFormActions(ControllerManager);
                }
                return mPollFormActions;
            }
        }
#endif
        /// <summary>
        /// Gets the CommonActions
        /// </summary>
        public Pridevex.PCController.Actions.CommonActions CommonActions
        {
            get
            {
                if (mCommonActions == null)
                {
                    mCommonActions = new Pridevex.PCController.Actions.CommonActions(ControllerManager);
                }
                return mCommonActions;
            }
        }
#if FORMS
        /// <summary>
        /// Gets the AssociationsFormActions
        /// </summary>
        public Pridevex.PCController.Actions.AssociationsFormActions AssociationsFormActions
        {
            get
            {
                if (mAssociationsFormActions == null)
                {
                    mAssociationsFormActions = new Pridevex.PCController.Actions.AssociationsFormActions(ControllerManager);
                }
                return mAssociationsFormActions;
            }
        }
#endif
#if FORMS
        /// <summary>
        /// Gets the CommandClassFormActions
        /// </summary>
        public Pridevex.PCController.Actions.CommandClassFormActions CommandClassFormActions
        {
            get
            {
                if (mCommandClassFormActions == null)
                {
                    mCommandClassFormActions = new Pridevex.PCController.Actions.CommandClassFormActions(ControllerManager);
                }
                return mCommandClassFormActions;
            }
        }
#endif
        /// <summary>
        /// Gets the ControllerFormActions
        /// </summary>
        public Pridevex.PCController.Actions.ControllerFormActions ControllerFormActions
        {
            get
            {
                if (mControllerFormActions == null)
                {
                    mControllerFormActions = new Pridevex.PCController.Actions.ControllerFormActions(ControllerManager);
                }
                return mControllerFormActions;
            }
        }
#if FORMS
        /// <summary>
        /// Gets the LogFormActions
        /// </summary>
        public Pridevex.PCController.Actions.LogFormActions LogFormActions
        {
            get
            {
                if (mLogFormActions == null)
                {
                    mLogFormActions = new Pridevex.PCController.Actions.LogFormActions(ControllerManager);
                }
                return mLogFormActions;
            }
        }
#endif
#if FORMS
        /// <summary>
        /// Gets the MainFormActions
        /// </summary>
        public Pridevex.PCController.Actions.MainFormActions MainFormActions
        {
            get
            {
                if (mMainFormActions == null)
                {
                    mMainFormActions = new Pridevex.PCController.Actions.MainFormActions(ControllerManager);
                }
                return mMainFormActions;
            }
        }
#endif

        /// <summary>
        /// Gets the NodeFormActions
        /// </summary>
        public Pridevex.PCController.Actions.NodeFormActions NodeFormActions
        {
            get
            {
                if (mNodeFormActions == null)
                {
                    mNodeFormActions = new Pridevex.PCController.Actions.NodeFormActions(ControllerManager);
                }
                return mNodeFormActions;
            }
        }
        /// <summary>
        /// Gets the SetupRouteFormActions
        /// </summary>
        public Pridevex.PCController.Actions.SetupRouteFormActions SetupRouteFormActions
        {
            get
            {
                if (mSetupRouteFormActions == null)
                {
                    mSetupRouteFormActions = new Pridevex.PCController.Actions.SetupRouteFormActions(ControllerManager);
                }
                return mSetupRouteFormActions;
            }
        }

        /// <summary>
        /// Gets the QueueActionsFormActions
        /// </summary>
        public Pridevex.PCController.Actions.QueueActionsFormActions QueueActionsFormActions
        {
            get
            {
                if (mQueueActionsFormActions == null)
                {
                    mQueueActionsFormActions = new Pridevex.PCController.Actions.QueueActionsFormActions(ControllerManager);
                }
                return mQueueActionsFormActions;
            }
        }

        #endregion Properties

        #region Fields

#if FORMS
        private Pridevex.PCController.Actions.AssociationsFormActions mAssociationsFormActions;
#endif
#if FORMS
        private Pridevex.PCController.Actions.CommandClassFormActions mCommandClassFormActions;
#endif
        private Pridevex.PCController.Actions.ControllerFormActions mControllerFormActions;
#if FORMS
        private Pridevex.PCController.Actions.LogFormActions mLogFormActions;
#endif
#if FORMS
        private Pridevex.PCController.Actions.MainFormActions mMainFormActions;
#endif
        private Pridevex.PCController.Actions.NodeFormActions mNodeFormActions;
        private Pridevex.PCController.Actions.SetupRouteFormActions mSetupRouteFormActions;
        private Pridevex.PCController.Actions.QueueActionsFormActions mQueueActionsFormActions;
        private Pridevex.PCController.Actions.CommonActions mCommonActions;
#if FORMS
        private Pridevex.PCController.Actions.ErttFormActions mErttFormActions;
#endif
#if FORMS
        private Pridevex.PCController.Actions.PollFormActions mPollFormActions;
#endif
#if FORMS
        private Pridevex.PCController.Actions.RoutingTableFormActions mRoutingTableFormActions;
#endif
#if FORMS
        private Pridevex.PCController.Actions.FirmwareUpdateFormActions mFirmwareUpdateFormActions;
#endif
        #endregion Fields

        #region Constructors and Destructor

        public ActionCollection(ControllerManager controller) :
            base(controller)
        {
        }

        #endregion Constructors and Destructor
    }

}
