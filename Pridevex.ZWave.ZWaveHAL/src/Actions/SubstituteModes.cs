namespace Pridevex.ZWave.ZWaveHAL.Actions
{
    /// <summary>
    /// Undefined is the default value of this enum.
    /// The security layer (011) and the forms (014) name the same modes: None and SEND_MODE_AUTO
    /// (Undefined, automatic), WithSecurity and Encapsulate (Required), WithoutSecurity and Plain
    /// (NotRequired).
    /// </summary>
    public enum SubstituteModes { Undefined, Required, NotRequired, ForceQueueWhenSleeping,
        None = Undefined, SEND_MODE_AUTO = Undefined,
        WithSecurity = Required, Encapsulate = Required,
        WithoutSecurity = NotRequired, Plain = NotRequired }
}
