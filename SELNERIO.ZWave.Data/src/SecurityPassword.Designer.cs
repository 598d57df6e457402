namespace SELNERIO.ZWave.Data
{
    #region Entities

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Entity.Core.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="SecurityPassword")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public partial class SecurityPassword : global::System.Data.Entity.Core.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new SecurityPassword object.
        /// </summary>
        /// <param name="passwordId">Initial value of the passwordId property.</param>
        /// <param name="passwordName">Initial value of the passwordName property.</param>
        /// <param name="password">Initial value of the password property.</param>
        /// <param name="viewAllDevices">Initial value of the viewAllDevices property.</param>
        /// <param name="interactAllDevices">Initial value of the interactAllDevices property.</param>
        /// <param name="viewAllScenes">Initial value of the viewAllScenes property.</param>
        /// <param name="active">Initial value of the active property.</param>
        public static SecurityPassword CreateSecurityPassword(global::System.Guid passwordId, global::System.String passwordName, global::System.String password, global::System.Boolean viewAllDevices, global::System.Boolean interactAllDevices, global::System.Boolean viewAllScenes, global::System.Boolean active)
        {
            SecurityPassword securityPassword = new SecurityPassword();
            securityPassword.passwordId = passwordId;
            securityPassword.passwordName = passwordName;
            securityPassword.password = password;
            securityPassword.viewAllDevices = viewAllDevices;
            securityPassword.interactAllDevices = interactAllDevices;
            securityPassword.viewAllScenes = viewAllScenes;
            securityPassword.active = active;
            return securityPassword;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid passwordId
        {
            get
            {
                return _passwordId;
            }
            set
            {
                if (_passwordId != value)
                {
                    OnpasswordIdChanging(value);
                    ReportPropertyChanging("passwordId");
                    _passwordId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("passwordId");
                    OnpasswordIdChanged();
                }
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
        public global::System.String passwordName
        {
            get
            {
                return _passwordName;
            }
            set
            {
                OnpasswordNameChanging(value);
                ReportPropertyChanging("passwordName");
                _passwordName = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("passwordName");
                OnpasswordNameChanged();
            }
        }
        private global::System.String _passwordName;
        partial void OnpasswordNameChanging(global::System.String value);
        partial void OnpasswordNameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String password
        {
            get
            {
                return _password;
            }
            set
            {
                OnpasswordChanging(value);
                ReportPropertyChanging("password");
                _password = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("password");
                OnpasswordChanged();
            }
        }
        private global::System.String _password;
        partial void OnpasswordChanging(global::System.String value);
        partial void OnpasswordChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean viewAllDevices
        {
            get
            {
                return _viewAllDevices;
            }
            set
            {
                OnviewAllDevicesChanging(value);
                ReportPropertyChanging("viewAllDevices");
                _viewAllDevices = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("viewAllDevices");
                OnviewAllDevicesChanged();
            }
        }
        private global::System.Boolean _viewAllDevices;
        partial void OnviewAllDevicesChanging(global::System.Boolean value);
        partial void OnviewAllDevicesChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean interactAllDevices
        {
            get
            {
                return _interactAllDevices;
            }
            set
            {
                OninteractAllDevicesChanging(value);
                ReportPropertyChanging("interactAllDevices");
                _interactAllDevices = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("interactAllDevices");
                OninteractAllDevicesChanged();
            }
        }
        private global::System.Boolean _interactAllDevices;
        partial void OninteractAllDevicesChanging(global::System.Boolean value);
        partial void OninteractAllDevicesChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean viewAllScenes
        {
            get
            {
                return _viewAllScenes;
            }
            set
            {
                OnviewAllScenesChanging(value);
                ReportPropertyChanging("viewAllScenes");
                _viewAllScenes = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("viewAllScenes");
                OnviewAllScenesChanged();
            }
        }
        private global::System.Boolean _viewAllScenes;
        partial void OnviewAllScenesChanging(global::System.Boolean value);
        partial void OnviewAllScenesChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
                _active = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("active");
                OnactiveChanged();
            }
        }
        private global::System.Boolean _active;
        partial void OnactiveChanging(global::System.Boolean value);
        partial void OnactiveChanged();

        #endregion
    
    }

    #endregion

    
}
