/*
 * Dialog that collects a notification's title and sub text and the device it goes to for a scene
 * command. The device list combines every device from the service proxy with one placeholder entry
 * standing for the triggering device, grouped and sorted by name. The placeholder has an empty
 * Guid, which defaultSelectedDevice uses to round-trip it: a stored empty or null id selects the
 * placeholder, and any other id selects the matching service device. F1 and the help link open
 * documentation pages.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SELNERIO.InControl.Gui.HaProxy;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.HA.DeviceController.Common;

namespace SELNERIO.InControl.Gui.Scenes
{
    /// <summary>
    /// Interaction logic for AddNotificationCommand.xaml
    /// </summary>
    public partial class AddNotificationCommand : Window
    {
        public Guid sceneId { get; set; }
        public int commandOrder { get; set; }
        public string title { get; set; }
        public string subText { get; set; }
        /// <summary>
        /// Null and Guid.Empty both mean the triggering device.
        /// </summary>
        public Guid? defaultDeviceId;

        public HaProxyDevice selectedDevice
        {
            get
            {
                // The placeholder is recognised by its instance, wherever the sorted view shows
                // it.
                if (object.ReferenceEquals(this.cboDevices.SelectedItem, this.triggerDevice))
                {
                    return this.triggerDevice; //the trigger device placeholder
                }
                else if (this.cboDevices.SelectedItem is HaProxyDevice)
                {
                    return this.cboDevices.SelectedItem as HaProxyDevice;
                }
                else
                {
                    // Reached when nothing is selected or the item is not an HaProxyDevice.
                    return null;
                }
            }
        }

        public HaProxyDevice defaultSelectedDevice
        {
            get 
            {
                if (defaultDeviceId == null || defaultDeviceId == Guid.Empty)
                {
                    return this.triggerDevice;
                }
                // Yields null when no service device has that id.
                return WebServiceProxy.getHaServiceProxy().devices.Where(d => d.deviceId == defaultDeviceId).FirstOrDefault();
            }
            set
            {
                // Storing the placeholder writes Guid.Empty, which the getter maps back to the
                // placeholder rather than searching.
                this.defaultDeviceId = value.deviceId;
            }
        }

        public HaProxyDevice triggerDevice
        {
            get
            {
                // Created once and cached, so every read returns the same instance and the
                // reference check in selectedDevice matches it.
                if (_triggerDevice == null)
                {
                    var hdev = new HaDevice() { deviceId = Guid.Empty, deviceName = "~ Triggering Device ~" };
                    this._triggerDevice = new HaProxyDevice() { haDevice = hdev };
                }
                return _triggerDevice;
            }
        }

        private HaProxyDevice _triggerDevice = null;

        public ICollectionView devices
        {
            get
            {
                // A new copy on each read, so adding the placeholder never touches the service
                // proxy's own collection.
                ObservableCollection<HaProxyDevice> deviceList = new ObservableCollection<HaProxyDevice>(WebServiceProxy.getHaServiceProxy().devices);
                try
                {
                    deviceList.Add(this.triggerDevice);
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
                // Because the collection is new each time, its default view is new too, so the
                // group and sort checks below find none and add them.
                ICollectionView view = CollectionViewSource.GetDefaultView(deviceList);
                if (view.GroupDescriptions.Count == 0)
                {
                    view.GroupDescriptions.Add(new PropertyGroupDescription("deviceName"));
                }
                if (view.SortDescriptions.Count == 0)
                {
                    view.SortDescriptions.Add(new SortDescription("deviceName", ListSortDirection.Ascending));
                }
                return view;
            }
        }

        public AddNotificationCommand(Guid sceneId, int commandOrder)
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(AddNotificationCommand_Loaded);
            // F1 is handled on key release anywhere in the window and opens the scenes help page.
            this.KeyUp += new KeyEventHandler(Window_KeyUp);
            this.sceneId = sceneId;
            this.commandOrder = commandOrder;
        }

        void AddNotificationCommand_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = this;
        }
        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // If the browser cannot be started, the address is shown in a message instead.
                SELNERIO.InControl.Gui.Util.launchBrowser("http://docs.example/home/substitution-text");
            }
            catch
            {
                MessageBox.Show("Please visit http://docs.example/home/substitution-text in your browser!");
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                SELNERIO.InControl.Gui.Util.launchBrowser("http://docs.example/home/scenes");
            }
        }
    }
}
