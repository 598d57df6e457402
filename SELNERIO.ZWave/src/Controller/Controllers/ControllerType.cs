namespace SELNERIO.ZWave.Controller.Controllers
{
    /// <summary>
    /// The kind of stick controller ControllerFactory builds; None until one is chosen.
    /// </summary>
    public enum ControllerType
    {
        None,
        ControlThink,
        OpenZWave
    }
}
