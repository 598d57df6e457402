/*
 * Menu entry with a display name and a click event; raiseMenuClicked passes the owning window to
 * each subscriber and does nothing when none are attached.
 */
using System.Windows;

namespace SELNERIO.HA.DeviceController.Common.Gui
{
    public class PluginSubMenuItem
    {
        public delegate void MenuItemClickedEvent(Window windowOwner);
        public event MenuItemClickedEvent onMenuItemClicked = null;
        public void raiseMenuClicked(Window windowOwner)
        {
            if (this.onMenuItemClicked != null)
            {
                this.onMenuItemClicked(windowOwner);
            }
        }

        public string menuName { get; set; }
    }
}
