using SELNERIO.ZWave.Service.Rules;

namespace SELNERIO.ZWave.Service.Scripts
{
    /// <summary>
    /// The script that the rules made from scene triggers run (RulesEngine): activates the rule's
    /// scene, or, for a stored rule without one, the scenes named by its SceneName data.
    /// </summary>
    public class ActivateScene : ScriptBase, ScriptInterface
    {
        public void runScript()
        {
            if (rule != null && rule.sceneId.HasValue)
            {
                dm.activateScene(rule.sceneId.Value, triggerMetaData);
            }
            else
            {
                activateScene(sceneName);
            }
        }
    }
}
