namespace SELNERIO.ZWave.Data
{
    #region Entities

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Entity.Core.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="Setting")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public partial class Setting : global::System.Data.Entity.Core.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Setting object.
        /// </summary>
        /// <param name="settingName">Initial value of the settingName property.</param>
        /// <param name="settingValue">Initial value of the settingValue property.</param>
        public static Setting CreateSetting(global::System.String settingName, global::System.String settingValue)
        {
            Setting setting = new Setting();
            setting.settingName = settingName;
            setting.settingValue = settingValue;
            return setting;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String settingName
        {
            get
            {
                return _settingName;
            }
            set
            {
                if (_settingName != value)
                {
                    OnsettingNameChanging(value);
                    ReportPropertyChanging("settingName");
                    _settingName = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("settingName");
                    OnsettingNameChanged();
                }
            }
        }
        private global::System.String _settingName;
        partial void OnsettingNameChanging(global::System.String value);
        partial void OnsettingNameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String settingValue
        {
            get
            {
                return _settingValue;
            }
            set
            {
                OnsettingValueChanging(value);
                ReportPropertyChanging("settingValue");
                _settingValue = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("settingValue");
                OnsettingValueChanged();
            }
        }
        private global::System.String _settingValue;
        partial void OnsettingValueChanging(global::System.String value);
        partial void OnsettingValueChanged();

        #endregion

    
    }

    #endregion
    
}
