/*
 * Dims the target nodes step by step down to the level the scene sets for each of them. First it
 * collects a level for each scene device. Then, on each pass, every target node that is above its
 * level goes down by one, and the new level is sent to the device. After each pass the script
 * waits two seconds, and it repeats until no node is above its level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.ZWave.Service.Rules;

public class DimToSceneDefinedLevels : ScriptBase, ScriptInterface
{
    public void runScript()
    {
        try
        {
            // A device's scene level is the end value of its first action, as the scene sets it.
            Dictionary<Guid, int> sceneLevels = new Dictionary<Guid, int>();
            foreach (SELNERIO.Common.SceneDeviceDTO sd in sceneDevices)
            {
                var x = getNode(sd.deviceId.Value);
                // A device with a null deviceId makes Value throw, and the outer catch then ends
                // the whole script.
                if (sd.actions != null && sd.actions.Any())
                    sceneLevels[sd.deviceId.Value] = sd.actions.First().endValue;
            }

            List<SELNERIO.HA.DeviceController.Common.Device.HaDevice> criticalNodes = getNodes(targetNodes);
            bool keepGoing = true;
            // Each pass starts with no change seen, and any node it lowers marks that another pass
            // is needed. The two-second wait also follows the final pass. Example: a node at 5
            // with scene level 3 goes to 4, then to 3, and then a pass with no change ends the
            // loop.
            while (keepGoing)
            {
                keepGoing = false;
                foreach (SELNERIO.HA.DeviceController.Common.Device.HaDevice critNode in criticalNodes)
                {
                    int sceneLevel;
                    // A node with no scene entry keeps the default of 0, so it is dimmed toward
                    // off.
                    sceneLevels.TryGetValue(critNode.deviceId, out sceneLevel);
                    if (critNode.level > sceneLevel)
                    {
                        keepGoing = true;
                        int newLevel = (int)critNode.level - 1;
                        if (newLevel < sceneLevel)
                            newLevel = sceneLevel;
                        critNode.level = (byte)newLevel;
                        setDeviceLevel(critNode.deviceId, (byte)critNode.level);
                    }
                }
                System.Threading.Thread.Sleep(2000);
            }
        }
        catch (Exception ex)
        {
            string message = ex.Message;
        }
    }

    SELNERIO.Common.RulesDTO ScriptInterface.rule { get { return this.rule; } set { this.rule = value; } }
    List<SELNERIO.Common.SceneDeviceDTO> ScriptInterface.sceneDevices { get { return sceneDevices; } set { sceneDevices = value; } }
    SELNERIO.HA.DeviceController.Common.TriggerMetaData ScriptInterface.triggerMetaData { get { return this.triggerMetaData; } set { this.triggerMetaData = value; } }
}  
