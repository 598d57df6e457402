/*
 * Attaches the poll form's load and closing events and its Start and Stop buttons to handlers from
 * the shared action collection. Drop detaches the closing and button handlers that Bind added.
 */
using Pridevex.PCController.Interfaces;
using Pridevex.PCController.Classes;
using Pridevex.PCController.Models;

namespace Pridevex.PCController.Dispatchers
{
    /// <summary>
    /// Dispatcher class binds and drops all actions on the ViewForm.
    /// </summary>
    public class PollFormDispatcher: IViewDispatcher
    {
        public void Bind(IView view, ActionCollection actions, DocumentModel documentModel)
        {
            // Throws InvalidCastException if the view passed in is not a PollForm.
            PollForm form = (PollForm)view;

            form.Load += actions.PollFormActions.OnFormLoad;
            form.FormClosing += actions.PollFormActions.OnFormClosing;
            form.StartButton.Click += actions.PollFormActions.OnStartClick;
            form.StopButton.Click += actions.PollFormActions.OnStopClick;
        }

        public void Drop(IView view, ActionCollection actions, DocumentModel documentModel)
        {
            // Drop takes the same cast, so it must receive the PollForm that Bind wired.
            PollForm form = (PollForm)view;

            form.Load -= actions.ErttFormActions.OnFormLoad;
            form.FormClosing -= actions.PollFormActions.OnFormClosing;
            form.StartButton.Click -= actions.PollFormActions.OnStartClick;
            form.StopButton.Click -= actions.PollFormActions.OnStopClick;
        }
    }
}
