// Stand-in for the ControlThink Z-Wave SDK's specific device classes that the project names.
// Binary switches keep 0 or 0xFF; multilevel switches keep 0-99, and 0xFF (on) brings back the
// last level they had.
namespace ControlThink.ZWave.Devices.Specific
{
    public class PcController : ZWaveDevice
    {
    }

    public class PortableRemoteController : ZWaveDevice
    {
    }

    public class BinaryPowerSwitch : ZWaveDevice
    {
        internal override byte toStoredLevel(SimNode n, byte requested)
        {
            return requested == 0 ? (byte)0 : (byte)0xFF;
        }
    }

    public class BinarySceneSwitch : BinaryPowerSwitch
    {
    }

    public class MultilevelPowerSwitch : ZWaveDevice
    {
        internal override byte toStoredLevel(SimNode n, byte requested)
        {
            if (requested == 0xFF)
            {
                return n.lastOnLevel;
            }
            return requested > 99 ? (byte)99 : requested;
        }
    }

    public class MultilevelSceneSwitch : MultilevelPowerSwitch
    {
    }

    public class RoutingBinarySensor : BinarySensor
    {
    }

    public class RoutingMultilevelSensor : ZWaveDevice
    {
    }
}
