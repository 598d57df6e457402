/*
 * Declares a WCF web contract that maps HTTP routes onto operations for reading and changing
 * devices, scenes, rules, rooms, floor plans, push registrations and controller commands, and its
 * attributes alone decide how each request is parsed into arguments. Three binding styles appear:
 * GET routes whose values come from the path or query string, a few PUT routes that also take
 * every value from the query string, and most operations, reads included, as PUT with a JSON body
 * whose top-level member names must match the C# parameter names. Every operation except getFile,
 * options, getServerVersion and testController takes a password parameter. Clients address these
 * operations by URI template and by parameter name, so renaming a parameter or editing a template
 * changes the wire contract even when the C# still compiles.
 */
using SELNERIO.HA.DeviceController.Common.Device;
using SELNERIO.ZWave.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

using SELNERIO.Common;
using SELNERIO.HA.DeviceController;
using SELNERIO.HA.DeviceController.Common;
using Newtonsoft.Json.Linq;
using InControl.SocketServer;
using SELNERIO.ZWave.WCFService;
using HaControllerInterface = SELNERIO.HA.DeviceController.Common.HaControllerInterface;

namespace SELNERIO.ZWave.WCFService
{
    /// <summary>
    /// ServiceContract with no Name or Namespace set gives the contract the interface's own name;
    /// the WebGet and WebInvoke attributes on each member only take effect when the service is
    /// hosted with a web HTTP binding and the web behavior.
    /// </summary>
    [ServiceContract]
    public interface IzWaveSVC
    {
        #region Get Methods


        /// <summary>
        /// No ResponseFormat applies to a Stream return: the stream's bytes become the raw response
        /// body instead of being serialized as JSON. fileName is one path segment, so File/plan.png
        /// binds "plan.png", while a name containing a slash cannot match this template; a path
        /// segment can only bind to a string parameter.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "File/{fileName}")]
        Stream getFile(string fileName);

        /// <summary>
        /// password comes from the query string, e.g. GET /devices?password=abc binds "abc"; if the
        /// query parameter is omitted the template still matches and password arrives as null.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "/devices?password={password}")]
        List<HaDevice> devices(string password);

