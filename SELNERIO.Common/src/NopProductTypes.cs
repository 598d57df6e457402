/*
 * Fixed explicit integers that are neither sequential nor sorted, so code must compare against
 * each member rather than against a range.
 */
namespace SELNERIO.Common
{
    public enum NopProductTypes
    {
        TrialVariant = 113,
        Trial = 151,
        Standard = 133, 
        Pro = 134,
        Free = 135,
        StarterKit = 79,
        FoscamBundle = 97,
        FoscamBundleWhite = 159,
        FoscamBundleBlack = 158,
        GarageDoor = 85,
        UsbSoftwareBundle = 83,
        StandardWithUsb = 107
    }
}
