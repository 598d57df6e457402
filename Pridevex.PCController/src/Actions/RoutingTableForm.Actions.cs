/*
 * Handles the topology-map window. On load it binds the map to the document's
 * TopologyMapItemCollection and puts node type colors in a property grid. Reloading reopens a
 * closed controller, refreshes the node list and rebuilds the collection from each included node's
 * routing info. Rediscovery, link checks and color changes run their controller work through
 * ControllerManager.DoAction with a progress message. Rediscovery and color changes then rebuild
 * the map the same way.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pridevex.PCController.Controllers;
using Pridevex.PCController.Classes;
using Pridevex.ZWave.Devices;
using Pridevex.PCController.Models;
using Pridevex.ZWave.Enums;
using Pridevex.PCController.Properties;

namespace Pridevex.PCController.Actions
{
    /// <summary>
    /// RoutingTableFormActions represents actions for RoutingTableForm
    /// </summary>
    public class RoutingTableFormActions : BaseAction
    {
        #region Constructors and Destructor

        public RoutingTableFormActions(ControllerManager controller)
            : base(controller)
        {
        }
        #endregion
        #region Events
        /// <summary>
        /// Occur when RoutingTableForm is loading
        /// </summary>
        public void OnFormLoad(object sender, EventArgs e)
        {
            // Ticks the main menu item to show that this window is open. OnFormClosing clears it
            // again.
            ControllerManager.MainForm.TopologyMapToolStripMenuItem.Checked = true;

            // The map draws whatever is in the shared collection, so ReloadTopology only needs to
            // change that collection.
            ControllerManager.RoutingTableForm.TopologyMap.DataSource = ControllerManager.DocumentModel.TopologyMapItemCollection;
            // A new NodeTypeColors object is created each time the form loads.
            // OnNodeTypeColorsPropertyValueChanged saves the edits made to it.
            ControllerManager.RoutingTableForm.PropertyGridNodeTypeColors.SelectedObject = new NodeTypeColors();
        }

        /// <summary>
        /// Occur when RoutingTableForm is closing
        /// </summary>
        public void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            ControllerManager.MainForm.TopologyMapToolStripMenuItem.Checked = false;
        }

        /// <summary>
        /// The delegate catches any exception from ReloadTopology, so nothing thrown while
        /// reloading leaves DoAction.
        /// </summary>
        public void OnReloadTopologyClick(object sender, EventArgs e)
        {
            ControllerManager.DoAction(
               new EventHandler(delegate
               {
                   try
                   {
                       ReloadTopology();
                   }
                   catch 
                   {
                   }
               })
               ,null
               , Resources.MsgReLoadingTopology, false, 0);
        }

        /// <summary>
        /// Does nothing when no controller is set. A closed controller is reopened on its own
        /// serial port before any nodes are read.
        /// </summary>
        private void ReloadTopology()
        {
            if (ControllerManager.DocumentModel.Controller != null)
            {
                if (ControllerManager.DocumentModel.Controller.ConnectionStatus == ConnectionStatuses.Closed)
                    ControllerManager.DocumentModel.Controller.Open(ControllerManager.DocumentModel.Controller.SerialPort);
                // Bind data to the RoutingTableForm.TopologyMap
                ControllerManager.DocumentModel.TopologyMapItemCollection.BeginUpdate();
                ControllerManager.DocumentModel.TopologyMapItemCollection.Clear();
                // GetNodes is called before IncludedNodes is read, so the loop walks the node list
                // just fetched.
                ControllerManager.DocumentModel.Controller.GetNodes();
                foreach (IDeviceInfo node in ControllerManager.DocumentModel.Controller.IncludedNodes)
                {
                    byte[] routingInfo = ControllerManager.DocumentModel.Controller.GetRoutingInfo(node.Id, 0, 0);
                    // Each item holds the node, the routing bytes returned for it and the XML data
                    // manager.
                    ControllerManager.DocumentModel.TopologyMapItemCollection.Add(new TopologyMapItem(node, routingInfo, ControllerManager.XmlDataManager));
                }
                ControllerManager.DocumentModel.TopologyMapItemCollection.EndUpdate();
            }
        }

        /// <summary>
        /// Asks the controller to update the current device's neighbors and reports Done or Failed
        /// in a message. It then reloads the map the same way the Reload button does.
        /// </summary>
        public void OnDoRediscoveryClick(object sender, EventArgs e)
        {
            ControllerManager.DoAction(
                new EventHandler(delegate
                {
                    if (ControllerManager.DocumentModel.Controller != null)
                    {
                        if (ControllerManager.DocumentModel.Controller.ConnectionStatus == ConnectionStatuses.Closed)
                            ControllerManager.DocumentModel.Controller.Open(ControllerManager.DocumentModel.Controller.SerialPort);
                        // Without a current device, only the connection check runs.
                        if (ControllerManager.DocumentModel.CurrentDevice != null)
                        {
                            RequestNeighborUpdateStatuses res = ControllerManager.DocumentModel.Controller.RequestNodeNeighborUpdate(ControllerManager.DocumentModel.CurrentDevice.Id);
                            switch (res)
                            {
                                // Started shows no message. Only Done, Failed and any other status
                                // produce one, and the other statuses reuse the failure text.
                                case RequestNeighborUpdateStatuses.Started:
                                    break;
                                case RequestNeighborUpdateStatuses.Done:
                                    ControllerManager.ShowMessage(Resources.MsgRequestNeighborUpdateDone, false);
                                    break;
                                case RequestNeighborUpdateStatuses.Failed:
                                    ControllerManager.ShowMessage(Resources.MsgRequestNeighborUpdateFailed, false);
                                    break;
                                default:
                                    ControllerManager.ShowMessage(Resources.MsgRequestNeighborUpdateFailed, false);
                                    break;
                            }
                        }
                    }
                })
                , null
                , Resources.MsgRediscoveryProgress, false, 0);
            OnReloadTopologyClick(sender, e);
        }

        /// <summary>
        /// Acts only when the form is open and the selected map cell has both a vertical and a
        /// horizontal node, each with a Tag. Otherwise the handler does nothing.
        /// </summary>
        public void OnCheckLinkQuality(object sender, EventArgs e)
        {
            if (ControllerManager.RoutingTableForm != null
                && !ControllerManager.RoutingTableForm.IsDisposed
                && ControllerManager.RoutingTableForm.TopologyMap.SelectedElement != null
                && ControllerManager.RoutingTableForm.TopologyMap.SelectedElement.VerticalNode != null
                && ControllerManager.RoutingTableForm.TopologyMap.SelectedElement.HorizontalNode != null
                && ControllerManager.RoutingTableForm.TopologyMap.SelectedElement.VerticalNode.Tag != null
                && ControllerManager.RoutingTableForm.TopologyMap.SelectedElement.HorizontalNode.Tag != null)
            {
                // The vertical node is taken as the first end of the link and the horizontal node
                // as the last.
                IDeviceInfo firstNode = ControllerManager.RoutingTableForm.TopologyMap.SelectedElement.VerticalNode.Tag.Device;
                IDeviceInfo lastNode = ControllerManager.RoutingTableForm.TopologyMap.SelectedElement.HorizontalNode.Tag.Device;
                // Both numeric boxes are read here on the UI thread and cast to byte before the
                // work is handed to DoAction.
                byte powerLevel = (byte)ControllerManager.RoutingTableForm.TxLevelNumericUpDown.Value;
                byte numberOfFrames = (byte)ControllerManager.RoutingTableForm.NumberOfFramesNumericUpDown.Value;
                ControllerManager.DoAction(
                    new EventHandler(delegate
                    {
                        if (ControllerManager.DocumentModel.Controller != null)
                        {
                            if (ControllerManager.DocumentModel.Controller.ConnectionStatus == ConnectionStatuses.Closed)
                                ControllerManager.DocumentModel.Controller.Open(ControllerManager.DocumentModel.Controller.SerialPort);
                            // The session timeout is saved, raised to 10 seconds when more than 40
                            // frames are requested, and then put back.
                            TimeSpan requestTimeout = ControllerManager.ZWaveManager.SessionLayer.RequestTimeout;
                            if (numberOfFrames > 40)
                                ControllerManager.ZWaveManager.SessionLayer.RequestTimeout = new TimeSpan(0, 0, 10);// 10 sec
                            List<byte[]> res = new List<byte[]>();
                            ControllerManager.ZWaveManager.SessionLayer.RequestTimeout = requestTimeout;
                        }
                    })
                    , null
                    , Resources.MsgCheckLinkQualityProgress, false, 0);

            }
        }

        /// <summary>
        /// Reacts only to edits of a NodeTypeColors object in a PropertyGrid. The colors are saved
        /// and the map is reloaded so it shows them.
        /// </summary>
        public void OnNodeTypeColorsPropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (sender is PropertyGrid)
            {
                PropertyGrid p = sender as PropertyGrid;
                if (p.SelectedObject != null && p.SelectedObject is NodeTypeColors)
                {
                    ((NodeTypeColors)p.SelectedObject).Save();
                    ControllerManager.DoAction(
                       new EventHandler(delegate
                       {
                           try
                           {
                               ReloadTopology();
                           }
                           catch 
                           {
                           }
                       })
                       , null
                       , Resources.MsgReLoadingTopology, false, 0);
                }
            }
        }
        #endregion
    }
}
