// The entity context of the model in DataModel.csdl/.ssdl/.msl (embedded in this assembly), the
// assembly's model attributes, and the entity classes that had no generated code.
using System;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Runtime.Serialization;

[assembly: EdmSchemaAttribute()]
[assembly: EdmRelationshipAttribute("zwaveModel", "FK_DeviceMirrors_ZWaveDevices", "ZWaveDevice", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.ZWaveDevice), "DeviceMirrors", RelationshipMultiplicity.Many, typeof(SELNERIO.ZWave.Data.DeviceMirror), true)]
[assembly: EdmRelationshipAttribute("zwaveModel", "FK_DeviceMirrors_ZWaveDevices_md", "ZWaveDevice", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.ZWaveDevice), "DeviceMirrors", RelationshipMultiplicity.Many, typeof(SELNERIO.ZWave.Data.DeviceMirror), true)]
[assembly: EdmRelationshipAttribute("zwaveModel", "FK_RuleCondition_Rules", "Rules", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.Rules), "RuleCondition", RelationshipMultiplicity.Many, typeof(SELNERIO.ZWave.Data.RuleCondition), true)]
[assembly: EdmRelationshipAttribute("zwaveModel", "FK_RuleEvents_Rules", "Rules", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.Rules), "RuleEventLogs", RelationshipMultiplicity.Many, typeof(SELNERIO.ZWave.Data.RuleEventLog), true)]
[assembly: EdmRelationshipAttribute("zwaveModel", "FK_RuleTrigger_Rules", "Rules", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.Rules), "RuleTrigger", RelationshipMultiplicity.Many, typeof(SELNERIO.ZWave.Data.RuleTrigger), true)]
[assembly: EdmRelationshipAttribute("zwaveModel", "FK_RuleTrigger_RuleTriggerTypesEvent", "RuleTriggerTypeEvents", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.RuleTriggerTypeEvents), "RuleTrigger", RelationshipMultiplicity.Many, typeof(SELNERIO.ZWave.Data.RuleTrigger), true)]
[assembly: EdmRelationshipAttribute("zwaveModel", "FK_RuleTriggerUserData_Rules", "Rules", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.Rules), "RuleTriggerUserData", RelationshipMultiplicity.Many, typeof(SELNERIO.ZWave.Data.RuleTriggerUserData), true)]
[assembly: EdmRelationshipAttribute("zwaveModel", "FK_RuleTriggerUserData_RuleTrigger", "RuleTrigger", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.RuleTrigger), "RuleTriggerUserData", RelationshipMultiplicity.Many, typeof(SELNERIO.ZWave.Data.RuleTriggerUserData), true)]
[assembly: EdmRelationshipAttribute("zwaveModel", "FK_RuleTriggerUserData_RuleTriggerDataTemplate", "RuleTriggerDataTemplate", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.RuleTriggerDataTemplate), "RuleTriggerUserData", RelationshipMultiplicity.Many, typeof(SELNERIO.ZWave.Data.RuleTriggerUserData), true)]
[assembly: EdmRelationshipAttribute("zwaveModel", "FK_RuleTriggerDataTemplate_RuleTriggerDataTemplate", "RuleTriggerDataTemplate", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.RuleTriggerDataTemplate), "RuleTriggerDataTemplate1", RelationshipMultiplicity.ZeroOrOne, typeof(SELNERIO.ZWave.Data.RuleTriggerDataTemplate), true)]
[assembly: EdmRelationshipAttribute("zwaveModel", "FK_RuleTriggerDataTemplate_RT_EventDataTemplates", "RuleTriggerDataTemplate", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.RuleTriggerDataTemplate), "RT_EventDataTemplates", RelationshipMultiplicity.Many, typeof(SELNERIO.ZWave.Data.EventDataTemplate), true)]
[assembly: EdmRelationshipAttribute("zwaveModel", "FK_RuleTriggerTypeEvents_RT_EventDataTemplates", "RuleTriggerTypeEvents", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.RuleTriggerTypeEvents), "RT_EventDataTemplates", RelationshipMultiplicity.Many, typeof(SELNERIO.ZWave.Data.EventDataTemplate), true)]
[assembly: EdmRelationshipAttribute("zwaveModel", "FK_ScNodeActions_SceneNodes", "SceneNodes", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.SceneNodes), "ScNodeActions", RelationshipMultiplicity.Many, typeof(SELNERIO.ZWave.Data.ScNodeActions), true)]
[assembly: EdmRelationshipAttribute("zwaveModel", "FK_SceneNodes_Scene", "Scene", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.Scene), "SceneNodes", RelationshipMultiplicity.Many, typeof(SELNERIO.ZWave.Data.SceneNodes), true)]
[assembly: EdmRelationshipAttribute("zwaveModel", "FK_SceneTriggerLog_Scene", "Scene", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.Scene), "SceneTriggerLog", RelationshipMultiplicity.Many, typeof(SELNERIO.ZWave.Data.SceneTriggerLog), true)]
[assembly: EdmRelationshipAttribute("zwaveModel", "FK_SecurityPasswordDevices_Scene", "ZWaveDevice", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.ZWaveDevice), "SecurityPasswordDevice", RelationshipMultiplicity.Many, typeof(SELNERIO.ZWave.Data.SecurityPasswordDevice), true)]
[assembly: EdmRelationshipAttribute("zwaveModel", "FK_SecurityPasswordScenes_Scene", "Scene", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.Scene), "SecurityPasswordScene", RelationshipMultiplicity.Many, typeof(SELNERIO.ZWave.Data.SecurityPasswordScene), true)]
[assembly: EdmRelationshipAttribute("zwaveModel", "FK_zwaveDevices_DevicePresets", "ZWaveDevice", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.ZWaveDevice), "DevicePresets", RelationshipMultiplicity.Many, typeof(SELNERIO.ZWave.Data.DevicePresets), true)]
[assembly: EdmRelationshipAttribute("zwaveModel", "fk_irrizone_schedule", "IrrigationSchedule", RelationshipMultiplicity.One, typeof(SELNERIO.ZWave.Data.IrrigationSchedule), "IrrigationZone", RelationshipMultiplicity.Many, typeof(SELNERIO.ZWave.Data.IrrigationZone), true)]

