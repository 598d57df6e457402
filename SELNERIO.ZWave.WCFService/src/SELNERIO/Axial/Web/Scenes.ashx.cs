/*
 * Returns, as a JSON string, the scenes that svc.getScenes yields when given an empty string as
 * its argument.
 */
namespace SELNERIO.Axial.Web
{
    using SELNERIO.HA.DeviceController.Common;
    using SELNERIO.HA.DeviceController.Common.HaControllerInterface;
    using SELNERIO.ZWave.WCFService;
    using Newtonsoft.Json;

    public class Scenes
    {
        public string getScenes(ZWaveSVC svc)
        {
            var cm = DeviceManager.getDeviceManager();

            return JsonConvert.SerializeObject(svc.getScenes(""));
        }
    }
}
