/*
 * Lets a plugin supply a top-level menu name and its submenu entries.
 */
using System.Collections.Generic;

namespace SELNERIO.HA.DeviceController.Common.Gui
{
    public interface IPluginMenuItem
    {
        string mainMenuName();
        List<PluginSubMenuItem> subMenus();
    }
}