namespace SELNERIO.ZWave.Data
{
    public partial class zwaveEntities : ObjectContext
    {
        static zwaveEntities()
        {
            // On Windows the store provider is registered by the application's config file.
            System.Data.Entity.SqlServerCompact.SqlCeProviderServices.register();
        }

        public zwaveEntities(string connectionString) : base(connectionString, "zwaveEntities")
        {
        }

        public zwaveEntities(EntityConnection connection) : base(connection, "zwaveEntities")
        {
        }

        public ObjectSet<Alert> Alerts
        {
            get
            {
                if ((_Alerts == null))
                {
                    _Alerts = base.CreateObjectSet<Alert>("Alerts");
                }
                return _Alerts;
            }
        }
        private ObjectSet<Alert> _Alerts;

        public ObjectSet<DbVersion> DbVersions
        {
            get
            {
                if ((_DbVersions == null))
                {
                    _DbVersions = base.CreateObjectSet<DbVersion>("DbVersions");
                }
                return _DbVersions;
            }
        }
        private ObjectSet<DbVersion> _DbVersions;

        public ObjectSet<DeviceImage> DeviceImages
        {
            get
            {
                if ((_DeviceImages == null))
                {
                    _DeviceImages = base.CreateObjectSet<DeviceImage>("DeviceImages");
                }
                return _DeviceImages;
            }
        }
        private ObjectSet<DeviceImage> _DeviceImages;

