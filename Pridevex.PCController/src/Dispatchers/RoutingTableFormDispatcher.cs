/*
 * Hooks the routing table form's load and close events, its two menu items, the colour property
 * grid and the link-quality button to RoutingTableFormActions. Drop unhooks the same six handlers.
 * Because Bind only adds handlers and Drop only removes them, each Bind should be matched by
 * exactly one Drop on the same form.
 */
using Pridevex.PCController.Interfaces;
using Pridevex.PCController.Classes;
using Pridevex.PCController.Models;

namespace Pridevex.PCController.Dispatchers
{
    /// <summary>
    /// Dispatcher class binds and drops all actions on the ViewForm.
    /// </summary>
    public class RoutingTableFormDispatcher : IViewDispatcher
    {
        public void Bind(IView view, ActionCollection actions, DocumentModel documentModel)
        {
            RoutingTableForm form = (RoutingTableForm)view;

            form.Load += actions.RoutingTableFormActions.OnFormLoad;
            form.FormClosing += actions.RoutingTableFormActions.OnFormClosing;
            form.ReloadTopologyToolStripMenuItem.Click += actions.RoutingTableFormActions.OnReloadTopologyClick;
            form.DoRediscoveryToolStripMenuItem.Click += actions.RoutingTableFormActions.OnDoRediscoveryClick;
            // Any edit to a value in the node-type colour grid raises PropertyValueChanged, so the
            // handler runs once per changed property, not once per dialog.
            form.PropertyGridNodeTypeColors.PropertyValueChanged += actions.RoutingTableFormActions.OnNodeTypeColorsPropertyValueChanged;
            form.CheckLinkQualityButton.Click += actions.RoutingTableFormActions.OnCheckLinkQuality;
        }

        /// <summary>
        /// Removal matches on method and target, so actions must be the same ActionCollection that
        /// was given to Bind.
        /// </summary>
        public void Drop(IView view, ActionCollection actions, DocumentModel documentModel)
        {
            RoutingTableForm form = (RoutingTableForm)view;

            form.Load -= actions.RoutingTableFormActions.OnFormLoad;
            form.FormClosing -= actions.RoutingTableFormActions.OnFormClosing;
            form.ReloadTopologyToolStripMenuItem.Click -= actions.RoutingTableFormActions.OnReloadTopologyClick;
            form.DoRediscoveryToolStripMenuItem.Click -= actions.RoutingTableFormActions.OnDoRediscoveryClick;
            form.PropertyGridNodeTypeColors.PropertyValueChanged -= actions.RoutingTableFormActions.OnNodeTypeColorsPropertyValueChanged;
            form.CheckLinkQualityButton.Click -= actions.RoutingTableFormActions.OnCheckLinkQuality;
        }

    }
}
