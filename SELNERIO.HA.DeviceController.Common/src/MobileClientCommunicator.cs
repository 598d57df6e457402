/*
 * Serves as a base for mobile-client transports: derived classes call raiseMessageReceived with
 * each incoming JSON message, its session object and a callback for the reply, and every
 * subscriber to messageReceived receives all three.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

using Newtonsoft.Json.Linq;

namespace SELNERIO.HA.DeviceController.Common
{
    public class MobileClientCommunicator
    {
        public delegate void MessageReceivedEventHandler(String jsonMessage, Object session, ICommandProcessedCallback response);
        public event MessageReceivedEventHandler messageReceived;

        protected void raiseMessageReceived(String message, Object communicationSession, ICommandProcessedCallback responseReceiver)
        {
            // With no subscribers, the message is dropped without any error.
            if (messageReceived != null)
            {
                messageReceived(message, communicationSession, responseReceiver);
            }
        }
    }
}