        public ObjectSet<DeviceLogs> DeviceLogs
        {
            get
            {
                if ((_DeviceLogs == null))
                {
                    _DeviceLogs = base.CreateObjectSet<DeviceLogs>("DeviceLogs");
                }
                return _DeviceLogs;
            }
        }
        private ObjectSet<DeviceLogs> _DeviceLogs;

        public ObjectSet<DeviceMetaData> DeviceMetaData
        {
            get
            {
                if ((_DeviceMetaData == null))
                {
                    _DeviceMetaData = base.CreateObjectSet<DeviceMetaData>("DeviceMetaData");
                }
                return _DeviceMetaData;
            }
        }
        private ObjectSet<DeviceMetaData> _DeviceMetaData;

        public ObjectSet<DeviceMirror> DeviceMirrors
        {
            get
            {
                if ((_DeviceMirrors == null))
                {
                    _DeviceMirrors = base.CreateObjectSet<DeviceMirror>("DeviceMirrors");
                }
                return _DeviceMirrors;
            }
        }
        private ObjectSet<DeviceMirror> _DeviceMirrors;

        public ObjectSet<DevicePresets> DevicePresets
        {
            get
            {
                if ((_DevicePresets == null))
                {
                    _DevicePresets = base.CreateObjectSet<DevicePresets>("DevicePresets");
                }
                return _DevicePresets;
            }
        }
        private ObjectSet<DevicePresets> _DevicePresets;

        public ObjectSet<EntryCodes> EntryCodes
        {
            get
            {
                if ((_EntryCodes == null))
                {
                    _EntryCodes = base.CreateObjectSet<EntryCodes>("EntryCodes");
                }
                return _EntryCodes;
            }
        }
        private ObjectSet<EntryCodes> _EntryCodes;

        public ObjectSet<EventDataTemplate> EventDataTemplates
        {
            get
            {
                if ((_EventDataTemplates == null))
                {
                    _EventDataTemplates = base.CreateObjectSet<EventDataTemplate>("EventDataTemplates");
                }
                return _EventDataTemplates;
            }
        }
        private ObjectSet<EventDataTemplate> _EventDataTemplates;

        public ObjectSet<FloorPlanDevice> FloorPlanDevices
        {
            get
            {
                if ((_FloorPlanDevices == null))
                {
                    _FloorPlanDevices = base.CreateObjectSet<FloorPlanDevice>("FloorPlanDevices");
                }
                return _FloorPlanDevices;
            }
        }
        private ObjectSet<FloorPlanDevice> _FloorPlanDevices;

        public ObjectSet<FloorPlan> FloorPlans
        {
            get
            {
                if ((_FloorPlans == null))
                {
                    _FloorPlans = base.CreateObjectSet<FloorPlan>("FloorPlans");
                }
                return _FloorPlans;
            }
        }
        private ObjectSet<FloorPlan> _FloorPlans;

        public ObjectSet<Geofence> Geofences
        {
            get
            {
                if ((_Geofences == null))
                {
                    _Geofences = base.CreateObjectSet<Geofence>("Geofences");
                }
                return _Geofences;
            }
        }
        private ObjectSet<Geofence> _Geofences;

        public ObjectSet<History> Histories
        {
            get
            {
                if ((_Histories == null))
                {
                    _Histories = base.CreateObjectSet<History>("Histories");
                }
                return _Histories;
            }
        }
        private ObjectSet<History> _Histories;

        public ObjectSet<IrrigationSchedule> IrrigationSchedules
        {
            get
            {
                if ((_IrrigationSchedules == null))
                {
                    _IrrigationSchedules = base.CreateObjectSet<IrrigationSchedule>("IrrigationSchedules");
                }
                return _IrrigationSchedules;
            }
        }
        private ObjectSet<IrrigationSchedule> _IrrigationSchedules;

