/*
 * Holds the actions of the queued-commands window. It adds nothing of its own and only passes the
 * ControllerManager to BaseAction.
 */
using System.Windows.Forms;
using Pridevex.PCController.Controllers;
using Pridevex.PCController.Classes;

namespace Pridevex.PCController.Actions
{
    /// <summary>
    /// QueueActionsFormActions represents actions for management queue commands
    /// </summary>
    public class QueueActionsFormActions : BaseAction
    {
        #region Constructors and Destructor

        public QueueActionsFormActions(ControllerManager controller)
            : base(controller)
        {
        }
        #endregion
    }
}
