/*
 * Maps the zwaveModel IrrigationSchedule entity to a change-tracked Entity Framework object. A
 * schedule belongs to a device and has a name, a start time, optional every-other-day and
 * per-weekday flags, a last run time and two optional notification flags. Each scalar setter
 * follows the same sequence: partial Changing hook, ReportPropertyChanging, store through
 * StructuralObject.SetValidValue, ReportPropertyChanged, partial Changed hook, so the object
 * context sees every edit. The IrrigationZones collection is not held in a field. It is fetched
 * through the relationship manager under the fk_irrizone_schedule association, which
 * IrrigationZone reaches from its other end.
 */
namespace SELNERIO.ZWave.Data
{
    using System;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    [EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="IrrigationSchedule")]
    public partial class IrrigationSchedule : EntityObject
    {
        /// <summary>
        /// Builds a schedule with the four non-nullable columns filled in. The object initializer
        /// goes through the property setters, so each value is validated and reported to change
        /// tracking, while the nullable day, notification and last-run fields stay null. A null
        /// scheduleName makes the setter throw, because that column is validated as non-nullable.
        /// </summary>
        public static IrrigationSchedule CreateIrrigationSchedule(global::System.Guid irrigationScheduleId, global::System.Guid deviceId, global::System.String scheduleName, global::System.DateTime startTime)
        {
            return new IrrigationSchedule() { irrigationScheduleId = irrigationScheduleId, deviceId = deviceId, scheduleName = scheduleName, startTime = startTime };
        }

        #region Primitive Properties
    
        /// <summary>
        /// This is the entity key. The setter does nothing when the value is unchanged, so
        /// assigning the same key again raises no notifications. Changing the key of an entity
        /// already attached to a context is rejected by the context's change tracking.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid irrigationScheduleId
        {
            get
            {
                return _irrigationScheduleId;
            }
            set
            {
                if (_irrigationScheduleId != value)
                {
                    // Hook order matters: the Changing hook sees the new value while the field
                    // still holds the old one, and the Changed hook runs only after the store and
                    // the change report.
                    OnirrigationScheduleIdChanging(value);
                    // ReportPropertyChanging must run before the field is written so the tracker
                    // can capture the original value; writing first would record the new value as
                    // the original.
                    ReportPropertyChanging("irrigationScheduleId");
                    // For a Guid, SetValidValue returns the value as passed; the call keeps the
                    // store step uniform with the string properties, where it does validate.
                    _irrigationScheduleId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("irrigationScheduleId");
                    OnirrigationScheduleIdChanged();
                }
            }
        }
        /// <summary>
        /// Backing field for the key; writing it directly instead of through the setter would
        /// bypass change tracking.
        /// </summary>
        private global::System.Guid _irrigationScheduleId;
        /// <summary>
        /// Partial hooks: calls to them compile away unless another part of this partial class
        /// implements them.
        /// </summary>
        partial void OnirrigationScheduleIdChanging(global::System.Guid value);
        partial void OnirrigationScheduleIdChanged();
    
        /// <summary>
        /// Unlike the key, this setter has no equality check, so assigning the current value still
        /// raises both change notifications. deviceId is a plain Guid column here with no
        /// navigation property behind it.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid deviceId
        {
            get
            {
                return _deviceId;
            }
            set
            {
                OndeviceIdChanging(value);
                ReportPropertyChanging("deviceId");
                _deviceId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("deviceId");
                OndeviceIdChanged();
            }
        }
        private global::System.Guid _deviceId;
        partial void OndeviceIdChanging(global::System.Guid value);
        partial void OndeviceIdChanged();
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String scheduleName
        {
            get
            {
                return _scheduleName;
            }
            set
            {
                OnscheduleNameChanging(value);
                ReportPropertyChanging("scheduleName");
                // The false argument declares the column non-nullable. A null name throws here,
                // after the Changing hook and ReportPropertyChanging have already run, and the
                // field keeps its old value.
                _scheduleName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("scheduleName");
                OnscheduleNameChanged();
            }
        }
        private global::System.String _scheduleName;
        partial void OnscheduleNameChanging(global::System.String value);
        partial void OnscheduleNameChanged();
    
        /// <summary>
        /// Non-nullable DateTime: if it is never assigned, the field keeps default(DateTime), and
        /// that value is what gets saved.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime startTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                OnstartTimeChanging(value);
                ReportPropertyChanging("startTime");
                _startTime = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("startTime");
                OnstartTimeChanged();
            }
        }
        private global::System.DateTime _startTime;
        partial void OnstartTimeChanging(global::System.DateTime value);
        partial void OnstartTimeChanged();
    
        /// <summary>
        /// Nullable flag: null, false and true are three distinct stored states, so code reading it
        /// must handle null rather than assume false.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Boolean> everyOtherDay
        {
            get
            {
                return _everyOtherDay;
            }
            set
            {
                OneveryOtherDayChanging(value);
                ReportPropertyChanging("everyOtherDay");
                _everyOtherDay = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("everyOtherDay");
                OneveryOtherDayChanged();
            }
        }
        private Nullable<global::System.Boolean> _everyOtherDay;
        partial void OneveryOtherDayChanging(Nullable<global::System.Boolean> value);
        partial void OneveryOtherDayChanged();
    
        /// <summary>
        /// There is one nullable flag per weekday, monday through sunday, each with its own column
        /// and hooks. The seven are independent, and nothing here stops all days or no day being
        /// set, or stops them being combined with everyOtherDay.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Boolean> monday
        {
            get
            {
                return _monday;
            }
            set
            {
                OnmondayChanging(value);
                ReportPropertyChanging("monday");
                _monday = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("monday");
                OnmondayChanged();
            }
        }
        private Nullable<global::System.Boolean> _monday;
        partial void OnmondayChanging(Nullable<global::System.Boolean> value);
        partial void OnmondayChanged();
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Boolean> tuesday
        {
            get
            {
                return _tuesday;
            }
            set
            {
                OntuesdayChanging(value);
                ReportPropertyChanging("tuesday");
                _tuesday = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("tuesday");
                OntuesdayChanged();
            }
        }
        private Nullable<global::System.Boolean> _tuesday;
        partial void OntuesdayChanging(Nullable<global::System.Boolean> value);
        partial void OntuesdayChanged();
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Boolean> wednesday
        {
            get
            {
                return _wednesday;
            }
            set
            {
                OnwednesdayChanging(value);
                ReportPropertyChanging("wednesday");
                _wednesday = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("wednesday");
                OnwednesdayChanged();
            }
        }
        private Nullable<global::System.Boolean> _wednesday;
        partial void OnwednesdayChanging(Nullable<global::System.Boolean> value);
        partial void OnwednesdayChanged();
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Boolean> thursday
        {
            get
            {
                return _thursday;
            }
            set
            {
                OnthursdayChanging(value);
                ReportPropertyChanging("thursday");
                _thursday = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("thursday");
                OnthursdayChanged();
            }
        }
        private Nullable<global::System.Boolean> _thursday;
        partial void OnthursdayChanging(Nullable<global::System.Boolean> value);
        partial void OnthursdayChanged();
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Boolean> friday
        {
            get
            {
                return _friday;
            }
            set
            {
                OnfridayChanging(value);
                ReportPropertyChanging("friday");
                _friday = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("friday");
                OnfridayChanged();
            }
        }
        private Nullable<global::System.Boolean> _friday;
        partial void OnfridayChanging(Nullable<global::System.Boolean> value);
        partial void OnfridayChanged();
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Boolean> saturday
        {
            get
            {
                return _saturday;
            }
            set
            {
                OnsaturdayChanging(value);
                ReportPropertyChanging("saturday");
                _saturday = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("saturday");
                OnsaturdayChanged();
            }
        }
        private Nullable<global::System.Boolean> _saturday;
        partial void OnsaturdayChanging(Nullable<global::System.Boolean> value);
        partial void OnsaturdayChanged();
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Boolean> sunday
        {
            get
            {
                return _sunday;
            }
            set
            {
                OnsundayChanging(value);
                ReportPropertyChanging("sunday");
                _sunday = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("sunday");
                OnsundayChanged();
            }
        }
        private Nullable<global::System.Boolean> _sunday;
        partial void OnsundayChanging(Nullable<global::System.Boolean> value);
        partial void OnsundayChanged();
    
        /// <summary>
        /// Nullable, so a schedule that has no recorded run holds null rather than a default date.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> lastRunTime
        {
            get
            {
                return _lastRunTime;
            }
            set
            {
                OnlastRunTimeChanging(value);
                ReportPropertyChanging("lastRunTime");
                _lastRunTime = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("lastRunTime");
                OnlastRunTimeChanged();
            }
        }
        private Nullable<global::System.DateTime> _lastRunTime;
        partial void OnlastRunTimeChanging(Nullable<global::System.DateTime> value);
        partial void OnlastRunTimeChanged();
    
        /// <summary>
        /// Two independent nullable notification flags follow; as with the day flags, null is
        /// stored as distinct from false.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Boolean> notificationStartEnd
        {
            get
            {
                return _notificationStartEnd;
            }
            set
            {
                OnnotificationStartEndChanging(value);
                ReportPropertyChanging("notificationStartEnd");
                _notificationStartEnd = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("notificationStartEnd");
                OnnotificationStartEndChanged();
            }
        }
        private Nullable<global::System.Boolean> _notificationStartEnd;
        partial void OnnotificationStartEndChanging(Nullable<global::System.Boolean> value);
        partial void OnnotificationStartEndChanged();
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Boolean> notificationRunTime
        {
            get
            {
                return _notificationRunTime;
            }
            set
            {
                OnnotificationRunTimeChanging(value);
                ReportPropertyChanging("notificationRunTime");
                _notificationRunTime = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("notificationRunTime");
                OnnotificationRunTimeChanged();
            }
        }
        private Nullable<global::System.Boolean> _notificationRunTime;
        partial void OnnotificationRunTimeChanging(Nullable<global::System.Boolean> value);
        partial void OnnotificationRunTimeChanged();

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// Zones linked through fk_irrizone_schedule. The getter asks the relationship manager on
        /// each call and returns the tracked collection for this entity, which may be empty until
        /// zones are loaded or attached. XmlIgnore and SoapIgnore keep it out of XML and SOAP
        /// serialization, while DataMember keeps it in data-contract serialization, where
        /// IsReference=true lets the schedule-zone cycle serialize without looping.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "fk_irrizone_schedule", "IrrigationZone")]
        public EntityCollection<IrrigationZone> IrrigationZones
        {
            get
            {
                // The strings "zwaveModel.fk_irrizone_schedule" and "IrrigationZone" must match
                // the relationship and role names in the model and in IrrigationZone's navigation
                // properties; a mismatch fails at runtime, not at compile time.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<IrrigationZone>("zwaveModel.fk_irrizone_schedule", "IrrigationZone");
            }
            set
            {
                // A null assignment is ignored, so it cannot detach the zones. A non-null
                // collection is handed to InitializeRelatedCollection to become this end of the
                // relationship, as happens when a serializer sets the property.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<IrrigationZone>("zwaveModel.fk_irrizone_schedule", "IrrigationZone", value);
                }
            }
        }

        #endregion

    }
}