        public ObjectSet<IrrigationZone> IrrigationZones
        {
            get
            {
                if ((_IrrigationZones == null))
                {
                    _IrrigationZones = base.CreateObjectSet<IrrigationZone>("IrrigationZones");
                }
                return _IrrigationZones;
            }
        }
        private ObjectSet<IrrigationZone> _IrrigationZones;

        public ObjectSet<LevelLog> LevelLogs
        {
            get
            {
                if ((_LevelLogs == null))
                {
                    _LevelLogs = base.CreateObjectSet<LevelLog>("LevelLogs");
                }
                return _LevelLogs;
            }
        }
        private ObjectSet<LevelLog> _LevelLogs;

        public ObjectSet<RegisteredPushDevice> RegisteredPushDevices
        {
            get
            {
                if ((_RegisteredPushDevices == null))
                {
                    _RegisteredPushDevices = base.CreateObjectSet<RegisteredPushDevice>("RegisteredPushDevices");
                }
                return _RegisteredPushDevices;
            }
        }
        private ObjectSet<RegisteredPushDevice> _RegisteredPushDevices;

        public ObjectSet<RoomDevice> RoomDevices
        {
            get
            {
                if ((_RoomDevices == null))
                {
                    _RoomDevices = base.CreateObjectSet<RoomDevice>("RoomDevices");
                }
                return _RoomDevices;
            }
        }
        private ObjectSet<RoomDevice> _RoomDevices;

        public ObjectSet<Room> Rooms
        {
            get
            {
                if ((_Rooms == null))
                {
                    _Rooms = base.CreateObjectSet<Room>("Rooms");
                }
                return _Rooms;
            }
        }
        private ObjectSet<Room> _Rooms;

        public ObjectSet<RuleCondition> RuleCondition
        {
            get
            {
                if ((_RuleCondition == null))
                {
                    _RuleCondition = base.CreateObjectSet<RuleCondition>("RuleCondition");
                }
                return _RuleCondition;
            }
        }
        private ObjectSet<RuleCondition> _RuleCondition;

        public ObjectSet<RuleEventLog> RuleEventLogs
        {
            get
            {
                if ((_RuleEventLogs == null))
                {
                    _RuleEventLogs = base.CreateObjectSet<RuleEventLog>("RuleEventLogs");
                }
                return _RuleEventLogs;
            }
        }
        private ObjectSet<RuleEventLog> _RuleEventLogs;

        public ObjectSet<Rules> Rules
        {
            get
            {
                if ((_Rules == null))
                {
                    _Rules = base.CreateObjectSet<Rules>("Rules");
                }
                return _Rules;
            }
        }
        private ObjectSet<Rules> _Rules;

        public ObjectSet<RuleTrigger> RuleTrigger
        {
            get
            {
                if ((_RuleTrigger == null))
                {
                    _RuleTrigger = base.CreateObjectSet<RuleTrigger>("RuleTrigger");
                }
                return _RuleTrigger;
            }
        }
        private ObjectSet<RuleTrigger> _RuleTrigger;

        public ObjectSet<RuleTriggerDataTemplate> RuleTriggerDataTemplates
        {
            get
            {
                if ((_RuleTriggerDataTemplates == null))
                {
                    _RuleTriggerDataTemplates = base.CreateObjectSet<RuleTriggerDataTemplate>("RuleTriggerDataTemplates");
                }
                return _RuleTriggerDataTemplates;
            }
        }
        private ObjectSet<RuleTriggerDataTemplate> _RuleTriggerDataTemplates;

        public ObjectSet<RuleTriggerTypeEvents> RuleTriggerTypeEvents
        {
            get
            {
                if ((_RuleTriggerTypeEvents == null))
                {
                    _RuleTriggerTypeEvents = base.CreateObjectSet<RuleTriggerTypeEvents>("RuleTriggerTypeEvents");
                }
                return _RuleTriggerTypeEvents;
            }
        }
        private ObjectSet<RuleTriggerTypeEvents> _RuleTriggerTypeEvents;

