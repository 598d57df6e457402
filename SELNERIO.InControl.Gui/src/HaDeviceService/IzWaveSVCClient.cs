namespace SELNERIO.InControl.Gui.HaDeviceService {
    using System;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class IzWaveSVCClient : System.ServiceModel.ClientBase<SELNERIO.InControl.Gui.HaDeviceService.IzWaveSVC>, SELNERIO.InControl.Gui.HaDeviceService.IzWaveSVC {
        
        public IzWaveSVCClient() {
        }
        
        public IzWaveSVCClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public IzWaveSVCClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public IzWaveSVCClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public IzWaveSVCClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void saveSceneScript(string password, System.Guid sceneId, string scriptName, bool isPostScript) {
            base.Channel.saveSceneScript(password, sceneId, scriptName, isPostScript);
        }
        
        public void saveSceneCommand(string password, System.Guid sceneId, System.Nullable<System.Guid> commandId, SELNERIO.Common.SceneCommandType commandType, int commandOrder, System.Collections.Generic.Dictionary<string, object> commandValues) {
            base.Channel.saveSceneCommand(password, sceneId, commandId, commandType, commandOrder, commandValues);
        }
        
        public void removeSceneDevice(string password, System.Guid sceneDeviceId) {
            base.Channel.removeSceneDevice(password, sceneDeviceId);
        }
        
        public void saveSceneDeviceOrder(string password, System.Guid sceneDeviceId, int order) {
            base.Channel.saveSceneDeviceOrder(password, sceneDeviceId, order);
        }
        
        public void setDeviceReporting(string password, System.Guid deviceId, bool enabled) {
            base.Channel.setDeviceReporting(password, deviceId, enabled);
        }
        
        public SELNERIO.Common.LevelLogDto[] getDeviceLevelLogs(string password, System.Guid deviceId, System.DateTime startDate, System.DateTime endDate) {
            return base.Channel.getDeviceLevelLogs(password, deviceId, startDate, endDate);
        }
        
        public SELNERIO.HA.DeviceController.Common.SceneTrigger[] getSceneTriggers(string password, System.Guid sceneId) {
            return base.Channel.getSceneTriggers(password, sceneId);
        }
        
        public void removeSceneTrigger(string password, System.Guid sceneId, System.Guid triggerId) {
            base.Channel.removeSceneTrigger(password, sceneId, triggerId);
        }
        
        public void saveSceneTrigger(string password, System.Guid sceneId, SELNERIO.HA.DeviceController.Common.SceneTrigger sceneTrigger) {
            base.Channel.saveSceneTrigger(password, sceneId, sceneTrigger);
        }
        
        public void saveSceneCondition(string password, System.Guid sceneId, SELNERIO.HA.DeviceController.Common.SceneCondition condition) {
            base.Channel.saveSceneCondition(password, sceneId, condition);
        }
        
        public void removeSceneCondition(string password, System.Guid sceneId, System.Guid conditionId) {
            base.Channel.removeSceneCondition(password, sceneId, conditionId);
        }
        
        public SELNERIO.HA.DeviceController.Common.SceneCondition[] getSceneConditions(string password, System.Guid sceneId) {
            return base.Channel.getSceneConditions(password, sceneId);
        }
        
        public void setMobileHidden(string password, System.Guid deviceId, bool hidden) {
            base.Channel.setMobileHidden(password, deviceId, hidden);
        }
        
        public void setPushDeviceUpdates(string password, System.Guid deviceId, bool enabled) {
            base.Channel.setPushDeviceUpdates(password, deviceId, enabled);
        }
        
        public System.Collections.Generic.List<SELNERIO.Common.RegisteredPushDeviceDto> getRegisteredPushDevices(string password) {
            return base.Channel.getRegisteredPushDevices(password);
        }
        
        public void savePushDevice(string password, string pushId, string deviceName, int deviceType) {
            base.Channel.savePushDevice(password, pushId, deviceName, deviceType);
        }
        
        public void deletePushDevice(string password, System.Guid deviceId) {
            base.Channel.deletePushDevice(password, deviceId);
        }
        
        public void setSceneHidden(string password, System.Guid sceneId, bool hidden) {
            base.Channel.setSceneHidden(password, sceneId, hidden);
        }
        
        public void setSceneDeviceNoCommand(string password, System.Guid sceneId, System.Guid sceneDeviceId, bool noCommand) {
            base.Channel.setSceneDeviceNoCommand(password, sceneId, sceneDeviceId, noCommand);
        }
        
        public SELNERIO.HA.DeviceController.Common.Device.HaDevice[] devices(string password) {
            return base.Channel.devices(password);
        }
        
        public SELNERIO.HA.DeviceController.Common.Device.HaDevice getDevice(string password, string nodeId) {
            return base.Channel.getDevice(password, nodeId);
        }
        
        public void updateDeviceLevel(string password, SELNERIO.HA.DeviceController.Common.Device.HaDevice device) {
            base.Channel.updateDeviceLevel(password, device);
        }
        
        public void setDeviceState(string password, System.Guid nodeId, bool powered, byte level) {
            base.Channel.setDeviceState(password, nodeId, powered, level);
        }
        
        public void setDeviceName(string password, System.Guid nodeId, string deviceName) {
            base.Channel.setDeviceName(password, nodeId, deviceName);
        }
        
        public void renameDevice(string password, System.Guid deviceId, string deviceName) {
            base.Channel.renameDevice(password, deviceId, deviceName);
        }
        
        public void setDeviceHidden(string password, System.Guid nodeId, bool visible) {
            base.Channel.setDeviceHidden(password, nodeId, visible);
        }
        
        public void setThermoSetpoint(string password, string nodeId, string setPointName, decimal temperatureValue) {
            base.Channel.setThermoSetpoint(password, nodeId, setPointName, temperatureValue);
        }
        
        public void setThermoFanMode(string password, string nodeId, SELNERIO.HA.DeviceController.Common.ThermoFanMode fanMode) {
            base.Channel.setThermoFanMode(password, nodeId, fanMode);
        }
        
        public void setThermoSystemMode(string password, string nodeId, SELNERIO.HA.DeviceController.Common.ThermoSystemMode systemMode) {
            base.Channel.setThermoSystemMode(password, nodeId, systemMode);
        }
        
        public SELNERIO.Common.FloorPlanDeviceDTO[] getFloorPlan(string password) {
            return base.Channel.getFloorPlan(password);
        }
        
        public SELNERIO.Common.FloorPlanMetaData getFloorPlanMetaData(string password) {
            return base.Channel.getFloorPlanMetaData(password);
        }
        
        public SELNERIO.Common.FloorPlanFileData getFloorPlanFile(string password, string imageId) {
            return base.Channel.getFloorPlanFile(password, imageId);
        }
        
        public SELNERIO.Common.RoomDTO[] getRooms(string password) {
            return base.Channel.getRooms(password);
        }
        
        public void activateScene(string password, string sceneName, bool activate) {
            base.Channel.activateScene(password, sceneName, activate);
        }
        
        public void activateScenePost(string password, string sceneName, bool activate) {
            base.Channel.activateScenePost(password, sceneName, activate);
        }
        
        public void activateSceneByGuid(string password, System.Guid sceneId, bool activate) {
            base.Channel.activateSceneByGuid(password, sceneId, activate);
        }
        
        public SELNERIO.HA.DeviceController.Common.SceneDTO[] getScenes(string password) {
            return base.Channel.getScenes(password);
        }
        
        public System.Version getServerVersion() {
            return base.Channel.getServerVersion();
        }

        public void setLevelPreset(string password, string nodeId, string deviceId, int presetLocation, int level) {
            base.Channel.setLevelPreset(password, nodeId, deviceId, presetLocation, level);
        }

        public void setDeviceTimer(string password, bool powered, System.Guid deviceId, System.Nullable<byte> nodeId, int hours, int minutes, int seconds) {
            base.Channel.setDeviceTimer(password, powered, deviceId, nodeId, hours, minutes, seconds);
        }

        public void setAutoToggle(string password, System.Guid deviceId, bool autoToggle, int seconds) {
            base.Channel.setAutoToggle(password, deviceId, autoToggle, seconds);
        }

        public System.Guid saveScene(string password, System.Nullable<System.Guid> sceneId, string sceneName) {
            return base.Channel.saveScene(password, sceneId, sceneName);
        }
        
        public SELNERIO.Common.SceneDeviceDTO[] getSceneDevices(string password, System.Guid sceneId) {
            return base.Channel.getSceneDevices(password, sceneId);
        }
        
        public void setDevicePower(string password, System.Guid deviceId, bool powered) {
            base.Channel.setDevicePower(password, deviceId, powered);
        }

        public void doSpecialCommand(string password, System.Guid deviceId, SELNERIO.HA.DeviceController.Common.SpecialCommand command, object value) {
            base.Channel.doSpecialCommand(password, deviceId, command, value);
        }

        public void setDevicePollingEnabled(string password, System.Guid deviceId, bool enablePolling) {
            base.Channel.setDevicePollingEnabled(password, deviceId, enablePolling);
        }
        
        public void saveSceneDevice(string password, System.Guid sceneId, System.Guid deviceId, int level, string uri, string metaData) {
            base.Channel.saveSceneDevice(password, sceneId, deviceId, level, uri, metaData);
        }
        
        public SELNERIO.Common.RulesDTO[] getSceneRules(string password, System.Guid sceneId) {
            return base.Channel.getSceneRules(password, sceneId);
        }
        
        public SELNERIO.Common.RulesDTO[] getRules(string password) {
            return base.Channel.getRules(password);
        }
        
        public System.Nullable<System.Guid> saveRule(string password, System.Nullable<System.Guid> ruleId, string ruleName, string description, bool enabled, bool enableLogging, string scriptName, int triggerTypeId) {
            return base.Channel.saveRule(password, ruleId, ruleName, description, enabled, enableLogging, scriptName, triggerTypeId);
        }
        
        public System.Nullable<System.Guid> saveRuleData(string password, System.Nullable<System.Guid> ruleDataId, int triggerTypeDataTemplateId, System.Guid triggerId, System.Guid ruleId, string ruleValue) {
            return base.Channel.saveRuleData(password, ruleDataId, triggerTypeDataTemplateId, triggerId, ruleId, ruleValue);
        }
        
        public SELNERIO.Common.RuleUserDataDTO[] getRulesData(string password, System.Guid ruleId, int triggerEventTypeId) {
            return base.Channel.getRulesData(password, ruleId, triggerEventTypeId);
        }
        
        public SELNERIO.Common.RuleTriggerTypeEventsDTO[] getTriggers(string password) {
            return base.Channel.getTriggers(password);
        }
        
        public SELNERIO.Common.RuleEventLogDto[] getLogs(string password, System.Guid ruleId) {
            return base.Channel.getLogs(password, ruleId);
        }        
        
        public SELNERIO.HA.DeviceController.Common.ControllerTestResult testController(SELNERIO.HA.DeviceController.Common.DeviceProviderTypes provderType) {
            return base.Channel.testController(provderType);
        }
        
        public void setDeviceType(string password, System.Guid deviceId, SELNERIO.HA.DeviceController.Common.DeviceType newDeviceType) {
            base.Channel.setDeviceType(password, deviceId, newDeviceType);
        }
        
        public void setDeviceRoom(string password, System.Guid deviceId, System.Nullable<System.Guid> roomId) {
            base.Channel.setDeviceRoom(password, deviceId, roomId);
        }
        
        public System.Nullable<System.Guid> saveRoom(string password, System.Nullable<System.Guid> roomId, string roomName) {
            return base.Channel.saveRoom(password, roomId, roomName);
        }
        
        public void saveRoomManagementOptions(string password, System.Nullable<System.Guid> roomId, bool enableRmOccupancy, bool enableRmAutoDim, int rmOccupancyTimeoutMins, System.Nullable<System.DateTime> rmAutoDimStartTime, bool enableRoBackOn) {
            base.Channel.saveRoomManagementOptions(password, roomId, enableRmOccupancy, enableRmAutoDim, rmOccupancyTimeoutMins, rmAutoDimStartTime, enableRoBackOn);
        }
        
        public void deleteRoom(string password, System.Guid roomId) {
            base.Channel.deleteRoom(password, roomId);
        }
        
        public void deleteRule(string password, System.Guid ruleId) {
            base.Channel.deleteRule(password, ruleId);
        }
        
        public void deleteScene(string password, System.Guid sceneId) {
            base.Channel.deleteScene(password, sceneId);
        }
        
        public SELNERIO.HA.DeviceController.Common.AssociationCommandResult associateDevice(string password, byte groupId, System.Guid deviceId, System.Guid toDeviceId) {
            return base.Channel.associateDevice(password, groupId, deviceId, toDeviceId);
        }
        
        public SELNERIO.HA.DeviceController.Common.AssociationCommandResult removeAssociatedDevice(string password, byte groupId, System.Guid deviceId, System.Guid fromDeviceId) {
            return base.Channel.removeAssociatedDevice(password, groupId, deviceId, fromDeviceId);
        }
        
        public SELNERIO.HA.DeviceController.Common.AssociationCommandResult getAssociatedDevices(string password, byte groupId, System.Guid deviceId) {
            return base.Channel.getAssociatedDevices(password, groupId, deviceId);
        }
        
        public void saveSceneDeviceStartEndValue(string password, System.Guid sceneId, System.Nullable<System.Guid> sceneDeviceId, System.Guid deviceId, byte startValue, byte endValue) {
            base.Channel.saveSceneDeviceStartEndValue(password, sceneId, sceneDeviceId, deviceId, startValue, endValue);
        }
        
        public System.Guid[] getMirroredDevices(string password, System.Guid mirrorHostDeviceId) {
            return base.Channel.getMirroredDevices(password, mirrorHostDeviceId);
        }
        
        public void mirrorDevice(string password, System.Guid hostDeviceId, System.Guid mirrorDeviceId) {
            base.Channel.mirrorDevice(password, hostDeviceId, mirrorDeviceId);
        }
        
        public void removeMirrorDevice(string password, System.Guid hostDeviceId, System.Guid mirrorDeviceId) {
            base.Channel.removeMirrorDevice(password, hostDeviceId, mirrorDeviceId);
        }
        
        public void saveSceneMetaData(string password, System.Guid sceneDeviceId, string uri, string metaData) {
            base.Channel.saveSceneMetaData(password, sceneDeviceId, uri, metaData);
        }
        
        public SELNERIO.Common.ZwaveCommandResult executeZWaveControllerCommand(string password, SELNERIO.Common.ZWaveControllerCommandType commandType) {
            return base.Channel.executeZWaveControllerCommand(password, commandType);
        }
        
        public SELNERIO.Common.ZwaveCommandResult checkZWaveCommandStatus(string password, System.Guid commandId) {
            return base.Channel.checkZWaveCommandStatus(password, commandId);
        }
        
        public SELNERIO.HA.DeviceController.Common.Device.HaDevice[] getHiddenDevices(string password) {
            return base.Channel.getHiddenDevices(password);
        }
        
        public void setFloorPlanBg(string password, System.Guid planId, string fileBytesB64) {
            base.Channel.setFloorPlanBg(password, planId, fileBytesB64);
        }
        
        public void addFloorPlanDevice(string password, System.Guid planId, System.Guid deviceId, int x, int y, System.Guid imgOff, System.Guid imgOn) {
            base.Channel.addFloorPlanDevice(password, planId, deviceId, x, y, imgOff, imgOn);
        }
        
        public void setFloorPlanDeviceXy(string password, System.Guid planDeviceId, double x, double y) {
            base.Channel.setFloorPlanDeviceXy(password, planDeviceId, x, y);
        }
        
        public void setFloorPlanDeviceScale(string password, System.Guid planDeviceId, double scale) {
            base.Channel.setFloorPlanDeviceScale(password, planDeviceId, scale);
        }
        
        public void removeFloorPlanDevice(string password, System.Guid planDeviceId) {
            base.Channel.removeFloorPlanDevice(password, planDeviceId);
        }
        
        public System.Nullable<System.Guid> saveFloorPlanGraphic(string password, SELNERIO.Common.DeviceImageTypes deviceState, string b64GraphicContent) {
            return base.Channel.saveFloorPlanGraphic(password, deviceState, b64GraphicContent);
        }

        public void deleteDevice(string password, System.Guid deviceId) {
            base.Channel.deleteDevice(password, deviceId);
        }

        public SELNERIO.HA.DeviceController.Common.ConfigurationCommandResult getConfigurationParameter(string password, System.Guid deviceId, byte parameterNumber) {
            return base.Channel.getConfigurationParameter(password, deviceId, parameterNumber);
        }

        public SELNERIO.HA.DeviceController.Common.CommandResult setConfigurationParameter(string password, System.Guid deviceId, byte parameterNumber, int size, int parameterValue) {
            return base.Channel.setConfigurationParameter(password, deviceId, parameterNumber, size, parameterValue);
        }

        public void createSensorDevice(string password, System.Guid fromDeviceId, string fromSensorReading, string newDeviceName) {
            base.Channel.createSensorDevice(password, fromDeviceId, fromSensorReading, newDeviceName);
        }

        public string getDeviceWhoIs(string password, System.Guid deviceId) {
            return base.Channel.getDeviceWhoIs(password, deviceId);
        }

        public SELNERIO.HA.DeviceController.Common.HaDeviceDetails getDeviceDetails(string password, System.Guid deviceId) {
            return base.Channel.getDeviceDetails(password, deviceId);
        }

        public void setDevicePollTime(string password, System.Guid deviceId, int pollSeconds) {
            base.Channel.setDevicePollTime(password, deviceId, pollSeconds);
        }

        public System.Nullable<byte> forcePoll(string password, System.Guid deviceId) {
            return base.Channel.forcePoll(password, deviceId);
        }

        public SELNERIO.Common.DeviceLogDto[] getDeviceLogs(string password, System.Guid deviceId) {
            return base.Channel.getDeviceLogs(password, deviceId);
        }

        public SELNERIO.Common.EntryCodeDto[] getDoorCodes(string password, System.Guid deviceId) {
            return base.Channel.getDoorCodes(password, deviceId);
        }

        public SELNERIO.HA.DeviceController.Common.CommandResult setDoorCode(string password, System.Guid deviceId, byte userId, string doorCode) {
            return base.Channel.setDoorCode(password, deviceId, userId, doorCode);
        }

        public SELNERIO.HA.DeviceController.Common.CommandResult deleteDoorCode(string password, System.Guid deviceId, byte userId, string doorCode) {
            return base.Channel.deleteDoorCode(password, deviceId, userId, doorCode);
        }

        public string getDoorCode(string password, System.Guid deviceId, byte userId) {
            return base.Channel.getDoorCode(password, deviceId, userId);
        }

        public string getUniqueId(string password) {
            return base.Channel.getUniqueId(password);
        }

        public void saveSceneAdvancedOptions(string password, System.Guid sceneActionId, bool setStartLevel, int startLevel, int startDelay, int levelChangeDelay, bool abortIfDifferent) {
            base.Channel.saveSceneAdvancedOptions(password, sceneActionId, setStartLevel, startLevel, startDelay, levelChangeDelay, abortIfDifferent);
        }

        public SELNERIO.Common.RuleConditionDto[] getRuleConditions(System.Guid ruleId, string password) {
            return base.Channel.getRuleConditions(ruleId, password);
        }

        public SELNERIO.HA.DeviceController.Common.CommandResult saveRuleCondition(System.Guid conditionId, System.Guid ruleId, SELNERIO.Common.RuleConditionTypes conditionType, string password, string data1, string data2, string data3, string data4, string data5, string data6) {
            return base.Channel.saveRuleCondition(conditionId, ruleId, conditionType, password, data1, data2, data3, data4, data5, data6);
        }

        public SELNERIO.HA.DeviceController.Common.CommandResult deleteRuleCondition(System.Guid conditionId, string password) {
            return base.Channel.deleteRuleCondition(conditionId, password);
        }

        public SELNERIO.HA.DeviceController.Common.CommandResult autoConfigure(string password, System.Guid deviceId) {
            return base.Channel.autoConfigure(password, deviceId);
        }

        public void setDeviceSmartRoutePollingEnabled(string password, System.Guid deviceId, bool enableSmartRoutePolling) {
            base.Channel.setDeviceSmartRoutePollingEnabled(password, deviceId, enableSmartRoutePolling);
        }

        public string getCameraSnapshot(string password, System.Guid deviceId) {
            return base.Channel.getCameraSnapshot(password, deviceId);
        }

        public System.Guid addNewDevice(string password, SELNERIO.HA.DeviceController.Common.DeviceProviderTypes provider, string controllerName, SELNERIO.HA.DeviceController.Common.DeviceType deviceType, object providerDeviceId, string deviceName) {
            return base.Channel.addNewDevice(password, provider, controllerName, deviceType, providerDeviceId, deviceName);
        }

        public void setDeviceMetaData(string password, System.Guid deviceId, string dataName, string dataValue) {
            base.Channel.setDeviceMetaData(password, deviceId, dataName, dataValue);
        }

        public string getDeviceMetaData(string password, System.Guid deviceId, string dataName) {
            return base.Channel.getDeviceMetaData(password, deviceId, dataName);
        }

        public SELNERIO.HA.DeviceController.Common.HaControllerInterface.HaDeviceCommandResult processCommands(string password, SELNERIO.HA.DeviceController.Common.HaControllerInterface.HaDeviceCommand[] jsonCommandData) {
            return base.Channel.processCommands(password, jsonCommandData);
        }
    }
}
