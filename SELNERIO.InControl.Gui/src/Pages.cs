/*
 * Names the pages of the Setup wizard, nested inside the Setup class.
 */
namespace SELNERIO.InControl.Gui
{
    public partial class Setup
    {
    internal enum Pages
    {
        UsbStickSelection,
        ComPortEntry,
        UsbStickTest,
        DeviceScan,
        Finish,
        FunctionChoices,
        Welcome
    }
    }
}
