/*
 * Reads and saves named string values keyed by a byte node id.
 */
namespace SELNERIO.HA.DeviceController.Common
{
    public interface IDataAccessor
    {
        string getData(byte nodeId, string dataName);
        void saveData(byte nodeId, string dataName, string dataValue);
    }
}
