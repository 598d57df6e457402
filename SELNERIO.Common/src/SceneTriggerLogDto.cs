using System;

namespace SELNERIO.Common
{
    /// <summary>
    /// One scheduled scene run; triggerDate and success stay null until the run has happened.
    /// </summary>
    public class SceneTriggerLogDto
    {
        public Guid sceneLogId { get; set; }
        public Guid sceneId { get; set; }
        public DateTime? scheduledTriggerDate { get; set; }
        public DateTime? triggerDate { get; set; }
        public String triggerStatus { get; set; }
        public bool? success { get; set; }
    }
}
