-- Schema of a new database: one table per entity set of the SELNERIO.ZWave.Data model,
-- in SQL that both SQL Server Compact and SQLite read.

CREATE TABLE [Alerts] (
    [alertId] uniqueidentifier NOT NULL,
    [sceneMessage] nvarchar(4000) NOT NULL,
    [severity] int NOT NULL,
    [alertDate] datetime NOT NULL,
    [read] bit NOT NULL,
    CONSTRAINT [PK_Alerts] PRIMARY KEY ([alertId])
)
GO

CREATE TABLE [DbVersions] (
    [id] int NOT NULL,
    [version] nvarchar(4000) NOT NULL,
    CONSTRAINT [PK_DbVersions] PRIMARY KEY ([id])
)
GO

CREATE TABLE [DeviceImages] (
    [imageId] uniqueidentifier NOT NULL,
    [imageName] nvarchar(4000) NOT NULL,
    [imageData] image NOT NULL,
    CONSTRAINT [PK_DeviceImages] PRIMARY KEY ([imageId])
)
GO

CREATE TABLE [DeviceLogs] (
    [logId] uniqueidentifier NOT NULL,
    [deviceId] uniqueidentifier NOT NULL,
    [logDate] datetime NOT NULL,
    [logMessage] nvarchar(4000) NOT NULL,
    [incoming] bit NOT NULL,
    CONSTRAINT [PK_DeviceLogs] PRIMARY KEY ([logId])
)
GO

CREATE TABLE [DeviceMetaData] (
    [metaDataId] uniqueidentifier NOT NULL,
    [deviceId] uniqueidentifier NOT NULL,
    [dataName] nvarchar(4000) NOT NULL,
    [dataValue] nvarchar(4000) NOT NULL,
    CONSTRAINT [PK_DeviceMetaData] PRIMARY KEY ([metaDataId])
)
GO

CREATE TABLE [DeviceMirrors] (
    [mirrorId] uniqueidentifier NOT NULL,
    [deviceId] uniqueidentifier NOT NULL,
    [mirrorToDeviceId] uniqueidentifier NOT NULL,
    CONSTRAINT [PK_DeviceMirrors] PRIMARY KEY ([mirrorId])
)
GO

CREATE TABLE [DevicePresets] (
    [presetId] int NOT NULL,
    [deviceId] uniqueidentifier NOT NULL,
    [nodeId] tinyint NOT NULL,
    [phoneId] nvarchar(4000) NULL,
    [presetLocation] int NOT NULL,
    [level] tinyint NOT NULL,
    CONSTRAINT [PK_DevicePresets] PRIMARY KEY ([presetId])
)
GO

CREATE TABLE [EntryCodes] (
    [entryCodeId] uniqueidentifier NOT NULL,
    [deviceId] uniqueidentifier NOT NULL,
    [codeNumber] tinyint NOT NULL,
    [userCode] nvarchar(4000) NOT NULL,
    CONSTRAINT [PK_EntryCodes] PRIMARY KEY ([entryCodeId])
)
GO

CREATE TABLE [EventDataTemplates] (
    [eventDataTemplateId] int NOT NULL,
    [ruleTriggerTypeEventId] int NOT NULL,
    [triggerTypeDataTemplateId] int NOT NULL,
    CONSTRAINT [PK_EventDataTemplates] PRIMARY KEY ([eventDataTemplateId])
)
GO

CREATE TABLE [FloorPlanDevices] (
    [planDeviceId] uniqueidentifier NOT NULL,
    [nodeId] int NOT NULL,
    [planId] uniqueidentifier NOT NULL,
    [x] int NOT NULL,
    [y] int NOT NULL,
    [scale] float NOT NULL,
    [stateOnImageId] uniqueidentifier NULL,
    [stateOffImageId] uniqueidentifier NULL,
    [deviceId] uniqueidentifier NULL,
    CONSTRAINT [PK_FloorPlanDevices] PRIMARY KEY ([planDeviceId])
)
GO

