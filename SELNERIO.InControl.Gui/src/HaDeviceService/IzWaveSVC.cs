namespace SELNERIO.InControl.Gui.HaDeviceService {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="HaDeviceService.IzWaveSVC")]
    public interface IzWaveSVC {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setSceneDeviceNoCommand", ReplyAction="http://tempuri.org/IzWaveSVC/setSceneDeviceNoCommandResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setSceneDeviceNoCommand")]
        void setSceneDeviceNoCommand(string password, System.Guid sceneId, System.Guid sceneDeviceId, bool noCommand);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setMobileHidden", ReplyAction="http://tempuri.org/IzWaveSVC/setMobileHiddenResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setMobileHidden")]
        void setMobileHidden(string password, System.Guid deviceId, bool hidden);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setPushDeviceUpdates", ReplyAction="http://tempuri.org/IzWaveSVC/setPushDeviceUpdatesResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setPushDeviceUpdates")]
        void setPushDeviceUpdates(string password, System.Guid deviceId, bool pushEnabled);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getRegisteredPushDevices", ReplyAction="http://tempuri.org/IzWaveSVC/getRegisteredPushDevicesResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getRegisteredPushDevices")]
        System.Collections.Generic.List<SELNERIO.Common.RegisteredPushDeviceDto> getRegisteredPushDevices(string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/savePushDevice", ReplyAction="http://tempuri.org/IzWaveSVC/savePushDeviceResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/savePushDevice")]
        void savePushDevice(string password, string pushId, string deviceName, int deviceType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/deletePushDevice", ReplyAction="http://tempuri.org/IzWaveSVC/deletePushDeviceResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/deletePushDevice")]
        void deletePushDevice(string password, System.Guid pushDeviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setSceneHidden", ReplyAction="http://tempuri.org/IzWaveSVC/setSceneHiddenResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setSceneHidden")]
        void setSceneHidden(string password, System.Guid sceneId, bool hidden);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/saveSceneCondition", ReplyAction="http://tempuri.org/IzWaveSVC/saveSceneConditionResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.SceneConditionTime))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.SceneConditionDevice))]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/saveSceneCondition")]
        void saveSceneCondition(string password, System.Guid sceneId, SELNERIO.HA.DeviceController.Common.SceneCondition condition);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/removeSceneCondition", ReplyAction="http://tempuri.org/IzWaveSVC/removeSceneConditionResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/removeSceneCondition")]
        void removeSceneCondition(string password, System.Guid sceneId, System.Guid conditionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getSceneConditions", ReplyAction="http://tempuri.org/IzWaveSVC/getSceneConditionsResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getSceneConditions")]
        SELNERIO.HA.DeviceController.Common.SceneCondition[] getSceneConditions(string password, System.Guid sceneId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getSceneTriggers", ReplyAction="http://tempuri.org/IzWaveSVC/getSceneTriggersResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getSceneTriggers")]
        SELNERIO.HA.DeviceController.Common.SceneTrigger[] getSceneTriggers(string password, System.Guid sceneId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/removeSceneTrigger", ReplyAction="http://tempuri.org/IzWaveSVC/removeSceneTriggerResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/removeSceneTrigger")]
        void removeSceneTrigger(string password, System.Guid sceneId, System.Guid triggerId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/saveSceneTrigger", ReplyAction="http://tempuri.org/IzWaveSVC/saveSceneTriggerResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/saveSceneTrigger")]
        void saveSceneTrigger(string password, System.Guid sceneId, SELNERIO.HA.DeviceController.Common.SceneTrigger sceneTrigger);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/saveSceneDeviceOrder", ReplyAction="http://tempuri.org/IzWaveSVC/saveSceneDeviceOrderResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/saveSceneDeviceOrder")]
        void saveSceneDeviceOrder(string password, System.Guid sceneDeviceId, int order);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/removeSceneDevice", ReplyAction="http://tempuri.org/IzWaveSVC/removeSceneDeviceResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/removeSceneDevice")]
        void removeSceneDevice(string password, System.Guid sceneDeviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/saveSceneCommand", ReplyAction="http://tempuri.org/IzWaveSVC/saveSceneCommandResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/saveSceneCommand")]
        void saveSceneCommand(string password, System.Guid sceneId, System.Nullable<System.Guid> commandId, SELNERIO.Common.SceneCommandType commandType, int commandOrder, System.Collections.Generic.Dictionary<string, object> commandValues);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/devices", ReplyAction="http://tempuri.org/IzWaveSVC/devicesResponse")]
        [System.ServiceModel.Web.WebGetAttribute(ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, UriTemplate="/devices?password={password}")]
        SELNERIO.HA.DeviceController.Common.Device.HaDevice[] devices(string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getDevice", ReplyAction="http://tempuri.org/IzWaveSVC/getDeviceResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.CameraDevice))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.Sonos.SonosHaDevice))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.Clipsal.ClipsalHaDevice))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.ZWave.ZWaveHaDevice))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.ZWave.Thermostat))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.HaDevice[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.SensorReading[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.SensorReading))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.DeviceType))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.LevelPreset[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.LevelPreset))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.StateTracker))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ThermoFanMode))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ThermoFanState))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ThermoSystemMode))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.SpecialCommand))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.DeviceProviderTypes))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ControllerTestResult))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ConfigurationCommandResult))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.CommandResult))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.HaDeviceDetails))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.ZWave.ThermoSetPoint[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.ZWave.ThermoSetPoint))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanDeviceDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanDeviceDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanMetaData))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanFileName[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanFileName))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanFileType))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanFileData))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RoomDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RoomDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.SceneDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.SceneDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.SceneDeviceDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.SceneDeviceDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.NodeActionDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.NodeActionDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RulesDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RulesDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerUserDataDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerUserDataDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleUserDataDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleUserDataDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerTypeEventsDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerTypeEventsDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleEventLogDto[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleEventLogDto))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.ZWaveControllerCommandType))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.ZwaveCommandResult))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.DeviceImageTypes))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.DeviceLogDto[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.DeviceLogDto))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.EntryCodeDto[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.EntryCodeDto))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleConditionDto[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleConditionDto))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleConditionTypes))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Version))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Guid[]))]
        [System.ServiceModel.Web.WebGetAttribute(ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.Bare, UriTemplate="/device/{nodeId}?password={password}")]
        SELNERIO.HA.DeviceController.Common.Device.HaDevice getDevice(string password, string nodeId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/updateDeviceLevel", ReplyAction="http://tempuri.org/IzWaveSVC/updateDeviceLevelResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.CameraDevice))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.Sonos.SonosHaDevice))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.Clipsal.ClipsalHaDevice))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.ZWave.ZWaveHaDevice))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.ZWave.Thermostat))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.HaDevice[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.SensorReading[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.SensorReading))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.DeviceType))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.LevelPreset[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.LevelPreset))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.StateTracker))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ThermoFanMode))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ThermoFanState))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ThermoSystemMode))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.SpecialCommand))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.DeviceProviderTypes))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ControllerTestResult))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ConfigurationCommandResult))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.CommandResult))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.HaDeviceDetails))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.ZWave.ThermoSetPoint[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.ZWave.ThermoSetPoint))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanDeviceDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanDeviceDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanMetaData))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanFileName[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanFileName))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanFileType))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanFileData))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RoomDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RoomDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.SceneDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.SceneDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.SceneDeviceDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.SceneDeviceDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.NodeActionDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.NodeActionDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RulesDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RulesDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerUserDataDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerUserDataDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleUserDataDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleUserDataDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerTypeEventsDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerTypeEventsDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleEventLogDto[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleEventLogDto))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.ZWaveControllerCommandType))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.ZwaveCommandResult))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.DeviceImageTypes))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.DeviceLogDto[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.DeviceLogDto))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.EntryCodeDto[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.EntryCodeDto))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleConditionDto[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleConditionDto))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleConditionTypes))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Version))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Guid[]))]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, Method="PUT", 
            UriTemplate="/device")]
        void updateDeviceLevel(string password, SELNERIO.HA.DeviceController.Common.Device.HaDevice device);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setDeviceState", ReplyAction="http://tempuri.org/IzWaveSVC/setDeviceStateResponse")]
        [System.ServiceModel.Web.WebGetAttribute(ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, UriTemplate="/setDeviceState?nodeId={nodeId}&powered={powered}&level={level}&password={password}")]
        void setDeviceState(string password, System.Guid nodeId, bool powered, byte level);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setDeviceName", ReplyAction="http://tempuri.org/IzWaveSVC/setDeviceNameResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/device?nodeId={nodeId}&deviceName={deviceName}&password={password}")]
        void setDeviceName(string password, System.Guid nodeId, string deviceName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/renameDevice", ReplyAction="http://tempuri.org/IzWaveSVC/renameDeviceResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/renameDevice")]
        void renameDevice(string password, System.Guid deviceId, string deviceName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setDeviceHidden", ReplyAction="http://tempuri.org/IzWaveSVC/setDeviceHiddenResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, Method="PUT", 
            UriTemplate="/setDeviceVisibility")]
        void setDeviceHidden(string password, System.Guid nodeId, bool visible);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setThermoSetpoint", ReplyAction="http://tempuri.org/IzWaveSVC/setThermoSetpointResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/thermoSetPoint?nodeId={nodeId}&setPointName={setPointName}&temperatureValue={temperatureValue}&password={password}")]
        void setThermoSetpoint(string password, string nodeId, string setPointName, decimal temperatureValue);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setThermoFanMode", ReplyAction="http://tempuri.org/IzWaveSVC/setThermoFanModeResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/thermoSetFanMode?nodeId={nodeId}&fanMode={fanMode}&password={password}")]
        void setThermoFanMode(string password, string nodeId, SELNERIO.HA.DeviceController.Common.ThermoFanMode fanMode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setThermoSystemMode", ReplyAction="http://tempuri.org/IzWaveSVC/setThermoSystemModeResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/thermoSetSystemMode?nodeId={nodeId}&systemMode={systemMode}&password={password}")]
        void setThermoSystemMode(string password, string nodeId, SELNERIO.HA.DeviceController.Common.ThermoSystemMode systemMode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getFloorPlan", ReplyAction="http://tempuri.org/IzWaveSVC/getFloorPlanResponse")]
        [System.ServiceModel.Web.WebGetAttribute(ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, UriTemplate="/floorPlan?password={password}")]
        SELNERIO.Common.FloorPlanDeviceDTO[] getFloorPlan(string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getFloorPlanMetaData", ReplyAction="http://tempuri.org/IzWaveSVC/getFloorPlanMetaDataResponse")]
        [System.ServiceModel.Web.WebGetAttribute(ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, UriTemplate="/floorPlanMeta?password={password}")]
        SELNERIO.Common.FloorPlanMetaData getFloorPlanMetaData(string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getFloorPlanFile", ReplyAction="http://tempuri.org/IzWaveSVC/getFloorPlanFileResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/floorPlanFile")]
        SELNERIO.Common.FloorPlanFileData getFloorPlanFile(string password, string imageId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getRooms", ReplyAction="http://tempuri.org/IzWaveSVC/getRoomsResponse")]
        [System.ServiceModel.Web.WebGetAttribute(ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, UriTemplate="/rooms?password={password}")]
        SELNERIO.Common.RoomDTO[] getRooms(string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/activateScene", ReplyAction="http://tempuri.org/IzWaveSVC/activateSceneResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.Wrapped, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/activateScene")]
        void activateScene(string password, string sceneName, bool activate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/activateScenePost", ReplyAction="http://tempuri.org/IzWaveSVC/activateScenePostResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.Wrapped, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="POST", 
            UriTemplate="/activateScenePost")]
        void activateScenePost(string password, string sceneName, bool activate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/activateSceneByGuid", ReplyAction="http://tempuri.org/IzWaveSVC/activateSceneByGuidResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/activateSceneByGuid")]
        void activateSceneByGuid(string password, System.Guid sceneId, bool activate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getScenes", ReplyAction="http://tempuri.org/IzWaveSVC/getScenesResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getScenes")]
        SELNERIO.HA.DeviceController.Common.SceneDTO[] getScenes(string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getServerVersion", ReplyAction="http://tempuri.org/IzWaveSVC/getServerVersionResponse")]
        [System.ServiceModel.Web.WebGetAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, UriTemplate="/serverVersion")]
        System.Version getServerVersion();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setLevelPreset", ReplyAction="http://tempuri.org/IzWaveSVC/setLevelPresetResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/levelPreset")]
        void setLevelPreset(string password, string nodeId, string deviceId, int presetLocation, int level);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setDeviceTimer", ReplyAction="http://tempuri.org/IzWaveSVC/setDeviceTimerResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setDeviceTimer")]
        void setDeviceTimer(string password, bool powered, System.Guid deviceId, System.Nullable<byte> nodeId, int hours, int minutes, int seconds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setAutoToggle", ReplyAction="http://tempuri.org/IzWaveSVC/setAutoToggleResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setAutoToggle")]
        void setAutoToggle(string password, System.Guid deviceId, bool autoToggle, int seconds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/saveScene", ReplyAction="http://tempuri.org/IzWaveSVC/saveSceneResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/saveScene")]
        System.Guid saveScene(string password, System.Nullable<System.Guid> sceneId, string sceneName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getSceneDevices", ReplyAction="http://tempuri.org/IzWaveSVC/getSceneDevicesResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getSceneDevices")]
        SELNERIO.Common.SceneDeviceDTO[] getSceneDevices(string password, System.Guid sceneId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setDevicePower", ReplyAction="http://tempuri.org/IzWaveSVC/setDevicePowerResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setDevicePower")]
        void setDevicePower(string password, System.Guid deviceId, bool powered);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/doSpecialCommand", ReplyAction="http://tempuri.org/IzWaveSVC/doSpecialCommandResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.HaDevice[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.HaDevice))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.SensorReading[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.SensorReading))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.CameraDevice))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.DeviceType))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.LevelPreset[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.LevelPreset))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.StateTracker))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ThermoFanMode))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ThermoFanState))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ThermoSystemMode))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.SpecialCommand))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.DeviceProviderTypes))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ControllerTestResult))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ConfigurationCommandResult))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.CommandResult))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.HaDeviceDetails))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.Sonos.SonosHaDevice))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.Clipsal.ClipsalHaDevice))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.ZWave.ZWaveHaDevice))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.ZWave.Thermostat))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.ZWave.ThermoSetPoint[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.ZWave.ThermoSetPoint))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanDeviceDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanDeviceDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanMetaData))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanFileName[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanFileName))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanFileType))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanFileData))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RoomDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RoomDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.SceneDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.SceneDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.SceneDeviceDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.SceneDeviceDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.NodeActionDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.NodeActionDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RulesDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RulesDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerUserDataDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerUserDataDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleUserDataDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleUserDataDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerTypeEventsDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerTypeEventsDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleEventLogDto[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleEventLogDto))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.ZWaveControllerCommandType))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.ZwaveCommandResult))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.DeviceImageTypes))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.DeviceLogDto[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.DeviceLogDto))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.EntryCodeDto[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.EntryCodeDto))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleConditionDto[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleConditionDto))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleConditionTypes))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Version))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Guid[]))]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/doSpecialCommand")]
        void doSpecialCommand(string password, System.Guid deviceId, SELNERIO.HA.DeviceController.Common.SpecialCommand command, object value);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setDevicePollingEnabled", ReplyAction="http://tempuri.org/IzWaveSVC/setDevicePollingEnabledResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setDevicePollingEnabled")]
        void setDevicePollingEnabled(string password, System.Guid deviceId, bool enablePolling);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/saveSceneDevice", ReplyAction="http://tempuri.org/IzWaveSVC/saveSceneDeviceResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/saveSceneDevice")]
        void saveSceneDevice(string password, System.Guid sceneId, System.Guid deviceId, int level, string uri, string metaData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getSceneRules", ReplyAction="http://tempuri.org/IzWaveSVC/getSceneRulesResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getSceneRules")]
        SELNERIO.Common.RulesDTO[] getSceneRules(string password, System.Guid sceneId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getRules", ReplyAction="http://tempuri.org/IzWaveSVC/getRulesResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getRules")]
        SELNERIO.Common.RulesDTO[] getRules(string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/saveRule", ReplyAction="http://tempuri.org/IzWaveSVC/saveRuleResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/saveRule")]
        System.Nullable<System.Guid> saveRule(string password, System.Nullable<System.Guid> ruleId, string ruleName, string description, bool enabled, bool enableLogging, string scriptName, int triggerTypeId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/saveRuleData", ReplyAction="http://tempuri.org/IzWaveSVC/saveRuleDataResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/saveRuleData")]
        System.Nullable<System.Guid> saveRuleData(string password, System.Nullable<System.Guid> ruleDataId, int triggerTypeDataTemplateId, System.Guid triggerId, System.Guid ruleId, string ruleValue);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getRulesData", ReplyAction="http://tempuri.org/IzWaveSVC/getRulesDataResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getRulesData")]
        SELNERIO.Common.RuleUserDataDTO[] getRulesData(string password, System.Guid ruleId, int triggerEventTypeId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getTriggers", ReplyAction="http://tempuri.org/IzWaveSVC/getTriggersResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getTriggers")]
        SELNERIO.Common.RuleTriggerTypeEventsDTO[] getTriggers(string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getLogs", ReplyAction="http://tempuri.org/IzWaveSVC/getLogsResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getLogs")]
        SELNERIO.Common.RuleEventLogDto[] getLogs(string password, System.Guid ruleId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/testController", ReplyAction="http://tempuri.org/IzWaveSVC/testControllerResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/testController")]
        SELNERIO.HA.DeviceController.Common.ControllerTestResult testController(SELNERIO.HA.DeviceController.Common.DeviceProviderTypes provderType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setDeviceType", ReplyAction="http://tempuri.org/IzWaveSVC/setDeviceTypeResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setDeviceType")]
        void setDeviceType(string password, System.Guid deviceId, SELNERIO.HA.DeviceController.Common.DeviceType newDeviceType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setDeviceRoom", ReplyAction="http://tempuri.org/IzWaveSVC/setDeviceRoomResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setDeviceRoom")]
        void setDeviceRoom(string password, System.Guid deviceId, System.Nullable<System.Guid> roomId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/saveRoom", ReplyAction="http://tempuri.org/IzWaveSVC/saveRoomResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/saveRoom")]
        System.Nullable<System.Guid> saveRoom(string password, System.Nullable<System.Guid> roomId, string roomName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/saveRoomManagementOptions", ReplyAction="http://tempuri.org/IzWaveSVC/saveRoomManagementOptionsResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/saveRoomManagementOptions")]
        void saveRoomManagementOptions(string password, System.Nullable<System.Guid> roomId, bool enableRmOccupancy, bool enableRmAutoDim, int rmOccupancyTimeoutMins, System.Nullable<System.DateTime> rmAutoDimStartTime, bool enableRoBackOn);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/deleteRoom", ReplyAction="http://tempuri.org/IzWaveSVC/deleteRoomResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/deleteRoom")]
        void deleteRoom(string password, System.Guid roomId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/deleteRule", ReplyAction="http://tempuri.org/IzWaveSVC/deleteRuleResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/deleteRule")]
        void deleteRule(string password, System.Guid ruleId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/deleteScene", ReplyAction="http://tempuri.org/IzWaveSVC/deleteSceneResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/deleteScene")]
        void deleteScene(string password, System.Guid sceneId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/associateDevice", ReplyAction="http://tempuri.org/IzWaveSVC/associateDeviceResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/associateDevice")]
        SELNERIO.HA.DeviceController.Common.AssociationCommandResult associateDevice(string password, byte groupId, System.Guid deviceId, System.Guid toDeviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/removeAssociatedDevice", ReplyAction="http://tempuri.org/IzWaveSVC/removeAssociatedDeviceResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/removeAssociatedDevice")]
        SELNERIO.HA.DeviceController.Common.AssociationCommandResult removeAssociatedDevice(string password, byte groupId, System.Guid deviceId, System.Guid fromDeviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getAssociatedDevices", ReplyAction="http://tempuri.org/IzWaveSVC/getAssociatedDevicesResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getAssociatedDevices")]
        SELNERIO.HA.DeviceController.Common.AssociationCommandResult getAssociatedDevices(string password, byte groupId, System.Guid deviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/saveSceneDeviceStartEndValue", ReplyAction="http://tempuri.org/IzWaveSVC/saveSceneDeviceStartEndValueResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/saveSceneDeviceStartEndValue")]
        void saveSceneDeviceStartEndValue(string password, System.Guid sceneId, System.Nullable<System.Guid> sceneDeviceId, System.Guid deviceId, byte startValue, byte endValue);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getMirroredDevices", ReplyAction="http://tempuri.org/IzWaveSVC/getMirroredDevicesResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getMirroredDevices")]
        System.Guid[] getMirroredDevices(string password, System.Guid mirrorHostDeviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/mirrorDevice", ReplyAction="http://tempuri.org/IzWaveSVC/mirrorDeviceResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/mirrorDevice")]
        void mirrorDevice(string password, System.Guid hostDeviceId, System.Guid mirrorDeviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/removeMirrorDevice", ReplyAction="http://tempuri.org/IzWaveSVC/removeMirrorDeviceResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/removeMirrorDevice")]
        void removeMirrorDevice(string password, System.Guid hostDeviceId, System.Guid mirrorDeviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/saveSceneMetaData", ReplyAction="http://tempuri.org/IzWaveSVC/saveSceneMetaDataResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/saveSceneMetaData")]
        void saveSceneMetaData(string password, System.Guid sceneDeviceId, string uri, string metaData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/executeZWaveControllerCommand", ReplyAction="http://tempuri.org/IzWaveSVC/executeZWaveControllerCommandResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/executeZWaveControllerCommand")]
        SELNERIO.Common.ZwaveCommandResult executeZWaveControllerCommand(string password, SELNERIO.Common.ZWaveControllerCommandType commandType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/checkZWaveCommandStatus", ReplyAction="http://tempuri.org/IzWaveSVC/checkZWaveCommandStatusResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/checkZWaveCommandStatus")]
        SELNERIO.Common.ZwaveCommandResult checkZWaveCommandStatus(string password, System.Guid commandId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getHiddenDevices", ReplyAction="http://tempuri.org/IzWaveSVC/getHiddenDevicesResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getHiddenDevices")]
        SELNERIO.HA.DeviceController.Common.Device.HaDevice[] getHiddenDevices(string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setFloorPlanBg", ReplyAction="http://tempuri.org/IzWaveSVC/setFloorPlanBgResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setFloorPlanBg")]
        void setFloorPlanBg(string password, System.Guid planId, string fileBytesB64);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/addFloorPlanDevice", ReplyAction="http://tempuri.org/IzWaveSVC/addFloorPlanDeviceResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/addFloorPlanDevice")]
        void addFloorPlanDevice(string password, System.Guid planId, System.Guid deviceId, int x, int y, System.Guid imgOff, System.Guid imgOn);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setFloorPlanDeviceXy", ReplyAction="http://tempuri.org/IzWaveSVC/setFloorPlanDeviceXyResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setFloorPlanDeviceXy")]
        void setFloorPlanDeviceXy(string password, System.Guid planDeviceId, double x, double y);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setFloorPlanDeviceScale", ReplyAction="http://tempuri.org/IzWaveSVC/setFloorPlanDeviceScaleResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setFloorPlanDeviceScale")]
        void setFloorPlanDeviceScale(string password, System.Guid planDeviceId, double scale);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/removeFloorPlanDevice", ReplyAction="http://tempuri.org/IzWaveSVC/removeFloorPlanDeviceResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/removeFloorPlanDevice")]
        void removeFloorPlanDevice(string password, System.Guid planDeviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/saveFloorPlanGraphic", ReplyAction="http://tempuri.org/IzWaveSVC/saveFloorPlanGraphicResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/saveFloorPlanGraphic")]
        System.Nullable<System.Guid> saveFloorPlanGraphic(string password, SELNERIO.Common.DeviceImageTypes deviceState, string b64GraphicContent);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/deleteDevice", ReplyAction="http://tempuri.org/IzWaveSVC/deleteDeviceResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/deleteDevice")]
        void deleteDevice(string password, System.Guid deviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getConfigurationParameter", ReplyAction="http://tempuri.org/IzWaveSVC/getConfigurationParameterResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getConfigurationParameter")]
        SELNERIO.HA.DeviceController.Common.ConfigurationCommandResult getConfigurationParameter(string password, System.Guid deviceId, byte parameterNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setConfigurationParameter", ReplyAction="http://tempuri.org/IzWaveSVC/setConfigurationParameterResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setConfigurationParameter")]
        SELNERIO.HA.DeviceController.Common.CommandResult setConfigurationParameter(string password, System.Guid deviceId, byte parameterNumber, int size, int parameterValue);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/createSensorDevice", ReplyAction="http://tempuri.org/IzWaveSVC/createSensorDeviceResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/createSensorDevice")]
        void createSensorDevice(string password, System.Guid fromDeviceId, string fromSensorReading, string newDeviceName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getDeviceWhoIs", ReplyAction="http://tempuri.org/IzWaveSVC/getDeviceWhoIsResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getDeviceWhoIs")]
        string getDeviceWhoIs(string password, System.Guid deviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getDeviceDetails", ReplyAction="http://tempuri.org/IzWaveSVC/getDeviceDetailsResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getDeviceDetails")]
        SELNERIO.HA.DeviceController.Common.HaDeviceDetails getDeviceDetails(string password, System.Guid deviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setDevicePollTime", ReplyAction="http://tempuri.org/IzWaveSVC/setDevicePollTimeResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setDevicePollTime")]
        void setDevicePollTime(string password, System.Guid deviceId, int pollSeconds);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/forcePoll", ReplyAction="http://tempuri.org/IzWaveSVC/forcePollResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/forcePoll")]
        System.Nullable<byte> forcePoll(string password, System.Guid deviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getDeviceLogs", ReplyAction="http://tempuri.org/IzWaveSVC/getDeviceLogsResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getDeviceLogs")]
        SELNERIO.Common.DeviceLogDto[] getDeviceLogs(string password, System.Guid deviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getDoorCodes", ReplyAction="http://tempuri.org/IzWaveSVC/getDoorCodesResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getDoorCodes")]
        SELNERIO.Common.EntryCodeDto[] getDoorCodes(string password, System.Guid deviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setDoorCode", ReplyAction="http://tempuri.org/IzWaveSVC/setDoorCodeResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setDoorCode")]
        SELNERIO.HA.DeviceController.Common.CommandResult setDoorCode(string password, System.Guid deviceId, byte userId, string doorCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/deleteDoorCode", ReplyAction="http://tempuri.org/IzWaveSVC/deleteDoorCodeResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/deleteDoorCode")]
        SELNERIO.HA.DeviceController.Common.CommandResult deleteDoorCode(string password, System.Guid deviceId, byte userId, string doorCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getDoorCode", ReplyAction="http://tempuri.org/IzWaveSVC/getDoorCodeResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getDoorCode")]
        string getDoorCode(string password, System.Guid deviceId, byte userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getUniqueId", ReplyAction="http://tempuri.org/IzWaveSVC/getUniqueIdResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getUniqueId")]
        string getUniqueId(string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/saveSceneAdvancedOptions", ReplyAction="http://tempuri.org/IzWaveSVC/saveSceneAdvancedOptionsResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/saveSceneAdvancedOptions")]
        void saveSceneAdvancedOptions(string password, System.Guid sceneActionId, bool setStartLevel, int startLevel, int startDelay, int levelChangeDelay, bool abortIfDifferent);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getRuleConditions", ReplyAction="http://tempuri.org/IzWaveSVC/getRuleConditionsResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getRuleConditions")]
        SELNERIO.Common.RuleConditionDto[] getRuleConditions(System.Guid ruleId, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/saveRuleCondition", ReplyAction="http://tempuri.org/IzWaveSVC/saveRuleConditionResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/saveRuleCondition")]
        SELNERIO.HA.DeviceController.Common.CommandResult saveRuleCondition(System.Guid conditionId, System.Guid ruleId, SELNERIO.Common.RuleConditionTypes conditionType, string password, string data1, string data2, string data3, string data4, string data5, string data6);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/deleteRuleCondition", ReplyAction="http://tempuri.org/IzWaveSVC/deleteRuleConditionResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/deleteRuleCondition")]
        SELNERIO.HA.DeviceController.Common.CommandResult deleteRuleCondition(System.Guid conditionId, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/autoConfigure", ReplyAction="http://tempuri.org/IzWaveSVC/autoConfigureResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/autoConfigure")]
        SELNERIO.HA.DeviceController.Common.CommandResult autoConfigure(string password, System.Guid deviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setDeviceSmartRoutePollingEnabled", ReplyAction="http://tempuri.org/IzWaveSVC/setDeviceSmartRoutePollingEnabledResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setDeviceSmartRoutePollingEnabled")]
        void setDeviceSmartRoutePollingEnabled(string password, System.Guid deviceId, bool enableSmartRoutePolling);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getCameraSnapshot", ReplyAction="http://tempuri.org/IzWaveSVC/getCameraSnapshotResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getCameraSnapshot")]
        string getCameraSnapshot(string password, System.Guid deviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/addNewDevice", ReplyAction="http://tempuri.org/IzWaveSVC/addNewDeviceResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.HaDevice[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.HaDevice))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.SensorReading[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.SensorReading))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.CameraDevice))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.DeviceType))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.LevelPreset[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.LevelPreset))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.StateTracker))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ThermoFanMode))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ThermoFanState))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ThermoSystemMode))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.SpecialCommand))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.DeviceProviderTypes))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ControllerTestResult))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.ConfigurationCommandResult))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.CommandResult))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.HaDeviceDetails))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.Sonos.SonosHaDevice))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.Clipsal.ClipsalHaDevice))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.ZWave.ZWaveHaDevice))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.ZWave.Thermostat))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.ZWave.ThermoSetPoint[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.Device.ZWave.ThermoSetPoint))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanDeviceDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanDeviceDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanMetaData))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanFileName[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanFileName))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanFileType))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.FloorPlanFileData))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RoomDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RoomDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.SceneDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.HA.DeviceController.Common.SceneDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.SceneDeviceDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.SceneDeviceDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.NodeActionDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.NodeActionDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RulesDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RulesDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerUserDataDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerUserDataDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleUserDataDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleUserDataDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerTypeEventsDTO[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleTriggerTypeEventsDTO))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleEventLogDto[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleEventLogDto))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.ZWaveControllerCommandType))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.ZwaveCommandResult))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.DeviceImageTypes))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.DeviceLogDto[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.DeviceLogDto))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.EntryCodeDto[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.EntryCodeDto))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleConditionDto[]))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleConditionDto))]
        [System.ServiceModel.ServiceKnownType(typeof(SELNERIO.Common.RuleConditionTypes))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Version))]
        [System.ServiceModel.ServiceKnownType(typeof(System.Guid[]))]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/addNewDevice")]
        System.Guid addNewDevice(string password, SELNERIO.HA.DeviceController.Common.DeviceProviderTypes provider, string controllerName, SELNERIO.HA.DeviceController.Common.DeviceType deviceType, object providerDeviceId, string deviceName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setDeviceMetaData", ReplyAction="http://tempuri.org/IzWaveSVC/setDeviceMetaDataResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setDeviceMetaData")]
        void setDeviceMetaData(string password, System.Guid deviceId, string dataName, string dataValue);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getDeviceMetaData", ReplyAction="http://tempuri.org/IzWaveSVC/getDeviceMetaDataResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getDeviceMetaData")]
        string getDeviceMetaData(string password, System.Guid deviceId, string dataName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/processCommands", ReplyAction="http://tempuri.org/IzWaveSVC/processCommandsResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/processCommands")]
        SELNERIO.HA.DeviceController.Common.HaControllerInterface.HaDeviceCommandResult processCommands(string password, SELNERIO.HA.DeviceController.Common.HaControllerInterface.HaDeviceCommand[] jsonCommandData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/saveSceneScript", ReplyAction="http://tempuri.org/IzWaveSVC/saveSceneScriptResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/saveSceneScript")]
        void saveSceneScript(string password, System.Guid sceneId, string scriptName, bool isPostScript);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/setDeviceReporting", ReplyAction="http://tempuri.org/IzWaveSVC/setDeviceReportingResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/setDeviceReporting")]
        void setDeviceReporting(string password, System.Guid deviceId, bool enabled);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IzWaveSVC/getDeviceLevelLogs", ReplyAction="http://tempuri.org/IzWaveSVC/getDeviceLevelLogsResponse")]
        [System.ServiceModel.Web.WebInvokeAttribute(RequestFormat=System.ServiceModel.Web.WebMessageFormat.Json, BodyStyle=System.ServiceModel.Web.WebMessageBodyStyle.WrappedRequest, ResponseFormat=System.ServiceModel.Web.WebMessageFormat.Json, Method="PUT", 
            UriTemplate="/getDeviceLevelLogs")]
        SELNERIO.Common.LevelLogDto[] getDeviceLevelLogs(string password, System.Guid deviceId, System.DateTime startDate, System.DateTime endDate);
    }
}
