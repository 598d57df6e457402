using System;
using System.ComponentModel;
using SELNERIO.Common;

namespace SELNERIO.InControl.Gui.HaProxy
{
    /// <summary>
    /// Binding wrapper over a RoomDTO. Setting roomName raises PropertyChanged, which MainWindow
    /// turns into a saveRoom call; occupanyTimeLeft is raised by refreshOccupancyTimer only.
    /// </summary>
    public class ProxyRoom : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(string prop)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        public ProxyRoom(RoomDTO room)
        {
            this.room = room;
        }

        public RoomDTO room { get; private set; }

        public Guid roomId
        {
            get { return room.roomId; }
        }

        public string roomName
        {
            get { return room.roomName; }
            set
            {
                room.roomName = value;
                onPropertyChanged("roomName");
            }
        }

        /// <summary>
        /// RoomDetail binds the room's name as "name".
        /// </summary>
        public string name
        {
            get { return roomName; }
            set { roomName = value; }
        }

        public bool isOccupied
        {
            get { return room.isOccupied; }
        }

        /// <summary>
        /// Time until the occupancy timer runs out; zero when no timer runs.
        /// </summary>
        public TimeSpan occupanyTimeLeft
        {
            get
            {
                if (!room.occupanyTimerStartTime.HasValue)
                    return TimeSpan.Zero;
                TimeSpan left = room.occupanyTimerStartTime.Value + room.occupanyTimeout - DateTime.Now;
                return left > TimeSpan.Zero ? left : TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Takes the occupancy state the service pushed for this room.
        /// </summary>
        public void updateOccupancy(bool isOccupied, DateTime? occupanyTimerStartTime, TimeSpan occupanyTimeout, DateTime? occupancyStartTime)
        {
            room.isOccupied = isOccupied;
            room.occupanyTimerStartTime = occupanyTimerStartTime;
            room.occupanyTimeout = occupanyTimeout;
            room.occupancyStartTime = occupancyStartTime;
            refreshOccupancyTimer();
        }

        public void refreshOccupancyTimer()
        {
            onPropertyChanged("occupanyTimeLeft");
        }

        public override string ToString()
        {
            return roomName;
        }
    }
}
