/*
 * Three progress states for an inclusion run.
 */
namespace SELNERIO.HA.DeviceController.Common
{
    public enum InclusionStatus
    {
        Started,
        Done,
        WaitingOnNode
    }
}
