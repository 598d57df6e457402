/*
 * Node subclass that caches the latest irrigation report, which getIrrigationData copies out.
 */
namespace InControlZWaveController
{
    using Pridevex.ZWave.Devices;

    public class IrrigationZNode : ZNode
    {
        public CcIrrigationReport irrigationReport { get; set; }

        public IrrigationZNode(IDeviceInfo deviceInfo): base(deviceInfo)
        {
        }
    }
}
