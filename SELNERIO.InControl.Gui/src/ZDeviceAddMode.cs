/*
 * Enumerates Z-Wave network commands and the two ZDeviceAddMode values, Add and Remove.
 */
namespace SELNERIO.InControl.Gui
{
    public enum ZWaveCommand
    {
        Add,
        Remove,
        HealNetwork,
        TransferPrimaryRole,
        Reset,
        addNW
    }

    public enum ZDeviceAddMode
    {
        Add,
        Remove
    }
}
