/*
 * Offers devices for association with one room, which is given when the window is constructed.
 * When the window loads it reads the proxy's device list, keeps the devices with no usable room
 * and sorts them by name. It wraps each as an unchecked AssociationDevice and binds that list as
 * the DataContext. The button handler then assigns every ticked device to the room.
 */
using SELNERIO.InControl.Gui.HaProxy;
using System;
using System.Linq;

#region

using System.Windows;

using System.ComponentModel;
using System.Windows.Interop;
using SELNERIO.ZWave.BusinessObjects;

#endregion

namespace SELNERIO.InControl.Gui.Rooms {
    /// <summary>
    ///     Interaction logic for AssociateDevices.xaml
    /// </summary>
    public partial class AssociateDevices : Window {
        public Guid roomId { get; set; }

        public BindingList<AssociationDevice> availableDevices = new BindingList<AssociationDevice>();

        public AssociateDevices(Guid roomId) {
            this.roomId = roomId;

            InitializeComponent();
        }

        /// <summary>
        /// Sends one setRoomAssociation call per checked entry, in the name order loaded, then sets
        /// DialogResult to true. Unchecked entries are not touched, so nothing is removed from the
        /// room here.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e) {
            foreach (var availableDevice in this.availableDevices) {
                if (availableDevice.isChecked) {
                    WebServiceProxy.setRoomAssociation(this.roomId, availableDevice.deviceId);
                }
            }

            this.DialogResult = true;
            this.Close();
        }

        private void Button_Loaded(object sender, RoutedEventArgs e) {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            foreach (var device in WebServiceProxy.getHaServiceProxy().devices.OrderBy(o => o.deviceName)) {

                // Offered only if the device has no room or roomExists reports its room as
                // missing; e.g. a device pointing at a deleted room appears, one in an existing
                // room does not.
                if (!device.roomId.HasValue || !WebServiceProxy.getHaServiceProxy().roomExists(device.roomId)) {
                    this.availableDevices.Add(new AssociationDevice() { deviceId = device.haDevice.deviceId, deviceName = device.deviceName, isChecked = false });
                }
            }

            DataContext = this.availableDevices;
        }
    }
    public class AssociationDevice : INotifyPropertyChanged {

        private bool _isChecked = false;

        public bool isChecked {
            get {
                return this._isChecked;
            }
            set {
                // Raising PropertyChanged on every set keeps a bound checkbox and this flag in
                // step, so Button_Click reads what the user ticked.
                this._isChecked = value;
                this.onPropertyChanged("isChecked");
            }
        }

        public Guid deviceId { get; set; }
        public string deviceName { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(string prop) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
    }
}
