/*
 * Serves as the window for editing a scene's device list, or for creating a scene when opened with
 * no id. The public sceneId drives each handler: adding and removing devices need it set, OK
 * creates a scene through the web service proxy when it is null, and Cancel clears it. After the
 * window closes, sceneId holds the scene's id, or null after Cancel or a failed create.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using SELNERIO.InControl.Gui.HaProxy;
using System.ServiceModel;

namespace SELNERIO.InControl.Gui.Scenes
{
    /// <summary>
    /// Interaction logic for EditScene.xaml
    /// </summary>
    public partial class EditScene : Window
    {
        public Guid? sceneId { get; set; }

        public EditScene(Guid? sceneId)
        {
            this.sceneId = sceneId;
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Fills lstDevices from the service only when a scene id exists; any exception is caught
        /// and ignored, leaving the list as it was.
        /// </summary>
        private void loadDevices()
        {
            try
            {
                if (sceneId.HasValue)
                {
                    WebServiceProxy proxy = WebServiceProxy.getHaServiceProxy();
                    lstDevices.ItemsSource = proxy.getSceneDevices(sceneId.Value);
                }
            }
            catch (Exception)
            {

            }
        }

        private void btnAddDevice_Click(object sender, RoutedEventArgs e)
        {
            // Devices can only be attached to an existing scene, so nothing happens before one is
            // created.
            if (!sceneId.HasValue)
            {
                return;
            }
            // The new device is placed after those already listed: with three listed, deviceOrder
            // is 4.
            int deviceOrder = 1;
            if (lstDevices.ItemsSource != null)
            {
                deviceOrder = ((ObservableCollection<SceneProxyDevice>)lstDevices.ItemsSource).Count + 1;
            }
            // The current list is handed to the dialog as the excluded set, or an empty collection
            // when nothing has been loaded.
            ObservableCollection<SceneProxyDevice> excludedDevices = lstDevices.ItemsSource != null ? (ObservableCollection<SceneProxyDevice>)lstDevices.ItemsSource : new ObservableCollection<SceneProxyDevice>();
            AddDevice form = new AddDevice(excludedDevices, this.sceneId.Value, deviceOrder);
            form.Owner = this;
            bool? dialogResult = form.ShowDialog();
            // A null dialog result counts as false, so only a confirmed dialog reloads the list.
            if (dialogResult ?? false)
            {
                loadDevices();
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // An existing scene needs no create call, so OK only closes the window.
            if (sceneId.HasValue)
            {
                this.Close();
                return;
            }
            SceneProxy sceneProxy = WebServiceProxy.getHaServiceProxy().createScene(txtSceneName.Text);
            // When createScene returns null, sceneId stays null and the warning is shown before
            // closing.
            if (sceneProxy != null)
            {
                sceneId = sceneProxy.sceneId;
            }
            else
            {
                MessageBox.Show("InControl was unable to create a new scene. Please verify that your server is Online. If you continue to receive this message, please contact us on our forums or at support@scenehub.example.", "Unable to create scene.", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            sceneId = null;
            this.Close();
        }

        private void btnRemoveDevice_Click(object sender, RoutedEventArgs e)
        {
            SceneProxyDevice selectedDevice = lstDevices.SelectedItem as SceneProxyDevice;
            if (selectedDevice != null)
            {
                // Sends the selected device's scene-device and device ids with fixed -1 and
                // empty-string arguments, then reloads the list from the service.
                WebServiceProxy.saveSceneDevice(sceneId.Value, selectedDevice.sceneDeviceId, selectedDevice.proxyDevice.haDevice.deviceId, -1, -1, "", "");
                loadDevices();
            }
        }
    }
}
