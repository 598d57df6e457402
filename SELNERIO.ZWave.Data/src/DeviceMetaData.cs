/*
 * Keeps free-form string settings per device, one row per deviceId and dataName pair, with
 * dataValue holding the text. setDeviceMetaData inserts or updates that pair, clearDeviceMetaData
 * deletes it, and getDeviceMetaData returns its value or null when it is absent. The typed getters
 * build on getDeviceMetaData: they use an enum member's name as dataName and parse the text into
 * an int or a bool, with a fixed result when the value is absent or unparsable. Each static method
 * opens and disposes its own context.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq;
using System.Runtime.Serialization;

namespace SELNERIO.ZWave.Data
{
    [EdmEntityType(NamespaceName = "zwaveModel", Name = "DeviceMetaData")]
    [Serializable]
    [DataContract(IsReference = true)]
    public partial class DeviceMetaData: EntityObject
    {
        private Guid _metaDataId;

        /// <summary>
        /// Entity key; setDeviceMetaData generates it with Guid.NewGuid when it inserts a new pair.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public Guid metaDataId
        {
            get { return _metaDataId; }
            set
            {
                // Only the key setter skips notification for an unchanged value.
                if (_metaDataId != value)
                {
                    OnmetaDataIdChanging(value);
                    ReportPropertyChanging("metaDataId");
                    _metaDataId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("metaDataId");
                    OnmetaDataIdChanged();
                }
            }
        }

        #region static helper methods
        /// <summary>
        /// Members are used by name as dataName, so DeviceCodeMax is stored under the text
        /// "DeviceCodeMax".
        /// </summary>
        public enum MetaDataKeys
        {
            DeviceCodeMax
        }

        public static int? getDeviceDoorCodeMax(Guid deviceId)
        {
            // TryParse overwrites this on failure, so a stored value that is not a number yields
            // 0.
            int result = -1;

            var value = getDeviceMetaData(deviceId, MetaDataKeys.DeviceCodeMax.ToString());
            if (value != null)
            {
                int.TryParse(value, out result);
            }

            // An absent value gives null and a present one gives the parsed number, so "12" gives
            // 12 and "abc" gives 0.
            if (value != null)
                return result;
            else return null;
        }

        public static void setDeviceMetaData(Guid deviceId, DeviceMetaData.MetaDataKeys key, string value)
        {
            // Passes the enum member's name as dataName.
            setDeviceMetaData(deviceId, key.ToString(), value);
        }

        public static void setDeviceMetaData(Guid deviceId, string dataName, string dataValue)
        {
            using (var context = SELNERIO.ZWave.Data.Context.getContext())
            {
                // Upsert on the deviceId and dataName pair: an existing row keeps its id and only
                // its value is replaced.
                var entity = context.DeviceMetaData.Where(d => d.deviceId == deviceId && d.dataName == dataName).FirstOrDefault();
                if (entity == null)
                {
                    entity = new SELNERIO.ZWave.Data.DeviceMetaData();
                    entity.metaDataId = Guid.NewGuid();
                    entity.dataName = dataName;
                    entity.deviceId = deviceId;
                    context.AddToDeviceMetaData(entity);
                }
                // dataValue is not nullable, so passing null here throws instead of clearing the
                // setting; clearDeviceMetaData removes a setting.
                entity.dataValue = dataValue;
                context.SaveChanges();
            }
        }

        public static void clearDeviceMetaData(Guid deviceId, string dataName)
        {
            using (var context = SELNERIO.ZWave.Data.Context.getContext())
            {
                var entity = context.DeviceMetaData.Where(d => d.deviceId == deviceId && d.dataName == dataName).FirstOrDefault();
                // Deleting a pair that does not exist does nothing.
                if (entity != null)
                {
                    context.DeviceMetaData.DeleteObject(entity);
                    context.SaveChanges();
                }
            }
        }

        public static string getDeviceMetaData(Guid deviceId, string dataName)
        {
            using (var context = SELNERIO.ZWave.Data.Context.getContext())
            {
                var entity = context.DeviceMetaData.Where(d => d.deviceId == deviceId && d.dataName == dataName).FirstOrDefault(); ;
                // The setter rejects null values, so null here stands for no row.
                return entity == null ? null : entity.dataValue;
            }
        }

        public static bool getDeviceAllowRoomManagerUse(Guid deviceId)
        {
            bool result;
            // The result is inverted. bool.TryParse accepts "true" or "false" in any letter case,
            // and an absent or unparsable value leaves result false, which returns true.
            bool.TryParse(getDeviceMetaData(deviceId, SELNERIO.Common.DeviceMetaDataKeys.DisableRoomManagerUse.ToString()), out result);
            return !result;
        }

        public static bool getQueueCommandsUntilWake(Guid deviceId)
        {
            bool result;
            // An absent or unparsable value gives false; a stored "true" in any letter case gives
            // true.
            bool.TryParse(getDeviceMetaData(deviceId, SELNERIO.Common.DeviceMetaDataKeys.DeviceQueueCommandsUntilWake.ToString()), out result);
            return result;
        }

        /// <summary>
        /// Absent means false. A stored value is parsed, so "true" gives true
        /// and anything that does not parse as true gives false.
        /// </summary>
        public static bool getNeverUseSecureComms(Guid deviceId)
        {
            bool result;
            string data = getDeviceMetaData(deviceId, SELNERIO.Common.DeviceMetaDataKeys.DeviceNeverUseSecureComms.ToString());
            if (data == null)
            {
                return false; //legacy -- presently supporting Schlage using security
            }
            bool.TryParse(data, out result);
            return result;
        }

        public static bool getShouldOfflineOnFailedPoll(Guid deviceId)
        {
            bool result;
            string data = getDeviceMetaData(deviceId, SELNERIO.Common.DeviceMetaDataKeys.DeviceShouldOfflineOnFailedPoll.ToString());
            // Same rule as getNeverUseSecureComms: an absent value gives false, otherwise the
            // stored text is parsed.
            if (data == null)
            {
                return false;
            }
            bool.TryParse(data, out result);
            return result;
        }
        
        public static List<DeviceMetaData> getAllDeviceMetaData()
        {
            using (var context = SELNERIO.ZWave.Data.Context.getContext())
            {
                // AsEnumerable loads every row, and the new DeviceMetaData objects are built in
                // memory, because LINQ to Entities cannot construct a mapped entity type inside a
                // query. The copies are attached to no context, so changes made to them are not
                // saved.
                return context.DeviceMetaData.AsEnumerable().Select(d => new DeviceMetaData()
                    {
                        dataName = d.dataName,
                        dataValue = d.dataValue,
                        deviceId = d.deviceId,
                        metaDataId = d.metaDataId
                    }).ToList();
            }
        }
        #endregion
    
        /// <summary>
        /// setDeviceMetaData looks up this id together with dataName before inserting, so repeated
        /// calls update one row instead of adding another.
        /// </summary>
        private Guid _deviceId;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public Guid deviceId
        {
            get { return _deviceId; }
            set
            {
                OndeviceIdChanging(value);
                ReportPropertyChanging("deviceId");
                _deviceId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("deviceId");
                OndeviceIdChanged();
            }
        }

        private string _dataName;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string dataName
        {
            get { return _dataName; }
            set
            {
                OndataNameChanging(value);
                ReportPropertyChanging("dataName");
                // A null name is rejected, because the column is not nullable.
                _dataName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("dataName");
                OndataNameChanged();
            }
        }
    
        private string _dataValue;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string dataValue
        {
            get { return _dataValue; }
            set
            {
                OndataValueChanging(value);
                ReportPropertyChanging("dataValue");
                _dataValue = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("dataValue");
                OndataValueChanged();
            }
        }

        public static DeviceMetaData CreateDeviceMetaData(global::System.Guid metaDataId, global::System.Guid deviceId, global::System.String dataName, global::System.String dataValue)
        {
            // Builds an unattached entity; nothing is saved, and no check is made that the
            // deviceId and dataName pair is unique.
            DeviceMetaData DeviceMetaData = new DeviceMetaData();
            DeviceMetaData.metaDataId = metaDataId;
            DeviceMetaData.deviceId = deviceId;
            DeviceMetaData.dataName = dataName;
            DeviceMetaData.dataValue = dataValue;
            return DeviceMetaData;
        }
        #region Partial Methods
    
        /// <summary>
        /// Hooks that are never implemented are dropped along with their calls.
        /// </summary>
        partial void OnmetaDataIdChanging(Guid value);
        partial void OnmetaDataIdChanged();
        partial void OndeviceIdChanging(Guid value);
        partial void OndeviceIdChanged();
        partial void OndataNameChanging(global::System.String value);
        partial void OndataNameChanged();
        partial void OndataValueChanging(global::System.String value);
        partial void OndataValueChanged();
        
        #endregion
    }
}
