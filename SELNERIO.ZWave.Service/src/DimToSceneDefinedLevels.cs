using System;
using System.Collections.Generic;
using SELNERIO.ZWave.Service.Rules;

public class DimToSceneDefinedLevels : ScriptBase, ScriptInterface
{
    public void runScript()
    {
        try
        {
            foreach (SELNERIO.Common.SceneDeviceDTO sd in sceneDevices)
            {
                var x = getNode(sd.deviceId.Value);
            }

            // Dims every target node one step per pass, with a 2 s pause after each pass. Stops
            // after the first pass that finds every node already at 0.
            List<SELNERIO.HA.DeviceController.Common.Device.HaDevice> criticalNodes = getNodes(targetNodes);
            bool keepGoing = true;
            // A node starting at level 10 is stepped down over 10 passes, and the loop exits after
            // the 11th, about 22 s in all.
            while (keepGoing)
            {
                keepGoing = false;
                foreach (SELNERIO.HA.DeviceController.Common.Device.HaDevice critNode in criticalNodes)
                {
                    if (critNode.level > 0)
                    {
                        keepGoing = true;
                        int newLevel = (int)critNode.level - 1;
                        if (newLevel < 0)
                            newLevel = 0;
                        // The cached level is updated before the command is sent, so the next pass
                        // steps down from the value just sent.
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
