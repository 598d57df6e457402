using Pridevex.PCController.Interfaces;
using Pridevex.PCController.Classes;
using Pridevex.PCController.Models;

namespace Pridevex.PCController.Dispatchers
{
    /// <summary>
    /// Dispatcher class binds and drops all actions on the ViewForm.
    /// </summary>
    public class QueueActionsFormDispatcher : IViewDispatcher
    {
        /// <summary>
        /// Attaches nothing. It exists so this form can be handled like every other view through
        /// IViewDispatcher.
        /// </summary>
        public void Bind(IView view, ActionCollection actions, DocumentModel documentModel)
        {

        }

        /// <summary>
        /// Nothing to detach, since Bind attaches no handlers.
        /// </summary>
        public void Drop(IView view, ActionCollection actions, DocumentModel documentModel)
        {

        }

    }
}
