/*
 * Maps the zwaveModel IrrigationZone entity: one numbered, named zone of an irrigation schedule,
 * with an active flag and a run time. The scalar setters follow the same tracked sequence as
 * IrrigationSchedule's, and only the key setter skips unchanged values. A zone links to its
 * schedule in two ways: through the irrigationScheduleId column, and through the
 * IrrigationSchedule and IrrigationScheduleReference properties, which read the
 * fk_irrizone_schedule association via the relationship manager.
 */
namespace SELNERIO.ZWave.Data
{
    using System;
    using System.ComponentModel;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    [EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="IrrigationZone")]
    public partial class IrrigationZone : EntityObject
    {
        /// <summary>
        /// Fills all six non-nullable columns through their setters. A null zoneName throws, and
        /// the IrrigationSchedule navigation property is not set by this method.
        /// </summary>
        public static IrrigationZone CreateIrrigationZone(global::System.Guid irrigationZoneId, global::System.Guid irrigationScheduleId, global::System.Int32 zoneNumber, global::System.String zoneName, global::System.Boolean active, global::System.Int32 runTime)
        {
            return new IrrigationZone() { irrigationZoneId = irrigationZoneId, irrigationScheduleId = irrigationScheduleId, zoneNumber = zoneNumber, zoneName = zoneName, active = active, runTime = runTime };
        }

        #region Primitive Properties
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid irrigationZoneId
        {
            get
            {
                return _irrigationZoneId;
            }
            set
            {
                // Key setter: it skips unchanged values, so assigning the same key again raises no
                // notifications.
                if (_irrigationZoneId != value)
                {
                    OnirrigationZoneIdChanging(value);
                    ReportPropertyChanging("irrigationZoneId");
                    _irrigationZoneId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("irrigationZoneId");
                    OnirrigationZoneIdChanged();
                }
            }
        }
        private global::System.Guid _irrigationZoneId;
        partial void OnirrigationZoneIdChanging(global::System.Guid value);
        partial void OnirrigationZoneIdChanged();
    
        /// <summary>
        /// Foreign-key column pointing to IrrigationSchedule. In this code, setting it does not by
        /// itself assign the IrrigationSchedule navigation property.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid irrigationScheduleId
        {
            get
            {
                return _irrigationScheduleId;
            }
            set
            {
                OnirrigationScheduleIdChanging(value);
                ReportPropertyChanging("irrigationScheduleId");
                _irrigationScheduleId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("irrigationScheduleId");
                OnirrigationScheduleIdChanged();
            }
        }
        private global::System.Guid _irrigationScheduleId;
        partial void OnirrigationScheduleIdChanging(global::System.Guid value);
        partial void OnirrigationScheduleIdChanged();
    
        /// <summary>
        /// Any Int32 is accepted; nothing here checks that a zone number is positive or unique
        /// within its schedule.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 zoneNumber
        {
            get
            {
                return _zoneNumber;
            }
            set
            {
                OnzoneNumberChanging(value);
                ReportPropertyChanging("zoneNumber");
                _zoneNumber = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("zoneNumber");
                OnzoneNumberChanged();
            }
        }
        private global::System.Int32 _zoneNumber;
        partial void OnzoneNumberChanging(global::System.Int32 value);
        partial void OnzoneNumberChanged();
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String zoneName
        {
            get
            {
                return _zoneName;
            }
            set
            {
                OnzoneNameChanging(value);
                ReportPropertyChanging("zoneName");
                // Non-nullable: a null zoneName throws after the Changing hook and
                // ReportPropertyChanging have run, and the field keeps its old value.
                _zoneName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("zoneName");
                OnzoneNameChanged();
            }
        }
        private global::System.String _zoneName;
        partial void OnzoneNameChanging(global::System.String value);
        partial void OnzoneNameChanged();
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean active
        {
            get
            {
                return _active;
            }
            set
            {
                OnactiveChanging(value);
                ReportPropertyChanging("active");
                _active = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("active");
                OnactiveChanged();
            }
        }
        private global::System.Boolean _active;
        partial void OnactiveChanging(global::System.Boolean value);
        partial void OnactiveChanged();
    
        /// <summary>
        /// Stored as a plain Int32 with no range or unit check in this class, so zero and negative
        /// values pass through.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 runTime
        {
            get
            {
                return _runTime;
            }
            set
            {
                OnrunTimeChanging(value);
                ReportPropertyChanging("runTime");
                _runTime = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("runTime");
                OnrunTimeChanged();
            }
        }
        private global::System.Int32 _runTime;
        partial void OnrunTimeChanging(global::System.Int32 value);
        partial void OnrunTimeChanged();

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// Schedule end of fk_irrizone_schedule. The getter returns the reference's Value, which is
        /// null when the schedule is not loaded or not related. The setter assigns Value, so
        /// assigning null detaches the zone from its schedule, unlike the guarded setter of
        /// IrrigationScheduleReference below.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "fk_irrizone_schedule", "IrrigationSchedule")]
        public IrrigationSchedule IrrigationSchedule
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<IrrigationSchedule>("zwaveModel.fk_irrizone_schedule", "IrrigationSchedule").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<IrrigationSchedule>("zwaveModel.fk_irrizone_schedule", "IrrigationSchedule").Value = value;
            }
        }
        /// <summary>
        /// Exposes the EntityReference itself, so callers can load or inspect the relationship.
        /// Browsable(false) hides it from designer property grids.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<IrrigationSchedule> IrrigationScheduleReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<IrrigationSchedule>("zwaveModel.fk_irrizone_schedule", "IrrigationSchedule");
            }
            set
            {
                // Null is ignored; a non-null reference is installed through
                // InitializeRelatedReference, as when a serializer restores it.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<IrrigationSchedule>("zwaveModel.fk_irrizone_schedule", "IrrigationSchedule", value);
                }
            }
        }

        #endregion

    }
}
