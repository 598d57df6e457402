namespace SELNERIO.HA.DeviceController.Common.ServicePlugin
{
    /// <summary>
    /// Interface for external service plugin DLLs that are dynamically loaded
    /// to extend the functions of a device controller.  This interface is used
    /// for plugins (dll) which are to run as part of a second controller
    /// program which uses the HomeAutomationLibrary, and not a thread in execution
    /// which was established as part of the HomeAutomationLibrary proper.
    /// </summary>
    public interface IServicePlugin
    {
        /// <summary>
        /// Starting and stopping are separate from initialize, which gives the host program a
        /// distinct setup step for the plugin before it runs.
        /// </summary>
        void startPlugin();
        /// <summary>
        /// Stopping must undo whatever startPlugin began, so a plugin that is started and then
        /// stopped leaves nothing running.
        /// </summary>
        void stopPlugin();

        /// <summary>
        /// Initialize is kept apart from startPlugin so that setup and starting can happen as
        /// separate steps.
        /// </summary>
        void initialize();
    }
}