        public ObjectSet<RuleTriggerUserData> RuleTriggerUserData
        {
            get
            {
                if ((_RuleTriggerUserData == null))
                {
                    _RuleTriggerUserData = base.CreateObjectSet<RuleTriggerUserData>("RuleTriggerUserData");
                }
                return _RuleTriggerUserData;
            }
        }
        private ObjectSet<RuleTriggerUserData> _RuleTriggerUserData;

        public ObjectSet<Scene> Scene
        {
            get
            {
                if ((_Scene == null))
                {
                    _Scene = base.CreateObjectSet<Scene>("Scene");
                }
                return _Scene;
            }
        }
        private ObjectSet<Scene> _Scene;

        public ObjectSet<SceneNodes> SceneNodes
        {
            get
            {
                if ((_SceneNodes == null))
                {
                    _SceneNodes = base.CreateObjectSet<SceneNodes>("SceneNodes");
                }
                return _SceneNodes;
            }
        }
        private ObjectSet<SceneNodes> _SceneNodes;

        public ObjectSet<SceneTriggerLog> SceneTriggerLogs
        {
            get
            {
                if ((_SceneTriggerLogs == null))
                {
                    _SceneTriggerLogs = base.CreateObjectSet<SceneTriggerLog>("SceneTriggerLogs");
                }
                return _SceneTriggerLogs;
            }
        }
        private ObjectSet<SceneTriggerLog> _SceneTriggerLogs;

        public ObjectSet<ScNodeActions> ScNodeActions
        {
            get
            {
                if ((_ScNodeActions == null))
                {
                    _ScNodeActions = base.CreateObjectSet<ScNodeActions>("ScNodeActions");
                }
                return _ScNodeActions;
            }
        }
        private ObjectSet<ScNodeActions> _ScNodeActions;

        public ObjectSet<SecurityPasswordDevice> SecurityPasswordDevices
        {
            get
            {
                if ((_SecurityPasswordDevices == null))
                {
                    _SecurityPasswordDevices = base.CreateObjectSet<SecurityPasswordDevice>("SecurityPasswordDevices");
                }
                return _SecurityPasswordDevices;
            }
        }
        private ObjectSet<SecurityPasswordDevice> _SecurityPasswordDevices;

        public ObjectSet<SecurityPassword> SecurityPasswords
        {
            get
            {
                if ((_SecurityPasswords == null))
                {
                    _SecurityPasswords = base.CreateObjectSet<SecurityPassword>("SecurityPasswords");
                }
                return _SecurityPasswords;
            }
        }
        private ObjectSet<SecurityPassword> _SecurityPasswords;

        public ObjectSet<SecurityPasswordScene> SecurityPasswordScenes
        {
            get
            {
                if ((_SecurityPasswordScenes == null))
                {
                    _SecurityPasswordScenes = base.CreateObjectSet<SecurityPasswordScene>("SecurityPasswordScenes");
                }
                return _SecurityPasswordScenes;
            }
        }
        private ObjectSet<SecurityPasswordScene> _SecurityPasswordScenes;

        public ObjectSet<Setting> Settings
        {
            get
            {
                if ((_Settings == null))
                {
                    _Settings = base.CreateObjectSet<Setting>("Settings");
                }
                return _Settings;
            }
        }
        private ObjectSet<Setting> _Settings;

        public ObjectSet<ZWaveDevice> ZWaveDevices
        {
            get
            {
                if ((_ZWaveDevices == null))
                {
                    _ZWaveDevices = base.CreateObjectSet<ZWaveDevice>("ZWaveDevices");
                }
                return _ZWaveDevices;
            }
        }
        private ObjectSet<ZWaveDevice> _ZWaveDevices;

        public void AddToAlerts(Alert alert)
        {
            base.AddObject("Alerts", alert);
        }

        public void AddToDbVersions(DbVersion dbVersion)
        {
            base.AddObject("DbVersions", dbVersion);
        }

