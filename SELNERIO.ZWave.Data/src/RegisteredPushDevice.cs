/*
 * Maps the zwaveModel RegisteredPushDevice entity and adds static helpers that save, list and
 * remove registrations. Each helper works inside its own using block over Context.getContext().
 * Registrations are matched by pushId when saving but by pushDeviceId when removing. The scalar
 * properties use the same tracked setters as the other entities, with pushId and deviceName
 * nullable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using SELNERIO.Common;

namespace SELNERIO.ZWave.Data
{
    [EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="RegisteredPushDevice")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class RegisteredPushDevice : EntityObject
    {
        /// <summary>
        /// Sets only the key and the type; pushId and deviceName stay null. saveRegisteredDevice
        /// builds its own instance instead of calling this factory.
        /// </summary>
        public static RegisteredPushDevice CreateRegisteredPushDevice(global::System.Guid pushDeviceId, global::System.Int32 deviceType)
        {
            return new RegisteredPushDevice
            {
                pushDeviceId = pushDeviceId,
                deviceType = deviceType
            };
        }


        #region Primitive Properties
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid pushDeviceId
        {
            get
            {
                return _pushDeviceId;
            }
            set
            {
                if (_pushDeviceId != value)
                {
                    OnpushDeviceIdChanging(value);
                    ReportPropertyChanging("pushDeviceId");
                    _pushDeviceId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("pushDeviceId");
                    OnpushDeviceIdChanged();
                }
            }
        }
        private global::System.Guid _pushDeviceId;
        partial void OnpushDeviceIdChanging(global::System.Guid value);
        partial void OnpushDeviceIdChanged();
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 deviceType
        {
            get
            {
                return _deviceType;
            }
            set
            {
                OndeviceTypeChanging(value);
                ReportPropertyChanging("deviceType");
                _deviceType = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("deviceType");
                OndeviceTypeChanged();
            }
        }
        private global::System.Int32 _deviceType;
        partial void OndeviceTypeChanging(global::System.Int32 value);
        partial void OndeviceTypeChanged();
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String pushId
        {
            get
            {
                return _pushId;
            }
            set
            {
                OnpushIdChanging(value);
                ReportPropertyChanging("pushId");
                // The true argument marks the column nullable, so null is stored without an
                // exception, unlike the required names of the irrigation entities.
                _pushId = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("pushId");
                OnpushIdChanged();
            }
        }
        private global::System.String _pushId;
        partial void OnpushIdChanging(global::System.String value);
        partial void OnpushIdChanged();
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String deviceName
        {
            get
            {
                return _deviceName;
            }
            set
            {
                OndeviceNameChanging(value);
                ReportPropertyChanging("deviceName");
                _deviceName = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("deviceName");
                OndeviceNameChanged();
            }
        }
        private global::System.String _deviceName;
        partial void OndeviceNameChanging(global::System.String value);
        partial void OndeviceNameChanged();

        #endregion

        #region events and intervals

        /// <summary>
        /// Inserts or updates a registration matched by pushId. For example, an existing row named
        /// "Kitchen", saved with "Hall" and updateNameIfExists false, keeps "Kitchen" but takes the
        /// new deviceType. A new apid gets a fresh Guid key and the passed name, even when that
        /// name is null.
        /// </summary>
        public static void saveRegisteredDevice(string apid, string deviceName, PushDeviceType deviceType, bool updateNameIfExists)
        {
            using (var context = Context.getContext())
            {
                // If several rows share the same pushId, FirstOrDefault updates only one of them,
                // and with no ordering it is not fixed which one.
                var pushDevice = context.RegisteredPushDevices.Where(d => d.pushId == apid).FirstOrDefault();

                // Records whether the row existed before the new device is created below, because
                // pushDevice is no longer null afterward.
                var existing = pushDevice != null;
                
                //if no device found then create new one and set defaults
                if (pushDevice == null)
                {
                    pushDevice = new RegisteredPushDevice();
                    pushDevice.pushDeviceId = Guid.NewGuid();
                    pushDevice.deviceName = deviceName;
                    // This only queues the new object for insert; SaveChanges below writes it
                    // together with its pushId and deviceType.
                    context.AddToRegisteredPushDevices(pushDevice);
                }

                // Also assigned for existing rows, where the value already equals the matched
                // pushId; the setter still reports the change.
                pushDevice.pushId = apid;
                
                //do not update shared device name if updating name is not allowed and this is not a new 
                if ((deviceName != null) && (existing && updateNameIfExists))
                {
                    pushDevice.deviceName = deviceName;
                }

                // Stored as its int value because the column is Int32. deviceType is overwritten
                // on every call, whether the row is new or existing.
                pushDevice.deviceType = (int)deviceType;
                // A single SaveChanges commits the insert or the update. Any database error
                // propagates to the caller, and the using block still disposes the context.
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Convenience overload: it always lets a non-null deviceName replace the name of an
        /// existing row.
        /// </summary>
        public static void saveRegisteredDevice(string apid, string deviceName, PushDeviceType deviceType)
        {
            RegisteredPushDevice.saveRegisteredDevice(apid, deviceName, deviceType, true);
        }

        /// <summary>
        /// Projects directly into RegisteredPushDeviceDto inside the query, so no tracked entities
        /// are returned. ToList runs the query before the context is disposed, which a deferred
        /// query could not survive. The result is an empty list when there are no rows.
        /// </summary>
        public static List<RegisteredPushDeviceDto> getRegisteredDevices()
        {
            using (var context = Context.getContext())
            {
                return context.RegisteredPushDevices.Select(d => new RegisteredPushDeviceDto() 
                {   pushDeviceId = d.pushDeviceId,
                    pushId = d.pushId, 
                    deviceType = d.deviceType, 
                    deviceName = d.deviceName 
                }).ToList<RegisteredPushDeviceDto>();
            }
        }

        public static void removeRegisteredDevice(Guid pushDeviceId)
        {
            using (var context = Context.getContext())
            {
                // Looks up by the entity key, so at most one row can match.
                var pushDevice = context.RegisteredPushDevices.Where(d => d.pushDeviceId == pushDeviceId).FirstOrDefault();

                //if no device found exit
                if (pushDevice != null) 
                {
                    // DeleteObject only marks the entity as deleted; nothing leaves the database
                    // until SaveChanges. An unknown id makes the method do nothing, without an
                    // error.
                    context.DeleteObject(pushDevice);
                    context.SaveChanges();
                }
            }
        }

        #endregion

    }
}
