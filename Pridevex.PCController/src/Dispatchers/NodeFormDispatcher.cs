/*
 * Connects the node form to the node handlers in the shared action collection. Bind subscribes the
 * form's load and closing events, the node grid's cell clicks, every toolbar button and both menu
 * items, and the document model's state-change event. Drop removes the same subscriptions one for
 * one. The two calls should be paired with the same ActionCollection and DocumentModel. Handlers
 * are removed by matching method and target, so a different actions instance would leave the
 * original handlers attached.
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
    public class NodeFormDispatcher: IViewDispatcher
    {
        /// <summary>
        /// Each += adds one subscription. Calling Bind twice without a Drop in between makes every
        /// handler run twice per event.
        /// </summary>
        public void Bind(IView view, ActionCollection actions, DocumentModel documentModel)
        {
            // The cast throws InvalidCastException when the view is not a NodeForm, before any
            // handler is attached.
            NodeForm form = (NodeForm)view;
            
            form.Load += actions.NodeFormActions.OnFormLoad;
            form.FormClosing += actions.NodeFormActions.OnFormClosing;

            // Cell clicks in the node grid go to the same actions object as the toolbar buttons,
            // so both paths share whatever selection state NodeFormActions keeps.
            form.vcNodesListView.CellContentClick += actions.NodeFormActions.CellContentClick;
            form.vcRequestNodeNeighborUpdateToolStripButton.Click += actions.NodeFormActions.OnRequestNodeNeighborUpdateClick;
            form.vcAddNodeNetworkWideToolStripButton.Click += actions.NodeFormActions.OnNetworkWideInclusionClick;
            form.vcAddNodeToolStripButton.Click += actions.NodeFormActions.OnAddNodeClick;
            form.vcRemoveNodeToolStripButton.Click += actions.NodeFormActions.OnRemoveNodeClick;
            form.vcNodeInfoToolStripButton.Click += actions.NodeFormActions.OnNodeInfoClick;
            form.vcSetOnToolStripButton.Click += actions.NodeFormActions.OnSetOnClick;
            form.vcSetOffToolStripButton.Click += actions.NodeFormActions.OnSetOffClick;
            form.vcIsFailedNodeToolStripButton.Click += actions.NodeFormActions.OnIsFailedNodeClick;
            form.vcReplaceFailedNodeToolStripButton.Click += actions.NodeFormActions.OnReplaceFailedNodeClick;
            form.vcRemoveFailedNodeToolStripButton.Click += actions.NodeFormActions.OnRemoveFailedNodeClick;
            form.vcSetAllOnToolStripButton.Click += actions.NodeFormActions.OnSetAllOnClick;
            form.vcSetAllOffToolStripButton.Click += actions.NodeFormActions.OnSetAllOffClick;
            form.vcSetWakeUpIntervalToolStripButton.Click += actions.NodeFormActions.OnSetWakeUpIntervalClick;
            form.vcNopToolStripButton.Click += actions.NodeFormActions.OnNopToolStripButtonClick;
            form.vcBasicToggleToolStripButton.Click += actions.NodeFormActions.OnBasicToggleToolStripButtonClick;
            form.vcSetSucToolStripMenuItem.Click += actions.NodeFormActions.OnSetSucToolStripMenuItemClick;
            form.vcSetSisToolStripMenuItem.Click += actions.NodeFormActions.OnSetSisToolStripMenuItemClick;
            // This is the only subscription here that is not on the form itself. The document
            // model holds this delegate, so until Drop runs, NodeFormActions keeps receiving model
            // changes even after the form has closed.
            documentModel.DocumentModelStateChanged += new EventHandler<EventArgs>(actions.NodeFormActions.OnDocumentModelStateChanged);
        }

        /// <summary>
        /// Must be given the same actions and documentModel that were passed to Bind. Removing a
        /// handler that was never added has no effect and does not throw.
        /// </summary>
        public void Drop(IView view, ActionCollection actions, DocumentModel documentModel)
        {
            NodeForm form = (NodeForm)view;

            form.Load -= actions.NodeFormActions.OnFormLoad;
            form.FormClosing -= actions.NodeFormActions.OnFormClosing;

            form.vcNodesListView.CellContentClick -= actions.NodeFormActions.CellContentClick;
            form.vcRequestNodeNeighborUpdateToolStripButton.Click -= actions.NodeFormActions.OnRequestNodeNeighborUpdateClick;
            form.vcAddNodeNetworkWideToolStripButton.Click -= actions.NodeFormActions.OnNetworkWideInclusionClick;
            form.vcAddNodeToolStripButton.Click -= actions.NodeFormActions.OnAddNodeClick;
            form.vcRemoveNodeToolStripButton.Click -= actions.NodeFormActions.OnRemoveNodeClick;
            form.vcNodeInfoToolStripButton.Click -= actions.NodeFormActions.OnNodeInfoClick;
            form.vcSetOnToolStripButton.Click -= actions.NodeFormActions.OnSetOnClick;
            form.vcSetOffToolStripButton.Click -= actions.NodeFormActions.OnSetOffClick;
            form.vcIsFailedNodeToolStripButton.Click -= actions.NodeFormActions.OnIsFailedNodeClick;
            form.vcReplaceFailedNodeToolStripButton.Click -= actions.NodeFormActions.OnReplaceFailedNodeClick;
            form.vcRemoveFailedNodeToolStripButton.Click -= actions.NodeFormActions.OnRemoveFailedNodeClick;
            form.vcSetAllOnToolStripButton.Click -= actions.NodeFormActions.OnSetAllOnClick;
            form.vcSetAllOffToolStripButton.Click -= actions.NodeFormActions.OnSetAllOffClick;
            form.vcSetWakeUpIntervalToolStripButton.Click -= actions.NodeFormActions.OnSetWakeUpIntervalClick;
            form.vcNopToolStripButton.Click -= actions.NodeFormActions.OnNopToolStripButtonClick;
            form.vcBasicToggleToolStripButton.Click -= actions.NodeFormActions.OnBasicToggleToolStripButtonClick;
            form.vcSetSucToolStripMenuItem.Click -= actions.NodeFormActions.OnSetSucToolStripMenuItemClick;
            form.vcSetSisToolStripMenuItem.Click -= actions.NodeFormActions.OnSetSisToolStripMenuItemClick;
            // A new delegate instance is created here, but removal still works because delegates
            // compare equal when their target and method match.
            documentModel.DocumentModelStateChanged -= new EventHandler<EventArgs>(actions.NodeFormActions.OnDocumentModelStateChanged);
        }
    }
}
