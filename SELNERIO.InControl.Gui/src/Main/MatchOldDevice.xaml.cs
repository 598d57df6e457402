using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SELNERIO.InControl.Gui.HaProxy;
using SELNERIO.HA.DeviceController.Common.Device;

namespace SELNERIO.InControl.Gui.Main {
    /// <summary>
    /// Interaction logic for MatchOldDevice.xaml
    /// </summary>
    public partial class MatchOldDevice : Window {
        public List<HaProxyDevice> oldDevices;
        public Guid chosenDeviceId { get; set; }
        public HaDevice newDevice { get; set; }
        /// <summary>
        /// The caller must set oldDevices and newDevice before the window loads; Loaded reads both.
        /// </summary>
        public MatchOldDevice() {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(MatchOldDevice_Loaded);
        }


        private void MatchOldDevice_Loaded(object sender, RoutedEventArgs e) {
            // Each item's button carries that device's id in its Tag.
            this.DataContext = oldDevices;
            lblName.Content = newDevice.deviceName;
        }

        private void btnChooseDevice_click(object sender, RoutedEventArgs e) {
            Button btn = sender as Button;
            if (btn != null) {

                var result = MessageBox.Show("Use device " + btn.Content.ToString() + "?", "Match", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes) {
                    this.DialogResult = true;
                    // Tag holds the deviceId bound in the item template, so it unboxes to a Guid.
                    this.chosenDeviceId = (Guid)btn.Tag;
                    Close();
                }

            }
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            // A false result tells the caller that no device was chosen.
            this.DialogResult = false;
            Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e) {
            // The power buttons switch only the new device, never a listed one.
            WebServiceProxy.setDevicePower(newDevice.deviceId, true, null);
        }

        private void btnPowerOff_Click(object sender, RoutedEventArgs e) {
            WebServiceProxy.setDevicePower(newDevice.deviceId, false, null);
        }




    }
}
