// Stand-in for the ControlThink Z-Wave SDK's generic device classes that the project names.
namespace ControlThink.ZWave.Devices
{
    public class BinarySensor : ZWaveDevice
    {
    }

    public class RemoteSwitch : ZWaveDevice
    {
    }
}
