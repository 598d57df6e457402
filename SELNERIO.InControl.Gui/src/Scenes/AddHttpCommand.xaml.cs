/*
 * Dialog that collects an HTTP command for a scene (URL, verb, headers, body) and can send it once
 * as a test through a WebClientHelper. The scene id and command order come from the constructor.
 * The other fields are filled by bindings once Loaded sets the data context. The helper reports
 * results through events that this window shows as message boxes. It also asks for devices by
 * short id, which are looked up in the service proxy.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using SELNERIO.InControl.Gui.HaProxy;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.Device;

namespace SELNERIO.InControl.Gui.Scenes
{
    /// <summary>
    /// Interaction logic for AddHttpCommand.xaml
    /// </summary>
    public partial class AddHttpCommand : Window
    {
        /// <summary>
        /// Created in the constructor and shared by every test send, so its event handlers are
        /// attached only once.
        /// </summary>
        WebClientHelper wcHelper;

        public Guid sceneId { get; set; }
        public int commandOrder { get; set; }
        public string httpVerb { get; set; }
        public string httpData { get; set; }
        public string httpUrl { get; set; }
        public string httpHeaders { get; set; }

        public AddHttpCommand(Guid sceneId, int commandOrder)
        {
            this.InitializeComponent();
            try
            {
                this.sceneId = sceneId;
                this.commandOrder = commandOrder;

                // Properties have no initializers, so this default always applies to a new dialog:
                // two header lines separated by CRLF.
                if (string.IsNullOrEmpty(this.httpHeaders))
                {
                    this.httpHeaders = "Content-Type: text/plain\r\nCache-Control: max-age=0";
                }

                this.Loaded += new RoutedEventHandler(AddHttpCommand_Loaded);
                this.wcHelper = new WebClientHelper();
                this.wcHelper.onError += new WebClientHelper.WebClientMessageEventHandler(wcHelper_onError);
                this.wcHelper.onMessage += new WebClientHelper.WebClientMessageEventHandler(wcHelper_onMessage);
                this.wcHelper.onRequestDevice += new WebClientHelper.RequestHaDeviceEventHandler(wcHelper_onRequestDevice);
            }
            catch (Exception ex)
            {
                SELNERIO.Common.Logger.writeLog("Error durign AddHttpCommand startup", ex);
                MessageBox.Show("Error during AddHttpCommand startup " + ex.Message);
            }
        }

        /// <summary>
        /// Resolves a short id to the underlying HaDevice through the service proxy; the trigger
        /// metadata is not used and an unknown id yields null.
        /// </summary>
        private HaDevice wcHelper_onRequestDevice(int shortId, TriggerMetaData tmd)
        {
            var d = WebServiceProxy.getHaServiceProxy().getDevice(shortId);
            if (d != null) return d.haDevice;
            return null;
        }

        private void wcHelper_onMessage(string message)
        {
            MessageBox.Show(message, "Message", MessageBoxButton.OK);
        }

        private void wcHelper_onError(string message)
        {
            MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        void AddHttpCommand_Loaded(object sender, RoutedEventArgs e)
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


        private void cmdTest_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sends with the current bound values and passes null for the last argument.
                // Exceptions thrown here are shown as a message, while failures the helper reports
                // arrive through onError.
                this.wcHelper.sendHttpCommand(this.httpUrl, this.httpVerb, this.httpHeaders, this.httpData, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error during test: " + ex.Message);
            }
        }
    }
}
