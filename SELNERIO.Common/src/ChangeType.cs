/*
 * Lists kinds of change and change source; members have implicit values counting up from zero, so
 * Server is 0 and Script is 15.
 */
namespace SELNERIO.Common
{
    public enum ChangeType
    {
        Server,
        Scene,
        User,
        Controller,
        Error,
        Warning,
        ChangeSourceTypeAutomation,
        ChangeSourceTypeDeviceMeasurement,
        ChangeSourceTypeManual,
        ChangeSourceTypeScene,
        ChangeSourceTypeUnknown,
        ChangeTypeFailure,
        DELAYED,
        PhysicalSwitch,
        RemoteControl,
        Script
    }
}
