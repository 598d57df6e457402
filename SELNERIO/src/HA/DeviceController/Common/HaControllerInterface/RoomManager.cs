using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common.Device;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    /// <summary>
    /// Keeps one ManagedRoom for each stored room, holding the devices placed in it, and relays
    /// the rooms' occupancy changes with their timer state.
    /// </summary>
    public class RoomManager
    {
        public event DeviceManager.RoomChangedOccupancyStatusEventHandler onRoomOccupancyChange;

        private DeviceManager deviceManager;
        private Dictionary<Guid, ManagedRoom> rooms = new Dictionary<Guid, ManagedRoom>();

        public RoomManager(DeviceManager deviceManager)
        {
            this.deviceManager = deviceManager;
        }

        /// <summary>
        /// Reloads the room settings and hands each device to the room it is placed in. A room
        /// already managed keeps its object, so its occupancy state and timer survive.
        /// </summary>
        public void refresh(List<HaDevice> devices)
        {
            try
            {
                lock (rooms)
                {
                    foreach (var dto in global::SELNERIO.ZWave.Data.Room.getRooms())
                    {
                        ManagedRoom room;
                        if (!rooms.TryGetValue(dto.roomId, out room))
                        {
                            room = new ManagedRoom() { roomId = dto.roomId };
                            room.onRoomOccupancyChanged += room_onRoomOccupancyChanged;
                            rooms.Add(dto.roomId, room);
                        }
                        room.roomName = dto.roomName;
                        room.enableOccupancyManager = dto.enableRmOccupancy;
                        room.enableAutoDim = dto.enableRmAutoDim;
                        room.enableRoBackOn = dto.enableRoBackOn;
                        if (dto.rmOccupancyTimeoutMins > 0)
                            room.occupancyTimeout = TimeSpan.FromMinutes(dto.rmOccupancyTimeoutMins);

                        foreach (var device in devices.Where(d => d.roomId == dto.roomId))
                            room.manageDevice(device);

                        if (!room.isOccupied && room.checkOccupancy())
                            room.isOccupied = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeLog("Error refreshing the room manager", ex);
            }
        }

        /// <summary>
        /// Null for a room that is not managed.
        /// </summary>
        public ManagedRoom getRoom(Guid roomId)
        {
            lock (rooms)
            {
                ManagedRoom room;
                return rooms.TryGetValue(roomId, out room) ? room : null;
            }
        }

        void room_onRoomOccupancyChanged(ManagedRoom room, bool isOccupied)
        {
            if (onRoomOccupancyChange != null)
                onRoomOccupancyChange(room.roomId, isOccupied, room.occupanyTimerStartTime, room.occupancyTimeout, room.occupancyStartTime);
        }
    }
}
