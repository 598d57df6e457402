/*
 * Shows the activation options window; the code behind only loads the XAML layout and sets no data
 * context or handlers.
 */
using System.Windows.Controls;
using System.Windows;
using SELNERIO.InControl.Gui.HaProxy;
using System.Windows.Threading;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.Common;

namespace SELNERIO.InControl.Gui.Scenes
{
    /// <summary>
    /// Interaction logic for ActivationOptions.xaml
    /// </summary>
    public partial class ActivationOptions : Window
    {
        public ActivationOptions()
        {
            InitializeComponent();
        }
    }
}
