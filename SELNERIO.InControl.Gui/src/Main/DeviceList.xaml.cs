/*
 * Shows the shared service proxy's device collection through a CollectionViewSource whose filter
 * combines the room picked in cbRoom with the text in deviceFilter; room changes refresh the view
 * at once, while typing refreshes it only after a 250 ms pause. Selecting a device raises
 * DeviceSelected, and double-click and context-menu entries either open modal per-device dialogs
 * or send commands through the proxy returned by WebServiceProxy.getHaServiceProxy. cbView
 * switches between the list's initial view and a GridView whose column headers run the sortList
 * command, which flips sort direction on every click. Force-poll and auto-configure requests pass
 * this control as their callback. CommandStub is a minimal ICommand that forwards Execute to an
 * event.
 */
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.InControl.Gui.HaProxy;
using SELNERIO.ZWave.BusinessObjects;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace SELNERIO.InControl.Gui.Main
{
   /// <summary>
   /// Interaction logic for DeviceList.xaml
   /// </summary>
   public partial class DeviceList : UserControl, WebServiceProxy.IForcePollCallBack, WebServiceProxy.IAutoConfigureCallBack
   {
      /// <summary>
      /// Handlers receive the id from the wrapped haDevice together with the proxy wrapper itself.
      /// </summary>
      public delegate void DeviceSelectedEventHandler(Guid deviceId, HaProxyDevice proxyDevice);
      public event DeviceSelectedEventHandler DeviceSelected;
      /// <summary>
      /// Wraps the proxy's shared devices collection, so filtering and sorting change only this
      /// control's view, not the collection other code reads.
      /// </summary>
      private CollectionViewSource devicesView;
      /// <summary>
      /// Direction for the next sort; it starts false, so the first header click sorts descending,
      /// and each click then flips it.
      /// </summary>
      private Boolean sortAscending = false;
      /// <summary>
      /// Created on the first keystroke in deviceFilter and then reused, so continued typing
      /// restarts the same delay instead of queuing another refresh.
      /// </summary>
      private DeferredAction deferredFilter = null;
      /// <summary>
      /// firstView and firstItemsPanel are captured once, on the first cbView change, so leaving
      /// the grid view restores the list's original look.
      /// </summary>
      ViewBase firstView;
      ItemsPanelTemplate firstItemsPanel;

      public DeviceList()
      {
         InitializeComponent();

         var proxy = WebServiceProxy.getHaServiceProxy();
         this.devicesView = new CollectionViewSource();
         this.devicesView.Source = proxy.devices;
         // Items that are not HaProxyDevice are hidden. A selected room hides devices from other
         // rooms unless that room's id is Guid.Empty, which lets every device through. A device
         // then passes if the filter text is empty, if its lowercased name contains the lowercased
         // text, or if the text appears in providerDeviceId's string form; for example "kit"
         // matches "Kitchen Light".
         this.devicesView.View.Filter = (item) =>
         {
            var haDevice = item as HaProxyDevice;
            if (haDevice == null)
               return false;

            // Before Loaded sets index 0, cbRoom has no selection, so room is null and the room
            // test is skipped.
            var room = cbRoom.SelectedItem as ProxyRoom;
            if (room != null && haDevice.roomId != room.roomId)
            {
               if (room.roomId != Guid.Empty)
                  return false;
            }

            return (this.deviceFilter == null || String.IsNullOrEmpty(deviceFilter.Text) ||
                    (haDevice.deviceName.ToLower().Contains(deviceFilter.Text.ToLower())) ||
                    (haDevice.providerDeviceId.ToString().Contains(deviceFilter.Text.ToLower())));
         };
         // The list binds to the view rather than to proxy.devices; that is what makes the filter
         // and the SortDescriptions visible on screen.
         this.lbDevices.ItemsSource = this.devicesView.View;

         this.Loaded += new RoutedEventHandler(DeviceList_Loaded);
      }

      /// <summary>
      /// Binds the room list and selects its first entry, so the room filter has a defined starting
      /// value.
      /// </summary>
      private void DeviceList_Loaded(object sender, RoutedEventArgs e)
      {
         this.DataContext = this;
         this.cbRoom.ItemsSource = rooms;
         this.cbRoom.SelectedIndex = 0;
      }

      /// <summary>
      /// Read live from the shared proxy on every access; this control holds no copy of its own.
      /// </summary>
      private BindingList<ProxyRoom> rooms
      {
         get
         {
            return WebServiceProxy.getHaServiceProxy().rooms;
         }
      }

      /// <summary>
      /// Raises DeviceSelected only when there is a subscriber and the new selection is a device;
      /// clearing the selection raises nothing.
      /// </summary>
      private void lbDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         if (DeviceSelected != null)
         {
            var proxyDevice = this.lbDevices.SelectedItem as HaProxyDevice;
            if (proxyDevice != null)
            {
               DeviceSelected(proxyDevice.haDevice.deviceId, proxyDevice);
            }
         }
      }

      private void Button_Click(object sender, RoutedEventArgs e)
      {

      }

      private void Button_Click_1(object sender, RoutedEventArgs e)
      {

      }

      /// <summary>
      /// Runs when cbView changes. Index 1 installs a new GridView with sortable columns; any other
      /// index restores the view and panel saved on the first call. The null check covers the event
      /// firing before lbDevices exists.
      /// </summary>
      private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         if (this.lbDevices == null)
            return;

         var view = new GridView();

         if (this.firstView == null)
         {
            this.firstView = this.lbDevices.View;
            this.firstItemsPanel = this.lbDevices.ItemsPanel;
         }

         // Each header carries the sortList command, with its bound property name as the
         // parameter, so a click sorts by exactly that column's property.
         if (cbView.SelectedIndex == 1)
         {

            view.AllowsColumnReorder = true;

            var col = new GridViewColumn();
            col.DisplayMemberBinding = new Binding("deviceName");
            col.Width = 100;
            var header = new GridViewColumnHeader();
            header.Command = sortList;
            header.CommandParameter = "deviceName";
            header.Content = "Device Name";
            col.Header = header;

            view.Columns.Add(col);

            col = new GridViewColumn();
            col.DisplayMemberBinding = new Binding("level");
            header = new GridViewColumnHeader();
            header.Command = sortList;
            header.CommandParameter = "level";
            header.Content = "Level";
            col.Header = header;
            col.Width = 60;
            view.Columns.Add(col);

            col = new GridViewColumn();
            col.DisplayMemberBinding = new Binding("deviceType");
            header = new GridViewColumnHeader();
            header.Command = sortList;
            header.CommandParameter = "deviceType";
            header.Content = "Device Type";
            col.Header = header;
            col.Width = 100;
            view.Columns.Add(col);

            col = new GridViewColumn();
            col.DisplayMemberBinding = new Binding("poweredOn");
            header = new GridViewColumnHeader();
            header.Command = sortList;
            header.CommandParameter = "poweredOn";
            header.Content = "Powered On";
            col.Header = header;
            col.Width = 80;
            view.Columns.Add(col);

            col = new GridViewColumn();
            // The {0:g} format shows lastChange as a short date followed by a short time.
            col.DisplayMemberBinding = new Binding("lastChange") { StringFormat = "{0:g}" };
            header = new GridViewColumnHeader();
            header.Command = sortList;
            header.CommandParameter = "lastChange";
            header.Content = "Last State Change";
            col.Header = header;
            col.Width = 120;

            view.Columns.Add(col);


            col = new GridViewColumn();
            col.DisplayMemberBinding = new Binding("providerDeviceId") { StringFormat = "{0:g}" };
            header = new GridViewColumnHeader();
            header.Command = sortList;
            header.CommandParameter = "providerDeviceId";
            header.Content = "Provider Id";
            col.Header = header;
            col.Width = 120;

            view.Columns.Add(col);


            this.lbDevices.View = view;
            // Grid rows are laid out in a plain StackPanel; the else branch puts the original
            // ItemsPanel back.
            var stackPanelTemplate = new ItemsPanelTemplate();
            stackPanelTemplate.VisualTree = new FrameworkElementFactory(typeof(StackPanel));
            this.lbDevices.ItemsPanel = stackPanelTemplate;
            this.lbDevices.VerticalAlignment = VerticalAlignment.Stretch;
         }
         else
         {
            this.lbDevices.View = this.firstView;
            this.lbDevices.ItemsPanel = this.firstItemsPanel;
         }
      }

      private CommandStub _sortList;
      /// <summary>
      /// Creates one CommandStub on first access and attaches the sort handler once, so every
      /// header shares the same command and the same direction flag.
      /// </summary>
      public ICommand sortList
      {
         get
         {
            if (this._sortList == null)
            {
               this._sortList = new CommandStub();
               this._sortList.OnExecuting += new CommandStub.ExecutingEventHandler(_sortList_OnExecuting);
            }
            return _sortList;
         }
      }

      /// <summary>
      /// Replaces any earlier sort with a sort on the clicked property. Direction alternates on
      /// every call, whichever column is clicked: clicking Level and then Device Type sorts Level
      /// descending, then Device Type ascending.
      /// </summary>
      void _sortList_OnExecuting(object parameter)
      {
         var propertyName = (string)parameter;
         this.devicesView.SortDescriptions.Clear();
         if (this.sortAscending)
         {
            this.devicesView.SortDescriptions.Add(new SortDescription(propertyName, ListSortDirection.Ascending));
            this.sortAscending = false;
         }
         else
         {
            this.devicesView.SortDescriptions.Add(new SortDescription(propertyName, ListSortDirection.Descending));
            this.sortAscending = true;
         }
      }

      private void lbDevices_MouseDoubleClick(object sender, MouseButtonEventArgs e)
      {
         this.showProperties();
      }

      private void mnuProperties_click(object sender, RoutedEventArgs e)
      {
         this.showProperties();
      }

      /// <summary>
      /// Opens the properties dialog modally for the selected device, owned by and centred on the
      /// hosting window; with no selection it does nothing. Double-click and the Properties menu
      /// item both use it.
      /// </summary>
      private void showProperties()
      {
         var proxyDevice = this.lbDevices.SelectedItem as HaProxyDevice;
         if (proxyDevice != null)
         {
            var frm = new DeviceProperties(proxyDevice.haDevice.deviceId);
            frm.Owner = Window.GetWindow(this);
            frm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            frm.ShowInTaskbar = false;
            frm.ShowDialog();
         }
      }

      /// <summary>
      /// Sends an asynchronous poll for the selected device; the proxy reports back through
      /// forcePollComplete on this control.
      /// </summary>
      private void mnuForcePoll_click(object sender, RoutedEventArgs e)
      {
         var proxyDevice = this.lbDevices.SelectedItem as HaProxyDevice;
         if (proxyDevice != null)
         {
            var proxy = WebServiceProxy.getHaServiceProxy();
            proxy.forcePollAsync(proxyDevice.haDevice.deviceId, this);
         }
      }

      private void menuLevelReport_click(object sender, RoutedEventArgs e)
      {
         var proxyDevice = this.lbDevices.SelectedItem as HaProxyDevice;
         if (proxyDevice != null)
         {
            var frm = new DeviceReportLogs(proxyDevice.haDevice.deviceId);
            frm.Owner = Window.GetWindow(this);
            frm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            frm.ShowInTaskbar = false;
            frm.ShowDialog();
         }
      }

      /// <summary>
      /// Callback from the force-poll request; it looks the device up only when a new level came
      /// back.
      /// </summary>
      public void forcePollComplete(Guid deviceId, Byte? newLevel)
      {
         if (newLevel.HasValue)
         {
            var proxy = WebServiceProxy.getHaServiceProxy();
            var proxyDevice = proxy.getDevice(deviceId);
         }
      }

      private void mnuDeviceLogs_click(object sender, RoutedEventArgs e)
      {
         var proxyDevice = this.lbDevices.SelectedItem as HaProxyDevice;
         if (proxyDevice != null)
         {
            var frm = new DeviceLogs(proxyDevice.haDevice.deviceId);
            frm.Owner = Window.GetWindow(this);
            frm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            frm.ShowDialog();
         }
      }

      private void mnuSetDoorLockCode_click(object sender, RoutedEventArgs e)
      {
         var proxyDevice = this.lbDevices.SelectedItem as HaProxyDevice;
         if (proxyDevice != null)
         {
            var frm = new DoorCodeManagement(proxyDevice.haDevice.deviceId);
            frm.Owner = Window.GetWindow(this);
            frm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            frm.ShowDialog();
         }
      }

      /// <summary>
      /// Sends the wake-timer value 10 to the proxy for the selected device.
      /// </summary>
      private void mnuSetWakeupInterval_click(object sender, RoutedEventArgs e)
      {
         var proxyDevice = this.lbDevices.SelectedItem as HaProxyDevice;
         if (proxyDevice != null)
         {
            var proxy = WebServiceProxy.getHaServiceProxy();
            proxy.setWakeTimer(proxyDevice.deviceId, 10);
         }
      }

      private void mnuRename_click(object sender, RoutedEventArgs e)
      {

      }

      /// <summary>
      /// Asks the user to confirm first, because the device may need to be woken; only OK sends the
      /// asynchronous request, which is answered through autoConfigureComplete.
      /// </summary>
      private void mnuAutoConfigure_click(object sender, RoutedEventArgs e)
      {
         var proxyDevice = this.lbDevices.SelectedItem as HaProxyDevice;
         if (proxyDevice != null)
         {
            var result = MessageBox.Show("InControl is about to auto-configure your device. If your device is asleep, please wake it up or put it into program mode and quickly press OK to continue.", "Wake Device", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
            if (result == MessageBoxResult.OK)
            {
               var proxy = WebServiceProxy.getHaServiceProxy();
               proxy.autoConfigureAsync(proxyDevice.deviceId, this);
            }
         }
      }
      /// <summary>
      /// Dispatcher.Invoke runs the message box on this control's UI thread, whichever thread
      /// delivers the result; a failure shows the message after an error line.
      /// </summary>
      public void autoConfigureComplete(CommandResult result)
      {
         this.Dispatcher.Invoke(new Action(() =>{
            if (result.success)
               MessageBox.Show(result.message, "Auto Configuration Complete", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            else
               MessageBox.Show("AutoConfiguration failed with the following message:\r\n\r\n" + result.message, "Auto Configuration Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
         }));
      }

      /// <summary>
      /// Runs each time the menu opens, so it tracks the current selection. Entries whose Name
      /// starts with "dl_" appear only for a door lock; the force-recovery entry follows
      /// DBSettings.recoveryMode.
      /// </summary>
      private void lbDevices_ContextMenuOpening(object sender, ContextMenuEventArgs e)
      {
         var proxyDevice = this.lbDevices.SelectedItem as HaProxyDevice;
         if (proxyDevice == null || proxyDevice.deviceType != DeviceType.DOOR_LOCK)
         {
            foreach (var item in this.lbDevices.ContextMenu.Items)
            {
               // Menu items that are not Controls are skipped.
               var c = item as Control;
               if (c != null && c.Name.StartsWith("dl_"))
               {
                  c.Visibility = System.Windows.Visibility.Collapsed;
               }
            }
         }
         else if (proxyDevice != null)
         {
            foreach (var item in this.lbDevices.ContextMenu.Items)
            {
               var c = item as Control;
               if (c != null && c.Name.StartsWith("dl_"))
               {
                  c.Visibility = System.Windows.Visibility.Visible;
               }
            }
         }

         this.mnuForceRecovery.Visibility = DBSettings.recoveryMode ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
      }

      private void UserControl_Loaded(object sender, RoutedEventArgs e)
      {
         
      }

      private void DeviceList_onDeviceError(Guid deviceId, string message)
      {

      }

      /// <summary>
      /// Each keystroke restarts a 250 ms delay, so the view refreshes once after typing pauses
      /// rather than once per character.
      /// </summary>
      private void deviceFilter_TextChanged(object sender, TextChangedEventArgs e)
      {
         var filterDelay = new TimeSpan(0, 0, 0, 0, 250);
         if (this.deferredFilter == null)
         {
            this.deferredFilter = DeferredAction.Create(() =>
            {
               this.devicesView.View.Refresh();
            });
         }
         this.deferredFilter.Defer(filterDelay);
      }

      /// <summary>
      /// The filter reads cbRoom directly, so a refresh is all that a room change needs.
      /// </summary>
      private void cb_RoomSelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         this.devicesView.View.Refresh();
      }

      /// <summary>
      /// Shown only in recovery mode (see lbDevices_ContextMenuOpening); passes the selected device
      /// to proxy.setRecoveryMode.
      /// </summary>
      private void mnuForceRecovery_click(object sender, RoutedEventArgs e)
      {
         var proxyDevice = this.lbDevices.SelectedItem as HaProxyDevice;
         if (proxyDevice != null)
         {
            var proxy = WebServiceProxy.getHaServiceProxy();
            proxy.setRecoveryMode(proxyDevice.deviceId);
         }
      }

      /// <summary>
      /// Lets the user pick which existing device the selected one replaces. On OK it sends the
      /// match to the service, clears both recovery flags locally and hides the new device with
      /// setDeviceVisibility.
      /// </summary>
      private void mnuReplaceExisting_click(object sender, RoutedEventArgs e)
      {
         var proxyDevice = this.lbDevices.SelectedItem as HaProxyDevice;
         if (proxyDevice != null)
         {
            // A list of the proxy's devices, taken now and handed to the dialog as candidates; it
            // holds the same device objects.
            var oldDevices = WebServiceProxy.getHaServiceProxy().devices.ToList();
            var frm = new ReplaceExistingDevice();
            frm.oldDevices = oldDevices;
            frm.Owner = Window.GetWindow(this);
            frm.newDevice = proxyDevice.haDevice;
            frm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            frm.Title = String.Format("Find original device for {0}", proxyDevice.deviceName);
            frm.ShowDialog();
            if (frm.DialogResult == true)
            {
               var deviceId = frm.chosenDeviceId;
               WebServiceProxy.getHaServiceProxy().sendMatchRecoveryDevice(proxyDevice.deviceId, deviceId);
               // Finds the chosen device by id in that list and clears its old-recovery flag.
               oldDevices.Where(d => d.deviceId == frm.chosenDeviceId).FirstOrDefault().haDevice.isOldRecoveryDevice = false;
               proxyDevice.haDevice.isNewRecoveryDevice = false;
               WebServiceProxy.setDeviceVisibility(proxyDevice.deviceId, false);
            }
         }
      }


   }


   /// <summary>
   /// An ICommand that can always execute and forwards Execute to OnExecuting. CanExecuteChanged
   /// accepts handlers but neither stores nor raises them, since CanExecute never changes.
   /// </summary>
   public class CommandStub : ICommand
   {
      public delegate void ExecutingEventHandler(object parameter);

      public event ExecutingEventHandler OnExecuting;
      #region ICommand Members
      public Boolean CanExecute(object parameter)
      {
         return true;
      }

      public event EventHandler CanExecuteChanged
      {
         add { }
         remove { }
      }
      public void Execute(object parameter)
      {
         if (OnExecuting != null)
            OnExecuting(parameter);
      } 
      #endregion
   }

}