        public void AddToDeviceImages(DeviceImage deviceImage)
        {
            base.AddObject("DeviceImages", deviceImage);
        }

        public void AddToDeviceLogs(DeviceLogs deviceLogs)
        {
            base.AddObject("DeviceLogs", deviceLogs);
        }

        public void AddToDeviceMetaData(DeviceMetaData deviceMetaData)
        {
            base.AddObject("DeviceMetaData", deviceMetaData);
        }

        public void AddToDeviceMirrors(DeviceMirror deviceMirror)
        {
            base.AddObject("DeviceMirrors", deviceMirror);
        }

        public void AddToDevicePresets(DevicePresets devicePresets)
        {
            base.AddObject("DevicePresets", devicePresets);
        }

        public void AddToEntryCodes(EntryCodes entryCodes)
        {
            base.AddObject("EntryCodes", entryCodes);
        }

        public void AddToEventDataTemplates(EventDataTemplate eventDataTemplate)
        {
            base.AddObject("EventDataTemplates", eventDataTemplate);
        }

        public void AddToFloorPlanDevices(FloorPlanDevice floorPlanDevice)
        {
            base.AddObject("FloorPlanDevices", floorPlanDevice);
        }

        public void AddToFloorPlans(FloorPlan floorPlan)
        {
            base.AddObject("FloorPlans", floorPlan);
        }

        public void AddToGeofences(Geofence geofence)
        {
            base.AddObject("Geofences", geofence);
        }

        public void AddToHistories(History history)
        {
            base.AddObject("Histories", history);
        }

        public void AddToIrrigationSchedules(IrrigationSchedule irrigationSchedule)
        {
            base.AddObject("IrrigationSchedules", irrigationSchedule);
        }

        public void AddToIrrigationZones(IrrigationZone irrigationZone)
        {
            base.AddObject("IrrigationZones", irrigationZone);
        }

        public void AddToLevelLogs(LevelLog levelLog)
        {
            base.AddObject("LevelLogs", levelLog);
        }

        public void AddToRegisteredPushDevices(RegisteredPushDevice registeredPushDevice)
        {
            base.AddObject("RegisteredPushDevices", registeredPushDevice);
        }

        public void AddToRoomDevices(RoomDevice roomDevice)
        {
            base.AddObject("RoomDevices", roomDevice);
        }

        public void AddToRooms(Room room)
        {
            base.AddObject("Rooms", room);
        }

        public void AddToRuleCondition(RuleCondition ruleCondition)
        {
            base.AddObject("RuleCondition", ruleCondition);
        }

        public void AddToRuleEventLogs(RuleEventLog ruleEventLog)
        {
            base.AddObject("RuleEventLogs", ruleEventLog);
        }

        public void AddToRules(Rules rules)
        {
            base.AddObject("Rules", rules);
        }

        public void AddToRuleTrigger(RuleTrigger ruleTrigger)
        {
            base.AddObject("RuleTrigger", ruleTrigger);
        }

        public void AddToRuleTriggerDataTemplates(RuleTriggerDataTemplate ruleTriggerDataTemplate)
        {
            base.AddObject("RuleTriggerDataTemplates", ruleTriggerDataTemplate);
        }

        public void AddToRuleTriggerTypeEvents(RuleTriggerTypeEvents ruleTriggerTypeEvents)
        {
            base.AddObject("RuleTriggerTypeEvents", ruleTriggerTypeEvents);
        }

        public void AddToRuleTriggerUserData(RuleTriggerUserData ruleTriggerUserData)
        {
            base.AddObject("RuleTriggerUserData", ruleTriggerUserData);
        }

        public void AddToScene(Scene scene)
        {
            base.AddObject("Scene", scene);
        }

        public void AddToSceneNodes(SceneNodes sceneNodes)
        {
            base.AddObject("SceneNodes", sceneNodes);
        }

