using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using SELNERIO.ZWave.WCFService;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.Common;
using SELNERIO.ZWave.Data;

namespace SELNERIO.ZWave.WCFService
{
    public class ZWaveWCFHost
    {
        private EndpointAddress endPoint = null;
        private Binding binding = null;
        private ServiceHost host;
        public ZWaveSVC zWaveServiceSingleton { get; set; }
        private ServiceHost soapHost;
        private string serviceUri = "";
        private int port;
        public ZWaveWCFHost(int port, bool demoMode)
        {
            //just check and run any updates to the database
            try
            {
                DBHealth.checkHealth();
            }
            catch
            {
            }
            this.port = port;
            // singleton instance of the service      
            zWaveServiceSingleton = new ZWaveSVC(demoMode);
            zWaveServiceSingleton.RulesChanged += new EventHandler(zWaveServiceSingleton_RulesChanged);
        }
        
        void zWaveServiceSingleton_RulesChanged(object sender, EventArgs e)
        {
            if (RulesChanged != null)
            {
                RulesChanged(sender, e);
            }
        }
        public event EventHandler RulesChanged;

        /// <summary>
        /// This method will start the WCF Service using the built in .Net web hosting system
        /// </summary>
        public void start()
        {
            try
            {
                string url = Settings.serviceBase;
#if !DEBUG
                try
                {
                    if (DBSettings.serverBindAddress != "localhost")
                    {
                       url = url.Replace("localhost", DBSettings.serverBindAddress);
                    }
                }
                catch (Exception)
                {
                }
#endif
                endPoint = new EndpointAddress(string.Format(url, port));

                // Create a binding for the REST interface - this is setting up the binding 
                binding = new WebHttpBinding();
                ((WebHttpBinding)binding).MaxReceivedMessageSize = 9000000;
                ((WebHttpBinding)binding).ReaderQuotas.MaxStringContentLength = 9000000;
                
                ((WebHttpBinding)binding).ReaderQuotas.MaxArrayLength = 9000000;
                ((WebHttpBinding)binding).ReaderQuotas.MaxStringContentLength = 9000000;
                ((WebHttpBinding)binding).CrossDomainScriptAccessEnabled = true;

               host = new WebServiceHost(zWaveServiceSingleton, new Uri(string.Format(url, port)));
                host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;

                // add the HTTP endpoints
            ServiceEndpoint serviceEndpoint =  host.AddServiceEndpoint(typeof(IzWaveSVC), EmptyBodyMessageEncodingBindingElement.wrap((WebHttpBinding)binding), "");

                // turn on the WebHttpBehavior
                WebHttpBehavior webBehavior = new WrappedJsonWebHttpBehavior();
                
                serviceEndpoint.Behaviors.Add(webBehavior);
                
                host.Faulted += new EventHandler(host_Faulted);
                host.UnknownMessageReceived += new EventHandler<UnknownMessageReceivedEventArgs>(host_UnknownMessageReceived);
              
                // expose the service metadata over HTTP GET and a mex endpoint
                ServiceMetadataBehavior metadataBehavior = new ServiceMetadataBehavior();
                metadataBehavior.HttpGetEnabled = true;
                host.Description.Behaviors.Add(metadataBehavior);
                // Mono's WebServiceHost puts the web behaviour on every endpoint, and the mex
                // endpoint cannot take it, so there the metadata is only served over HTTP GET.
                if (Type.GetType("Mono.Runtime") == null)
                host.AddServiceEndpoint(typeof(IMetadataExchange),
                       MetadataExchangeBindings.CreateMexHttpBinding(),
                       endPoint.Uri.AbsoluteUri + "mex");
                Console.WriteLine("Starting WCF service HOST...");
                // start the service host , that starts listening for incoming requests
                host.Open();
                Console.WriteLine(string.Format("WCF Service Host has been started at {0}", string.Format(url, port)));
            }
            catch (AddressAlreadyInUseException ex) {
                Console.ForegroundColor = ConsoleColor.Red;
                Logger.writeLog("Someone else is using port " + port + "... shutting down!",true);
                Console.ForegroundColor = ConsoleColor.Gray;
                this.stop();
                throw ex;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Unable to start host: " + ex.Message);
                this.stop();
                
            }
        }

        void host_UnknownMessageReceived(object sender, UnknownMessageReceivedEventArgs e)
        {
            Console.WriteLine("Error in UnknownMessageReceived" + (e != null && e.Message != null ? e.Message.ToString() : ""));
        }

        void host_Faulted(object sender, EventArgs e)
        {
            Console.WriteLine("Host Fault: ");
        }

        /// <summary>
        /// This method will close the HOST of the WCF service, and stop anymore connections
        /// </summary>
        public void stop()
        {
            if (host != null && host.State == CommunicationState.Opened)
                host.Close();
            zWaveServiceSingleton.stop();
            host = null;
            
        }
        public void stopPolling() {
            zWaveServiceSingleton.stop();
         
        }
        public  void startPolling() {
        }

    }
}
