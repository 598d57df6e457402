/*
 * Editing modes for condition text, with explicit values 0 to 3.
 */
namespace SELNERIO.Common
{
    public enum RuleConditionTextEditType
    {
        SelectList = 0,
        FreeFormTimeSelectionWithSunsetSunrise = 1,
        DeviceSelection = 2,
        PositiveIntegerSelection = 3
    }
}
