/*
 * Defines a single callback, scheduleComplete, which receives an IrrigationRunner.
 */
namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    public interface IIrrigationSchedule
    {
        void scheduleComplete(IrrigationRunner runner);
    }
}
