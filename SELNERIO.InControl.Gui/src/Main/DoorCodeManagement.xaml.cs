/*
 * Shows the door codes stored on one lock device and lets the user add, edit, erase or re-read a
 * code. Each server request goes through the web service proxy asynchronously, with this window
 * passed as the callback target. Each completion switches to the UI thread with Dispatcher.Invoke.
 * The delete and refresh completions, and the closing of the edit dialog, all end by reloading the
 * full list, so the list box shows freshly fetched data rather than local edits. The spLoading
 * panel is shown before each request and hidden when a usable result arrives.
 */
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using static SELNERIO.InControl.Gui.HaProxy.WebServiceProxy;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace SELNERIO.InControl.Gui.Main
{
    /// <summary>
    /// Interaction logic for DoorCodeManagement.xaml
    /// </summary>
    public partial class DoorCodeManagement : Window, IGetDoorCodesCallBack, IDeleteDoorCodeCallBack, IRefreshDoorCodeComplete
    {
        public Guid deviceId { get; set; }
        public DoorCodeManagement(Guid deviceId)
        {
            // Must be assigned before loadDoorCodes below, which sends it to the service.
            this.deviceId = deviceId;
            InitializeComponent();

            loadDoorCodes();
        }

        private void loadDoorCodes()
        {
            // The fetch result arrives later in getDoorCodesComplete, which switches to the
            // dispatcher before touching any controls.
            spLoading.Visibility = Visibility.Visible;
            getHaServiceProxy().getDoorCodesAsync(deviceId, this);
        }

        public void getDoorCodesComplete(List<EntryCodeDto> doorCodes)
        {
            // Invoke is synchronous, so the calling thread waits here until the body, including
            // any message box, has finished on the UI thread.
            this.Dispatcher.Invoke(() =>
            {
                // A null list and an empty list are treated alike here; answering Yes starts a new
                // fetch through loadDoorCodes.
                if (doorCodes == null || doorCodes.Count == 0)
                {
                    var rslt = MessageBox.Show("Your device may not support door codes. Message: \r\n\r\n\"Device did not respond or device reports 0 max supported lock codes.\"\r\n\r\nWould you like to request this information again?"
                        , "No door codes found", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (rslt == MessageBoxResult.Yes)
                        loadDoorCodes();
                }

                // An empty list is still bound so old entries disappear; a null result leaves the
                // previous binding and the loading panel unchanged.
                if (doorCodes != null)
                {
                    lbUserCodes.DataContext = doorCodes;
                    spLoading.Visibility = Visibility.Hidden;
                }
            });
        }

        private void btnDeviceAssociations_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Null code number and user code, unlike editCode, which passes the selected entry's
            // values.
            var win = new DoorCodes.EditDoorCode(deviceId, null, null);
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.Owner = this;
            // ShowDialog is modal, so the reload below runs only after the editor closes.
            win.ShowDialog();

            loadDoorCodes();
        }

        private void editCode()
        {
            // Nothing happens when no row is selected or the selection is not an EntryCodeDto.
            var item = lbUserCodes.SelectedItem as EntryCodeDto;
            if (item != null)
            {
                var win = new DoorCodes.EditDoorCode(deviceId, item.codeNumber, item.userCode);
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.Owner = this;
                win.ShowDialog();
                
                loadDoorCodes();
            }
        }

        private void mnuEditCode_click(object sender, RoutedEventArgs e)
        {
            editCode();
        }

        private void mnuEraseCode_Click(object sender, RoutedEventArgs e)
        {
            var item = lbUserCodes.SelectedItem as EntryCodeDto;
            if (item != null && MessageBox.Show("Are you sure you wish to delete this code?", "Delete code?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                spLoading.Visibility = Visibility.Visible;
                // Uses the entry's own deviceId rather than the window's field; the result comes
                // back in deleteDoorCodeComplete.
                getHaServiceProxy().deleteDoorCodeAsync(item.deviceId, item.codeNumber, this);
            }
        }

        private void lbUserCodes_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            editCode();
        }

        public void deleteDoorCodeComplete(CommandResult result)
        {
            // The CommandResult is not inspected; the list is simply fetched again, so it reflects
            // what the device reports after the delete attempt.
            this.Dispatcher.Invoke(() =>
            {
                spLoading.Visibility = Visibility.Hidden;
                loadDoorCodes();
            });
        }

        private void mnuRefreshCode_Click(object sender, RoutedEventArgs e)
        {
            var item = lbUserCodes.SelectedItem as EntryCodeDto;
            if (item != null)
            {
                spLoading.Visibility = Visibility.Visible;
                getHaServiceProxy().refreshDoorCodeAsync(item.deviceId, item.codeNumber, this);
            }
        }

        public void refreshDoorCodeComplete(string newCode)
        {
            // newCode is not used; the whole list is re-read instead of updating one row.
            this.Dispatcher.Invoke(() =>
            {
                spLoading.Visibility = Visibility.Hidden;
                loadDoorCodes();
            });
        }
    }
}
