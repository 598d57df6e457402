/*
 * Manages the return-route window. Two list views bound to RoutesCollection choose a source and a
 * destination, and the buttons are enabled only when a controller exists and both are chosen.
 * Assign and Delete run through DoAction. If the source node is listening, has its command queue
 * overridden or has either of two Security bits set, the command is sent at once. Otherwise it is
 * wrapped in a QueueAction, holding the nodes captured at that moment, and added to that node's
 * command queue. Assigning always deletes the node's current return route first, and closing only
 * hides the form.
 */
using System;
using System.Windows.Forms;
using Pridevex.PCController.Controllers;
using Pridevex.PCController.Classes;
using Pridevex.ZWave.Devices;
using Pridevex.ZWave.ZWaveHAL;
using Pridevex.PCController.Properties;
using Pridevex.ZWave.Enums;
using Pridevex.ZWave;

namespace Pridevex.PCController.Actions
{
    /// <summary>
    /// SetupRouteFormActions represents actions for SetupRoute
    /// </summary>
    public class SetupRouteFormActions : BaseAction
    {
        /// <summary>
        /// These delegate types wrap calls stored in a QueueAction or posted with BeginInvoke.
        /// </summary>
        delegate void AssignReturnRouteDelegate(IController controller);
        delegate void RemoveReturnRouteDelegate(IController controller);
        delegate void OnDocumentModelStateChangedDelegate();
        #region Constructors and Destructor

        public SetupRouteFormActions(ControllerManager controller)
            : base(controller)
        {
        }
        #endregion
        #region Events
        /// <summary>
        /// Occur when SetupRouteForm is loading
        /// </summary>
        public void OnFormLoad(object sender, EventArgs e)
        {
            // Both lists show the same collection. Their choices appear as SelectedSourceRoute and
            // SelectedDestinationRoute.
            ControllerManager.SetupRouteForm.vcSourceListView.DataSource = ControllerManager.DocumentModel.RoutesCollection;
            ControllerManager.SetupRouteForm.vcDestinationListView.DataSource = ControllerManager.DocumentModel.RoutesCollection;
            // Sets the first enabled state of the controls as soon as the data is bound.
            OnDocumentModelStateChanged();
        }

        /// <summary>
        /// Occur when SetupRouteForm is closing
        /// </summary>
        public void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            ControllerManager.MainForm.SetupRouteToolStripMenuItem.Checked = false;
            ControllerManager.SetupRouteForm.Hide();
            // Cancelling the close keeps the form instance, so it can be shown again with its
            // bindings in place. The menu tick is cleared because the window is hidden.
            e.Cancel = true;
        }

        public void OnDocumentModelStateChanged(object sender, EventArgs e)
        {
            OnDocumentModelStateChanged();
        }

        private void OnDocumentModelStateChanged()
        {
            // Skips the update when the form has not been created or has been disposed.
            if (ControllerManager.SetupRouteForm != null && !ControllerManager.SetupRouteForm.IsDisposed)
            {
                // When called off the UI thread, it posts itself back to the form's thread and
                // returns. The else branch then runs on the UI thread.
                if (ControllerManager.SetupRouteForm.InvokeRequired)
                    ControllerManager.SetupRouteForm.BeginInvoke(new OnDocumentModelStateChangedDelegate(OnDocumentModelStateChanged));
                else
                {
                    // Assign and Delete are enabled under the same condition: a controller plus
                    // both selections.
                    ControllerManager.SetupRouteForm.vcAssignToolStripButton.Enabled = (ControllerManager.DocumentModel.Controller != null && ControllerManager.DocumentModel.RoutesCollection.SelectedSourceRoute != null && ControllerManager.DocumentModel.RoutesCollection.SelectedDestinationRoute != null);
                    ControllerManager.SetupRouteForm.vcDeleteToolStripButton.Enabled = (ControllerManager.DocumentModel.Controller != null && ControllerManager.DocumentModel.RoutesCollection.SelectedSourceRoute != null && ControllerManager.DocumentModel.RoutesCollection.SelectedDestinationRoute != null);
                    ControllerManager.SetupRouteForm.vcSourceListView.Enabled = (ControllerManager.DocumentModel.Controller != null);
                    ControllerManager.SetupRouteForm.vcDestinationListView.Enabled = (ControllerManager.DocumentModel.Controller != null);
                }
            }
        }

        public void OnAssignButtonClick(object sender, EventArgs e)
        {
            ProcessReturnRoute(true);
        }

        public void OnDeleteButtonClick(object sender, EventArgs e)
        {
            ProcessReturnRoute(false);
        }

