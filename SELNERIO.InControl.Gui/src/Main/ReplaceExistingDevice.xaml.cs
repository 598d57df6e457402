using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SELNERIO.InControl.Gui.HaProxy;
using SELNERIO.HA.DeviceController.Common.Device;

namespace SELNERIO.InControl.Gui.Main {
    /// <summary>
    /// Interaction logic for ReplaceExistingDevice.xaml
    /// </summary>
    public partial class ReplaceExistingDevice : Window {
        public List<HaProxyDevice> oldDevices;
        public Guid chosenDeviceId { get; set; }
        public HaDevice newDevice { get; set; }
        /// <summary>
        /// oldDevices and newDevice have to be assigned before showing the window, because Loaded
        /// reads both.
        /// </summary>
        public ReplaceExistingDevice() {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ReplaceExistingDevice_Loaded);
        }


        private void ReplaceExistingDevice_Loaded(object sender, RoutedEventArgs e) {
            // The device list is the DataContext; the template puts each device's id into its
            // button's Tag.
            this.DataContext = oldDevices;
            lblName.Content = newDevice.deviceName;
        }

        private void btnChooseDevice_click(object sender, RoutedEventArgs e) {
            Button btn = sender as Button;
            if (btn != null) {

                var result = MessageBox.Show("Use device " + btn.Content.ToString() + "?", "Match", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes) {
                    this.DialogResult = true;
                    // The Tag is the deviceId bound by the item template and is unboxed as a Guid.
                    this.chosenDeviceId = (Guid)btn.Tag;
                    Close();
                }

            }
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            // A false result tells the caller the replacement was cancelled.
            this.DialogResult = false;
            Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e) {
            // Power commands go to the new device only, not to the devices listed.
            WebServiceProxy.setDevicePower(newDevice.deviceId, true, null);
        }

        private void btnPowerOff_Click(object sender, RoutedEventArgs e) {
            WebServiceProxy.setDevicePower(newDevice.deviceId, false, null);
        }




    }
}
