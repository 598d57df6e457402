using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SELNERIO.InControl.Gui
{
    public static class ItemsControlExtensions
    {
        /// <summary>
        /// The data item shown under a point of the control (in the control's coordinates): the
        /// item of the nearest container of type T above the element hit, or null when the point
        /// is on no item.
        /// </summary>
        public static object getObjectAtPoint<T>(this ItemsControl control, Point point) where T : DependencyObject
        {
            DependencyObject hit = control.InputHitTest(point) as DependencyObject;
            while (hit != null && hit != control && !(hit is T))
            {
                hit = VisualTreeHelper.GetParent(hit);
            }
            return hit is T ? control.ItemContainerGenerator.ItemFromContainer(hit) : null;
        }
    }
}
