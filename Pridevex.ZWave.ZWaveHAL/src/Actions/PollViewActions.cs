/*
 * Adds no members and passes the entry point to the ActionsHAL base.
 */
namespace Pridevex.ZWave.ZWaveHAL.Actions
{
    public class PollViewActions : ActionsHAL
    {
        public PollViewActions(BaseEntryPointHAL entryPoint):base(entryPoint) {}
    }
}
