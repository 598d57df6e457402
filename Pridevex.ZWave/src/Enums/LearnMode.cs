namespace Pridevex.ZWave.Enums
{
    /// <summary>
    /// The outcome of IController.SetLearnMode: nothing learned, the controller was excluded
    /// (network-wide), or it joined a network as a routing/secondary controller.
    /// </summary>
    public enum LearnMode
    {
        Disable,
        NWE,
        RoutingSelf
    }
}