CREATE TABLE [FloorPlans] (
    [planId] uniqueidentifier NOT NULL,
    [planName] nvarchar(4000) NOT NULL,
    [imageBackground] image NULL,
    [bgWidth] int NULL,
    [bgHeight] int NULL,
    [visible] bit NULL,
    [lastChangeDate] datetime NULL,
    CONSTRAINT [PK_FloorPlans] PRIMARY KEY ([planId])
)
GO

CREATE TABLE [Geofences] (
    [geoFenceId] int NOT NULL,
    [phoneLocationId] nvarchar(4000) NOT NULL,
    [locationName] nvarchar(4000) NOT NULL,
    [deviceId] nvarchar(4000) NOT NULL,
    CONSTRAINT [PK_Geofences] PRIMARY KEY ([geoFenceId])
)
GO

CREATE TABLE [Histories] (
    [historyId] uniqueidentifier NOT NULL,
    [deviceId] uniqueidentifier NOT NULL,
    [changeType] nvarchar(4000) NOT NULL,
    [changeName] nvarchar(4000) NOT NULL,
    [oldLevel] int NOT NULL,
    [newLevel] int NOT NULL,
    [historyDate] datetime NOT NULL,
    CONSTRAINT [PK_Histories] PRIMARY KEY ([historyId])
)
GO

CREATE TABLE [IrrigationSchedules] (
    [irrigationScheduleId] uniqueidentifier NOT NULL,
    [deviceId] uniqueidentifier NOT NULL,
    [scheduleName] nvarchar(4000) NOT NULL,
    [startTime] datetime NOT NULL,
    [everyOtherDay] bit NULL,
    [monday] bit NULL,
    [tuesday] bit NULL,
    [wednesday] bit NULL,
    [thursday] bit NULL,
    [friday] bit NULL,
    [saturday] bit NULL,
    [sunday] bit NULL,
    [lastRunTime] datetime NULL,
    [notificationStartEnd] bit NULL,
    [notificationRunTime] bit NULL,
    CONSTRAINT [PK_IrrigationSchedules] PRIMARY KEY ([irrigationScheduleId])
)
GO

CREATE TABLE [IrrigationZones] (
    [irrigationZoneId] uniqueidentifier NOT NULL,
    [irrigationScheduleId] uniqueidentifier NOT NULL,
    [zoneNumber] int NOT NULL,
    [zoneName] nvarchar(4000) NOT NULL,
    [active] bit NOT NULL,
    [runTime] int NOT NULL,
    CONSTRAINT [PK_IrrigationZones] PRIMARY KEY ([irrigationZoneId])
)
GO

CREATE TABLE [LevelLogs] (
    [logId] uniqueidentifier NOT NULL,
    [deviceId] uniqueidentifier NOT NULL,
    [logDate] datetime NOT NULL,
    [levelValue] int NOT NULL,
    CONSTRAINT [PK_LevelLogs] PRIMARY KEY ([logId])
)
GO

CREATE TABLE [RegisteredPushDevices] (
    [pushDeviceId] uniqueidentifier NOT NULL,
    [deviceType] int NOT NULL,
    [pushId] nvarchar(4000) NULL,
    [deviceName] nvarchar(4000) NULL,
    CONSTRAINT [PK_RegisteredPushDevices] PRIMARY KEY ([pushDeviceId])
)
GO

CREATE TABLE [RoomDevices] (
    [roomDeviceId] uniqueidentifier NOT NULL,
    [roomId] uniqueidentifier NOT NULL,
    [nodeId] int NOT NULL,
    [deviceId] uniqueidentifier NULL,
    CONSTRAINT [PK_RoomDevices] PRIMARY KEY ([roomDeviceId])
)
GO

CREATE TABLE [Rooms] (
    [roomId] uniqueidentifier NOT NULL,
    [roomName] nvarchar(4000) NOT NULL,
    [enableRmOccupancy] bit NOT NULL,
    [enableRmAutoDim] bit NOT NULL,
    [rmAutoDimStartTime] datetime NULL,
    [rmOccupancyTimeoutMins] int NOT NULL,
    [enableRoBackOn] bit NOT NULL,
    CONSTRAINT [PK_Rooms] PRIMARY KEY ([roomId])
)
GO

