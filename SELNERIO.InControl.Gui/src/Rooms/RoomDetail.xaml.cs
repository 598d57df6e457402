/*
 * Shows one room and its devices, bound through DataContext. While the control is visible, a
 * one-second thread-pool timer marshals onto the UI thread and asks the bound ProxyRoom to refresh
 * its occupancy countdown. Devices come from the HA service proxy by room id. A command removes a
 * device's room association both on the server and in the list bound to lstDevices. A button opens
 * AssociateDevices and appends the checked devices to that same list. Hovering the room name swaps
 * its label for an edit box.
 */
using SELNERIO.Common;
using SELNERIO.InControl.Gui.HaProxy;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELNERIO.InControl.Gui.Rooms
{
    /// <summary>
    /// Interaction logic for RoomDetail.xaml
    /// </summary>
    public partial class RoomDetail : UserControl
    {        
        public RoomDetail()
        {
            InitializeComponent();

            // Visibility drives the timer's lifetime: it is created on show and disposed on hide.
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(RoomDetail_IsVisibleChanged);
        }

        void RoomDetail_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ( (bool)e.NewValue )
            {
                // A new timer is made on each show; the first tick comes after 1000 ms, then one
                // every 1000 ms, on a thread-pool thread.
                this.updateTimer = new System.Threading.Timer(new System.Threading.TimerCallback(updateOccupancyCountdown), null, 1000, 1000);
            }
            else
            {
                // Change(-1, -1) stops further ticks before disposal, and nulling the field leaves
                // the next show to build a fresh timer.
                this.updateTimer.Change(-1,-1);
                this.updateTimer.Dispose();
                this.updateTimer = null;
            }
        }

        private System.Threading.Timer updateTimer;

        private void updateOccupancyCountdown(object state)
        {
            // The callback is not on the UI thread, so Invoke runs the refresh synchronously on
            // the dispatcher where DataContext and bound objects may be touched.
            Dispatcher.Invoke((Action)delegate()
            {
                ProxyRoom r = DataContext as ProxyRoom;
                if (r != null)
                {
                    r.refreshOccupancyTimer();
                }
            });
        }


        /// <summary>
        /// Each get builds a new list: empty unless DataContext is a RoomDTO, otherwise fetched
        /// from the service by roomId with devices_ListChanged attached.
        /// </summary>
        public BindingList<HaProxyDevice> associatedDevices
        {
            get
            {
                BindingList<HaProxyDevice> lst = new BindingList<HaProxyDevice>();
                RoomDTO dto = DataContext as RoomDTO;
                if ( dto != null )
                {
                    lst = WebServiceProxy.getHaServiceProxy().getRoomDevices(dto.roomId);
                    lst.ListChanged += devices_ListChanged;
                }
                return lst;
            }
        }

        void devices_ListChanged(object sender, ListChangedEventArgs e)
        {
            
        }

        #region UI Events

        private void lblRoomName_MouseEnter(object sender, MouseEventArgs e)
        {
            // The label's current text is copied into the box each time, so the edit starts from
            // the shown name; Hidden keeps the layout space.
            this.txtRoomName.Text = this.lblRoomName.Content.ToString();
            this.txtRoomName.Visibility = Visibility.Visible;
            this.lblRoomName.Visibility = Visibility.Hidden;
        }

        private void lblRoomName_MouseLeave(object sender, MouseEventArgs e)
        {
            // While the box has focus, leaving with the pointer keeps the edit open.
            if ( !this.txtRoomName.IsFocused )
            {
                undoRoomNameEdit();
            }
        }

        private void txtRoomName_LostFocus(object sender, RoutedEventArgs e)
        {
            undoRoomNameEdit();
        }
        /// <summary>
        /// Only visibility is switched back; the box's text is not copied to the label here.
        /// </summary>
        private void undoRoomNameEdit()
        {
            this.lblRoomName.Visibility = Visibility.Visible;
            this.txtRoomName.Visibility = Visibility.Hidden;
        }

        private void txtRoomName_KeyUp(object sender, KeyEventArgs e)
        {
            // Return ends the edit the same way losing focus does.
            if ( e.Key == Key.Return )
            {
                undoRoomNameEdit();
            }
        }

        #endregion

        #region Designer handling

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region DeleteDeviceFromRoom command

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            HaProxyDevice item = e.Parameter as HaProxyDevice;
            if (item != null)
            {
                // The association is removed on the server first, by device id; the local list is
                // then updated to match.
                WebServiceProxy.removeDeviceRoomAssociation(item.haDevice.deviceId);

                // If ItemsSource is not a BindingList, only the server side changes.
                BindingList<HaProxyDevice> roomDeviceCollection = this.lstDevices.ItemsSource as BindingList<HaProxyDevice>;
                if (roomDeviceCollection != null)
                {
                    // Devices are matched by reference, and the loop breaks right after Remove
                    // because continuing to enumerate a modified list would throw.
                    foreach (HaProxyDevice device in roomDeviceCollection)
                    {
                        if (device == item)
                        {
                            roomDeviceCollection.Remove(device);
                            break;
                        }
                    }
                }
            }
        }

        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ProxyRoom room = DataContext as ProxyRoom;
            if ( room != null )
            {
                // The dialog gets the room id, is owned by this control's window and opens centred
                // on it.
                AssociateDevices modal = new AssociateDevices(room.roomId);
                modal.Owner = Window.GetWindow(this);
                modal.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                bool? dialogResult = modal.ShowDialog();
                // Only an OK result applies; each checked entry is fetched as a full device by its
                // id and appended to the list bound to lstDevices.
                if ( dialogResult == true )
                {
                    BindingList<HaProxyDevice> roomDevices = this.lstDevices.ItemsSource as BindingList<HaProxyDevice>;
                    foreach( AssociationDevice newDevice in modal.availableDevices )
                    {
                        if( newDevice.isChecked )
                        {
                            roomDevices.Add( WebServiceProxy.getHaServiceProxy().getDevice( newDevice.deviceId ) );
                        }
                    }
                }
            }
        }
    }
}
