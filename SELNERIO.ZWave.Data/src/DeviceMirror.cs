/*
 * Entity Framework entity for a link between a host device and a mirror device, plus static
 * helpers that add or remove such links. Each helper opens and disposes its own context from
 * Context.getContext and saves before returning. A row holds its key mirrorId, the host deviceId
 * and the target mirrorToDeviceId. The setters raise the change notifications the ObjectContext
 * uses to track edits until SaveChanges. Two pairs of navigation properties reach a related
 * ZWaveDevice through two distinct associations.
 */
using System;
using System.ComponentModel;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SELNERIO.ZWave.Data
{
    [EdmEntityTypeAttribute(NamespaceName = "zwaveModel", Name = "DeviceMirror")]
    [Serializable()]
    [DataContractAttribute(IsReference = true)]
    public class DeviceMirror : EntityObject
    {
        /// <summary>
        /// Inserts a new link under a fresh random key. No lookup is made for an existing pair
        /// first, so calling this twice with the same ids adds a second row unless the database
        /// refuses it.
        /// </summary>
        public static void mirrorDevice(Guid hostDeviceId, Guid mirrorDeviceId)
        {
            using (zwaveEntities ctx = Context.getContext())
            {
                ctx.DeviceMirrors.Select(dd => dd);
                DeviceMirror mirror = new DeviceMirror() { mirrorId = Guid.NewGuid(), deviceId = hostDeviceId, mirrorToDeviceId = mirrorDeviceId };
                ctx.AddToDeviceMirrors(mirror);
                ctx.SaveChanges();
            }
        }

        /// <summary>
        /// Deletes only the first row matching the host and target pair. If no row matches, nothing
        /// is deleted or saved and no error is raised, so a second call for the same pair does
        /// nothing.
        /// </summary>
        public static void deleteMirrorDevice(Guid hostDeviceId, Guid mirrorDeviceId)
        {
            using (zwaveEntities ctx = Context.getContext())
            {
                DeviceMirror mirror = ctx.DeviceMirrors.Where(d => d.deviceId == hostDeviceId && d.mirrorToDeviceId == mirrorDeviceId).FirstOrDefault();
                if (mirror != null)
                {
                    ctx.DeleteObject(mirror);
                    ctx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Builds a detached entity with all three required ids set. It is not attached to any
        /// context, so the caller must add it and call SaveChanges for it to be stored.
        /// </summary>
        public static DeviceMirror CreateDeviceMirror(Guid mirrorId, Guid deviceId, Guid mirrorToDeviceId)
        {
            DeviceMirror deviceMirror = new DeviceMirror();
            deviceMirror.mirrorId = mirrorId;
            deviceMirror.deviceId = deviceId;
            deviceMirror.mirrorToDeviceId = mirrorToDeviceId;
            return deviceMirror;
        }

        /// <summary>
        /// Entity key. The setter returns early when the value is unchanged, so assigning the same
        /// key raises no change notification.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [DataMemberAttribute()]
        public Guid mirrorId
        {
            get
            {
                return _mirrorId;
            }
            set
            {
                if (_mirrorId != value)
                {
                    ReportPropertyChanging("mirrorId");
                    _mirrorId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("mirrorId");
                }
            }
        }
        private Guid _mirrorId;

        /// <summary>
        /// Host device of the link. Unlike mirrorId, this setter reports a change even when the new
        /// value equals the old one.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public Guid deviceId
        {
            get
            {
                return _deviceId;
            }
            set
            {
                ReportPropertyChanging("deviceId");
                _deviceId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("deviceId");
            }
        }
        private Guid _deviceId;

        /// <summary>
        /// Device the host is mirrored to. It is set and reported the same way as deviceId.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public Guid mirrorToDeviceId
        {
            get
            {
                return _mirrorToDeviceId;
            }
            set
            {
                ReportPropertyChanging("mirrorToDeviceId");
                _mirrorToDeviceId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("mirrorToDeviceId");
            }
        }
        private Guid _mirrorToDeviceId;

        /// <summary>
        /// Reads and writes the Value of the same EntityReference that ZWaveDevicesReference
        /// returns, through the FK_DeviceMirrors_ZWaveDevices association.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_DeviceMirrors_ZWaveDevices", "ZWaveDevice")]
        public ZWaveDevice ZWaveDevices
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ZWaveDevice>("zwaveModel.FK_DeviceMirrors_ZWaveDevices", "ZWaveDevice").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ZWaveDevice>("zwaveModel.FK_DeviceMirrors_ZWaveDevices", "ZWaveDevice").Value = value;
            }
        }

        /// <summary>
        /// Exposes the reference object itself rather than its value. The setter ignores null and
        /// only initializes the relationship when a reference is supplied.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<ZWaveDevice> ZWaveDevicesReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ZWaveDevice>("zwaveModel.FK_DeviceMirrors_ZWaveDevices", "ZWaveDevice");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<ZWaveDevice>("zwaveModel.FK_DeviceMirrors_ZWaveDevices", "ZWaveDevice", value);
                }
            }
        }

        /// <summary>
        /// Second navigation to a ZWaveDevice, through the separate
        /// FK_DeviceMirrors_ZWaveDevices_md association, so each link carries two independent
        /// device references.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_DeviceMirrors_ZWaveDevices_md", "ZWaveDevice")]
        public ZWaveDevice ZWaveDevices1
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ZWaveDevice>("zwaveModel.FK_DeviceMirrors_ZWaveDevices_md", "ZWaveDevice").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ZWaveDevice>("zwaveModel.FK_DeviceMirrors_ZWaveDevices_md", "ZWaveDevice").Value = value;
            }
        }

        /// <summary>
        /// Reference object for ZWaveDevices1. Like ZWaveDevicesReference, a null assignment is
        /// ignored.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<ZWaveDevice> ZWaveDevices1Reference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ZWaveDevice>("zwaveModel.FK_DeviceMirrors_ZWaveDevices_md", "ZWaveDevice");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<ZWaveDevice>("zwaveModel.FK_DeviceMirrors_ZWaveDevices_md", "ZWaveDevice", value);
                }
            }
        }
    }
}
