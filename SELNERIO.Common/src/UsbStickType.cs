namespace SELNERIO.Common
{
    /// <summary>
    /// Stored as its number. XSTICK and ControlThink name the ControlThink stick, which the
    /// library finds by itself (Auto).
    /// </summary>
    public enum UsbStickType
    {
        None = 0,
        Auto = 1,
        Serial = 2,
        OpenZwaveHttpGateway = 3,
        Autodetect = 4,
        XSTICK = Auto,
        ControlThink = Auto
    }
}