CREATE TABLE [RuleCondition] (
    [conditionId] uniqueidentifier NOT NULL,
    [ruleId] uniqueidentifier NOT NULL,
    [conditionType] int NOT NULL,
    [data1] nvarchar(4000) NOT NULL,
    [data2] nvarchar(4000) NOT NULL,
    [data3] nvarchar(4000) NOT NULL,
    [data4] nvarchar(4000) NOT NULL,
    [data5] nvarchar(4000) NOT NULL,
    [data6] nvarchar(4000) NOT NULL,
    CONSTRAINT [PK_RuleCondition] PRIMARY KEY ([conditionId])
)
GO

CREATE TABLE [RuleEventLogs] (
    [eventId] uniqueidentifier NOT NULL,
    [ruleId] uniqueidentifier NOT NULL,
    [eventDate] datetime NOT NULL,
    [logMessage] nvarchar(4000) NOT NULL,
    CONSTRAINT [PK_RuleEventLogs] PRIMARY KEY ([eventId])
)
GO

CREATE TABLE [Rules] (
    [ruleId] uniqueidentifier NOT NULL,
    [ruleName] nvarchar(4000) NOT NULL,
    [active] bit NOT NULL,
    [scriptName] nvarchar(4000) NOT NULL,
    [enableLogging] bit NOT NULL,
    [description] nvarchar(4000) NULL,
    CONSTRAINT [PK_Rules] PRIMARY KEY ([ruleId])
)
GO

CREATE TABLE [RuleTrigger] (
    [triggerId] uniqueidentifier NOT NULL,
    [ruleId] uniqueidentifier NOT NULL,
    [ruleTriggerTypeEventId] int NOT NULL,
    CONSTRAINT [PK_RuleTrigger] PRIMARY KEY ([triggerId])
)
GO

CREATE TABLE [RuleTriggerDataTemplates] (
    [triggerTypeDataTemplateId] int NOT NULL,
    [dataName] nvarchar(4000) NOT NULL,
    [dataDescription] nvarchar(4000) NOT NULL,
    [dataType] nvarchar(4000) NOT NULL,
    CONSTRAINT [PK_RuleTriggerDataTemplates] PRIMARY KEY ([triggerTypeDataTemplateId])
)
GO

CREATE TABLE [RuleTriggerTypeEvents] (
    [ruleTriggerTypeEventId] int NOT NULL,
    [eventName] nvarchar(4000) NOT NULL,
    CONSTRAINT [PK_RuleTriggerTypeEvents] PRIMARY KEY ([ruleTriggerTypeEventId])
)
GO

CREATE TABLE [RuleTriggerUserData] (
    [ruleTriggerDataId] uniqueidentifier NOT NULL,
    [triggerTypeDataTemplateId] int NOT NULL,
    [triggerId] uniqueidentifier NOT NULL,
    [ruleId] uniqueidentifier NOT NULL,
    [triggerData] nvarchar(4000) NULL,
    CONSTRAINT [PK_RuleTriggerUserData] PRIMARY KEY ([ruleTriggerDataId])
)
GO

CREATE TABLE [Scene] (
    [sceneId] uniqueidentifier NOT NULL,
    [sceneName] nvarchar(4000) NOT NULL,
    [scriptName] nvarchar(4000) NULL,
    [scriptNamePost] nvarchar(4000) NULL,
    [sceneTriggers] nvarchar(4000) NULL,
    [sceneConditions] nvarchar(4000) NULL,
    [mobileVisible] bit NOT NULL,
    [enabled] bit NOT NULL,
    CONSTRAINT [PK_Scene] PRIMARY KEY ([sceneId])
)
GO

CREATE TABLE [SceneNodes] (
    [sceneDeviceId] uniqueidentifier NOT NULL,
    [sceneId] uniqueidentifier NOT NULL,
    [nodeId] int NOT NULL,
    [deviceId] uniqueidentifier NULL,
    [currentUri] nvarchar(4000) NULL,
    [metaData] nvarchar(4000) NULL,
    [nodeOrder] int NOT NULL,
    [commandType] int NOT NULL,
    [noCommand] bit NOT NULL,
    CONSTRAINT [PK_SceneNodes] PRIMARY KEY ([sceneDeviceId])
)
GO

