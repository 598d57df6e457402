/*
 * A callback contract that takes a status string and an integer percentComplete.
 */
namespace SELNERIO.ZWave.Common
{
    public interface IHealNetworkStatusUpdates
    {
        void statusUpdate(string status, int percentComplete);
    }
}
