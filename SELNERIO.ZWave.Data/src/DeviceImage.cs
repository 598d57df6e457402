/*
 * Stores one image per image type, keyed by the enum member's name in imageName. getDeviceImage
 * reads an image by type or by id and returns a DTO or null. setDeviceImage inserts or replaces
 * the bytes for a type and returns that row's id. toList holds the projection into DeviceImageDTO
 * that both getDeviceImage overloads share. Each static method uses its own disposed context, and
 * the entity setters report changes to the framework's change tracking through the paired partial
 * hooks.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq;
using System.Runtime.Serialization;
using SELNERIO.Common;

namespace SELNERIO.ZWave.Data
{
    [EdmEntityType(NamespaceName = "zwaveModel", Name = "DeviceImage")]
    [Serializable]
    [DataContract(IsReference=true)]
    public partial class DeviceImage: EntityObject
    {
        /// <summary>
        /// Entity key; setDeviceImage generates it with Guid.NewGuid when it inserts a row.
        /// </summary>
        private Guid _imageId;

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public Guid imageId
        {
            get { return _imageId; }
            set
            {
                // Reassigning the same id raises no change notification.
                if (_imageId != value)
                {
                    OnimageIdChanging(value);
                    ReportPropertyChanging("imageId");
                    _imageId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("imageId");
                    OnimageIdChanged();
                }
            }
        }

        public static DeviceImageDTO getDeviceImage(DeviceImageTypes imageType)
        {
            using (var context = Context.getContext())
            {
                // The stored name is the enum member's name as text, and that string is what the
                // query compares.
                string imageTypeName = imageType.ToString();

                // Every matching row is loaded, image bytes included, though only the first is
                // returned.
                var result = toList(context.DeviceImages.Where(i => i.imageName == imageTypeName));
                if (result.Count == 0)
                {
                    // No stored image for this type gives null rather than an exception.
                    return null;
                }
                return result[0];
            }
        }

        public static DeviceImageDTO getDeviceImage(Guid imageId)
        {
            using (var context = Context.getContext())
            {
                // At most one row can match, since imageId is the key.
                var result = toList(context.DeviceImages.Where(i => i.imageId == imageId));
                if (result.Count == 0)
                {
                    return null;
                }
                return result[0];
            }
        }

        public static Guid setDeviceImage(DeviceImageTypes imageType, byte[] imageBytes)
        {
            using (var context = Context.getContext())
            {
                string imageTypeName = imageType.ToString();

                // Upsert by name: an existing row keeps its id and only its bytes are replaced.
                var image = context.DeviceImages.Where(i => i.imageName == imageTypeName).FirstOrDefault();
                if (image == null)
                {
                    image = new DeviceImage();
                    image.imageId = Guid.NewGuid();
                    image.imageName = imageTypeName;
                    context.DeviceImages.AddObject(image);
                }
                // A null array is rejected by the setter, because the column is not nullable.
                image.imageData = imageBytes;

                context.SaveChanges();
                return image.imageId;
            }
        }

        /// <summary>
        /// Takes a query that has not yet run, so the caller's filter and this projection execute
        /// as one database query; ToList must run while the caller's context is still open.
        /// </summary>
        private static List<DeviceImageDTO> toList(IQueryable<DeviceImage> images)
        {
            return images.Select(i => new DeviceImageDTO()
            {
                imageId = i.imageId,
                imageName = i.imageName,
                imageData = i.imageData,
            }).ToList();
        }

        private string _imageName;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string imageName
        {
            get { return _imageName; }
            set
            {
                OnimageNameChanging(value);
                ReportPropertyChanging("imageName");
                // The false argument rejects a null name with an exception.
                _imageName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("imageName");
                OnimageNameChanged();
            }
        }

        private byte[] _imageData;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public byte[] imageData
        {
            get { return StructuralObject.GetValidValue(_imageData); }
            set
            {
                OnimageDataChanging(value);
                ReportPropertyChanging("imageData");
                _imageData = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("imageData");
                OnimageDataChanged();
            }
        }
    
        /// <summary>
        /// Create a new DeviceImage object.
        /// </summary>
        /// <param name="imageId">Initial value of the imageId property.</param>
        /// <param name="imageName">Initial value of the imageName property.</param>
        /// <param name="imageData">Initial value of the imageData property.</param>
        public static DeviceImage CreateDeviceImage(global::System.Guid imageId, global::System.String imageName, global::System.Byte[] imageData)
        {
            // Builds an unattached entity without touching the database.
            DeviceImage DeviceImage = new DeviceImage();
            DeviceImage.imageId = imageId;
            DeviceImage.imageName = imageName;
            DeviceImage.imageData = imageData;
            return DeviceImage;
        }
        #region Partial Methods
    
        /// <summary>
        /// Hooks that are never implemented are dropped along with their calls.
        /// </summary>
        partial void OnimageIdChanging(Guid value);
        partial void OnimageIdChanged();
        partial void OnimageNameChanging(global::System.String value);
        partial void OnimageNameChanged();
        partial void OnimageDataChanging(global::System.Byte[] value);
        partial void OnimageDataChanged();
        
        #endregion
    }
}
