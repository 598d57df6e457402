using System;
using System.ComponentModel;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;
namespace SELNERIO.ZWave.Data
{
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Entity.Core.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="SecurityPasswordDevice")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public partial class SecurityPasswordDevice : global::System.Data.Entity.Core.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new SecurityPasswordDevice object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="passwordId">Initial value of the passwordId property.</param>
        /// <param name="deviceId">Initial value of the deviceId property.</param>
        /// <param name="view">Initial value of the view property.</param>
        /// <param name="interact">Initial value of the interact property.</param>
        public static SecurityPasswordDevice CreateSecurityPasswordDevice(global::System.Guid id, global::System.Guid passwordId, global::System.Guid deviceId, global::System.Boolean view, global::System.Boolean interact)
        {
            SecurityPasswordDevice securityPasswordDevice = new SecurityPasswordDevice();
            securityPasswordDevice.id = id;
            securityPasswordDevice.passwordId = passwordId;
            securityPasswordDevice.deviceId = deviceId;
            securityPasswordDevice.view = view;
            securityPasswordDevice.interact = interact;
            return securityPasswordDevice;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid id
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    OnidChanging(value);
                    ReportPropertyChanging("id");
                    _id = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("id");
                    OnidChanged();
                }
            }
        }
        private global::System.Guid _id;
        partial void OnidChanging(global::System.Guid value);
        partial void OnidChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid passwordId
        {
            get
            {
                return _passwordId;
            }
            set
            {
                OnpasswordIdChanging(value);
                ReportPropertyChanging("passwordId");
                _passwordId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("passwordId");
                OnpasswordIdChanged();
            }
        }
        private global::System.Guid _passwordId;
        partial void OnpasswordIdChanging(global::System.Guid value);
        partial void OnpasswordIdChanged();
    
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
        public global::System.Boolean view
        {
            get
            {
                return _view;
            }
            set
            {
                OnviewChanging(value);
                ReportPropertyChanging("view");
                _view = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("view");
                OnviewChanged();
            }
        }
        private global::System.Boolean _view;
        partial void OnviewChanging(global::System.Boolean value);
        partial void OnviewChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean interact
        {
            get
            {
                return _interact;
            }
            set
            {
                OninteractChanging(value);
                ReportPropertyChanging("interact");
                _interact = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("interact");
                OninteractChanged();
            }
        }
        private global::System.Boolean _interact;
        partial void OninteractChanging(global::System.Boolean value);
        partial void OninteractChanged();

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_SecurityPasswordDevices_Scene", "ZWaveDevice")]
        public global::SELNERIO.ZWave.Data.ZWaveDevice ZWaveDevice
        {
            get
            {
                return ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::SELNERIO.ZWave.Data.ZWaveDevice>("zwaveModel.FK_SecurityPasswordDevices_Scene", "ZWaveDevice").Value;
            }
            set
            {
                ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::SELNERIO.ZWave.Data.ZWaveDevice>("zwaveModel.FK_SecurityPasswordDevices_Scene", "ZWaveDevice").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Entity.Core.Objects.DataClasses.EntityReference<global::SELNERIO.ZWave.Data.ZWaveDevice> ZWaveDeviceReference
        {
            get
            {
                return ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::SELNERIO.ZWave.Data.ZWaveDevice>("zwaveModel.FK_SecurityPasswordDevices_Scene", "ZWaveDevice");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<global::SELNERIO.ZWave.Data.ZWaveDevice>("zwaveModel.FK_SecurityPasswordDevices_Scene", "ZWaveDevice", value);
                }
            }
        }

        #endregion

    }

    #endregion
    
}
