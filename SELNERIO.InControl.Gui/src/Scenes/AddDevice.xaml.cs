/*
 * Dialog that lists devices from the web service proxy as unchecked rows and, on OK, saves each
 * checked row into the given scene through WebServiceProxy. The constructor stores the scene id,
 * the starting command order and a name-sorted copy of the scene's current devices. Window_Loaded
 * fills lstDevices, and btnOk_Click walks those rows, choosing a level-based save or a
 * power-toggle save by addAsDeviceToggle. DialogResult tells the caller whether OK or Cancel
 * closed the window.
 */
using SELNERIO.InControl.Gui.HaProxy;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SELNERIO.InControl.Gui.Scenes
{
    public partial class AddDevice : Window
    {
        List<HaProxy.SceneProxyDevice> existingDevices;
        public bool addAsDeviceToggle { get; set; }
        public SceneProxyDevice addedDevice { get; set; }

        private Guid sceneId;
        /// <summary>
        /// Order given to the next saved row, advanced by one for each row saved in btnOk_Click.
        /// </summary>
        private int commandOrder;

        public AddDevice(ObservableCollection<SceneProxyDevice> existingDevices, Guid sceneId, int commandOrder)
        {
            InitializeComponent();
            this.sceneId = sceneId;
            // ToList makes a separate sorted list, so later changes to the caller's collection are
            // not seen here.
            this.existingDevices = existingDevices.OrderBy(o => o.deviceName).ToList();
            this.commandOrder = commandOrder;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (lstDevices.ItemsSource != null)
            {
                foreach (SceneAddItem item in lstDevices.ItemsSource)
                {
                    if (item.isChecked)
                    {
                        if (!addAsDeviceToggle)
                        {
                            // Each saved row takes the current commandOrder and then bumps it, so
                            // rows get consecutive orders in list order; starting at 3 with two
                            // checked rows saves orders 3 and 4.
                            SELNERIO.InControl.Gui.HaProxy.WebServiceProxy.saveSceneDevice(sceneId, null, item.deviceId, commandOrder++, item.currentLevel, item.uri, item.metaData);
                        }
                        else
                        {
                            SELNERIO.InControl.Gui.HaProxy.WebServiceProxy.saveSceneDevicePowerToggle(sceneId, null, commandOrder++, item.deviceId);
                        }
                    }
                }
            }

            // DialogResult is true even when no row was checked or ItemsSource was never set.
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ObservableCollection<HaProxyDevice> allDevices = WebServiceProxy.getHaServiceProxy().devices;
            ObservableCollection<HaProxyDevice> devicesInScene = new ObservableCollection<HaProxyDevice>();

            // foreach existing device where it has a proxydevice (not toggle device etc)
            foreach (SceneProxyDevice existingDevice in existingDevices)
            {
                if (existingDevice.proxyDevice != null)
                {
                    devicesInScene.Add(existingDevice.proxyDevice);
                }
            }

            // Every proxy device becomes an unchecked row sorted by name, and its current level,
            // uri and metaData are copied as the values to save.
            List<SceneAddItem> orderedList = new ObservableCollection<SceneAddItem>(allDevices.OrderBy(s => s.deviceName)
                                                    .Select(s => new SceneAddItem() { isChecked = false, deviceName = s.deviceName, deviceId = s.haDevice.deviceId, currentLevel = (byte)s.haDevice.level, uri = s.uri, metaData = s.metaData })).ToList();

            lstDevices.ItemsSource = orderedList;
        }
    }
    /// <summary>
    /// isChecked picks the rows btnOk_Click saves; the other values are snapshots taken when the
    /// list is built and passed unchanged to the save call.
    /// </summary>
    class SceneAddItem
    {
        public Boolean isChecked { get; set; }
        public string deviceName { get; set; }
        public Guid deviceId { get; set; }
        public byte currentLevel { get; set; }
        public string uri { get; set; }
        public string metaData { get; set; }
    }
}
