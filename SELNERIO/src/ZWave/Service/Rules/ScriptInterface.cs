using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;
using System.Collections.Generic;
using System.Linq;

namespace SELNERIO.ZWave.Service.Rules
{
    /// <summary>
    /// Scripts must implement this interface in order to be run from a rule. 
    /// </summary>
    public interface ScriptInterface
    {
        /// <summary>
        /// A DTO of the calling rule.
        /// </summary>
        RulesDTO rule { get; set; }

        /// <summary>
        /// A list of scene devices that have been captured by the parent rule.
        /// </summary>
        List<SceneDeviceDTO> sceneDevices { get; set; }

        /// <summary>
        /// Meta data passed from the rule to the script for use in execution. Meta data is comprised key-value pairs of known data: 
        /// DTO objects for example which associates a piece of data with a key which is a string.
        /// </summary>
        TriggerMetaData triggerMetaData { get; set; }

        /// <summary>
        /// Called after rule, sceneDevices and triggerMetaData are set. The script reads its whole
        /// context from those properties, because this method takes no arguments and returns
        /// nothing.
        /// </summary>
        void runScript();
    }
}
