/*
 * Wires the route setup form's load and close events and its Assign and Delete buttons to
 * SetupRouteFormActions. Bind also subscribes those actions to the document model's state-change
 * event, which lets the form react to route, topology and controller updates. Drop reverses all
 * five subscriptions.
 */
using Pridevex.PCController.Interfaces;
using Pridevex.PCController.Classes;
using Pridevex.PCController.Models;
using System;

namespace Pridevex.PCController.Dispatchers
{
    /// <summary>
    /// Dispatcher class binds and drops all actions on the ViewForm.
    /// </summary>
    public class SetupRouteFormDispatcher: IViewDispatcher
    {
        public void Bind(IView view, ActionCollection actions, DocumentModel documentModel)
        {
            SetupRouteForm form = (SetupRouteForm)view;
            
            form.Load += actions.SetupRouteFormActions.OnFormLoad;
            form.FormClosing += actions.SetupRouteFormActions.OnFormClosing;

            form.vcAssignToolStripButton.Click += actions.SetupRouteFormActions.OnAssignButtonClick;
            form.vcDeleteToolStripButton.Click += actions.SetupRouteFormActions.OnDeleteButtonClick;

            // The model raises this event for route collection changes, topology collection
            // changes and controller setup, so the handler must tolerate being called often.
            documentModel.DocumentModelStateChanged += new EventHandler<EventArgs>(actions.SetupRouteFormActions.OnDocumentModelStateChanged);
        }

        public void Drop(IView view, ActionCollection actions, DocumentModel documentModel)
        {
            SetupRouteForm form = (SetupRouteForm)view;

            form.Load -= actions.SetupRouteFormActions.OnFormLoad;
            form.FormClosing -= actions.SetupRouteFormActions.OnFormClosing;

            form.vcAssignToolStripButton.Click -= actions.SetupRouteFormActions.OnAssignButtonClick;
            form.vcDeleteToolStripButton.Click -= actions.SetupRouteFormActions.OnDeleteButtonClick;
            // Until this line runs, the document model keeps a reference to the actions object and
            // keeps calling it.
            documentModel.DocumentModelStateChanged -= new EventHandler<EventArgs>(actions.SetupRouteFormActions.OnDocumentModelStateChanged);
        }
    }
}
