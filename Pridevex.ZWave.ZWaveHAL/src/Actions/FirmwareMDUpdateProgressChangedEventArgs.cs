namespace Pridevex.ZWave.ZWaveHAL.Actions
{
    /// <summary>
    /// Carries the bounds with each report so a progress bar can be set from one event; the values
    /// are stored as given, with no check that Current lies between Minimum and Maximum.
    /// </summary>
    public class FirmwareMDUpdateProgressChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Constructor for FirmwareMDUpdateProgressChangedEventArgs class.
        /// </summary>
        ///<param name="minimum">The minimum percentage complete.</param>
        ///<param name="maximum">The maximum percentage complete.</param>
        ///<param name="current">The current percentage complete.</param>
        public FirmwareMDUpdateProgressChangedEventArgs(int minimum, int maximum, int current)
        {
            // Callers pass a range such as 0 to 100, and Current must then fall inside it for a
            // progress display to accept it.
            this.Minimum = minimum;
            this.Maximum = maximum;
            this.Current = current;
        }

        /// <summary>
        /// Minimum holds the minimum percentage complete.
        /// </summary>
        public int Minimum { get; set; }

        /// <summary>
        /// Maximum holds the maximum percentage complete.
        /// </summary>
        public int Maximum { get; set; }

        /// <summary>
        /// Current holds the actual percentage complete.
        /// </summary>
        public int Current { get; set; }
    }
}
