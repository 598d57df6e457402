/*
 * A window that binds a device's scene button to the scene given in the constructor. On load, only
 * the InControl and InControlPPUBypass license types subscribe to the service proxy's button-press
 * event; other types show an upgrade notice and hide the progress bar. Each press then sends a
 * scene-to-button assignment and updates the text. Closing the window removes the subscription.
 */
using SELNERIO.Common;
using SELNERIO.InControl.Gui.HaProxy;
using System;
using System.Windows;
using System.Windows.Input;

namespace SELNERIO.InControl.Gui.Scenes
{
    public partial class SceneRemoteActivation : Window
    {
        private WebServiceProxy proxy;
        private License _lic;
        public Guid sceneId { get; set; }
        /// <summary>
        /// Reads the license key on first access and caches it in _lic; a null result is read again
        /// on the next access.
        /// </summary>
        public License lic
        {
            get
            {
                if (_lic == null)
                {
                    _lic = Common.License.readKey();
                }
                return _lic;
            }
        }
        public SceneRemoteActivation(Guid sceneId)
        {
            InitializeComponent();
            this.sceneId = sceneId;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            switch (lic.productType)
            {
                case LicenseType.InControl:
                case LicenseType.InControlPPUBypass:
                    proxy = WebServiceProxy.getHaServiceProxy();
                    proxy.onSceneActivationButtonPressed += proxy_onSceneActivationButtonPressed;
                    break;
                default:
                    txtInfo.Text = "This feature requires the Pro edition of InControl.";
                    pbLoadingTriggers.Visibility = System.Windows.Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// Every press while the window is open sends another assignment. The text and progress bar
        /// are changed through the dispatcher so that they update on the UI thread whichever thread
        /// raises the event.
        /// </summary>
        void proxy_onSceneActivationButtonPressed(System.Guid deviceId, byte sceneButtonId)
        {
            proxy.sendSceneDeviceButtonAssignment(sceneId, deviceId, sceneButtonId);
            this.txtInfo.Dispatcher.BeginInvoke(new Action(() =>
            {
                txtInfo.Text = "Your button has been assigned to activate this scene.";
                pbLoadingTriggers.Visibility = System.Windows.Visibility.Hidden;
            }));
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The proxy stays null for license types that never subscribed, so there is nothing to
            // detach.
            if (proxy != null)
            {
                proxy.onSceneActivationButtonPressed -= proxy_onSceneActivationButtonPressed;
            }
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // If the browser cannot be started, a message box shows the same address instead.
            try
            {
                System.Diagnostics.Process.Start("http://help.example/home/assign-activation-button");
            }
            catch
            {
                MessageBox.Show("There was a problem starting your web browser. Please visit http://help.example/home/assign-activation-button for remote information.");
            }
        }
    }
}
