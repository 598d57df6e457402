#pragma warning disable 1591

using System;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SELNERIO.ZWave.Data
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="ZWaveDevice")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class ZWaveDevice : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ZWaveDevice object.
        /// </summary>
        /// <param name="nodeId">Initial value of the nodeId property.</param>
        /// <param name="deviceName">Initial value of the deviceName property.</param>
        /// <param name="visible">Initial value of the visible property.</param>
        /// <param name="autoToggleOff">Initial value of the autoToggleOff property.</param>
        /// <param name="autoToggleSeconds">Initial value of the autoToggleSeconds property.</param>
        /// <param name="disablePolling">Initial value of the disablePolling property.</param>
        /// <param name="deviceProvider">Initial value of the deviceProvider property.</param>
        /// <param name="deviceId">Initial value of the deviceId property.</param>
        /// <param name="smartRoutePolling">Initial value of the smartRoutePolling property.</param>
        /// <param name="enableReporting">Initial value of the enableReporting property.</param>
        /// <param name="shortId">Initial value of the shortId property.</param>
        /// <param name="mobileHidden">Initial value of the mobileHidden property.</param>
        /// <param name="batteryLevel">Initial value of the batteryLevel property.</param>
        /// <param name="recoveryOldDevice">Initial value of the recoveryOldDevice property.</param>
        /// <param name="recoveryNewDevice">Initial value of the recoveryNewDevice property.</param>
        public static ZWaveDevice CreateZWaveDevice(global::System.Byte nodeId, global::System.String deviceName, global::System.Boolean visible, global::System.Boolean autoToggleOff, global::System.Int32 autoToggleSeconds, global::System.Boolean disablePolling, global::System.Int32 deviceProvider, global::System.Guid deviceId, global::System.Boolean smartRoutePolling, global::System.Boolean enableReporting, global::System.Int32 shortId, global::System.Boolean mobileHidden, global::System.Int32 batteryLevel, global::System.Boolean recoveryOldDevice, global::System.Boolean recoveryNewDevice)
        {
            ZWaveDevice zWaveDevice = new ZWaveDevice();
            zWaveDevice.nodeId = nodeId;
            zWaveDevice.deviceName = deviceName;
            zWaveDevice.visible = visible;
            zWaveDevice.autoToggleOff = autoToggleOff;
            zWaveDevice.autoToggleSeconds = autoToggleSeconds;
            zWaveDevice.disablePolling = disablePolling;
            zWaveDevice.deviceProvider = deviceProvider;
            zWaveDevice.deviceId = deviceId;
            zWaveDevice.smartRoutePolling = smartRoutePolling;
            zWaveDevice.enableReporting = enableReporting;
            zWaveDevice.shortId = shortId;
            zWaveDevice.mobileHidden = mobileHidden;
            zWaveDevice.batteryLevel = batteryLevel;
            zWaveDevice.recoveryOldDevice = recoveryOldDevice;
            zWaveDevice.recoveryNewDevice = recoveryNewDevice;
            return zWaveDevice;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Byte nodeId
        {
            get
            {
                return _nodeId;
            }
            set
            {
                this.ReportPropertyChanging("nodeId");
                _nodeId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("nodeId");
            }
        }
        private global::System.Byte _nodeId;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String deviceName
        {
            get
            {
                return _deviceName;
            }
            set
            {
                this.ReportPropertyChanging("deviceName");
                _deviceName = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("deviceName");
            }
        }
        private global::System.String _deviceName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> nextEventTime
        {
            get
            {
                return _nextEventTime;
            }
            set
            {
                this.ReportPropertyChanging("nextEventTime");
                _nextEventTime = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("nextEventTime");
            }
        }
        private global::System.Nullable<global::System.DateTime> _nextEventTime;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Boolean> nextEventPoweredOn
        {
            get
            {
                return _nextEventPoweredOn;
            }
            set
            {
                this.ReportPropertyChanging("nextEventPoweredOn");
                _nextEventPoweredOn = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("nextEventPoweredOn");
            }
        }
        private global::System.Nullable<global::System.Boolean> _nextEventPoweredOn;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> nextEventPowerLevel
        {
            get
            {
                return _nextEventPowerLevel;
            }
            set
            {
                this.ReportPropertyChanging("nextEventPowerLevel");
                _nextEventPowerLevel = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("nextEventPowerLevel");
            }
        }
        private global::System.Nullable<global::System.Int32> _nextEventPowerLevel;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean visible
        {
            get
            {
                return _visible;
            }
            set
            {
                this.ReportPropertyChanging("visible");
                _visible = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("visible");
            }
        }
        private global::System.Boolean _visible;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String deviceType
        {
            get
            {
                return _deviceType;
            }
            set
            {
                this.ReportPropertyChanging("deviceType");
                _deviceType = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("deviceType");
            }
        }
        private global::System.String _deviceType;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String deviceTypeOverridden
        {
            get
            {
                return _deviceTypeOverridden;
            }
            set
            {
                this.ReportPropertyChanging("deviceTypeOverridden");
                _deviceTypeOverridden = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("deviceTypeOverridden");
            }
        }
        private global::System.String _deviceTypeOverridden;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> displayOrder
        {
            get
            {
                return _displayOrder;
            }
            set
            {
                this.ReportPropertyChanging("displayOrder");
                _displayOrder = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("displayOrder");
            }
        }
        private global::System.Nullable<global::System.Int32> _displayOrder;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean autoToggleOff
        {
            get
            {
                return _autoToggleOff;
            }
            set
            {
                this.ReportPropertyChanging("autoToggleOff");
                _autoToggleOff = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("autoToggleOff");
            }
        }
        private global::System.Boolean _autoToggleOff;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 autoToggleSeconds
        {
            get
            {
                return _autoToggleSeconds;
            }
            set
            {
                this.ReportPropertyChanging("autoToggleSeconds");
                _autoToggleSeconds = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("autoToggleSeconds");
            }
        }
        private global::System.Int32 _autoToggleSeconds;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean disablePolling
        {
            get
            {
                return _disablePolling;
            }
            set
            {
                this.ReportPropertyChanging("disablePolling");
                _disablePolling = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("disablePolling");
            }
        }
        private global::System.Boolean _disablePolling;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 deviceProvider
        {
            get
            {
                return _deviceProvider;
            }
            set
            {
                this.ReportPropertyChanging("deviceProvider");
                _deviceProvider = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("deviceProvider");
            }
        }
        private global::System.Int32 _deviceProvider;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid deviceId
        {
            get
            {
                return _deviceId;
            }
            set
            {
                if (_deviceId != value)
                {
                    this.ReportPropertyChanging("deviceId");
                    _deviceId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("deviceId");
                }
            }
        }
        private global::System.Guid _deviceId;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String uniqueName
        {
            get
            {
                return _uniqueName;
            }
            set
            {
                this.ReportPropertyChanging("uniqueName");
                _uniqueName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("uniqueName");
            }
        }
        private global::System.String _uniqueName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> pollDelaySeconds
        {
            get
            {
                return _pollDelaySeconds;
            }
            set
            {
                this.ReportPropertyChanging("pollDelaySeconds");
                _pollDelaySeconds = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("pollDelaySeconds");
            }
        }
        private global::System.Nullable<global::System.Int32> _pollDelaySeconds;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean smartRoutePolling
        {
            get
            {
                return _smartRoutePolling;
            }
            set
            {
                this.ReportPropertyChanging("smartRoutePolling");
                _smartRoutePolling = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("smartRoutePolling");
            }
        }
        private global::System.Boolean _smartRoutePolling;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String deviceProviderName
        {
            get
            {
                return _deviceProviderName;
            }
            set
            {
                this.ReportPropertyChanging("deviceProviderName");
                _deviceProviderName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("deviceProviderName");
            }
        }
        private global::System.String _deviceProviderName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean enableReporting
        {
            get
            {
                return _enableReporting;
            }
            set
            {
                this.ReportPropertyChanging("enableReporting");
                _enableReporting = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("enableReporting");
            }
        }
        private global::System.Boolean _enableReporting;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 shortId
        {
            get
            {
                return _shortId;
            }
            set
            {
                this.ReportPropertyChanging("shortId");
                _shortId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("shortId");
            }
        }
        private global::System.Int32 _shortId;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean mobileHidden
        {
            get
            {
                return _mobileHidden;
            }
            set
            {
                this.ReportPropertyChanging("mobileHidden");
                _mobileHidden = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("mobileHidden");
            }
        }
        private global::System.Boolean _mobileHidden;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Boolean> pushUpdates
        {
            get
            {
                return _pushUpdates;
            }
            set
            {
                this.ReportPropertyChanging("pushUpdates");
                _pushUpdates = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("pushUpdates");
            }
        }
        private global::System.Nullable<global::System.Boolean> _pushUpdates;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 batteryLevel
        {
            get
            {
                return _batteryLevel;
            }
            set
            {
                this.ReportPropertyChanging("batteryLevel");
                _batteryLevel = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("batteryLevel");
            }
        }
        private global::System.Int32 _batteryLevel;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean recoveryOldDevice
        {
            get
            {
                return _recoveryOldDevice;
            }
            set
            {
                this.ReportPropertyChanging("recoveryOldDevice");
                _recoveryOldDevice = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("recoveryOldDevice");
            }
        }
        private global::System.Boolean _recoveryOldDevice;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean recoveryNewDevice
        {
            get
            {
                return _recoveryNewDevice;
            }
            set
            {
                this.ReportPropertyChanging("recoveryNewDevice");
                _recoveryNewDevice = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("recoveryNewDevice");
            }
        }
        private global::System.Boolean _recoveryNewDevice;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_zwaveDevices_DevicePresets", "DevicePresets")]
        public EntityCollection<DevicePresets> DevicePresets
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<DevicePresets>("zwaveModel.FK_zwaveDevices_DevicePresets", "DevicePresets");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<DevicePresets>("zwaveModel.FK_zwaveDevices_DevicePresets", "DevicePresets", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_DeviceMirrors_ZWaveDevices", "DeviceMirrors")]
        public EntityCollection<DeviceMirror> DeviceMirrors
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<DeviceMirror>("zwaveModel.FK_DeviceMirrors_ZWaveDevices", "DeviceMirrors");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<DeviceMirror>("zwaveModel.FK_DeviceMirrors_ZWaveDevices", "DeviceMirrors", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_DeviceMirrors_ZWaveDevices_md", "DeviceMirrors")]
        public EntityCollection<DeviceMirror> DeviceMirrors1
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<DeviceMirror>("zwaveModel.FK_DeviceMirrors_ZWaveDevices_md", "DeviceMirrors");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<DeviceMirror>("zwaveModel.FK_DeviceMirrors_ZWaveDevices_md", "DeviceMirrors", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_SecurityPasswordDevices_Scene", "SecurityPasswordDevice")]
        public EntityCollection<SecurityPasswordDevice> SecurityPasswordDevices
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<SecurityPasswordDevice>("zwaveModel.FK_SecurityPasswordDevices_Scene", "SecurityPasswordDevice");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<SecurityPasswordDevice>("zwaveModel.FK_SecurityPasswordDevices_Scene", "SecurityPasswordDevice", value);
                }
            }
        }

        #endregion
    }
}
#pragma warning restore 1591
