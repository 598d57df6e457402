/*
 * Draws the network topology as a ring of nodes joined by lines coloured by reachability, using
 * data from the service proxy. Loaded subscribes to the proxy's topology and heal events and
 * requests the topology. Each reply updates the stored list and runs updateMap on the UI thread,
 * which creates node shapes once and then adds or recolours one line per ordered node pair.
 * Clicking a node shows only its outgoing lines, and clicking empty space shows them all again.
 * Right-clicking stores the node so the heal menu item can ask the proxy to heal it, after which
 * the topology is fetched again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.InControl.Gui.HaProxy;

namespace SELNERIO.InControl.Gui.Main
{
    /// <summary>
    /// Interaction logic for Topology.xaml
    /// </summary>
    public partial class Topology : Window
    {
        /// <summary>
        /// Set by the first topology reply; later replies only refresh routing data in its items.
        /// </summary>
        List<TopologyMapItem> topology { get; set; }
        private ContextMenu menu;
        private TopologyNode rightClickNode;
        public Topology()
        {
            InitializeComponent();
            Loaded += Topology_Loaded;
            Unloaded += Topology_Unloaded;
        }

        private void Topology_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes the handlers added in Topology_Loaded, so the proxy no longer calls into
            // this window after it unloads.
            WebServiceProxy.getHaServiceProxy().onTopologyReceived -= Topology_onTopologyReceived;
            WebServiceProxy.getHaServiceProxy().onNodeHealed -= Topology_onNodeHealed;
        }

        void Topology_Loaded(object sender, RoutedEventArgs e)
        {
            WebServiceProxy.getHaServiceProxy().onTopologyReceived += new WebServiceProxy.TopologyReceivedEventHandler(Topology_onTopologyReceived);
            WebServiceProxy.getHaServiceProxy().onNodeHealed += new WebServiceProxy.NodeHealedEventHandler(Topology_onNodeHealed);
            // The reply arrives through Topology_onTopologyReceived, not as a return value.
            WebServiceProxy.getHaServiceProxy().getTopology();

            rootArea.MouseLeftButtonDown += new MouseButtonEventHandler(rootArea_MouseLeftButtonDown);
        }

        void Topology_onNodeHealed(byte nodeId, bool success)
        {
            // Requests the topology again so the line colours reflect the routes after healing.
            WebServiceProxy.getHaServiceProxy().getTopology();
            // BeginInvoke shows the result on the window's dispatcher without blocking the caller.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageBox.Show(success ? "Heal Success" : "Heal Failed", "Heal Node", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }));
        }

        void rootArea_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only clicks whose source FindCanvasChild does not resolve reset the view; topology
            // stays null until the first reply.
            if (topology != null && rootArea.FindCanvasChild(e.Source as DependencyObject) == null)
            {
                e.Handled = false;

                // Undoes any selection made in canvas_MouseDown: every node is unhighlighted and
                // its outgoing lines are shown.
                foreach (TopologyMapItem item in topology)
                {
                    TopologyNode node = item.frameworkObject as TopologyNode;
                    if (node != null)
                    {
                        node.unhighlight();
                        node.showOriginatingLines();
                    }
                }
            }
        }
        private string makeLineName(TopologyNode node1, TopologyNode node2)
        {
            // Line tags take the form "sourceId_targetId", built from the TopologyMapItem stored
            // in each node's Tag, so updateMap can find a line again on later calls. For example,
            // nodes 3 and 7 give "3_7".
            return (((TopologyMapItem)(node1.Tag)).nodeId + "_" + ((TopologyMapItem)(node2.Tag)).nodeId);
        }
        private void updateMap()
        {
            // Guards the division below against a zero count.
            if (topology.Count == 0)
                return;
            double top = 0;
            double left = 0;
            double center_x = this.Width / 2;
            double center_y = this.Height / 2;
            // This is integer division, so angles are whole degrees. Seven nodes give 51, which
            // places them at 360, 309, 258, 207, 156, 105 and 54 degrees and leaves a 54-degree
            // gap before the first.
            int angle = (360 / (topology.Count));
            double distanceFromCenter = this.Width / 5;
            double deviceRadius = 40;
            int currentAngle = 360;
            foreach (TopologyMapItem item in topology)
            {
                // Cos and sin give the node's top-left corner on a ring of radius Width/5. At 360
                // degrees in an 800x600 window, the radius is 160 and the corner is (560, 300).
                left = center_x + distanceFromCenter * Math.Cos(currentAngle * Math.PI / 180.0);
                top = center_y + distanceFromCenter * Math.Sin(currentAngle * Math.PI / 180.0);

                // Items that already have a shape keep it and its current position, so only new
                // items are drawn.
                if (item.frameworkObject == null)
                {
                    TopologyNode node = drawNode(left, top, deviceRadius, item.nodeName);
                    node.Tag = item;
                    item.frameworkObject = node;
                }
                currentAngle -= angle;
            }

            // Every ordered pair gets one line, including each node paired with itself, for which
            // canSeeNode returns false. So n nodes yield n*n lines.
            foreach (TopologyMapItem sourceItem in topology)
            {
                foreach (TopologyMapItem targetItem in topology)
                {
                    bool canSee = canSeeNode(sourceItem, targetItem);
                    TopologyNode source = ((TopologyNode)(sourceItem.frameworkObject));
                    TopologyNode destination = ((TopologyNode)(targetItem.frameworkObject));

                    bool lineFound = false;
                    // An existing line with the same tag only has its colour updated, so repeated
                    // replies do not stack duplicate lines.
                    if (source.outgoingLines.Count > 0)
                    {
                        foreach (Line curLine in source.outgoingLines)
                        {
                            if (curLine.Tag.ToString() == makeLineName(source, destination))
                            {
                                curLine.Stroke = canSee ? System.Windows.Media.Brushes.Green : System.Windows.Media.Brushes.Red;
                                lineFound = true;
                            }
                        }
                    }
                    if (!lineFound)
                    {
                        Line line = new Line();
                        line.Stroke = canSee ? System.Windows.Media.Brushes.Green : System.Windows.Media.Brushes.Red;
                        // Adding deviceRadius/2 puts the endpoint at the node's centre, because
                        // the node is deviceRadius wide and high.
                        line.X1 = Canvas.GetLeft(source) + deviceRadius / 2;
                        line.Y1 = Canvas.GetTop(source) + deviceRadius / 2;
                        line.Tag = makeLineName(source, destination);
                        // outgoingLines holds lines that start at this node and incomingLines
                        // holds lines that end there. dragged() moves X1/Y1 or X2/Y2 to match.
                        source.outgoingLines.Add(line);

                        line.X2 = Canvas.GetLeft(destination) + deviceRadius / 2;
                        line.Y2 = Canvas.GetTop(destination) + deviceRadius / 2;
                        destination.incomingLines.Add(line);
                        line.StrokeThickness = 1;
                        line.AllowDrop = false;
                        rootArea.Children.Add(line);
                    }
                }
            }
        }
        private TopologyNode drawNode(double x, double y, double deviceRadius, string name)
        {
            TopologyNode canvas = new TopologyNode();
            canvas.Width = deviceRadius;
            canvas.Height = deviceRadius;
            canvas.AllowDrop = true;
            // Z index 100 keeps nodes above the lines, which are added to rootArea later with the
            // default index.
            Panel.SetZIndex(canvas, 100);
            Canvas.SetLeft(canvas, x);
            Canvas.SetTop(canvas, y);
            canvas.Cursor = Cursors.Hand;
            
            canvas.PreviewMouseDown += new MouseButtonEventHandler(canvas_MouseDown);

            Ellipse outline = new Ellipse();
            SolidColorBrush mySolidColorBrush = new SolidColorBrush();
            mySolidColorBrush.Color = TopologyNode.regularColor;
            outline.Fill = mySolidColorBrush;
            outline.StrokeThickness = 2;
            outline.Stroke = System.Windows.Media.Brushes.Black;
            outline.Width = deviceRadius;
            outline.Height = deviceRadius;

            canvas.Children.Add(outline);

            Label label = new Label();
            label.Content = name;
            label.HorizontalAlignment = HorizontalAlignment.Stretch;
            label.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            canvas.Children.Add(label);
            
            rootArea.Children.Add(canvas);

            canvas.MouseRightButtonDown += new MouseButtonEventHandler(canvas_MouseRightButtonDown);
            return canvas;
        }
        void canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Leaves only the clicked node highlighted with its outgoing lines visible. Every
            // other node's outgoing lines are hidden, which also hides the clicked node's incoming
            // lines.
            if (sender is TopologyNode)
            {
                foreach (TopologyMapItem item in topology)
                {
                    if (item.frameworkObject != sender)
                    {
                        ((TopologyNode)item.frameworkObject).hideOriginatingLines();
                        ((TopologyNode)item.frameworkObject).unhighlight();
                    }
                    else
                    {
                        ((TopologyNode)item.frameworkObject).showOriginatingLines();
                        ((TopologyNode)item.frameworkObject).highlight();
                    }
                }
            }
        }
        private bool canSeeNode(TopologyMapItem source, TopologyMapItem target)
        {
            bool match = false;
            // A node never sees itself, and a target without routing info sees no node.
            if (source.nodeId == target.nodeId || target.deviceRoutingInfo == null)
                return false;

            // The target's routing info is a bitmask of node ids: bit i of the k-th byte (k
            // counted from 1) stands for node (k-1)*8 + i + 1. For example, bit 3 of the second
            // byte gives 8*2 - (8 - 4) = 12, so source 12 matches.
            byte[] byteSet = target.deviceRoutingInfo;
            int byteCount = 0;
            foreach (byte b in byteSet)
            {
                byteCount++;
                for (byte i = 0; i < 8; i++)
                {
                    if (((b >> i) & 1) == 1)
                    {
                        if (source.nodeId == (byteCount * 8) - (8 - (i + 1)))
                        {
                            match = true;
                        }
                    }
                }
            }
            return match;
        }
        void Topology_onTopologyReceived(List<TopologyMapItem> topology)
        {
            // Later replies copy only deviceRoutingInfo into items with a matching nodeId; node
            // ids not already in the list are not added.
            if(this.topology != null)
            {
                foreach(TopologyMapItem newT in topology)
                {
                    TopologyMapItem oldT = this.topology.Where(t => t.nodeId == newT.nodeId).FirstOrDefault();
                    if(oldT != null)
                        oldT.deviceRoutingInfo = newT.deviceRoutingInfo;
                }
            }
            else
                this.topology = topology;

            // Invoke runs updateMap on the window's dispatcher thread, which owns rootArea and the
            // shapes, and waits for it to finish.
            this.Dispatcher.Invoke(new Action(() =>
            {
                    updateMap();
            }));
        }
        private void canvas_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The same nodeMenu resource serves every node; PlacementTarget positions it at the
            // clicked node.
            ContextMenu cm = this.FindResource("nodeMenu") as ContextMenu;
            cm.PlacementTarget = sender as FrameworkElement;
            // Remembered for healNode_Click, which runs later from the menu.
            rightClickNode = sender as TopologyNode;
            cm.IsOpen = true;

        }
        private void healNode_Click(object sender, RoutedEventArgs e)
        {
            if (rightClickNode != null)
            {
                TopologyMapItem mapItem = rightClickNode.Tag as TopologyMapItem;
                if (mapItem != null)
                {
                    // Topology_onNodeHealed handles the reported outcome.
                    WebServiceProxy.getHaServiceProxy().healNode(mapItem.nodeId);
                }
            }
        }
    }
}
