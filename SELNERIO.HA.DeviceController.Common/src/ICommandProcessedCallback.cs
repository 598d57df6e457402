/*
 * Delivers a JSON message string to a session object that the caller supplies.
 */
namespace SELNERIO.HA.DeviceController.Common
{
    public interface ICommandProcessedCallback
    {
        void sendResponseBack(object session, string jsonMessage);
    }
}
