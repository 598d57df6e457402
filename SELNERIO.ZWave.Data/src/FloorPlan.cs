/*
 * Entity Framework entity for a floor plan, with static helpers that create a plan, set its
 * background image, and place, move, rescale and remove devices on it. Each helper opens and
 * disposes its own context through Context.getContext. Each device placement, move, rescale or
 * removal is saved first and then followed by updateFloorPlan, which stamps the plan's
 * lastChangeDate in a second context. getMetaData combines the plan header, the plan's devices
 * from FloorPlanDevice.getDevices, and the image ids those devices use into one FloorPlanMetaData.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.Common;

namespace SELNERIO.ZWave.Data
{
    [EdmEntityTypeAttribute(NamespaceName = "zwaveModel", Name = "FloorPlan")]
    [Serializable()]
    [DataContractAttribute(IsReference = true)]
    public class FloorPlan : EntityObject
    {
        /// <summary>
        /// Returns the first plan the unordered query yields, or null when the table has no rows.
        /// </summary>
        public static FloorPlanDTO getPlan()
        {
            using (zwaveEntities ctx = Context.getContext())
            {
                List<FloorPlanDTO> plans = toFloorPlanList(ctx.FloorPlans.Select(p => p));
                return plans.Count == 0 ? null : plans[0];
            }
        }

        /// <summary>
        /// Projects rows into DTOs. A null lastChangeDate becomes the current time, so such a plan
        /// reports a new change date on every read. The visible column is not copied.
        /// </summary>
        private static List<FloorPlanDTO> toFloorPlanList(IQueryable<FloorPlan> plans)
        {
            return plans.Select(p => new FloorPlanDTO()
            {
                planName = p.planName,
                planId = p.planId,
                bgWidth = p.bgWidth,
                bgHeight = p.bgHeight,
                imageBackground = p.imageBackground,
                lastChangeDate = p.lastChangeDate == null ? DateTime.Now : (DateTime)p.lastChangeDate
            }).ToList();
        }

        /// <summary>
        /// Adds a plan with a new random id and the current local time as its change date. Nothing
        /// here limits the table to one plan, though getPlan returns only one.
        /// </summary>
        public static void createPlan(string planName)
        {
            using (zwaveEntities ctx = Context.getContext())
            {
                FloorPlan plan = new FloorPlan();
                plan.planId = Guid.NewGuid();
                plan.planName = planName;
                plan.lastChangeDate = DateTime.Now;
                ctx.FloorPlans.AddObject(plan);
                ctx.SaveChanges();
            }
        }

        /// <summary>
        /// Replaces the background bytes and bumps lastChangeDate in a single save. An unknown
        /// planId is skipped without error, and bgWidth and bgHeight are left as they were.
        /// </summary>
        public static void setPlanBg(Guid planId, byte[] fileBytes)
        {
            using (zwaveEntities ctx = Context.getContext())
            {

                FloorPlan plan = ctx.FloorPlans.Where(p => p.planId == planId).FirstOrDefault();
                if (plan != null)
                {
                    plan.imageBackground = fileBytes;
                    plan.lastChangeDate = DateTime.Now;
                    ctx.SaveChanges();
                }
            }
        }

        public static void addDevice(Guid planId, int nodeId, int x, int y, Guid imgOff, Guid imgOn)
        {
        }

        /// <summary>
        /// Places a device at (x, y) with scale 100 and the given off and on image ids. It saves,
        /// then calls updateFloorPlan, which uses its own context, so the device row is already
        /// stored even if the timestamp update fails.
        /// </summary>
        public static void addDevice(Guid planId, Guid deviceId, int x, int y, Guid imgOff, Guid imgOn)
        {
            using (zwaveEntities ctx = Context.getContext())
            {
                FloorPlanDevice device = new FloorPlanDevice();
                device.planDeviceId = Guid.NewGuid();
                device.planId = planId;
                device.deviceId = deviceId;
                device.x = x;
                device.y = y;
                device.scale = 100;
                device.stateOffImageId = imgOff;
                device.stateOnImageId = imgOn;

                ctx.FloorPlanDevices.AddObject(device);
                ctx.SaveChanges();
                updateFloorPlan(planId);
            }
        }

        /// <summary>
        /// Sets the plan's lastChangeDate to the current local time in a fresh context. A missing
        /// plan is skipped.
        /// </summary>
        private static void updateFloorPlan(Guid planId)
        {
            using (zwaveEntities ctx = Context.getContext())
            {
                FloorPlan plan = ctx.FloorPlans.Where(p => p.planId == planId).FirstOrDefault();
                if (plan != null)
                {
                    plan.lastChangeDate = DateTime.Now;
                    ctx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// The int casts truncate toward zero, so 12.9 becomes 12 and -0.7 becomes 0.
        /// </summary>
        public static void setDeviceXY(Guid planDeviceId, double x, double y)
        {
            using (zwaveEntities ctx = Context.getContext())
            {
                FloorPlanDevice device = ctx.FloorPlanDevices.Where(p => p.planDeviceId == planDeviceId).FirstOrDefault();
                if (device != null)
                {
                    device.x = (int)x;
                    device.y = (int)y;
                    ctx.SaveChanges();
                    updateFloorPlan(device.planId);
                }
            }
        }

        /// <summary>
        /// The deviceId parameter is matched against planDeviceId, the placement's own key. The
        /// scale is stored exactly as given.
        /// </summary>
        public static void setDeviceScale(Guid deviceId, double scale)
        {
            using (zwaveEntities ctx = Context.getContext())
            {
                FloorPlanDevice device = ctx.FloorPlanDevices.Where(p => p.planDeviceId == deviceId).FirstOrDefault();
                if (device != null)
                {
                    device.scale = scale;
                    ctx.SaveChanges();
                    updateFloorPlan(device.planId);
                }
            }
        }

        /// <summary>
        /// Like setDeviceScale, deviceId here is compared with planDeviceId.
        /// </summary>
        public static void removeDevice(Guid deviceId)
        {
            using (zwaveEntities ctx = Context.getContext())
            {
                FloorPlanDevice device = ctx.FloorPlanDevices.Where(p => p.planDeviceId == deviceId).FirstOrDefault();
                if (device != null)
                {
                    ctx.DeleteObject(device);
                    ctx.SaveChanges();
                    // device.planId is read after the delete is saved. The object still holds its
                    // scalar values, so the plan's timestamp is still updated.
                    updateFloorPlan(device.planId);
                }
            }
        }

        /// <summary>
        /// Lists the image files the plan needs: background.png first, then each device's off and
        /// on image ids in order of first appearance, skipping ids already listed. For example,
        /// devices A (off X, on Y) and B (off X, on Z) give four entries: background, X, Y and Z.
        /// The id and date come from getPlan's result.
        /// </summary>
        public static FloorPlanMetaData getMetaData(Guid planId)
        {
            FloorPlanDTO plan = FloorPlan.getPlan();

            List<FloorPlanFileName> filenames = new List<FloorPlanFileName>();

            filenames.Add(new FloorPlanFileName() { fileType = FloorPlanFileType.Background, imageId = "background.png" });


            foreach (FloorPlanDeviceDTO device in FloorPlanDevice.getDevices(planId))
            {
                // Entries are deduplicated by imageId string. An image used as both an off and an
                // on image is listed once, under the type of the first use found.
                if (filenames.Where(f => f.imageId == device.stateOffImageId.ToString()).Count() == 0)
                {
                    filenames.Add(new FloorPlanFileName() { fileType = FloorPlanFileType.StateOff, imageId = device.stateOffImageId.ToString() });
                }
                if (filenames.Where(f => f.imageId == device.stateOnImageId.ToString()).Count() == 0)
                {
                    filenames.Add(new FloorPlanFileName() { fileType = FloorPlanFileType.StateOn, imageId = device.stateOnImageId.ToString() });
                }
            }

            return new FloorPlanMetaData()
            {
                floorPlanId = plan.planId,
                lastChangeDate = plan.lastChangeDate,
                fileNames = filenames
            };
        }

        /// <summary>
        /// Builds a detached entity with only the required key and name set. lastChangeDate stays
        /// null, which toFloorPlanList reads as the current time.
        /// </summary>
        public static FloorPlan CreateFloorPlan(Guid planId, string planName)
        {
            FloorPlan floorPlan = new FloorPlan();
            floorPlan.planId = planId;
            floorPlan.planName = planName;
            return floorPlan;
        }

        /// <summary>
        /// Entity key. The setter skips notification when the value is unchanged.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [DataMemberAttribute()]
        public Guid planId
        {
            get
            {
                return _planId;
            }
            set
            {
                if (_planId != value)
                {
                    ReportPropertyChanging("planId");
                    _planId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("planId");
                }
            }
        }
        private Guid _planId;

        /// <summary>
        /// SetValidValue with false rejects null, which matches the non-nullable column.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public string planName
        {
            get
            {
                return _planName;
            }
            set
            {
                ReportPropertyChanging("planName");
                _planName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("planName");
            }
        }
        private string _planName;

        /// <summary>
        /// Nullable column holding the background image bytes written by setPlanBg. The setter
        /// accepts null.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public byte[] imageBackground
        {
            get
            {
                return StructuralObject.GetValidValue(_imageBackground);
            }
            set
            {
                ReportPropertyChanging("imageBackground");
                _imageBackground = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("imageBackground");
            }
        }
        private byte[] _imageBackground;

        /// <summary>
        /// Copied into the DTO by toFloorPlanList. None of the helpers here change it, and the same
        /// holds for bgHeight.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public Nullable<int> bgWidth
        {
            get
            {
                return _bgWidth;
            }
            set
            {
                ReportPropertyChanging("bgWidth");
                _bgWidth = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("bgWidth");
            }
        }
        private Nullable<int> _bgWidth;

        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public Nullable<int> bgHeight
        {
            get
            {
                return _bgHeight;
            }
            set
            {
                ReportPropertyChanging("bgHeight");
                _bgHeight = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("bgHeight");
            }
        }
        private Nullable<int> _bgHeight;

        /// <summary>
        /// Stored on the entity but not carried into FloorPlanDTO.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public Nullable<bool> visible
        {
            get
            {
                return _visible;
            }
            set
            {
                ReportPropertyChanging("visible");
                _visible = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("visible");
            }
        }
        private Nullable<bool> _visible;

        /// <summary>
        /// Set to local DateTime.Now by createPlan, setPlanBg and updateFloorPlan. getMetaData
        /// passes it through as the plan's last-change marker.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public Nullable<DateTime> lastChangeDate
        {
            get
            {
                return _lastChangeDate;
            }
            set
            {
                ReportPropertyChanging("lastChangeDate");
                _lastChangeDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("lastChangeDate");
            }
        }
        private Nullable<DateTime> _lastChangeDate;
    }
}
