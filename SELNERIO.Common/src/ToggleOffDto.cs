using System;

namespace SELNERIO.Common
{
    /// <summary>
    /// Pairs an off-toggle flag with a delay in seconds.
    /// </summary>
    public class ToggleOffDto
    {
        public bool toggleOff { get; set; }
        public int toggleOffSeconds { get; set; }
    }
}
