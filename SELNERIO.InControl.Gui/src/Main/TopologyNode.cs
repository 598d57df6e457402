/*
 * A node on the topology map: a Canvas that holds its ellipse and label as children, plus the
 * lines that touch it. Topology fills outgoingLines and incomingLines while building the map and
 * toggles visibility of the outgoing set on selection. It changes the ellipse's look through
 * highlight and unhighlight.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Media;

namespace SELNERIO.InControl.Gui.Main
{
    public class TopologyNode : Canvas
    {
        /// <summary>
        /// Shared colours: regularColor is the fill that drawNode and unhighlight use, and
        /// highlightColor is the fill for the selected node.
        /// </summary>
        public static Color regularColor = Color.FromRgb(0, 204, 104);
        public static Color highlightColor = Color.FromRgb(255, 255, 000);
        public TopologyNode()
        {
            outgoingLines = new System.Collections.Generic.List<System.Windows.Shapes.Line>();
            incomingLines = new System.Collections.Generic.List<System.Windows.Shapes.Line>();
        }
        public System.Collections.Generic.List<System.Windows.Shapes.Line> outgoingLines { get; set; }
        public System.Collections.Generic.List<System.Windows.Shapes.Line> incomingLines { get; set; }
        /// <summary>
        /// Moves the start of each outgoing line and the end of each incoming line to this node's
        /// centre, taken from its Canvas position plus half its size. A node at (100, 50) that is
        /// 40 wide and high gives (120, 70).
        /// </summary>
        public void dragged()
        {
            foreach (System.Windows.Shapes.Line l in outgoingLines)
            {
                l.X1 = Canvas.GetLeft(this) + this.Width / 2;
                l.Y1 = Canvas.GetTop(this) + this.Height / 2;
            }
            foreach (System.Windows.Shapes.Line l in incomingLines)
            {
                l.X2 = Canvas.GetLeft(this) + this.Width / 2;
                l.Y2 = Canvas.GetTop(this) + this.Height / 2;
            }
        }
        /// <summary>
        /// Only outgoing lines are affected; a node's incoming lines belong to other nodes'
        /// outgoing sets.
        /// </summary>
        public void hideOriginatingLines()
        {
            foreach (System.Windows.Shapes.Line l in outgoingLines)
            {
                l.Visibility = Visibility.Collapsed;
            }
        }
        public void showOriginatingLines()
        {
            foreach (System.Windows.Shapes.Line l in outgoingLines)
            {
                l.Visibility = Visibility.Visible;
            }
        }
        public void highlight()
        {
            foreach (object child in this.Children)
            {
                // Only the Ellipse child changes, and the Label keeps its look. Each call creates
                // a new brush.
                if (child.GetType() == typeof(Ellipse))
                {
                    Ellipse ellipse = (Ellipse)child;
                    SolidColorBrush mySolidColorBrush = new SolidColorBrush();
                    mySolidColorBrush.Color = highlightColor;
                    ellipse.Fill = mySolidColorBrush;
                    ellipse.StrokeThickness = 3;
                    ellipse.Stroke = System.Windows.Media.Brushes.Black;
                }
            }
        }
        public void unhighlight()
        {
            foreach (object child in this.Children)
            {
                if (child.GetType() == typeof(Ellipse))
                {
                    Ellipse ellipse = (Ellipse)child;
                    SolidColorBrush mySolidColorBrush = new SolidColorBrush();
                    mySolidColorBrush.Color = regularColor;
                    ellipse.Fill = mySolidColorBrush;
                    // Resets the ellipse to the regular fill with a thickness of 1.
                    ellipse.StrokeThickness = 1;
                    ellipse.Stroke = System.Windows.Media.Brushes.Black;
                }
            }
        }
    }
}