        /// <summary>
        /// nodeId sits in the path, which is why it is a string and not a Guid: WCF binds path
        /// segments only to strings, while query values such as password go through type
        /// conversion. Bare makes the HaDevice the whole JSON response, not an object wrapped in a
        /// member named after the method.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare,
             UriTemplate = "/device/{nodeId}?password={password}")]
        HaDevice getDevice(string password, string nodeId);

        /// <summary>
        /// PUT /device with a wrapped JSON body, e.g. {"password":"...","device":{...}}, so the
        /// device object is read from the member named device. It shares method and path with
        /// setDeviceName, which differs only by its query part.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
                  Method = "PUT",
                  UriTemplate = "/device")]
        void updateDeviceLevel(string password, HaDevice device);

        /// <summary>
        /// A GET that changes state, with every argument converted from query text by type: nodeId
        /// must parse as a Guid, powered accepts true or false (or 1 or 0), and level must fit a
        /// byte, so level=255 binds but level=256 fails conversion and the method is never called.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, 
            UriTemplate = "/setDeviceState?nodeId={nodeId}&powered={powered}&level={level}&password={password}")]
        void setDeviceState(string password, Guid nodeId, bool powered, byte level);

        /// <summary>
        /// Uses PUT but takes nodeId, deviceName and password from the query, so deviceName must be
        /// URL-encoded, e.g. deviceName=Living%20Room binds as "Living Room".
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, Method = "PUT", UriTemplate = "/device?nodeId={nodeId}&deviceName={deviceName}&password={password}")]
        void setDeviceName(string password, Guid nodeId, string deviceName);

        /// <summary>
        /// Takes the same inputs as setDeviceName but from a wrapped JSON body on /renameDevice,
        /// e.g. {"password":"...","deviceId":"...","deviceName":"Hall"}; a Guid in JSON is a string
        /// in the 8-4-4-4-12 hex form.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/renameDevice")]
        void renameDevice(string password, Guid deviceId, string deviceName);

        /// <summary>
        /// The route says visibility and the method says hidden; the body member that binds is
        /// visible, the parameter name, e.g. {"password":"...","nodeId":"...","visible":true}.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            Method = "PUT",
            UriTemplate = "/setDeviceVisibility")]
        void setDeviceHidden(string password, Guid nodeId, bool visible);

        /// <summary>
        /// nodeId is a string here although it comes from the query. temperatureValue is parsed
        /// culture-invariantly, so temperatureValue=72.5 binds 72.5 while 72,5 fails conversion.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/thermoSetPoint?nodeId={nodeId}&setPointName={setPointName}&temperatureValue={temperatureValue}&password={password}")]
        void setThermoSetpoint(string password, string nodeId, string setPointName, decimal temperatureValue);

        /// <summary>
        /// fanMode is converted from its query text with enum parsing, so a ThermoFanMode member
        /// name or its numeric value binds and any other text fails before the method runs.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/thermoSetFanMode?nodeId={nodeId}&fanMode={fanMode}&password={password}")]
        void setThermoFanMode(string password, string nodeId, ThermoFanMode fanMode);

        /// <summary>
        /// Same query-string enum binding as setThermoFanMode, applied to ThermoSystemMode; enums
        /// in the JSON-body operations further down travel as numbers instead.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/thermoSetSystemMode?nodeId={nodeId}&systemMode={systemMode}&password={password}")]
        void setThermoSystemMode(string password, string nodeId, ThermoSystemMode systemMode);

        /// <summary>
        /// The list is the whole response body as a JSON array, so an empty list is written as []
        /// and a null result as null.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "/floorPlan?password={password}")]
        List<FloorPlanDeviceDTO> getFloorPlan(string password);

        /// <summary>
        /// Same query binding as getFloorPlan; the reply is a single FloorPlanMetaData object, not
        /// an array.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "/floorPlanMeta?password={password}")]
        FloorPlanMetaData getFloorPlanMetaData(string password);

        /// <summary>
        /// Though named get, this is a PUT whose imageId arrives in the JSON body, e.g.
        /// {"password":"...","imageId":"..."}; imageId is a string here, not a Guid, so any text is
        /// passed on unparsed.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/floorPlanFile")]
        FloorPlanFileData getFloorPlanFile(string password, string imageId);

        /// <summary>
        /// Query-bound like devices; the response is a bare JSON array of RoomDTO.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "/rooms?password={password}")]
        List<RoomDTO> getRooms(string password);


        /// <summary>
        /// Wrapped applies to the response as well as the request; the request names its members,
        /// e.g. {"password":"...","sceneName":"Evening","activate":true}. The scene is addressed by
        /// name here and by Guid in activateSceneByGuid.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/activateScene")]
        void activateScene(string password, string sceneName, bool activate);

        /// <summary>
        /// Same parameters and body shape as activateScene, bound to POST on its own path
        /// /activateScenePost.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped,
            ResponseFormat = WebMessageFormat.Json,
            Method = "POST", UriTemplate = "/activateScenePost")]
        void activateScenePost(string password, string sceneName, bool activate);

        /// <summary>
        /// Method OPTIONS with template * matches any path, so an OPTIONS request to any route,
        /// such as the preflight a browser sends before a cross-origin PUT with a JSON body, is
        /// dispatched here rather than failing to match. It takes no input and returns nothing.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "OPTIONS", UriTemplate = "*")]
        void options();

        /// <summary>
        /// A GET form with no activate parameter, so the request carries only the query values,
        /// e.g. /activateSceneGet?password=abc&amp;sceneName=Evening%20Lights.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "/activateSceneGet?password={password}&sceneName={sceneName}")]
        void activateSceneGet(string password, string sceneName);

        /// <summary>
        /// Addresses the scene by Guid in the body; a sceneId that is not a valid Guid string fails
        /// deserialization before the method runs.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/activateSceneByGuid")]
        void activateSceneByGuid(string password, Guid sceneId, bool activate);

        /// <summary>
        /// A read sent as PUT with a body holding only password, e.g. {"password":"abc"}; a GET to
        /// /getScenes does not match this operation.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getScenes")]
        List<SceneDTO> getScenes(string password);

        /// <summary>
        /// Needs no password and no query values. System.Version is written through its serialized
        /// fields, so a client sees separate members for major, minor, build and revision rather
        /// than a dotted string such as 1.2.3.4.
        /// </summary>
        [OperationContract]
        [WebGet(RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "/serverVersion")]
        Version getServerVersion();

        /// <summary>
        /// nodeId and deviceId are both strings here, while most other device operations take a
        /// Guid deviceId; presetLocation and level are plain ints, so this contract enforces no
        /// range on them.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/levelPreset")]
        void setLevelPreset(string password, string nodeId, string deviceId, int presetLocation, int level);

        /// <summary>
        /// nodeId is byte?, so the body may send null or a number from 0 to 255, and a larger
        /// number fails deserialization. hours, minutes and seconds are separate ints with no range
        /// check, e.g. hours 1, minutes 90, seconds 0 binds as sent.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setDeviceTimer")]
        void setDeviceTimer(string password, bool powered, Guid deviceId, byte? nodeId, int hours, int minutes, int seconds);

        

        /// <summary>
        /// seconds is an int with no range in the contract, so zero or negative values bind
        /// unchanged.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setAutoToggle")]
        void setAutoToggle(string password, Guid deviceId, bool autoToggle, int seconds);


        /// <summary>
        /// sceneId is Guid?, so the body may carry "sceneId":null or a Guid string. WrappedRequest
        /// leaves the response bare, so the returned Guid is the whole body as a JSON string.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/saveScene")]
        Guid saveScene(string password, Guid? sceneId, string sceneName);

        /// <summary>
        /// Read by sceneId in a PUT body; the result is a bare JSON array.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getSceneDevices")]
        List<SceneDeviceDTO> getSceneDevices(string password, Guid sceneId);

        

        /// <summary>
        /// Carries only the on/off flag; setDeviceState also carries a level, but over a GET query.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setDevicePower")]
        void setDevicePower(string password, Guid deviceId, bool powered);

        /// <summary>
        /// value is typed object, so the CLR type it arrives as follows the JSON it receives: a
        /// JSON string stays a string and a JSON number becomes a boxed numeric type. command is an
        /// enum and, in a JSON body, is sent as its numeric value.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/doSpecialCommand")]
        void doSpecialCommand(string password, Guid deviceId, SpecialCommand command, object value);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setDevicePollingEnabled")]
        void setDevicePollingEnabled(string password, Guid deviceId, bool enablePolling);

        /// <summary>
        /// Besides password the body members are sceneId, deviceId, level, uri and metaData;
        /// saveSceneMetaData writes uri and metaData by sceneDeviceId instead.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/saveSceneDevice")]
        void saveSceneDevice(string password, Guid sceneId, Guid deviceId, int level, string uri, string metaData);

        /// <summary>
        /// Same body shape as getSceneDevices, {"password":"...","sceneId":"..."}, but returns
        /// RulesDTO items.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getSceneRules")]
        List<RulesDTO> getSceneRules(string password, Guid sceneId);

        

        /// <summary>
        /// The body holds only password.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getRules")]
        List<RulesDTO> getRules(string password);

        /// <summary>
        /// ruleId is Guid?, and the reply is Guid?, written as a bare JSON string or as null.
        /// triggerTypeId is a plain int, so any integer binds.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/saveRule")]
        Guid? saveRule(string password, Guid? ruleId, string ruleName, string description, bool enabled, bool enableLogging, string scriptName, int triggerTypeId);

        /// <summary>
        /// ruleDataId alone is nullable, so triggerId and ruleId must both be valid Guid strings
        /// for the call to bind.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/saveRuleData")]
        Guid? saveRuleData(string password, Guid? ruleDataId, int triggerTypeDataTemplateId, Guid triggerId, Guid ruleId, string ruleValue);

        /// <summary>
        /// triggerEventTypeId is a plain int beside ruleId, e.g.
        /// {"password":"...","ruleId":"...","triggerEventTypeId":2}.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getRulesData")]
        List<RuleUserDataDTO> getRulesData(string password, Guid ruleId, int triggerEventTypeId);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getTriggers")]
        List<RuleTriggerTypeEventsDTO> getTriggers(string password);

        /// <summary>
        /// Logs are requested for one rule by ruleId; getDeviceLogs does the same per device.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getLogs")]
        List<RuleEventLogDto> getLogs(string password, Guid ruleId);

        /// <summary>
        /// The only PUT operation here without a password; its single body member must be spelled
        /// provderType, exactly as the parameter, and the enum travels as its number.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/testController")]
        ControllerTestResult testController(DeviceProviderTypes provderType);

        /// <summary>
        /// newDeviceType is an enum, sent in the JSON body as its underlying number, e.g.
        /// "newDeviceType":3, not as its name.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle=WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setDeviceType")]
        void setDeviceType(string password, Guid deviceId, DeviceType newDeviceType);

        /// <summary>
        /// roomId is Guid?, so the body may send null in its place.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setDeviceRoom")]
        void setDeviceRoom(string password, Guid deviceId, Guid? roomId);

        /// <summary>
        /// roomId may be null in the request; the reply is Guid?, written as a bare Guid string or
        /// null.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle=WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/saveRoom")]
        Guid? saveRoom(string password, Guid? roomId, string roomName);

        /// <summary>
        /// rmAutoDimStartTime is DateTime? in the body, using the WCF JSON date form "\/Date(ms)\/"
        /// where ms counts milliseconds since the Unix epoch, e.g. "\/Date(60000)\/" is one minute
        /// after it; null is also accepted. rmOccupancyTimeoutMins is an int with no range check
        /// here.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/saveRoomManagementOptions")]
        void saveRoomManagementOptions(string password, Guid roomId, bool enableRmOccupancy, bool enableRmAutoDim, int rmOccupancyTimeoutMins, DateTime? rmAutoDimStartTime, bool enableRoBackOn);

        /// <summary>
        /// A void result means the reply carries no body confirming the removal.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle=WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/deleteRoom")]
        void deleteRoom(string password, Guid roomId);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/deleteRule")]
        void deleteRule(string password, Guid ruleId);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle=WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/deleteScene")]
        void deleteScene(string password, Guid sceneId);

        


        /// <summary>
        /// groupId is a byte, so 0 to 255; the result type is shared with removeAssociatedDevice
        /// and getAssociatedDevices, so the three replies have one JSON shape.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/associateDevice")]
        AssociationCommandResult associateDevice(string password, byte groupId, Guid deviceId, Guid toDeviceId);

        

        /// <summary>
        /// Same body as associateDevice with fromDeviceId in place of toDeviceId, so the member
        /// name sent must change too.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/removeAssociatedDevice")]
        AssociationCommandResult removeAssociatedDevice(string password, byte groupId, Guid deviceId, Guid fromDeviceId);

        /// <summary>
        /// Takes a group and a device but no target device.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getAssociatedDevices")]
        AssociationCommandResult getAssociatedDevices(string password, byte groupId, Guid deviceId);

        

        

        

        

        
        
        /// <summary>
        /// startValue and endValue are bytes, so each must be 0 to 255 in the body; sceneDeviceId
        /// is nullable while sceneId and deviceId are not.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/saveSceneDeviceStartEndValue")]
        void saveSceneDeviceStartEndValue(string password, Guid sceneId, Guid? sceneDeviceId, Guid deviceId, byte startValue, byte endValue);

        

        /// <summary>
        /// Returns a bare JSON array of Guid strings.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle=WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getMirroredDevices")]
        List<Guid> getMirroredDevices(string password, Guid mirrorHostDeviceId);

        /// <summary>
        /// hostDeviceId and mirrorDeviceId are both plain Guids, so swapping them in a client swaps
        /// their roles without any binding error; removeMirrorDevice takes the same two members.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/mirrorDevice")]
        void mirrorDevice(string password, Guid hostDeviceId, Guid mirrorDeviceId);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/removeMirrorDevice")]
        void removeMirrorDevice(string password, Guid hostDeviceId, Guid mirrorDeviceId);

        /// <summary>
        /// Addressed by sceneDeviceId, unlike saveSceneDevice, which names scene and device
        /// separately.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/saveSceneMetaData")]
        void saveSceneMetaData(string password, Guid sceneDeviceId, string uri, string metaData);


        /// <summary>
        /// commandType is an enum sent as a number; this and checkZWaveCommandStatus return the
        /// same ZwaveCommandResult type, and the status call is keyed by a commandId Guid.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/executeZWaveControllerCommand")]
        ZwaveCommandResult executeZWaveControllerCommand(string password, ZWaveControllerCommandType commandType);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/checkZWaveCommandStatus")]
        ZwaveCommandResult checkZWaveCommandStatus(string password, Guid commandId);

        /// <summary>
        /// Returns HaDevice items as devices does, but takes password from a PUT body rather than
        /// the query.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getHiddenDevices")]
        List<HaDevice> getHiddenDevices(string password);

        /// <summary>
        /// The file content is a string member of the JSON body, so binary data has to be
        /// text-encoded by the client, and the whole payload sits in one request body subject to
        /// the host's message size limit.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setFloorPlanBg")]
        void setFloorPlanBg(string password, Guid planId, string fileBytesB64);

        /// <summary>
        /// x and y are ints here, while setFloorPlanDeviceXy and setFloorPlanDeviceScale take
        /// doubles; imgOff and imgOn are non-nullable Guids, so both must be valid Guid strings.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/addFloorPlanDevice")]
        void addFloorPlanDevice(string password, Guid planId, Guid deviceId, int x, int y, Guid imgOff, Guid imgOn);

        /// <summary>
        /// Addressed by planDeviceId alone, not by plan and device.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setFloorPlanDeviceXy")]
        void setFloorPlanDeviceXy(string password, Guid planDeviceId, double x, double y);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setFloorPlanDeviceScale")]
        void setFloorPlanDeviceScale(string password, Guid planDeviceId, double scale);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/removeFloorPlanDevice")]
        void removeFloorPlanDevice(string password, Guid planDeviceId);

        /// <summary>
        /// deviceState is an enum sent as a number, the graphic is a string member like in
        /// setFloorPlanBg, and the reply is a bare Guid string or null.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/saveFloorPlanGraphic")]
        Guid? saveFloorPlanGraphic(string password, DeviceImageTypes deviceState, string b64GraphicContent);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/deleteDevice")]
        void deleteDevice(string password, Guid deviceId);

        /// <summary>
        /// parameterNumber is a byte, 0 to 255; the reply is ConfigurationCommandResult, a
        /// different type from the CommandResult of setConfigurationParameter.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getConfigurationParameter")]
        ConfigurationCommandResult getConfigurationParameter(string password, Guid deviceId, byte parameterNumber);

        /// <summary>
        /// size and parameterValue are both ints with no range check in the contract, so e.g. size
        /// 1 with value 300 binds as sent.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setConfigurationParameter")]
        CommandResult setConfigurationParameter(string password, Guid deviceId, byte parameterNumber, int size, int parameterValue);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/createSensorDevice")]
        void createSensorDevice(string password, Guid fromDeviceId, string fromSensorReading, string newDeviceName);

        /// <summary>
        /// Returns a bare JSON string, written with quotes and escapes, e.g. a line break inside it
        /// becomes \n.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getDeviceWhoIs")]
        string getDeviceWhoIs(string password, Guid deviceId);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getDeviceDetails")]
        HaDeviceDetails getDeviceDetails(string password, Guid deviceId);

        /// <summary>
        /// pollSeconds is an int; zero and negative values bind unchanged.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setDevicePollTime")]
        void setDevicePollTime(string password, Guid deviceId, int pollSeconds);

        /// <summary>
        /// The reply is byte?, written as a bare JSON number from 0 to 255 or as null.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/forcePoll")]
        byte? forcePoll(string password, Guid deviceId);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getDeviceLogs")]
        List<DeviceLogDto> getDeviceLogs(string password, Guid deviceId);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getDoorCodes")]
        List<EntryCodeDto> getDoorCodes(string password, Guid deviceId);

        /// <summary>
        /// userId is a byte and doorCode a string, so leading zeros in a code such as "0123"
        /// survive, which a numeric type would drop.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setDoorCode")]
        CommandResult setDoorCode(string password, Guid deviceId, byte userId, string doorCode);

        /// <summary>
        /// Takes the same three members as setDoorCode, doorCode included.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/deleteDoorCode")]
        CommandResult deleteDoorCode(string password, Guid deviceId, byte userId, string doorCode);

        /// <summary>
        /// Returns the code as a bare JSON string, or null.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getDoorCode")]
        string getDoorCode(string password, Guid deviceId, byte userId);

        /// <summary>
        /// The body holds only password; the reply is a bare JSON string.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getUniqueId")]
        string getUniqueId(string password);

        /// <summary>
        /// Keyed by sceneActionId, an id no other operation here takes; startLevel, startDelay and
        /// levelChangeDelay are ints with no range check.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/saveSceneAdvancedOptions")]
        void saveSceneAdvancedOptions(string password, Guid sceneActionId, bool setStartLevel,
            int startLevel, int startDelay, int levelChangeDelay, bool abortIfDifferent);

        /// <summary>
        /// password follows ruleId in this signature; the body members are still named ruleId and
        /// password.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getRuleConditions")]
        List<RuleConditionDto> getRuleConditions(Guid ruleId, string password);

        /// <summary>
        /// conditionType is an enum sent as its number; data1 through data6 are plain strings whose
        /// format the contract does not fix.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/saveRuleCondition")]
        CommandResult saveRuleCondition(Guid conditionId, Guid ruleId, RuleConditionTypes conditionType, 
            string password, string data1, string data2, string data3, string data4, string data5, string data6);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/deleteRuleCondition")]
        CommandResult deleteRuleCondition(Guid conditionId, string password);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/autoConfigure")]
        CommandResult autoConfigure(string password, Guid deviceId);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setDeviceSmartRoutePollingEnabled")]
        void setDeviceSmartRoutePollingEnabled(string password, Guid deviceId, bool enableSmartRoutePolling);

        /// <summary>
        /// Returns the snapshot as a bare JSON string, so image content must already be text when
        /// it is returned.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getCameraSnapshot")]
        string getCameraSnapshot(string password, Guid deviceId);

        /// <summary>
        /// providerDeviceId is typed object, so it takes whatever JSON shape is sent, a string or a
        /// number, and its CLR type follows that shape; the reply is a Guid as a bare JSON string.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/addNewDevice")]
        Guid addNewDevice(string password, DeviceProviderTypes provider, string controllerName, 
            DeviceType deviceType, object providerDeviceId, string deviceName);

        /// <summary>
        /// Pairs with getDeviceMetaData, which takes the same deviceId and dataName and returns a
        /// string.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setDeviceMetaData")]
        void setDeviceMetaData(string password, Guid deviceId, string dataName, string dataValue);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getDeviceMetaData")]
        string getDeviceMetaData(string password, Guid deviceId, string dataName);

        /// <summary>
        /// jsonCommandData is a typed list, not JSON text: the body carries it as an array under
        /// that member name, e.g. {"password":"...","jsonCommandData":[...]}; the alias among the
        /// usings ties HaControllerInterface to the Common namespace.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/processCommands")]
        HaControllerInterface.HaDeviceCommandResult processCommands(string password, List<HaControllerInterface.HaDeviceCommand> jsonCommandData);

        /// <summary>
        /// scriptName is a plain string and isPostScript a JSON boolean.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/saveSceneScript")]
        void saveSceneScript(string password, Guid sceneId, string scriptName, bool isPostScript);

        /// <summary>
        /// commandValues is a Dictionary&lt;string, object&gt;, which the WCF JSON serializer reads
        /// as an array of Key/Value objects, e.g. [{"Key":"level","Value":50}], not as a plain JSON
        /// object; each Value's CLR type follows its JSON shape. commandId is nullable.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/saveSceneCommand")]
        void saveSceneCommand(string password, Guid sceneId, Guid? commandId, SceneCommandType commandType, int commandOrder, 
            Dictionary<string, object> commandValues);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/removeSceneDevice")]
        void removeSceneDevice(string password, Guid sceneDeviceId);

        /// <summary>
        /// order is a plain int; the contract does not stop two scene devices from being sent the
        /// same value.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/saveSceneDeviceOrder")]
        void saveSceneDeviceOrder(string password, Guid sceneDeviceId, int order);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setDeviceReporting")]
        void setDeviceReporting(string password, Guid deviceId, bool enabled);

        /// <summary>
        /// startDate and endDate use the same "\/Date(ms)\/" form as saveRoomManagementOptions,
        /// e.g. "\/Date(86400000)\/" is one day after the epoch; both are non-nullable, so null
        /// fails to bind.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getDeviceLevelLogs")]
        List<LevelLogDto> getDeviceLevelLogs(string password, Guid deviceId, DateTime startDate, DateTime endDate);

        

        

        

        /// <summary>
        /// Returns SceneTrigger objects directly, not DTOs; saveSceneTrigger takes the same type,
        /// so both directions share one JSON shape.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getSceneTriggers")]
        List<SceneTrigger> getSceneTriggers(string password, Guid sceneId);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/removeSceneTrigger")]
        void removeSceneTrigger(string password, Guid sceneId, Guid triggerId);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/saveSceneTrigger")]
        void saveSceneTrigger(string password, Guid sceneId, SceneTrigger sceneTrigger);

        /// <summary>
        /// Same pattern as saveSceneTrigger, using SceneCondition; removeSceneCondition takes
        /// sceneId and conditionId.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/saveSceneCondition")]
        void saveSceneCondition(string password, Guid sceneId, SceneCondition condition);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/removeSceneCondition")]
        void removeSceneCondition(string password, Guid sceneId, Guid conditionId);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getSceneConditions")]
        List<SceneCondition> getSceneConditions(string password, Guid sceneId);

        /// <summary>
        /// hidden is a bool member named hidden, while setDeviceHidden binds a member named
        /// visible.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setMobileHidden")]
        void setMobileHidden(string password, Guid deviceId, bool hidden);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setSceneHidden")]
        void setSceneHidden(string password, Guid sceneId, bool hidden);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setSceneDeviceNoCommand")]
        void setSceneDeviceNoCommand(string password, Guid sceneId, Guid sceneDeviceId, bool noCommand);

        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/setPushDeviceUpdates")]
        void setPushDeviceUpdates(string password, Guid deviceId, bool pushEnabled);

        /// <summary>
        /// deviceType is a plain int here, not the DeviceType enum used by setDeviceType and
        /// addNewDevice.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/savePushDevice")]
        void savePushDevice(string password, string pushId, string deviceName, int deviceType);

        /// <summary>
        /// Deletes by pushDeviceId, a Guid, while savePushDevice takes a string pushId; the two are
        /// separate members.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/deletePushDevice")]
        void deletePushDevice(string password, Guid pushDeviceId);

        /// <summary>
        /// The body holds only password; the reply is a bare JSON array.
        /// </summary>
        [OperationContract]
        [WebInvoke(RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest,
            ResponseFormat = WebMessageFormat.Json,
            Method = "PUT", UriTemplate = "/getRegisteredPushDevices")]
        List<RegisteredPushDeviceDto> getRegisteredPushDevices(string password);

        #endregion

    }
}
