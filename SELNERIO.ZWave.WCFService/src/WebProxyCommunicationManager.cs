/*
 * Bridges HTTP requests into the mobile-client message pipeline. sendMessage reads the whole
 * request body as text and raises it, passing the listener context as the session.
 * sendResponseBack later writes a JSON reply to that same context.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.ZWave.BusinessObjects;
using SELNERIO.Common;
using System.Net.Sockets;
using InControl.SocketServer;

namespace SELNERIO.ZWave.WCFService {
    public class WebProxyCommunicationManager : MobileClientCommunicator, ICommandProcessedCallback
    {
        public WebProxyCommunicationManager() { }

        String getContent(HttpListenerRequest request)
        {
            string requestBody;
            // Decodes the body with the request's own content encoding; disposing the reader after
            // reading also closes the request input stream.
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                requestBody = reader.ReadToEnd();
            }
            return requestBody;
        }

        public void sendMessage(HttpListenerContext context)
        {
            raiseMessageReceived(getContent(context.Request), context, this);
        }

        #region implement webproxy callback
        public void sendResponseBack(object session, string jsonMessage)
        {
            var context = session as HttpListenerContext;
            // A session that is not an HTTP listener context is ignored, so no reply is written
            // for it.
            if (context != null)
            {
                var bytes = Encoding.UTF8.GetBytes(jsonMessage);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }
        #endregion
    }
}
