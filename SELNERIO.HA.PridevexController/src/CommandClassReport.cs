using Pridevex.ZWave.CommandClasses;
using SELNERIO.HA.PridevexController.CommandClassReports;

namespace SELNERIO.HA.PridevexController
{
    /// <summary>
    /// This represents a device report... 
    /// For example, it might represent the reports from a command class on a switch.
    /// It contains a command class name.
    /// </summary>
    public class CommandClassReport
    {
        /// <summary>
        /// The parameterless constructor leaves this null until the caller sets it.
        /// </summary>
        public string commandClassName { get; set; }
        public CommandClassReport() { }
    }
}
