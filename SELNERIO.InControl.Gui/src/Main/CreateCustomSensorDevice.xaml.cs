/*
 * Dialog that names a new custom sensor device. The constructor stores the parent device and
 * sensor name, and OK sends the parent's deviceId, that sensor name and the typed name to the
 * service proxy before closing.
 */
using System.Windows;
using System.Windows.Controls;
using SELNERIO.InControl.Gui.HaProxy;

namespace SELNERIO.InControl.Gui.Main
{
    /// <summary>
    /// Interaction logic for CreateCustomSensorDevice.xaml
    /// </summary>
    public partial class CreateCustomSensorDevice : Window
    {
        private HaProxyDevice device;
        private string sensorName;
        public CreateCustomSensorDevice(HaProxyDevice device, string sensorName)
        {
            this.device = device;
            this.sensorName = sensorName;

            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            SELNERIO.InControl.Gui.HaProxy.WebServiceProxy.getHaServiceProxy().createCustomSensorDevice(device.haDevice.deviceId, sensorName, txtName.Text);
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes without calling the service.
            this.Close();
        }
    }
}
