namespace Pridevex.ZWave.Enums
{
    /// <summary>
    /// bMode of ZW_ControllerChange (0x4D).
    /// </summary>
    public enum ControllerChangeMode : byte
    {
        Start = 0x02,
        Stop = 0x05
    }

    /// <summary>
    /// bMode of ZW_CreateNewPrimaryCtrl (0x4C).
    /// </summary>
    public enum CreateNewPrimaryControllerMode : byte
    {
        Start = 0x02,
        Stop = 0x05
    }

    /// <summary>
    /// Result of ZW_SetSUCNodeID: refused by the stick, accepted with no callback (the stick's own
    /// id), or the callback's status.
    /// </summary>
    public enum SetSucReturnValue : byte
    {
        SetFailed = 0x00,
        SetSuccessOperationDoneStaticUpdateNotSupported = 0x01,
        SucSetSucceeded = 0x05,
        SucSetFailed = 0x06
    }
}
