using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using SELNERIO.InControl.Gui.HaProxy;
using SELNERIO.HA.DeviceController.Common;

namespace SELNERIO.InControl.Gui.Main {
    /// <summary>
    /// Interaction logic for IrrigationControllerSchedule.xaml
    /// </summary>
    public partial class IrrigationControllerSchedule : Window, INotifyPropertyChanged {
        public Guid deviceId { get; set; }
        public List<IrrigationScheduleDTO> irrigationSchedule { get; set; }
        public IEnumerable<IrrigationZoneDTO> irrigationZones { get; set; }
        public IrrigationScheduleDTO selectedSchedule { get; set; }
        public IrrigationZoneDTO selectedZone { get; set; }
        WebServiceProxy proxy;

        // Declare the event
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Opens for one controller; Loaded requests its schedules, and the tab stays hidden until
        /// a schedule is picked.
        /// </summary>
        public IrrigationControllerSchedule(Guid deviceId) {
            selectedSchedule = new IrrigationScheduleDTO();
            InitializeComponent();
            this.deviceId = deviceId;
            this.Loaded += IrrigationControllerSchedule_Loaded;
            this.Unloaded += IrrigationControllerSchedule_Unloaded;
        }

        void IrrigationControllerSchedule_Unloaded(object sender, RoutedEventArgs e)
        {
            proxy.onIrrigationDataReceived -= proxy_onIrrigationDataReceived;
        }


        void IrrigationControllerSchedule_Loaded(object sender, RoutedEventArgs e) {
            spLoading.Visibility = Visibility.Visible;
            // Bindings in the XAML resolve against this window's own properties.
            this.DataContext = this;
            proxy = WebServiceProxy.getHaServiceProxy();
            // Subscribed before the request so the reply cannot arrive with no handler attached.
            proxy.onIrrigationDataReceived += proxy_onIrrigationDataReceived;
            proxy.getIrrigationDataAsync(deviceId);
        }

        void proxy_onIrrigationDataReceived(Guid deviceId, IrrigationData data)
        {
            if (deviceId != this.deviceId)
                return;
            // The proxy event may be raised off the UI thread, so controls are only touched
            // through the dispatcher.
            this.Dispatcher.Invoke(new Action(() => {
                // irrigationSchedule raises no change notification; clearing and re-setting
                // DataContext makes the bindings read it again.
                this.DataContext = null;
                irrigationSchedule = data.irrigationSchedule;
                this.DataContext = this;
                // Hidden again because the zone list belongs to the earlier selection until a
                // schedule is chosen.
                tabData.Visibility = System.Windows.Visibility.Hidden;

                spLoading.Visibility = System.Windows.Visibility.Collapsed;
            }));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void btnSave_click(object sender, RoutedEventArgs e) {
            // Each schedule goes out in its own call, and the window closes without waiting for
            // replies.
            foreach (var s in irrigationSchedule)
            {
                proxy.saveIrrigationDataAsync(deviceId, s);
            }


            Close();
        }

        private void cboSchedule_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            IrrigationScheduleDTO sched = cboSchedule.SelectedItem as IrrigationScheduleDTO;
            // Clearing DataContext empties the list and fires this with no item; that case keeps
            // the current selection.
            if (sched != null) {
                selectedSchedule = sched;
                irrigationZones = sched.irrigationZones;
                tabData.Visibility = System.Windows.Visibility.Visible;
                // These are plain auto-properties, so the change is raised by hand for the
                // bindings.
                onPropertyChanged("irrigationZones");
                onPropertyChanged("selectedSchedule");
            }
        }

        private void cboZone_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            IrrigationZoneDTO zone = cboZones.SelectedItem as IrrigationZoneDTO;
            if (zone != null) {
                selectedZone = zone;
                onPropertyChanged("selectedZone");
            }
        }

        private void onPropertyChanged(string prop) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e) {
            proxy.createIrrigationSchedule(deviceId, "New Schedule");
        }






    }
}
