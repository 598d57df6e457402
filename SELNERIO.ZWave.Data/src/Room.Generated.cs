/*
 * Maps rooms, device-to-room assignments, rule conditions and rule event log entries onto tracked
 * entity classes, and gives Room and RuleEventLog static methods that read and write them. Each
 * static method opens its own context from Context.getContext inside a using block, queries or
 * changes rows, calls SaveChanges where it writes, and turns results into SELNERIO.Common DTO
 * lists before the context is disposed. Room rows are joined to RoomDevice rows by roomId, while
 * RoomDevice rows are looked up by deviceId and, through fixRooms, matched to ZWaveDevices by
 * nodeId. Every scalar setter runs the same sequence of a changing hook, a change report, the
 * store, a changed report and a changed hook.
 */
namespace SELNERIO.ZWave.Data
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.Entity.Core.EntityClient;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="Room")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class Room : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new Room object.
        /// </summary>
        /// <param name="roomId">Initial value of the roomId property.</param>
        /// <param name="roomName">Initial value of the roomName property.</param>
        /// <param name="enableRmOccupancy">Initial value of the enableRmOccupancy property.</param>
        /// <param name="enableRmAutoDim">Initial value of the enableRmAutoDim property.</param>
        /// <param name="rmOccupancyTimeoutMins">Initial value of the rmOccupancyTimeoutMins property.</param>
        /// <param name="enableRoBackOn">Initial value of the enableRoBackOn property.</param>
        public static Room CreateRoom(global::System.Guid roomId, string roomName, bool enableRmOccupancy, bool enableRmAutoDim, int rmOccupancyTimeoutMins, bool enableRoBackOn)
        {
            // Values pass through the property setters, so a null roomName throws here just as it
            // would on a later assignment; rmAutoDimStartTime stays null, and the new object
            // belongs to no context until a caller adds it.
            return new Room() { roomId = roomId, roomName = roomName, enableRmOccupancy = enableRmOccupancy, enableRmAutoDim = enableRmAutoDim, rmOccupancyTimeoutMins = rmOccupancyTimeoutMins, enableRoBackOn = enableRoBackOn };
        }
        #endregion

        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid roomId
        {
            // roomId is the entity key, so it identifies the row that getRoom, saveRoom and
            // deleteRoom look up.
            get
            {
                return _roomId;
            }
            set
            {
                // The equality check makes assigning the current key a no-op with no change
                // reports, unlike the non-key setters below, which report a change even when the
                // value is the same.
                if (_roomId != value)
                {
                    // The steps run in a fixed order: the changing hook sees the new value,
                    // ReportPropertyChanging lets change tracking capture the old value before the
                    // field is overwritten, and the changed reports and hook run only after the
                    // store succeeds.
                    OnroomIdChanging(value);
                    ReportPropertyChanging("roomId");
                    _roomId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("roomId");
                    OnroomIdChanged();
                }
            }
        }
        /// <summary>
        /// Holds Guid.Empty until a value is assigned, which is why saveRoom sets a fresh Guid
        /// before adding a new room.
        /// </summary>
        private global::System.Guid _roomId;
        /// <summary>
        /// These partial hooks are optional extension points; if no implementing declaration
        /// exists, calls to them are removed along with the evaluation of their arguments.
        /// </summary>
        partial void OnroomIdChanging(global::System.Guid value);
        partial void OnroomIdChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string roomName
        {
            get
            {
                return _roomName;
            }
            set
            {
                OnroomNameChanging(value);
                ReportPropertyChanging("roomName");
                // Passing false marks the value as not nullable, so a null roomName throws before
                // the field changes, even though ReportPropertyChanging has already been raised.
                _roomName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("roomName");
                OnroomNameChanged();
            }
        }
        private string _roomName;
        partial void OnroomNameChanging(string value);
        partial void OnroomNameChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool enableRmOccupancy
        {
            get
            {
                return _enableRmOccupancy;
            }
            set
            {
                OnenableRmOccupancyChanging(value);
                ReportPropertyChanging("enableRmOccupancy");
                // For a bool, SetValidValue returns the value unchanged, so this is a plain store
                // wrapped in change reporting.
                _enableRmOccupancy = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("enableRmOccupancy");
                OnenableRmOccupancyChanged();
            }
        }
        private bool _enableRmOccupancy;
        partial void OnenableRmOccupancyChanging(bool value);
        partial void OnenableRmOccupancyChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool enableRmAutoDim
        {
            get
            {
                return _enableRmAutoDim;
            }
            set
            {
                OnenableRmAutoDimChanging(value);
                ReportPropertyChanging("enableRmAutoDim");
                _enableRmAutoDim = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("enableRmAutoDim");
                OnenableRmAutoDimChanged();
            }
        }
        private bool _enableRmAutoDim;
        partial void OnenableRmAutoDimChanging(bool value);
        partial void OnenableRmAutoDimChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> rmAutoDimStartTime
        {
            get
            {
                return _rmAutoDimStartTime;
            }
            set
            {
                OnrmAutoDimStartTimeChanging(value);
                ReportPropertyChanging("rmAutoDimStartTime");
                // Null is allowed here and is what CreateRoom and the name-only saveRoom leave in
                // place.
                _rmAutoDimStartTime = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("rmAutoDimStartTime");
                OnrmAutoDimStartTimeChanged();
            }
        }
        private Nullable<global::System.DateTime> _rmAutoDimStartTime;
        partial void OnrmAutoDimStartTimeChanging(Nullable<global::System.DateTime> value);
        partial void OnrmAutoDimStartTimeChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int rmOccupancyTimeoutMins
        {
            get
            {
                return _rmOccupancyTimeoutMins;
            }
            set
            {
                OnrmOccupancyTimeoutMinsChanging(value);
                ReportPropertyChanging("rmOccupancyTimeoutMins");
                // No range check is applied, so zero or a negative minute count is stored as
                // given.
                _rmOccupancyTimeoutMins = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("rmOccupancyTimeoutMins");
                OnrmOccupancyTimeoutMinsChanged();
            }
        }
        private int _rmOccupancyTimeoutMins;
        partial void OnrmOccupancyTimeoutMinsChanging(int value);
        partial void OnrmOccupancyTimeoutMinsChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool enableRoBackOn
        {
            get
            {
                return _enableRoBackOn;
            }
            set
            {
                OnenableRoBackOnChanging(value);
                ReportPropertyChanging("enableRoBackOn");
                _enableRoBackOn = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("enableRoBackOn");
                OnenableRoBackOnChanged();
            }
        }
        private bool _enableRoBackOn;
        partial void OnenableRoBackOnChanging(bool value);
        partial void OnenableRoBackOnChanged();

        #endregion

        #region Methods
        #region getRooms
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>        
        public static global::System.Collections.Generic.List<SELNERIO.Common.RoomDTO> getRooms()
        {
            // The context lives only for this call, so toList has to finish running the query
            // before the using block disposes it.
            using (var Entities = Context.getContext())
            {
                // The identity Select keeps the source an IQueryable, so the ordering and DTO
                // projection in toList are run by the query provider rather than in memory.
                var rooms = Entities.Rooms.Select(r => r);
                return toList(rooms);
            }
        }
        #endregion

        #region getRoom
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>        
        public static SELNERIO.Common.RoomDTO getRoom(global::System.Guid roomId)
        {
            using (var Entities = Context.getContext())
            {
                // Filtering on the key matches at most one row, and toList still returns a list
                // that is read below.
                var rooms = Entities.Rooms.Where(r => r.roomId == roomId);
                var roomList = toList(rooms);
                // Returns null when no room has that id rather than throwing, so callers must
                // check the result.
                return(roomList.Count==0) ? null : roomList[0];
            }
        }
        #endregion

        #region saveRoom with options
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>        
        public static global::System.Guid saveRoom(global::System.Nullable<global::System.Guid> roomId, bool enableRmOccupancy, bool enableRmAutoDim, int rmOccupancyTimeoutMins, global::System.Nullable<global::System.DateTime> rmAutoDimStartTime, bool enableRoBackOn)
        {
            // Upsert of the option fields: an existing room is updated in place, and otherwise a
            // new room is created; the id actually stored is returned.
            using (var Entities = Context.getContext())
            {
                // When roomId is null, the comparison matches no row, so a null argument always
                // leads to a new room.
                var room = Entities.Rooms.Where(r => r.roomId == roomId).FirstOrDefault();
                if( room == null )
                {
                    room = new Room();
                    // A fresh Guid is generated even when the caller passed an id that was not
                    // found; for example, saving with an unknown id G returns some new id H, not
                    // G, so callers must keep the returned value.
                    room.roomId = global::System.Guid.NewGuid();
                    // Fields assigned after AddObject are still written, because an added entity
                    // is inserted with the values it holds when SaveChanges runs.
                    Entities.Rooms.AddObject(room);
                }
                // All five option fields are overwritten on every call while roomName is left
                // untouched, so passing a null rmAutoDimStartTime clears any stored start time.
                room.enableRmOccupancy = enableRmOccupancy;
                room.enableRmAutoDim = enableRmAutoDim;
                room.rmOccupancyTimeoutMins = rmOccupancyTimeoutMins;
                room.rmAutoDimStartTime = rmAutoDimStartTime;
                room.enableRoBackOn = enableRoBackOn;
                Entities.SaveChanges();
                // Reads the key assigned above or found in the store, so the caller gets the same
                // id in both the insert and update cases.
                return room.roomId;
            }
        }
        #endregion

        #region saveRoom with just name
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>        
        public static global::System.Guid saveRoom(global::System.Nullable<global::System.Guid> roomId, string roomName)
        {
            // The same lookup-or-insert as the overload above, but only roomName is written; a
            // room created here keeps the defaults false, 0 and a null start time for its options.
            using (var Entities = Context.getContext())
            {
                var room = Entities.Rooms.Where(r => r.roomId == roomId).FirstOrDefault();
                if( room == null )
                {
                    room = new Room();
                    room.roomId = global::System.Guid.NewGuid();
                    Entities.Rooms.AddObject(room);
                }
                // A null roomName throws in the setter, so SaveChanges is never reached and
                // nothing from this call is stored.
                room.roomName = roomName;
                Entities.SaveChanges();
                return room.roomId;
            }
        }
        #endregion

        #region setDeviceRoom
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>        
        public static void setDeviceRoom(global::System.Guid roomId, global::System.Guid deviceId)
        {
            // Assigns a device to a room by keeping one RoomDevice row per deviceId: the first row
            // found for the device is moved, and otherwise a row is created.
            using (var Entities = Context.getContext())
            {
                var room = Entities.RoomDevices.Where(r => r.deviceId == deviceId).FirstOrDefault();
                if( room == null )
                {
                    // A newly created row gets its own key and the deviceId, but nodeId keeps its
                    // default of 0, which fixRooms later skips because it only handles nodeId
                    // greater than 0.
                    room = new RoomDevice() ;
                    room.roomDeviceId = global::System.Guid.NewGuid();
                    room.deviceId = deviceId;
                    Entities.RoomDevices.AddObject(room);
                }
                // Moving a device only rewrites roomId on its existing row, and the roomId is not
                // checked against the Rooms set.
                room.roomId = roomId;
                Entities.SaveChanges();
            }
        }
        #endregion

        #region removeDevice
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>        
        public static void removeDevice(global::System.Guid deviceId)
        {
            // Deletes only the first RoomDevice row for the device; if none exists, nothing is
            // saved and the call returns quietly.
            using (var Entities = Context.getContext())
            {
                var room = Entities.RoomDevices.Where(r => r.deviceId == deviceId).FirstOrDefault();
                if( room != null )
                {
                    Entities.DeleteObject(room);
                    Entities.SaveChanges();
                }
            }
        }
        #endregion

        #region getDeviceRoom
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>        
        public static SELNERIO.Common.RoomDeviceDTO getDeviceRoom(global::System.Guid deviceId)
        {
            using (var Entities = Context.getContext())
            {
                // Returns only roomId and nodeId from the first row for the device, or null when
                // the device has no room.
                var device = Entities.RoomDevices.Where(rd => rd.deviceId == deviceId).FirstOrDefault();
                if( device != null )
                {
                    return new SELNERIO.Common.RoomDeviceDTO()
                    {
                        roomId = device.roomId,
                        nodeId = device.nodeId
                    };
                }
                else
                    return null;
            }
        }
        #endregion

        #region fixRooms
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>        
        public static void fixRooms()
        {
            // Fills RoomDevice.deviceId from ZWaveDevices by matching nodeId, for rows that have a
            // node number but need the device id copied onto them.
            using (var Entities = Context.getContext())
            {
                // The inner join drops RoomDevice rows with no ZWaveDevice of the same nodeId, and
                // the filter drops nodeId 0 or below; for example, a row with nodeId 5 and a
                // ZWaveDevice with nodeId 5 and deviceId X is paired, and that row's deviceId
                // becomes X.
                var devices = Entities.RoomDevices.Join(Entities.ZWaveDevices, r => r.nodeId, z => z.nodeId, (r,z) => new {room=r, device=z}).Where(h => h.room.nodeId > 0 );
                // Enumerating the joined pairs brings the RoomDevice entities into this context,
                // so the assignments below are tracked and saved.
                foreach (var d in devices.Select(h => new {room=h.room, device=h.device}))
                {
                    // If several ZWaveDevices share a nodeId, each pair is applied in turn, and
                    // whichever pair comes last in the enumeration decides the value kept.
                    d.room.deviceId = d.device.deviceId;
                }
                // One SaveChanges writes every updated row at once, after the loop has finished.
                Entities.SaveChanges();
            }
        }
        #endregion

        #region deleteRoom
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>        
        public static void deleteRoom(global::System.Guid roomId)
        {
            using (var Entities = Context.getContext())
            {
                // Nothing is deleted when the room id is unknown, including any RoomDevice rows
                // that still carry that id.
                var room = Entities.Rooms.Where(r => r.roomId == roomId).FirstOrDefault();
                if( room != null )
                {
                    // The room's device assignments are marked for deletion before the room
                    // itself, and the single SaveChanges below submits both together.
                    foreach( var device in Entities.RoomDevices.Where(d => d.roomId==roomId))
                    {
                        Entities.DeleteObject(device);
                    }
                    Entities.DeleteObject(room);
                    Entities.SaveChanges();
                }
            }
        }
        #endregion
        #endregion

        #region toList
        /// <summary>
        /// Shared projection for getRooms and getRoom: it sorts by roomName ascending, builds
        /// RoomDTO inside the query so only these columns are read, and calls ToList right away
        /// because both callers dispose their context as soon as this returns.
        /// </summary>
        private static List<SELNERIO.Common.RoomDTO> toList( IQueryable<Room> data )
        {
            return data.OrderBy(r => r.roomName).Select(r => new SELNERIO.Common.RoomDTO()
                {
                    roomId = r.roomId,
                    roomName = r.roomName,
                    enableRmAutoDim = r.enableRmAutoDim,
                    enableRmOccupancy = r.enableRmOccupancy,
                    rmAutoDimStartTime = r.rmAutoDimStartTime,
                    rmOccupancyTimeoutMins = r.rmOccupancyTimeoutMins,
                    enableRoBackOn = r.enableRoBackOn
                }).ToList();            
        }
        #endregion
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="RoomDevice")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class RoomDevice : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new RoomDevice object.
        /// </summary>
        /// <param name="roomDeviceId">Initial value of the roomDeviceId property.</param>
        /// <param name="roomId">Initial value of the roomId property.</param>
        /// <param name="nodeId">Initial value of the nodeId property.</param>
        public static RoomDevice CreateRoomDevice(global::System.Guid roomDeviceId, global::System.Guid roomId, int nodeId)
        {
            // deviceId is not a parameter, so it stays null until setDeviceRoom or fixRooms
            // assigns it.
            return new RoomDevice() { roomDeviceId = roomDeviceId, roomId = roomId, nodeId = nodeId };
        }
        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid roomDeviceId
        {
            // roomDeviceId is the entity key of the assignment row, and setDeviceRoom sets it to a
            // fresh Guid for each new row.
            get
            {
                return _roomDeviceId;
            }
            set
            {
                // As with the other keys, assigning the current value is a no-op with no change
                // reports.
                if (_roomDeviceId != value)
                {
                    OnroomDeviceIdChanging(value);
                    ReportPropertyChanging("roomDeviceId");
                    _roomDeviceId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("roomDeviceId");
                    OnroomDeviceIdChanged();
                }
            }
        }
        private global::System.Guid _roomDeviceId;
        partial void OnroomDeviceIdChanging(global::System.Guid value);
        partial void OnroomDeviceIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid roomId
        {
            get
            {
                return _roomId;
            }
            set
            {
                // This roomId is a plain column rather than a key, so it can be reassigned freely,
                // as setDeviceRoom does when moving a device.
                OnroomIdChanging(value);
                ReportPropertyChanging("roomId");
                _roomId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("roomId");
                OnroomIdChanged();
            }
        }
        private global::System.Guid _roomId;
        partial void OnroomIdChanging(global::System.Guid value);
        partial void OnroomIdChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int nodeId
        {
            get
            {
                return _nodeId;
            }
            set
            {
                OnnodeIdChanging(value);
                ReportPropertyChanging("nodeId");
                // fixRooms joins on this value and ignores rows where it is 0 or below.
                _nodeId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("nodeId");
                OnnodeIdChanged();
            }
        }
        private int _nodeId;
        partial void OnnodeIdChanging(int value);
        partial void OnnodeIdChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Guid> deviceId
        {
            get
            {
                return _deviceId;
            }
            set
            {
                OndeviceIdChanging(value);
                ReportPropertyChanging("deviceId");
                // Null means no device id has been linked yet; fixRooms and setDeviceRoom are the
                // only methods here that set it.
                _deviceId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("deviceId");
                OndeviceIdChanged();
            }
        }
        private Nullable<global::System.Guid> _deviceId;
        partial void OndeviceIdChanging(Nullable<global::System.Guid> value);
        partial void OndeviceIdChanged();

        #endregion

    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="RuleCondition")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class RuleCondition : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new RuleCondition object.
        /// </summary>
        /// <param name="conditionId">Initial value of the conditionId property.</param>
        /// <param name="ruleId">Initial value of the ruleId property.</param>
        /// <param name="conditionType">Initial value of the conditionType property.</param>
        /// <param name="data1">Initial value of the data1 property.</param>
        /// <param name="data2">Initial value of the data2 property.</param>
        /// <param name="data3">Initial value of the data3 property.</param>
        /// <param name="data4">Initial value of the data4 property.</param>
        /// <param name="data5">Initial value of the data5 property.</param>
        /// <param name="data6">Initial value of the data6 property.</param>
        public static RuleCondition CreateRuleCondition(global::System.Guid conditionId, global::System.Guid ruleId, int conditionType, string data1, string data2, string data3, string data4, string data5, string data6)
        {
            // Every data string goes through a non-nullable setter, so a null in any of the six
            // throws, while an empty string is accepted.
            return new RuleCondition() { conditionId = conditionId, ruleId = ruleId, conditionType = conditionType, data1 = data1, data2 = data2, data3 = data3, data4 = data4, data5 = data5, data6 = data6 };
        }
        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid conditionId
        {
            get
            {
                return _conditionId;
            }
            set
            {
                // The key setter keeps the same no-op rule for an unchanged value.
                if (_conditionId != value)
                {
                    OnconditionIdChanging(value);
                    ReportPropertyChanging("conditionId");
                    _conditionId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("conditionId");
                    OnconditionIdChanged();
                }
            }
        }
        private global::System.Guid _conditionId;
        partial void OnconditionIdChanging(global::System.Guid value);
        partial void OnconditionIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid ruleId
        {
            get
            {
                return _ruleId;
            }
            set
            {
                // ruleId stores the rule this condition belongs to, the same relationship the
                // Rules navigation property reads.
                OnruleIdChanging(value);
                ReportPropertyChanging("ruleId");
                _ruleId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ruleId");
                OnruleIdChanged();
            }
        }
        private global::System.Guid _ruleId;
        partial void OnruleIdChanging(global::System.Guid value);
        partial void OnruleIdChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int conditionType
        {
            get
            {
                return _conditionType;
            }
            set
            {
                OnconditionTypeChanging(value);
                ReportPropertyChanging("conditionType");
                // Stored as a raw int with no validation of its range.
                _conditionType = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("conditionType");
                OnconditionTypeChanged();
            }
        }
        private int _conditionType;
        partial void OnconditionTypeChanging(int value);
        partial void OnconditionTypeChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string data1
        {
            get
            {
                return _data1;
            }
            set
            {
                Ondata1Changing(value);
                ReportPropertyChanging("data1");
                // Like data2 through data6, this rejects null through the non-nullable
                // SetValidValue overload.
                _data1 = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("data1");
                Ondata1Changed();
            }
        }
        private string _data1;
        partial void Ondata1Changing(string value);
        partial void Ondata1Changed();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string data2
        {
            get
            {
                return _data2;
            }
            set
            {
                Ondata2Changing(value);
                ReportPropertyChanging("data2");
                _data2 = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("data2");
                Ondata2Changed();
            }
        }
        private string _data2;
        partial void Ondata2Changing(string value);
        partial void Ondata2Changed();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string data3
        {
            get
            {
                return _data3;
            }
            set
            {
                Ondata3Changing(value);
                ReportPropertyChanging("data3");
                _data3 = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("data3");
                Ondata3Changed();
            }
        }
        private string _data3;
        partial void Ondata3Changing(string value);
        partial void Ondata3Changed();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string data4
        {
            get
            {
                return _data4;
            }
            set
            {
                Ondata4Changing(value);
                ReportPropertyChanging("data4");
                _data4 = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("data4");
                Ondata4Changed();
            }
        }
        private string _data4;
        partial void Ondata4Changing(string value);
        partial void Ondata4Changed();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string data5
        {
            get
            {
                return _data5;
            }
            set
            {
                Ondata5Changing(value);
                ReportPropertyChanging("data5");
                _data5 = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("data5");
                Ondata5Changed();
            }
        }
        private string _data5;
        partial void Ondata5Changing(string value);
        partial void Ondata5Changed();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string data6
        {
            get
            {
                return _data6;
            }
            set
            {
                Ondata6Changing(value);
                ReportPropertyChanging("data6");
                _data6 = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("data6");
                Ondata6Changed();
            }
        }
        private string _data6;
        partial void Ondata6Changing(string value);
        partial void Ondata6Changed();

        #endregion

        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleCondition_Rules", "Rules")]
        public Rules Rules
        {
            get
            {
                // The getter and setter both go through the reference found by association name
                // and role, the same reference RulesReference returns, so the two properties
                // always read and write one relationship.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Rules>("zwaveModel.FK_RuleCondition_Rules", "Rules").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Rules>("zwaveModel.FK_RuleCondition_Rules", "Rules").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Rules> RulesReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Rules>("zwaveModel.FK_RuleCondition_Rules", "Rules");
            }
            set
            {
                // A null assignment is ignored, so the reference can be replaced but never cleared
                // through this setter.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Rules>("zwaveModel.FK_RuleCondition_Rules", "Rules", value);
                }
            }
        }
    
        #endregion

    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="RuleEventLog")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class RuleEventLog : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new RuleEventLog object.
        /// </summary>
        /// <param name="eventId">Initial value of the eventId property.</param>
        /// <param name="ruleId">Initial value of the ruleId property.</param>
        /// <param name="eventDate">Initial value of the eventDate property.</param>
        /// <param name="logMessage">Initial value of the logMessage property.</param>
        public static RuleEventLog CreateRuleEventLog(global::System.Guid eventId, global::System.Guid ruleId, global::System.DateTime eventDate, string logMessage)
        {
            // Values pass through the setters, so a null logMessage throws here.
            return new RuleEventLog() { eventId = eventId, ruleId = ruleId, eventDate = eventDate, logMessage = logMessage };
        }
        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid eventId
        {
            get
            {
                return _eventId;
            }
            set
            {
                // Assigning the current key is a no-op that raises no change reports.
                if (_eventId != value)
                {
                    OneventIdChanging(value);
                    ReportPropertyChanging("eventId");
                    _eventId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("eventId");
                    OneventIdChanged();
                }
            }
        }
        private global::System.Guid _eventId;
        partial void OneventIdChanging(global::System.Guid value);
        partial void OneventIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid ruleId
        {
            get
            {
                return _ruleId;
            }
            set
            {
                OnruleIdChanging(value);
                ReportPropertyChanging("ruleId");
                // Links the entry to a rule, and getLogs filters on this value.
                _ruleId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ruleId");
                OnruleIdChanged();
            }
        }
        private global::System.Guid _ruleId;
        partial void OnruleIdChanging(global::System.Guid value);
        partial void OnruleIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime eventDate
        {
            get
            {
                return _eventDate;
            }
            set
            {
                OneventDateChanging(value);
                ReportPropertyChanging("eventDate");
                // getLogs orders on this value, so it decides which 50 entries a rule shows.
                _eventDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("eventDate");
                OneventDateChanged();
            }
        }
        private global::System.DateTime _eventDate;
        partial void OneventDateChanging(global::System.DateTime value);
        partial void OneventDateChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string logMessage
        {
            get
            {
                return _logMessage;
            }
            set
            {
                OnlogMessageChanging(value);
                ReportPropertyChanging("logMessage");
                // A null message is rejected by the non-nullable SetValidValue overload.
                _logMessage = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("logMessage");
                OnlogMessageChanged();
            }
        }
        private string _logMessage;
        partial void OnlogMessageChanging(string value);
        partial void OnlogMessageChanged();

        #endregion

        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleEvents_Rules", "Rules")]
        public Rules Rules
        {
            get
            {
                // Same pattern as RuleCondition.Rules, but it uses the event log's own
                // association, so the two relationships are tracked separately.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Rules>("zwaveModel.FK_RuleEvents_Rules", "Rules").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Rules>("zwaveModel.FK_RuleEvents_Rules", "Rules").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Rules> RulesReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Rules>("zwaveModel.FK_RuleEvents_Rules", "Rules");
            }
            set
            {
                // Null is ignored here too, so this setter cannot detach the rule.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Rules>("zwaveModel.FK_RuleEvents_Rules", "Rules", value);
                }
            }
        }

        #endregion

        #region Methods
        #region getLogs
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>        
        public static global::System.Collections.Generic.List<SELNERIO.Common.RuleEventLogDto> getLogs(global::System.Guid ruleId)
        {
            // The context is disposed when the call returns, so the query has to be materialized
            // inside this block.
            using (var Entities = Context.getContext())
            {
                // Take runs after the descending sort, so the result holds the 50 newest entries
                // for the rule; for example, with 120 entries, the most recent 50 are returned
                // newest first, and with none, the list is empty.
                var logs = Entities.RuleEventLogs.Where(l => l.ruleId == ruleId)
                    .OrderByDescending(l => l.eventDate)
                    .Select( l => new SELNERIO.Common.RuleEventLogDto()
                    {
                        eventDate = l.eventDate,
                        logMessage = l.logMessage
                    })
                    .Take(50);
                // ToList runs the query now, while the context is still open, and only eventDate
                // and logMessage are copied into each DTO.
                return logs.ToList();
            }
        }
        #endregion
        #endregion
    }
    
    #endregion
    
}
