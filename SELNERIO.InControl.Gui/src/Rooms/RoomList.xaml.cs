/*
 * Lists the rooms from the HA service proxy's rooms collection, loading them on Loaded and again
 * on each refresh call. Picking a room raises RoomSelected with its id and object. selectRoom
 * selects by id, and selectedRoom reads back the current selection.
 */
using SELNERIO.Common;
using SELNERIO.InControl.Gui.HaProxy;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SELNERIO.InControl.Gui.Rooms
{
    /// <summary>
    /// Interaction logic for RoomList.xaml
    /// </summary>
    public partial class RoomList : UserControl
    {
        public delegate void RoomSelectedEventHandler(Guid roomId, ProxyRoom room);

        public event RoomSelectedEventHandler RoomSelected;

        public RoomList()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            refresh();
        }

        private void lstRooms_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ProxyRoom room = lstRooms.SelectedItem as ProxyRoom;
            // Nothing is raised when no one listens or the selection is cleared or not a
            // ProxyRoom.
            if ( this.RoomSelected != null && room != null)
            {
                this.RoomSelected(room.roomId, room);
            }
        }

        public void refresh()
        {
            // Clearing ItemsSource first makes the list rebind even if the same collection
            // instance comes back.
            this.lstRooms.ItemsSource = null;
            this.lstRooms.ItemsSource = WebServiceProxy.getHaServiceProxy().rooms;
        }

        public void selectRoom(Guid guid)
        {
            // Linear scan; the first room with a matching id is selected, which fires
            // SelectionChanged and so RoomSelected; an unknown id leaves the selection as it was.
            foreach (var item in this.lstRooms.Items)
            {
                ProxyRoom room = item as ProxyRoom;
                if (room != null)
                {
                    if (room.roomId == guid)
                    {
                        this.lstRooms.SelectedItem = room;
                        break;
                    }
                }
            }
        }


        public ProxyRoom selectedRoom
        {
            get
            {
                // Null is returned both when nothing is selected and when the selected item is not
                // a ProxyRoom.
                if (this.lstRooms.SelectedItem != null)
                {
                    return this.lstRooms.SelectedItem as ProxyRoom;
                }
                return null;
            }
        }
    }
}