        public void AddToSceneTriggerLogs(SceneTriggerLog sceneTriggerLog)
        {
            base.AddObject("SceneTriggerLogs", sceneTriggerLog);
        }

        public void AddToScNodeActions(ScNodeActions scNodeActions)
        {
            base.AddObject("ScNodeActions", scNodeActions);
        }

        public void AddToSecurityPasswordDevices(SecurityPasswordDevice securityPasswordDevice)
        {
            base.AddObject("SecurityPasswordDevices", securityPasswordDevice);
        }

        public void AddToSecurityPasswords(SecurityPassword securityPassword)
        {
            base.AddObject("SecurityPasswords", securityPassword);
        }

        public void AddToSecurityPasswordScenes(SecurityPasswordScene securityPasswordScene)
        {
            base.AddObject("SecurityPasswordScenes", securityPasswordScene);
        }

        public void AddToSettings(Setting setting)
        {
            base.AddObject("Settings", setting);
        }

        public void AddToZWaveDevices(ZWaveDevice zWaveDevice)
        {
            base.AddObject("ZWaveDevices", zWaveDevice);
        }
    }

    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="DbVersion")]
    [DataContractAttribute(IsReference=true)]
    public partial class DbVersion : EntityObject
    {
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 id
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("id");
                }
            }
        }
        private global::System.Int32 _id;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String version
        {
            get
            {
                return _version;
            }
            set
            {
                ReportPropertyChanging("version");
                _version = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("version");
            }
        }
        private global::System.String _version;
    }

    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="DevicePresets")]
    [DataContractAttribute(IsReference=true)]
    public partial class DevicePresets : EntityObject
    {
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 presetId
        {
            get
            {
                return _presetId;
            }
            set
            {
                if (_presetId != value)
                {
                    ReportPropertyChanging("presetId");
                    _presetId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("presetId");
                }
            }
        }
        private global::System.Int32 _presetId;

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
                ReportPropertyChanging("deviceId");
                _deviceId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("deviceId");
            }
        }
        private global::System.Guid _deviceId;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Byte nodeId
        {
            get
            {
                return _nodeId;
            }
            set
            {
                ReportPropertyChanging("nodeId");
                _nodeId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("nodeId");
            }
        }
        private global::System.Byte _nodeId;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String phoneId
        {
            get
            {
                return _phoneId;
            }
            set
            {
                ReportPropertyChanging("phoneId");
                _phoneId = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("phoneId");
            }
        }
        private global::System.String _phoneId;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 presetLocation
        {
            get
            {
                return _presetLocation;
            }
            set
            {
                ReportPropertyChanging("presetLocation");
                _presetLocation = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("presetLocation");
            }
        }
        private global::System.Int32 _presetLocation;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Byte level
        {
            get
            {
                return _level;
            }
            set
            {
                ReportPropertyChanging("level");
                _level = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("level");
            }
        }
        private global::System.Byte _level;
    }

    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="DeviceLogs")]
    [DataContractAttribute(IsReference=true)]
    public partial class DeviceLogs : EntityObject
    {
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
                if (_logId != value)
                {
                    ReportPropertyChanging("logId");
                    _logId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("logId");
                }
            }
        }
        private global::System.Guid _logId;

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
                ReportPropertyChanging("deviceId");
                _deviceId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("deviceId");
            }
        }
        private global::System.Guid _deviceId;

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
                ReportPropertyChanging("logDate");
                _logDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("logDate");
            }
        }
        private global::System.DateTime _logDate;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String logMessage
        {
            get
            {
                return _logMessage;
            }
            set
            {
                ReportPropertyChanging("logMessage");
                _logMessage = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("logMessage");
            }
        }
        private global::System.String _logMessage;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean incoming
        {
            get
            {
                return _incoming;
            }
            set
            {
                ReportPropertyChanging("incoming");
                _incoming = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("incoming");
            }
        }
        private global::System.Boolean _incoming;
    }
}
