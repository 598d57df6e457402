using System;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.HA.DeviceController.Common.HaControllerInterface;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    /// <summary>
    /// Kinds of change raised through HaDevice.onDeviceChangeState.
    /// </summary>
    public enum ChangeStateType
    {
        OnToOff,
        OffToOn,
        LevelChange,
        Other,
        Web,
        levelChanged = LevelChange,
        powerOn = OffToOn,
        powerOff = OnToOff
    }

    /// <summary>
    /// Called for a device that is not yet tracked; returns the Guid assigned to it.
    /// </summary>
    public delegate Guid DiscoveredUnTrackedDeviceHandler(DeviceProviderTypes providerType, string controllerName, DeviceType deviceType, object providerId, string deviceName);

    public interface IHAControllerV2 : IHaController
    {
        bool setLevel(object providerDeviceId, int newLevel);
        bool setPower(object providerDeviceId, bool powered);
        bool executeSpecialCommand (object providerDeviceId, SpecialCommand command, object value);
    }

    public interface IHAControllerV3 : IHAControllerV2
    {
        /// <summary>
        /// Overload with fractional levels, added beside the int version inherited from V2.
        /// </summary>
        bool setLevel(object providerDeviceId, double newLevel);
    }

    public interface IHACustomSensorResponder
    {
        void setPower(Guid guid, string sensorName, bool powered);
    }

    public interface IHAManufacturer
    {
        ManufacturerInfo getManufacturerInfo(Guid deviceId);
        bool updateOtaFirmware(Guid deviceId, string fileName);
    }

    /// <summary>
    /// Adds and removes associations between provider devices within a group id.
    /// </summary>
    public interface IHaAssociations
    {
        AssociationCommandResult getDeviceAssociates(byte groupId, object providerDeviceId);
        AssociationCommandResult associateDevice(byte groupId, object providerDeviceId, object toProviderDeviceId);
        AssociationCommandResult removeAssociatedDevice(byte groupId, object providerDeviceId, object fromProviderDeviceId);
    }

    public interface IAutoConfiguration
    {
        CommandResult startAutoConfiguration(object providerDeviceId);
    }
}
