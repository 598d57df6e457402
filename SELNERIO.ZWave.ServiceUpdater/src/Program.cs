/*
 * Program entry point that runs the service update once and ignores command-line arguments.
 */
using System.ServiceProcess;
using SELNERIO.Common;

namespace SELNERIO.ZWave.ServiceUpdater
{
    class Program
    {
        static void Main(string[] args)
        {
            ServiceUpdater.updateService();
        }
    }
}
