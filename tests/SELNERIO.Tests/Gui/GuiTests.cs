extern alias gui;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using SELNERIO.HA.DeviceController.Common.Gui;
using gui::SELNERIO.InControl.Gui.Rules;
using Xunit;

namespace SELNERIO.Tests.Gui
{
    /// <summary>
    /// The desktop client's rules that need no WPF: Mono has none, so no window or control is
    /// created here.
    /// </summary>
    public class GuiTests
    {
        [Fact]
        public void checkingARuleDeviceReachesTheRuleDataList()
        {
            // RuleData rewrites the rule's device list (NodeIdList) on every ItemChanged of this list.
            var devices = new BindingList<RuleDevice> { new RuleDevice { deviceId = Guid.NewGuid(), deviceName = "Lamp" } };
            int changes = 0;
            devices.ListChanged += (s, e) => { if (e.ListChangedType == ListChangedType.ItemChanged) changes++; };

            devices[0].isChecked = true;

            Assert.Equal(1, changes);
        }

        [Fact]
        public void multiUserSecurityIsAmongThePluginsBesideTheGui()
        {
            // MainWindow.processPlugins loads plugins/*.dll beside the GUI exe, 020's build output. Its
            // IPluginMenuItem is taken by name: Mono lacks the WPF base of the plugin's window.
            string plugins = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "SELNERIO.InControl.Gui", "bin", "Debug", "plugins");
            var menuItem = Assembly.LoadFrom(Path.Combine(plugins, "EnhancedSecurity.dll")).GetType("EnhancedSecurity.MenuItem");

            Assert.Equal("Multi-User Security", ((IPluginMenuItem)Activator.CreateInstance(menuItem)).mainMenuName());
        }
    }
}
