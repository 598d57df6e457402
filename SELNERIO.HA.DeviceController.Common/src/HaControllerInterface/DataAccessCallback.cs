using System;
using SELNERIO.HA.DeviceController.Common;

namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    /// <summary>
    /// Lets a controller read and write device metadata and database settings, and store a
    /// device's log entries.
    /// </summary>
    public interface DataAccessCallback
    {
        string getDeviceMetaData(Guid deviceId, string dataName);
        void setDeviceMetaData(Guid deviceId, string dataName, string dataValue);
        string getDbSetting(string settingName);
        void saveDeviceType(Guid deviceId, DeviceType deviceType);
        void setDbSetting(string dbSettingName, string settingValue);
        void addDeviceLog(Guid deviceId, string logMessage, bool incomingMessage);
    }
}
