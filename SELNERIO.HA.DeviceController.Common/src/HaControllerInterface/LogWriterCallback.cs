namespace SELNERIO.HA.DeviceController.Common.HaControllerInterface
{
    /// <summary>
    /// This interface provides controllers with a method for logging data to a
    /// file and/or event log, or to the console.  This is not a recommended method
    /// to log normal device error (i.e. door was opened), but rather debug code used
    /// during development of controllers.  Note that the DAL calls setLogWriterCallback()
    /// at load time... this interface exposed by that call provides the logging callback.
    /// Just like writing to a log in Windows itself, overuse of this facility can have
    /// an adverse impact on system performance.
    /// </summary>
    public interface LogWriterCallback
    {
        /// <summary>
        ///  Writes a string to the log
        /// </summary>
        /// <param name="message"></param>
        void writeLog(string message);


        /// <summary>
        /// Writes an exception to the log.
        /// </summary>
        void writeLog(string message, System.Exception ex);

        /// <summary>
        /// Writes a string to the log, and optionally write it to the system console
        /// if the device library is running embedded in a console application for
        /// development and/or debugging.
        /// </summary>
        void writeLog(string message, bool showConsole);
    }
}
