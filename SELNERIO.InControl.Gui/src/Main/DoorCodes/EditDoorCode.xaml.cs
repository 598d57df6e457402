/*
 * A dialog that edits one user's door code on a device. It binds to its own properties, checks the
 * code's length and sends it through the web service proxy. It then closes or shows an error when
 * the proxy calls back.
 */
namespace SELNERIO.InControl.Gui.Main.DoorCodes
{
    using System;
    using System.Windows;
    using HaProxy;
    using HA.DeviceController.Common;

    public partial class EditDoorCode : Window, WebServiceProxy.ISetDoorCodeCallBack
    {
        public Guid deviceId { get; set; }

        public byte? userId { get; set; }

        public String currentCode { get; set; }

        public EditDoorCode(Guid deviceId, byte? userId, String currentCode)
        {
            InitializeComponent();
            this.deviceId = deviceId;
            this.userId = userId;
            this.currentCode = currentCode;
            // Setting DataContext to the window itself lets its bindings resolve against deviceId,
            // userId and currentCode.
            DataContext = this;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnSaveCode_Click(object sender, RoutedEventArgs e)
        {
            // A code such as "123" is rejected here, before any request starts.
            if (currentCode.Length < 4)
            {
                MessageBox.Show("Code must be at least 4 characters long.", "Invalid Code", MessageBoxButton.OK);
                return;
            }

            spLoading.Visibility = Visibility.Visible;
            // A request is sent only when a user id exists, which keeps the byte cast valid.
            if (userId != null)
            {
                WebServiceProxy.getHaServiceProxy().setDoorCodeAsync(deviceId, (byte) userId, currentCode, this);
            }
        }

        public void setDoorCodeComplete(CommandResult result)
        {
            // Dispatcher.Invoke runs the UI updates on the window's thread, whichever thread
            // delivers the callback.
            Dispatcher.Invoke(new Action(() =>
                {
                    spLoading.Visibility = Visibility.Collapsed;
                    // On failure the dialog stays open with the code intact, so the user can
                    // retry.
                    if (result.success)
                    {
                        Close();
                    }
                    else
                    {
                        MessageBox.Show(result.message, "Error saving code", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }));
        }
    }
}
