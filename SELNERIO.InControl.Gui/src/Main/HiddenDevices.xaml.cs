/*
 * Lists the devices the service returns from getHiddenDevicesAsync and lets the user tick the ones
 * to make visible again. The fetch starts when the window loads and completes in
 * getHiddenDevicesComplete. That method wraps each device in a HiddenDeviceDisplay with isChecked
 * false and binds the collection to lstDevices. On OK each ticked entry is passed to
 * setDeviceVisibility with true, one call per device, before the window closes; Cancel closes
 * without any calls.
 */
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.InControl.Gui.HaProxy;
using static SELNERIO.InControl.Gui.HaProxy.WebServiceProxy;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SELNERIO.InControl.Gui.Main
{
    /// <summary>
    /// Interaction logic for HiddenDevices.xaml
    /// </summary>
    public partial class HiddenDevices : Window, IHiddenDevicesCallBack
    {
        /// <summary>
        /// Row model for the list; isChecked is the value read back in btnOk_Click to pick which
        /// devices to change.
        /// </summary>
        protected class HiddenDeviceDisplay : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            private void onPropertyChanged(string prop)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }

            public Guid deviceId { get; set; }
            public string deviceName { get; set; }
            public Boolean isChecked { get; set; }
        };

        /// <summary>
        /// Stays null until a non-null device list arrives; while null, btnOk_Click makes no calls
        /// and only closes.
        /// </summary>
        ObservableCollection<HiddenDeviceDisplay> deviceList = null;

        public HiddenDevices()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WebServiceProxy.getHaServiceProxy().getHiddenDevicesAsync(this);
        }

        public void getHiddenDevicesComplete(List<HaDevice> devices)
        {
            // A null result clears deviceList and leaves the list box as it was.
            if (devices != null)
            {
                // The collection is built and bound inside the dispatcher call because lstDevices
                // may only be touched on the UI thread.
                this.Dispatcher.Invoke(() =>
                {
                    deviceList = new ObservableCollection<HiddenDeviceDisplay>(
                        from d in devices
                        select new HiddenDeviceDisplay()
                        {
                            deviceId = d.deviceId,
                            deviceName = d.deviceName,
                            isChecked = false,
                        });
                    lstDevices.ItemsSource = deviceList;
                });
            }
            else
                deviceList = null;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (deviceList != null)
            {
                foreach (HiddenDeviceDisplay dd in deviceList)
                {
                    if (dd.isChecked)
                    {
                        // Each ticked device is sent in its own call, in list order.
                        WebServiceProxy.setDeviceVisibility(dd.deviceId, true);
                    }
                }
            }
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
