using System;
using System.Collections.Generic;
using System.Linq;

namespace SELNERIO.ZWave.Data
{
    #region Contexts

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [System.SerializableAttribute()]
    [global::System.Data.Entity.Core.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="EntryCodes")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public partial class EntryCodes : global::System.Data.Entity.Core.Objects.DataClasses.EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new EntryCodes object.
        /// </summary>
        /// <param name="entryCodeId">Initial value of the entryCodeId property.</param>
        /// <param name="deviceId">Initial value of the deviceId property.</param>
        /// <param name="codeNumber">Initial value of the codeNumber property.</param>
        /// <param name="userCode">Initial value of the userCode property.</param>
        public static EntryCodes CreateEntryCodes(global::System.Guid entryCodeId, global::System.Guid deviceId, global::System.Byte codeNumber, global::System.String userCode)
        {
            EntryCodes entryCodes = new EntryCodes();
            entryCodes.entryCodeId = entryCodeId;
            entryCodes.deviceId = deviceId;
            entryCodes.codeNumber = codeNumber;
            entryCodes.userCode = userCode;
            return entryCodes;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid entryCodeId
        {
            get
            {
                return _entryCodeId;
            }
            set
            {
                if (_entryCodeId != value)
                {
                    OnentryCodeIdChanging(value);
                    ReportPropertyChanging("entryCodeId");
                    _entryCodeId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("entryCodeId");
                    OnentryCodeIdChanged();
                }
            }
        }
        private global::System.Guid _entryCodeId;
        partial void OnentryCodeIdChanging(global::System.Guid value);
        partial void OnentryCodeIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
                _deviceId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("deviceId");
                OndeviceIdChanged();
            }
        }
        private global::System.Guid _deviceId;
        partial void OndeviceIdChanging(global::System.Guid value);
        partial void OndeviceIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Byte codeNumber
        {
            get
            {
                return _codeNumber;
            }
            set
            {
                OncodeNumberChanging(value);
                ReportPropertyChanging("codeNumber");
                _codeNumber = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("codeNumber");
                OncodeNumberChanged();
            }
        }
        private global::System.Byte _codeNumber;
        partial void OncodeNumberChanging(global::System.Byte value);
        partial void OncodeNumberChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String userCode
        {
            get
            {
                return _userCode;
            }
            set
            {
                OnuserCodeChanging(value);
                ReportPropertyChanging("userCode");
                _userCode = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("userCode");
                OnuserCodeChanged();
            }
        }
        private global::System.String _userCode;
        partial void OnuserCodeChanging(global::System.String value);
        partial void OnuserCodeChanged();

        #endregion
    
    }

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [System.SerializableAttribute()]
    [global::System.Data.Entity.Core.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="EventDataTemplate")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public partial class EventDataTemplate : global::System.Data.Entity.Core.Objects.DataClasses.EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new EventDataTemplate object.
        /// </summary>
        /// <param name="eventDataTemplateId">Initial value of the eventDataTemplateId property.</param>
        /// <param name="ruleTriggerTypeEventId">Initial value of the ruleTriggerTypeEventId property.</param>
        /// <param name="triggerTypeDataTemplateId">Initial value of the triggerTypeDataTemplateId property.</param>
        public static EventDataTemplate CreateEventDataTemplate(global::System.Int32 eventDataTemplateId, global::System.Int32 ruleTriggerTypeEventId, global::System.Int32 triggerTypeDataTemplateId)
        {
            EventDataTemplate eventDataTemplate = new EventDataTemplate();
            eventDataTemplate.eventDataTemplateId = eventDataTemplateId;
            eventDataTemplate.ruleTriggerTypeEventId = ruleTriggerTypeEventId;
            eventDataTemplate.triggerTypeDataTemplateId = triggerTypeDataTemplateId;
            return eventDataTemplate;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 eventDataTemplateId
        {
            get
            {
                return _eventDataTemplateId;
            }
            set
            {
                if (_eventDataTemplateId != value)
                {
                    OneventDataTemplateIdChanging(value);
                    ReportPropertyChanging("eventDataTemplateId");
                    _eventDataTemplateId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("eventDataTemplateId");
                    OneventDataTemplateIdChanged();
                }
            }
        }
        private global::System.Int32 _eventDataTemplateId;
        partial void OneventDataTemplateIdChanging(global::System.Int32 value);
        partial void OneventDataTemplateIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 ruleTriggerTypeEventId
        {
            get
            {
                return _ruleTriggerTypeEventId;
            }
            set
            {
                OnruleTriggerTypeEventIdChanging(value);
                ReportPropertyChanging("ruleTriggerTypeEventId");
                _ruleTriggerTypeEventId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ruleTriggerTypeEventId");
                OnruleTriggerTypeEventIdChanged();
            }
        }
        private global::System.Int32 _ruleTriggerTypeEventId;
        partial void OnruleTriggerTypeEventIdChanging(global::System.Int32 value);
        partial void OnruleTriggerTypeEventIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 triggerTypeDataTemplateId
        {
            get
            {
                return _triggerTypeDataTemplateId;
            }
            set
            {
                OntriggerTypeDataTemplateIdChanging(value);
                ReportPropertyChanging("triggerTypeDataTemplateId");
                _triggerTypeDataTemplateId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("triggerTypeDataTemplateId");
                OntriggerTypeDataTemplateIdChanged();
            }
        }
        private global::System.Int32 _triggerTypeDataTemplateId;
        partial void OntriggerTypeDataTemplateIdChanging(global::System.Int32 value);
        partial void OntriggerTypeDataTemplateIdChanged();

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleTriggerDataTemplate_RT_EventDataTemplates", "RuleTriggerDataTemplate")]
        public RuleTriggerDataTemplate RuleTriggerDataTemplate
        {
            get
            {
                return ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTriggerDataTemplate>("zwaveModel.FK_RuleTriggerDataTemplate_RT_EventDataTemplates", "RuleTriggerDataTemplate").Value;
            }
            set
            {
                ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTriggerDataTemplate>("zwaveModel.FK_RuleTriggerDataTemplate_RT_EventDataTemplates", "RuleTriggerDataTemplate").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Entity.Core.Objects.DataClasses.EntityReference<RuleTriggerDataTemplate> RuleTriggerDataTemplateReference
        {
            get
            {
                return ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTriggerDataTemplate>("zwaveModel.FK_RuleTriggerDataTemplate_RT_EventDataTemplates", "RuleTriggerDataTemplate");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<RuleTriggerDataTemplate>("zwaveModel.FK_RuleTriggerDataTemplate_RT_EventDataTemplates", "RuleTriggerDataTemplate", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleTriggerTypeEvents_RT_EventDataTemplates", "RuleTriggerTypeEvents")]
        public RuleTriggerTypeEvents RuleTriggerTypeEvents
        {
            get
            {
                return ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTriggerTypeEvents>("zwaveModel.FK_RuleTriggerTypeEvents_RT_EventDataTemplates", "RuleTriggerTypeEvents").Value;
            }
            set
            {
                ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTriggerTypeEvents>("zwaveModel.FK_RuleTriggerTypeEvents_RT_EventDataTemplates", "RuleTriggerTypeEvents").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Entity.Core.Objects.DataClasses.EntityReference<RuleTriggerTypeEvents> RuleTriggerTypeEventsReference
        {
            get
            {
                return ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTriggerTypeEvents>("zwaveModel.FK_RuleTriggerTypeEvents_RT_EventDataTemplates", "RuleTriggerTypeEvents");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<RuleTriggerTypeEvents>("zwaveModel.FK_RuleTriggerTypeEvents_RT_EventDataTemplates", "RuleTriggerTypeEvents", value);
                }
            }
        }

        #endregion
    
    }

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [System.SerializableAttribute()]
    [global::System.Data.Entity.Core.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="FloorPlanDevice")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public partial class FloorPlanDevice : global::System.Data.Entity.Core.Objects.DataClasses.EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new FloorPlanDevice object.
        /// </summary>
        /// <param name="planDeviceId">Initial value of the planDeviceId property.</param>
        /// <param name="nodeId">Initial value of the nodeId property.</param>
        /// <param name="planId">Initial value of the planId property.</param>
        /// <param name="x">Initial value of the x property.</param>
        /// <param name="y">Initial value of the y property.</param>
        /// <param name="scale">Initial value of the scale property.</param>
        public static FloorPlanDevice CreateFloorPlanDevice(global::System.Guid planDeviceId, global::System.Int32 nodeId, global::System.Guid planId, global::System.Int32 x, global::System.Int32 y, global::System.Double scale)
        {
            FloorPlanDevice floorPlanDevice = new FloorPlanDevice();
            floorPlanDevice.planDeviceId = planDeviceId;
            floorPlanDevice.nodeId = nodeId;
            floorPlanDevice.planId = planId;
            floorPlanDevice.x = x;
            floorPlanDevice.y = y;
            floorPlanDevice.scale = scale;
            return floorPlanDevice;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid planDeviceId
        {
            get
            {
                return _planDeviceId;
            }
            set
            {
                if (_planDeviceId != value)
                {
                    OnplanDeviceIdChanging(value);
                    ReportPropertyChanging("planDeviceId");
                    _planDeviceId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("planDeviceId");
                    OnplanDeviceIdChanged();
                }
            }
        }
        private global::System.Guid _planDeviceId;
        partial void OnplanDeviceIdChanging(global::System.Guid value);
        partial void OnplanDeviceIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 nodeId
        {
            get
            {
                return _nodeId;
            }
            set
            {
                OnnodeIdChanging(value);
                ReportPropertyChanging("nodeId");
                _nodeId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("nodeId");
                OnnodeIdChanged();
            }
        }
        private global::System.Int32 _nodeId;
        partial void OnnodeIdChanging(global::System.Int32 value);
        partial void OnnodeIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid planId
        {
            get
            {
                return _planId;
            }
            set
            {
                OnplanIdChanging(value);
                ReportPropertyChanging("planId");
                _planId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("planId");
                OnplanIdChanged();
            }
        }
        private global::System.Guid _planId;
        partial void OnplanIdChanging(global::System.Guid value);
        partial void OnplanIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 x
        {
            get
            {
                return _x;
            }
            set
            {
                OnxChanging(value);
                ReportPropertyChanging("x");
                _x = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("x");
                OnxChanged();
            }
        }
        private global::System.Int32 _x;
        partial void OnxChanging(global::System.Int32 value);
        partial void OnxChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 y
        {
            get
            {
                return _y;
            }
            set
            {
                OnyChanging(value);
                ReportPropertyChanging("y");
                _y = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("y");
                OnyChanged();
            }
        }
        private global::System.Int32 _y;
        partial void OnyChanging(global::System.Int32 value);
        partial void OnyChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Double scale
        {
            get
            {
                return _scale;
            }
            set
            {
                OnscaleChanging(value);
                ReportPropertyChanging("scale");
                _scale = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("scale");
                OnscaleChanged();
            }
        }
        private global::System.Double _scale;
        partial void OnscaleChanging(global::System.Double value);
        partial void OnscaleChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Guid> stateOnImageId
        {
            get
            {
                return _stateOnImageId;
            }
            set
            {
                OnstateOnImageIdChanging(value);
                ReportPropertyChanging("stateOnImageId");
                _stateOnImageId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("stateOnImageId");
                OnstateOnImageIdChanged();
            }
        }
        private Nullable<global::System.Guid> _stateOnImageId;
        partial void OnstateOnImageIdChanging(Nullable<global::System.Guid> value);
        partial void OnstateOnImageIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Guid> stateOffImageId
        {
            get
            {
                return _stateOffImageId;
            }
            set
            {
                OnstateOffImageIdChanging(value);
                ReportPropertyChanging("stateOffImageId");
                _stateOffImageId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("stateOffImageId");
                OnstateOffImageIdChanged();
            }
        }
        private Nullable<global::System.Guid> _stateOffImageId;
        partial void OnstateOffImageIdChanging(Nullable<global::System.Guid> value);
        partial void OnstateOffImageIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
                _deviceId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("deviceId");
                OndeviceIdChanged();
            }
        }
        private Nullable<global::System.Guid> _deviceId;
        partial void OndeviceIdChanging(Nullable<global::System.Guid> value);
        partial void OndeviceIdChanged();

        #endregion

        public static List<SELNERIO.Common.FloorPlanDeviceDTO> getDevices(Guid planId)
        {
            return getDevices(planId, true);
        }

        public static List<SELNERIO.Common.FloorPlanDeviceDTO> getDevices(Guid planId, bool includeImages)
        {
            using (zwaveEntities context = Context.getContext())
            {
                return toList(context.FloorPlanDevices.Where(d => d.planId == planId), includeImages, context);
            }
        }

        private static List<SELNERIO.Common.FloorPlanDeviceDTO> toList(IQueryable<FloorPlanDevice> lst, bool includeImages, zwaveEntities context)
        {
            return (from d in lst
                    join iOff in context.DeviceImages on d.stateOffImageId equals iOff.imageId into offImages
                    from iOff in offImages.DefaultIfEmpty()
                    join iOn in context.DeviceImages on d.stateOnImageId equals iOn.imageId into onImages
                    from iOn in onImages.DefaultIfEmpty()
                    select new SELNERIO.Common.FloorPlanDeviceDTO
                    {
                        planId = d.planId,
                        planDeviceId = d.planDeviceId,
                        deviceId = d.deviceId,
                        nodeId = d.nodeId,
                        x = d.x,
                        y = d.y,
                        scale = d.scale,
                        stateOffImageId = d.stateOffImageId,
                        stateOnImageId = d.stateOnImageId,
                        imageOff = includeImages ? iOff.imageData : null,
                        imageOn = includeImages ? iOn.imageData : null
                    }).ToList();
        }

        public static void fixFloorPlan()
        {
            using (zwaveEntities context = Context.getContext())
            {
                var unlinked = from r in context.FloorPlanDevices
                               join z in context.ZWaveDevices on r.nodeId equals z.nodeId
                               where r.deviceId == null
                               select new { fpDevice = r, device = z };

                foreach (var item in unlinked)
                {
                    item.fpDevice.deviceId = item.device.deviceId;
                }

                context.SaveChanges();
            }
        }
    
    }

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [System.SerializableAttribute()]
    [global::System.Data.Entity.Core.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="Geofence")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public partial class Geofence : global::System.Data.Entity.Core.Objects.DataClasses.EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new Geofence object.
        /// </summary>
        /// <param name="geoFenceId">Initial value of the geoFenceId property.</param>
        /// <param name="phoneLocationId">Initial value of the phoneLocationId property.</param>
        /// <param name="locationName">Initial value of the locationName property.</param>
        /// <param name="deviceId">Initial value of the deviceId property.</param>
        public static Geofence CreateGeofence(global::System.Int32 geoFenceId, global::System.String phoneLocationId, global::System.String locationName, global::System.String deviceId)
        {
            Geofence geofence = new Geofence();
            geofence.geoFenceId = geoFenceId;
            geofence.phoneLocationId = phoneLocationId;
            geofence.locationName = locationName;
            geofence.deviceId = deviceId;
            return geofence;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 geoFenceId
        {
            get
            {
                return _geoFenceId;
            }
            set
            {
                if (_geoFenceId != value)
                {
                    OngeoFenceIdChanging(value);
                    ReportPropertyChanging("geoFenceId");
                    _geoFenceId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("geoFenceId");
                    OngeoFenceIdChanged();
                }
            }
        }
        private global::System.Int32 _geoFenceId;
        partial void OngeoFenceIdChanging(global::System.Int32 value);
        partial void OngeoFenceIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String phoneLocationId
        {
            get
            {
                return _phoneLocationId;
            }
            set
            {
                OnphoneLocationIdChanging(value);
                ReportPropertyChanging("phoneLocationId");
                _phoneLocationId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("phoneLocationId");
                OnphoneLocationIdChanged();
            }
        }
        private global::System.String _phoneLocationId;
        partial void OnphoneLocationIdChanging(global::System.String value);
        partial void OnphoneLocationIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String locationName
        {
            get
            {
                return _locationName;
            }
            set
            {
                OnlocationNameChanging(value);
                ReportPropertyChanging("locationName");
                _locationName = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("locationName");
                OnlocationNameChanged();
            }
        }
        private global::System.String _locationName;
        partial void OnlocationNameChanging(global::System.String value);
        partial void OnlocationNameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String deviceId
        {
            get
            {
                return _deviceId;
            }
            set
            {
                OndeviceIdChanging(value);
                ReportPropertyChanging("deviceId");
                _deviceId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("deviceId");
                OndeviceIdChanged();
            }
        }
        private global::System.String _deviceId;
        partial void OndeviceIdChanging(global::System.String value);
        partial void OndeviceIdChanged();

        #endregion
    
    }

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [System.SerializableAttribute()]
    [global::System.Data.Entity.Core.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="History")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public partial class History : global::System.Data.Entity.Core.Objects.DataClasses.EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new History object.
        /// </summary>
        /// <param name="historyId">Initial value of the historyId property.</param>
        /// <param name="deviceId">Initial value of the deviceId property.</param>
        /// <param name="changeType">Initial value of the changeType property.</param>
        /// <param name="changeName">Initial value of the changeName property.</param>
        /// <param name="oldLevel">Initial value of the oldLevel property.</param>
        /// <param name="newLevel">Initial value of the newLevel property.</param>
        /// <param name="historyDate">Initial value of the historyDate property.</param>
        public static History CreateHistory(global::System.Guid historyId, global::System.Guid deviceId, global::System.String changeType, global::System.String changeName, global::System.Int32 oldLevel, global::System.Int32 newLevel, global::System.DateTime historyDate)
        {
            History history = new History();
            history.historyId = historyId;
            history.deviceId = deviceId;
            history.changeType = changeType;
            history.changeName = changeName;
            history.oldLevel = oldLevel;
            history.newLevel = newLevel;
            history.historyDate = historyDate;
            return history;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid historyId
        {
            get
            {
                return _historyId;
            }
            set
            {
                if (_historyId != value)
                {
                    OnhistoryIdChanging(value);
                    ReportPropertyChanging("historyId");
                    _historyId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("historyId");
                    OnhistoryIdChanged();
                }
            }
        }
        private global::System.Guid _historyId;
        partial void OnhistoryIdChanging(global::System.Guid value);
        partial void OnhistoryIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
                _deviceId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("deviceId");
                OndeviceIdChanged();
            }
        }
        private global::System.Guid _deviceId;
        partial void OndeviceIdChanging(global::System.Guid value);
        partial void OndeviceIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String changeType
        {
            get
            {
                return _changeType;
            }
            set
            {
                OnchangeTypeChanging(value);
                ReportPropertyChanging("changeType");
                _changeType = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("changeType");
                OnchangeTypeChanged();
            }
        }
        private global::System.String _changeType;
        partial void OnchangeTypeChanging(global::System.String value);
        partial void OnchangeTypeChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String changeName
        {
            get
            {
                return _changeName;
            }
            set
            {
                OnchangeNameChanging(value);
                ReportPropertyChanging("changeName");
                _changeName = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("changeName");
                OnchangeNameChanged();
            }
        }
        private global::System.String _changeName;
        partial void OnchangeNameChanging(global::System.String value);
        partial void OnchangeNameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 oldLevel
        {
            get
            {
                return _oldLevel;
            }
            set
            {
                OnoldLevelChanging(value);
                ReportPropertyChanging("oldLevel");
                _oldLevel = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("oldLevel");
                OnoldLevelChanged();
            }
        }
        private global::System.Int32 _oldLevel;
        partial void OnoldLevelChanging(global::System.Int32 value);
        partial void OnoldLevelChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 newLevel
        {
            get
            {
                return _newLevel;
            }
            set
            {
                OnnewLevelChanging(value);
                ReportPropertyChanging("newLevel");
                _newLevel = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("newLevel");
                OnnewLevelChanged();
            }
        }
        private global::System.Int32 _newLevel;
        partial void OnnewLevelChanging(global::System.Int32 value);
        partial void OnnewLevelChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.DateTime historyDate
        {
            get
            {
                return _historyDate;
            }
            set
            {
                OnhistoryDateChanging(value);
                ReportPropertyChanging("historyDate");
                _historyDate = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("historyDate");
                OnhistoryDateChanged();
            }
        }
        private global::System.DateTime _historyDate;
        partial void OnhistoryDateChanging(global::System.DateTime value);
        partial void OnhistoryDateChanged();

        #endregion
    
    }

    #endregion

}
