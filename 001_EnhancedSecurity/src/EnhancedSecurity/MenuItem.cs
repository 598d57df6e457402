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
            subMenu.onMenuItemClicked += new PluginSubMenuItem.MenuItemClickedEvent(addFoscamAddDeviceClicked);
            menuItems.Add(subMenu);            

            return menuItems;
        }
        private void addFoscamAddDeviceClicked(Window windowOwner)
        {
            EnhancedSecuritySetup addTab = new EnhancedSecuritySetup();
            addTab.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            addTab.Owner = windowOwner;
            addTab.ShowDialog();
        }
    }
}
