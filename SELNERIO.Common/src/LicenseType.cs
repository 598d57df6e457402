namespace SELNERIO.Common
{
    /// <summary>
    /// The edition a licence grants; None is the unlicensed state.
    /// </summary>
    public enum LicenseType
    {
        None = 0,
        Trial = 1,
        Lite = 2,
        iPhoneFree = 3,
        RPiMCLog = 4,
        ControllerNoInstall = 5,
        InControl = 6,
        InControlPPUBypass = 7
    }
}
