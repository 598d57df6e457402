using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using SELNERIO.Common;
using SELNERIO.InControl.Gui.HaProxy;

namespace SELNERIO.InControl.Gui.FloorLayout
{
    /// <summary>
    /// The Layout tab's tool pane: sets the plan's background picture (setFloorPlanBg), picks a
    /// device to put on the plan, and holds the selected device's settings. MainWindow hands its
    /// events to the FloorPlan.
    /// </summary>
    public partial class LayoutDetails : UserControl
    {
        public delegate void FloorPlanDeviceAddedEventHandler(Guid deviceId);

        public event EventHandler backgroundChanged;
        public event FloorPlanDeviceAddedEventHandler deviceAdded;
        public event LayoutDeviceProperties.DeviceRemovedHandler deviceRemoved;

        public LayoutDetails()
        {
            InitializeComponent();
            ldpSelected.deviceRemoved += (device) =>
            {
                if (deviceRemoved != null)
                    deviceRemoved(device);
            };
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cboDevices.ItemsSource == null)
                    cboDevices.ItemsSource = WebServiceProxy.getHaServiceProxy().devices;
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error listing devices for the floor plan", ex);
            }
        }

        public void setSelectedDevice(FloorPlan.FloorPlanDisplayDevice device)
        {
            ldpSelected.device = device;
        }

        private void btnAddDevice_Click(object sender, RoutedEventArgs e)
        {
            HaProxyDevice device = cboDevices.SelectedItem as HaProxyDevice;
            if (device != null && deviceAdded != null)
                deviceAdded(device.deviceId);
        }

        private void btnBackground_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Pictures (*.png;*.jpg;*.bmp)|*.png;*.jpg;*.jpeg;*.bmp";
            if (dialog.ShowDialog() != true)
                return;
            string b64 = Convert.ToBase64String(File.ReadAllBytes(dialog.FileName));
            Task.Factory.StartNew(() =>
            {
                try
                {
                    WebServiceProxy proxy = WebServiceProxy.getHaServiceProxy();
                    FloorPlanMetaData plan = proxy.getFloorPlanMetaData();
                    proxy.setFloorPlanBg(plan != null ? plan.floorPlanId : Guid.Empty, b64);
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (backgroundChanged != null)
                            backgroundChanged(this, EventArgs.Empty);
                    }));
                }
                catch (Exception ex)
                {
                    Logger.writeLog("Error setting the floor plan background", ex);
                }
            });
        }
    }
}
