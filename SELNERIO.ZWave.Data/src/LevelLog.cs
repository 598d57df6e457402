/*
 * Maps the zwaveModel LevelLog entity: a keyed record of an integer level value for a device at a
 * given date. It has only scalar properties and no navigation properties, so deviceId is an
 * unlinked Guid here. Setters follow the same tracked sequence of hook, notify, store, notify,
 * with only the key setter skipping unchanged values.
 */
namespace SELNERIO.ZWave.Data
{
    using System;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    [EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="LevelLog")]
    public partial class LevelLog : EntityObject
    {
        /// <summary>
        /// Sets all four columns through their setters, so the new object raises a change
        /// notification for each. The object is not added to any context here.
        /// </summary>
        public static LevelLog CreateLevelLog(global::System.Guid logId, global::System.Guid deviceId, global::System.DateTime logDate, global::System.Int32 levelValue)
        {
            return new LevelLog() { logId = logId, deviceId = deviceId, logDate = logDate, levelValue = levelValue };
        }

        #region Primitive Properties
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid logId
        {
            get
            {
                return _logId;
            }
            set
            {
                // Equality check: assigning the same logId again raises no Changing or Changed
                // notifications.
                if (_logId != value)
                {
                    OnlogIdChanging(value);
                    ReportPropertyChanging("logId");
                    _logId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("logId");
                    OnlogIdChanged();
                }
            }
        }
        private global::System.Guid _logId;
        partial void OnlogIdChanging(global::System.Guid value);
        partial void OnlogIdChanged();
    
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
    
        /// <summary>
        /// Non-nullable DateTime: if it is never set, default(DateTime) is the value that gets
        /// saved.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime logDate
        {
            get
            {
                return _logDate;
            }
            set
            {
                OnlogDateChanging(value);
                ReportPropertyChanging("logDate");
                _logDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("logDate");
                OnlogDateChanged();
            }
        }
        private global::System.DateTime _logDate;
        partial void OnlogDateChanging(global::System.DateTime value);
        partial void OnlogDateChanged();
    
        /// <summary>
        /// Any Int32 is accepted; no range is enforced in this class.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 levelValue
        {
            get
            {
                return _levelValue;
            }
            set
            {
                OnlevelValueChanging(value);
                ReportPropertyChanging("levelValue");
                _levelValue = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("levelValue");
                OnlevelValueChanged();
            }
        }
        private global::System.Int32 _levelValue;
        partial void OnlevelValueChanging(global::System.Int32 value);
        partial void OnlevelValueChanged();

        #endregion

    }
}
