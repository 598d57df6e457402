/*
 * Supplies the plugin's top-level menu name and one submenu item. Clicking that item opens the
 * setup window as a modal dialog centred on the window the host passes in.
 */
using System.Collections.Generic;
using SELNERIO.HA.DeviceController.Common.Gui;
using System.Windows;

namespace EnhancedSecurity
{
    public class MenuItem : IPluginMenuItem
    {
        public string mainMenuName()
        {
            return "Multi-User Security";
        }

        public List<PluginSubMenuItem> subMenus()
        {
            List<PluginSubMenuItem> menuItems = new List<PluginSubMenuItem>();

            PluginSubMenuItem subMenu = new PluginSubMenuItem();
            subMenu.menuName = "_Setup Multi-User Security";
            subMenu.onMenuItemClicked += new PluginSubMenuItem.MenuItemClickedEvent(setupMenuItemClicked);
            menuItems.Add(subMenu);            

            return menuItems;
        }
        private void setupMenuItemClicked(Window windowOwner)
        {
            EnhancedSecuritySetup setupWindow = new EnhancedSecuritySetup();
            setupWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Owner is assigned before ShowDialog so CenterOwner has a window to centre on.
            // ShowDialog then blocks until the setup window closes.
            setupWindow.Owner = windowOwner;
            setupWindow.ShowDialog();
        }
    }
}
