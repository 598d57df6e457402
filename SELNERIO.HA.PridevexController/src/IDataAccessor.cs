/*
 * Contract for reading and saving named string values keyed by a byte node ID.
 */
namespace SELNERIO.HA.PridevexController
{
    public interface IDataAccessor
    {
        string getData(byte nodeId, string dataName);
        void saveData(byte nodeId, string dataName, string dataValue);
    }
}
