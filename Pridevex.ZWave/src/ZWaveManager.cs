using Pridevex.ZWave.Devices;

namespace Pridevex.ZWave
{
    /// <summary>
    /// Entry point of the library: its application layer creates the controllers.
    /// </summary>
    public class ZWaveManager
    {
        private ApplicationLayer mApplicationLayer = new ApplicationLayer();

        public ApplicationLayer ApplicationLayer
        {
            get { return mApplicationLayer; }
        }
    }

    public class ApplicationLayer
    {
        /// <summary>
        /// A controller for a stick on a serial port or a remote Serial API; Open picks which.
        /// </summary>
        public IController CreateController()
        {
            return new SerialController();
        }

        /// <summary>
        /// Whether the command class store is kept in the host's memory rather than the stick's;
        /// this core keeps it in the stick's (false).
        /// </summary>
        public bool UseExternalCommandClassesStorage { get; set; }
    }
}