        /// <summary>
        /// isAssign picks the assign path, which needs both selections, or the delete path, which
        /// needs only a source.
        /// </summary>
        private void ProcessReturnRoute(bool isAssign)
        {
            if (isAssign)
            {
                // If either selection is null, nothing is started.
                if (ControllerManager.DocumentModel.RoutesCollection.SelectedSourceRoute != null && ControllerManager.DocumentModel.RoutesCollection.SelectedDestinationRoute != null)
                    ControllerManager.DoAction(
                    new EventHandler(delegate
                    {
                        // The controller is read when DoAction runs the delegate, not when the
                        // button is clicked.
                        IController controller = ControllerManager.DocumentModel.Controller;
                        try
                        {
                            IDeviceInfo node = ControllerManager.DocumentModel.RoutesCollection.SelectedSourceRoute.Device;
                            // Nodes that match any of these four checks get the command at once.
                            // All other nodes have it queued under their Id.
                            if (node.IsListening || node.IsCommandQueueOverrided || (node.Security & 0x20) != 0 || (node.Security & 0x40) != 0)
                                AssignReturnRoute(controller);
                            else
                            {
                                IDeviceInfo destination = ControllerManager.DocumentModel.RoutesCollection.SelectedDestinationRoute.Device;
                                // node and destination are captured here, so the queued command
                                // later uses these nodes even if the selection has changed by
                                // then.
                                QueueAction action = new QueueAction(new AssignReturnRouteDelegate(delegate(IController c) { AssignReturnRoute(c, node, destination); }), new object[] { controller }, Resources.MsgAssignReturnRoute, false, 0, "Assign Return Route", 0);
                                ControllerManager.AddQueueCommand(ControllerManager.DocumentModel.RoutesCollection.SelectedSourceRoute.Device.Id, action);
                                ControllerManager.LogManager.LogMessage(String.Format("{0} added to command queue for Node {1}.", "Assign Return Route", ControllerManager.DocumentModel.RoutesCollection.SelectedSourceRoute.Device.Id));
                            }
                        }
                        catch (Exception exc)
                        {
                            throw exc;
                        }

                    })
                    , null
                    , Resources.MsgAssignReturnRoute, false, 0);
            }
            else
            {
                // Deleting needs only a source selection.
                if (ControllerManager.DocumentModel.RoutesCollection.SelectedSourceRoute != null)
                    ControllerManager.DoAction(
                    new EventHandler(delegate
                    {
                        IController controller = ControllerManager.DocumentModel.Controller;
                        try
                        {
                            IDeviceInfo node = ControllerManager.DocumentModel.RoutesCollection.SelectedSourceRoute.Device;
                            if (node.IsListening || node.IsCommandQueueOverrided || (node.Security & 0x20) != 0 || (node.Security & 0x40) != 0)
                                RemoveReturnRoute(controller);
                            else
                            {
                                // The captured node fixes which node the queued delete acts on.
                                QueueAction action = new QueueAction(new RemoveReturnRouteDelegate(delegate(IController c) { RemoveReturnRoute(c, node); }), new object[] { controller }, Resources.MsgAssignReturnRoute, false, 0, "Remove Return Route", 0);
                                ControllerManager.AddQueueCommand(ControllerManager.DocumentModel.RoutesCollection.SelectedSourceRoute.Device.Id, action);
                                ControllerManager.LogManager.LogMessage(String.Format("{0} added to command queue for Node {1}.", "Remove Return Route", ControllerManager.DocumentModel.RoutesCollection.SelectedSourceRoute.Device.Id));
                            }
                        }
                        catch (Exception exc)
                        {
                            throw exc;
                        }
                    })
                    , null
                    , Resources.MsgAssignReturnRoute, false, 0);
            }
        }

        /// <summary>
        /// Opens the controller if it is disconnected and deletes the return route of the node
        /// selected when this runs. Errors go to ExceptionManager instead of reaching the caller.
        /// </summary>
        private void RemoveReturnRoute(IController controller)
        {
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Disconnected)
                    controller.Open(controller.SerialPort);
                controller.DeleteReturnRoute(ControllerManager.DocumentModel.RoutesCollection.SelectedSourceRoute.Device.Id);
            }
            catch (Exception e)
            {
                ControllerManager.ExceptionManager.RegisterException(e);
            }
        }

        /// <summary>
        /// Same as the overload above, but it uses the source captured when the command was queued.
        /// </summary>
        private void RemoveReturnRoute(IController controller, IDeviceInfo source)
        {
            try
            {
                if (controller.ConnectionStatus == ConnectionStatuses.Disconnected)
                    controller.Open(controller.SerialPort);
                controller.DeleteReturnRoute(source.Id);
            }
            catch (Exception e)
            {
                ControllerManager.ExceptionManager.RegisterException(e);
            }
        }

        /// <summary>
        /// The old return route is deleted before the new one is assigned. The selection is read
        /// when this runs; a queued command uses the nodes captured when it was queued.
        /// </summary>
        private void AssignReturnRoute(IController controller)
        {
            controller.DeleteReturnRoute(ControllerManager.DocumentModel.RoutesCollection.SelectedSourceRoute.Device.Id);
            controller.AssignReturnRoute(ControllerManager.DocumentModel.RoutesCollection.SelectedSourceRoute.Device.Id, ControllerManager.DocumentModel.RoutesCollection.SelectedDestinationRoute.Device.Id);
        }

        /// <summary>
        /// Neither AssignReturnRoute overload opens the controller or catches errors, so a failure
        /// passes up to whatever called it.
        /// </summary>
        private void AssignReturnRoute(IController controller, IDeviceInfo source, IDeviceInfo destination)
        {
            controller.DeleteReturnRoute(source.Id);
            controller.AssignReturnRoute(source.Id, destination.Id);
        }
        #endregion

    }

}