CREATE TABLE [SceneTriggerLogs] (
    [sceneLogId] uniqueidentifier NOT NULL,
    [sceneId] uniqueidentifier NOT NULL,
    [scheduledTriggerDate] datetime NULL,
    [triggerDate] datetime NULL,
    [triggerStatus] nvarchar(4000) NULL,
    [success] bit NULL,
    [recordCreateDate] datetime NOT NULL,
    CONSTRAINT [PK_SceneTriggerLogs] PRIMARY KEY ([sceneLogId])
)
GO

CREATE TABLE [ScNodeActions] (
    [nodeActionId] uniqueidentifier NOT NULL,
    [sceneDeviceId] uniqueidentifier NOT NULL,
    [propertyName] nvarchar(4000) NOT NULL,
    [startValue] int NOT NULL,
    [endValue] int NOT NULL,
    [millisecondTimeSpan] int NOT NULL,
    [setStartValue] bit NOT NULL,
    [startDelay] int NOT NULL,
    [abortIfDifferent] bit NOT NULL,
    CONSTRAINT [PK_ScNodeActions] PRIMARY KEY ([nodeActionId])
)
GO

CREATE TABLE [SecurityPasswordDevices] (
    [id] uniqueidentifier NOT NULL,
    [passwordId] uniqueidentifier NOT NULL,
    [deviceId] uniqueidentifier NOT NULL,
    [view] bit NOT NULL,
    [interact] bit NOT NULL,
    CONSTRAINT [PK_SecurityPasswordDevices] PRIMARY KEY ([id])
)
GO

CREATE TABLE [SecurityPasswords] (
    [passwordId] uniqueidentifier NOT NULL,
    [passwordName] nvarchar(4000) NOT NULL,
    [password] nvarchar(4000) NOT NULL,
    [viewAllDevices] bit NOT NULL,
    [interactAllDevices] bit NOT NULL,
    [viewAllScenes] bit NOT NULL,
    [active] bit NOT NULL,
    CONSTRAINT [PK_SecurityPasswords] PRIMARY KEY ([passwordId])
)
GO

CREATE TABLE [SecurityPasswordScenes] (
    [id] uniqueidentifier NOT NULL,
    [passwordId] uniqueidentifier NOT NULL,
    [sceneId] uniqueidentifier NOT NULL,
    [view] bit NOT NULL,
    CONSTRAINT [PK_SecurityPasswordScenes] PRIMARY KEY ([id])
)
GO

CREATE TABLE [Settings] (
    [settingName] nvarchar(4000) NOT NULL,
    [settingValue] nvarchar(4000) NOT NULL,
    CONSTRAINT [PK_Settings] PRIMARY KEY ([settingName])
)
GO

CREATE TABLE [ZWaveDevices] (
    [nodeId] tinyint NOT NULL,
    [deviceName] nvarchar(4000) NOT NULL,
    [nextEventTime] datetime NULL,
    [nextEventPoweredOn] bit NULL,
    [nextEventPowerLevel] int NULL,
    [visible] bit NOT NULL,
    [deviceType] nvarchar(4000) NULL,
    [deviceTypeOverridden] nvarchar(4000) NULL,
    [displayOrder] int NULL,
    [autoToggleOff] bit NOT NULL,
    [autoToggleSeconds] int NOT NULL,
    [disablePolling] bit NOT NULL,
    [deviceProvider] int NOT NULL,
    [deviceId] uniqueidentifier NOT NULL,
    [uniqueName] nvarchar(4000) NULL,
    [pollDelaySeconds] int NULL,
    [smartRoutePolling] bit NOT NULL,
    [deviceProviderName] nvarchar(4000) NULL,
    [enableReporting] bit NOT NULL,
    [shortId] int NOT NULL,
    [mobileHidden] bit NOT NULL,
    [pushUpdates] bit NULL,
    [batteryLevel] int NOT NULL,
    [recoveryOldDevice] bit NOT NULL,
    [recoveryNewDevice] bit NOT NULL,
    CONSTRAINT [PK_ZWaveDevices] PRIMARY KEY ([deviceId])
)
GO
