using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SELNERIO.InControl.Gui.Main
{
    /// <summary>
    /// A canvas whose direct children can be dragged with the left mouse button. Topology uses it
    /// for its node map: a dragged TopologyNode moves the lines attached to it.
    /// </summary>
    public class DragCanvas : Canvas
    {
        private UIElement dragElement;
        private Point dragStart;
        private double startLeft;
        private double startTop;

        /// <summary>
        /// The direct child of this canvas that holds the given element (or is it), or null when
        /// the element is the canvas itself or lies outside it. Lines are not dragged.
        /// </summary>
        public UIElement FindCanvasChild(DependencyObject depObj)
        {
            while (depObj != null)
            {
                UIElement elem = depObj as UIElement;
                if (elem != null && this.Children.Contains(elem))
                {
                    return elem is System.Windows.Shapes.Line ? null : elem;
                }
                depObj = (depObj is Visual) ? VisualTreeHelper.GetParent(depObj) : LogicalTreeHelper.GetParent(depObj);
            }
            return null;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            dragElement = FindCanvasChild(e.Source as DependencyObject);
            if (dragElement != null)
            {
                dragStart = e.GetPosition(this);
                startLeft = getOffset(Canvas.GetLeft(dragElement));
                startTop = getOffset(Canvas.GetTop(dragElement));
                CaptureMouse();
            }
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (dragElement != null && e.LeftButton == MouseButtonState.Pressed)
            {
                Point p = e.GetPosition(this);
                Canvas.SetLeft(dragElement, startLeft + p.X - dragStart.X);
                Canvas.SetTop(dragElement, startTop + p.Y - dragStart.Y);
                TopologyNode node = dragElement as TopologyNode;
                if (node != null)
                {
                    node.dragged();
                }
            }
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            if (dragElement != null)
            {
                dragElement = null;
                ReleaseMouseCapture();
            }
        }

        private static double getOffset(double value)
        {
            return double.IsNaN(value) ? 0 : value;
        }
    }
}
