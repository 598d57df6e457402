/*
 * Declares the controller contract: query devices into RawZWaveDevice records, set levels, power
 * and thermostat values, run add, remove and network-receive operations that report through an
 * AsyncCallback, and raise error, query-progress, device found or removed, and level-change
 * events. The delegates give those events their shapes, keyed by byte node id.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using SELNERIO.HA.DeviceController.Common;

#endregion

namespace SELNERIO.ZWave.Controller
{
    public delegate void ControllerErrorEventHandler(String errorMessage);
    public delegate void DeviceFoundEventHandler(byte nodeId, String deviceName);
    public delegate void DeviceRemovedEventHandler(byte nodeId);
    public delegate void EmptyEventHandler();
    /// <summary>
    /// In ControlThinkController, oldLevel is always 0.
    /// </summary>
    public delegate void DeviceLevelChanged(byte nodeId, byte newLevel, byte oldLevel);

    public interface IZController
    {
        List<RawZWaveDevice> getDevices();

        RawZWaveDevice getDevice(byte nodeId, bool pollValues);
        byte getDeviceCurrentLevel(byte nodeId);

        void setDeviceLevel(byte nodeId, byte newLevel);
        void setPowered(byte nodeId, bool poweredOn);
        void setSetPoint(byte nodeId, String setPointName, decimal newTemperature);
        void setFanMode(byte nodeId, ThermoFanMode fanMode);
        void setSystemMode(byte nodeId, ThermoSystemMode systemMode);

        void disconnectController();

        void receiveNetworkUpdate(AsyncCallback callback);
        void endNetworkUpdate();
        void resetUsbStick();

        event ControllerErrorEventHandler onControllerError;
        event EmptyEventHandler onNetworkQueryStart;
        event EmptyEventHandler onNetworkQueryComplete;
        event DeviceFoundEventHandler onDeviceFound;
        event DeviceRemovedEventHandler onDeviceRemoved;
        event DeviceLevelChanged onDeviceLevelChanged;

        void addDevice(AsyncCallback callback);

        void removeDevice(AsyncCallback callback);
    }
}
