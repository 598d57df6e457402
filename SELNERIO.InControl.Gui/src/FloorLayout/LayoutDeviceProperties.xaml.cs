using System.Windows;
using System.Windows.Controls;

namespace SELNERIO.InControl.Gui.FloorLayout
{
    /// <summary>
    /// Settings of the device selected on the floor plan: its size on the plan, and removing it
    /// (raised as deviceRemoved; MainWindow hands it to FloorPlan.removeDevice).
    /// </summary>
    public partial class LayoutDeviceProperties : UserControl
    {
        public delegate void DeviceRemovedHandler(FloorPlan.FloorPlanDisplayDevice device);
        public event DeviceRemovedHandler deviceRemoved;

        private FloorPlan.FloorPlanDisplayDevice _device;

        public LayoutDeviceProperties()
        {
            InitializeComponent();
        }

        public FloorPlan.FloorPlanDisplayDevice device
        {
            get { return _device; }
            set
            {
                _device = value;
                spProperties.IsEnabled = value != null;
                lblDeviceName.Text = value == null ? "No device selected" : value.deviceName;
                slScale.Value = value != null && value.planDevice.scale > 0 ? value.planDevice.scale : 1.0;
            }
        }

        private void btnApplyScale_Click(object sender, RoutedEventArgs e)
        {
            if (device != null)
                device.setScale(slScale.Value);
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            FloorPlan.FloorPlanDisplayDevice removed = device;
            if (removed == null)
                return;
            device = null;
            if (deviceRemoved != null)
                deviceRemoved(removed);
        }
    }
}
