using System;
using System.ServiceModel;
using SELNERIO.InControl.Gui.InControlPhoneHomeService;

namespace SELNERIO.InControl.Gui
{
    /// <summary>
    /// Creates the phone-home client. There is no app.config, so its binding is built here; the
    /// address is the phone-home server's, which the appSettings key phoneHomeUrl overrides.
    /// </summary>
    public static class InControlHomeService
    {
        public static string phoneHomeUrl = SELNERIO.Common.Settings.getConfig("phoneHomeUrl", "http://phonehome.homeautomation.example/InControl.svc");

        public static InControlClient getInControlHomeService()
        {
            var binding = new BasicHttpBinding() { MaxReceivedMessageSize = int.MaxValue, SendTimeout = TimeSpan.FromSeconds(30) };
            return new InControlClient(binding, new EndpointAddress(phoneHomeUrl));
        }
    }
}
