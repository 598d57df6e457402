/*
 * Holds a multi-channel endpoint's level and number; getKey builds its report key, e.g. endpoint 3
 * gives "mcep3".
 */
namespace InControlZWaveController.CommandClassReports
{

    public class MultiChannelEndpointReport: CommandClassReport
    {
        public static string getKey(int epNumber)
        {
            return "mcep" + epNumber;
        }

        public int level { get; set; }

        public int epNum { get; set; }
    }
}
