using System;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Xml;

namespace SELNERIO.ZWave.WCFService
{
    /// <summary>
    /// The WebHttpBehavior of the host. Mono's own one reads only the first member of a wrapped
    /// JSON request body and then expects the end of the wrapper, so every WrappedRequest
    /// operation with two or more parameters fails there. This one reads each member of the
    /// wrapper into the parameter of the same name, as the .NET Framework does; a member that is
    /// not sent stays null or default. It also adds an error handler: without one, Mono fails to
    /// write its own fault for a request it cannot read (a nodeId that is no Guid) and the process
    /// ends; with it such a request gets an empty answer, and a failing operation status 500 with
    /// the error text as JSON.
    /// </summary>
    public class WrappedJsonWebHttpBehavior : WebHttpBehavior
    {
        protected override IDispatchMessageFormatter GetRequestDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            var inner = base.GetRequestDispatchFormatter(operationDescription, endpoint);
            var invoke = operationDescription.Behaviors.Find<WebInvokeAttribute>();
            if (invoke == null || (invoke.BodyStyle != WebMessageBodyStyle.Wrapped && invoke.BodyStyle != WebMessageBodyStyle.WrappedRequest))
                return inner;

            return new WrappedJsonRequestFormatter(operationDescription, inner);
        }

        protected override void AddServerErrorHandlers(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new JsonErrorHandler());
        }

        private class JsonErrorHandler : IErrorHandler
        {
            public bool HandleError(Exception error)
            {
                return true;
            }

            public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
            {
                fault = Message.CreateMessage(version, "", error.Message, new DataContractJsonSerializer(typeof(string)));
                fault.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Json));
                fault.Properties.Add(HttpResponseMessageProperty.Name, new HttpResponseMessageProperty() { StatusCode = HttpStatusCode.InternalServerError });
            }
        }

        private class WrappedJsonRequestFormatter : IDispatchMessageFormatter
        {
            private OperationDescription operation;
            private IDispatchMessageFormatter inner;

            public WrappedJsonRequestFormatter(OperationDescription operation, IDispatchMessageFormatter inner)
            {
                this.operation = operation;
                this.inner = inner;
            }

            public void DeserializeRequest(Message message, object[] parameters)
            {
                object format;
                if (message.IsEmpty || !message.Properties.TryGetValue(WebBodyFormatMessageProperty.Name, out format)
                    || ((WebBodyFormatMessageProperty)format).Format != WebContentFormat.Json)
                {
                    inner.DeserializeRequest(message, parameters);
                    return;
                }

                var parts = operation.Messages[0].Body.Parts;
                XmlDictionaryReader reader = message.GetReaderAtBodyContents();
                reader.ReadStartElement("root", "");
                while (reader.NodeType != XmlNodeType.EndElement && !reader.EOF)
                {
                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        reader.Read();
                        continue;
                    }
                    var part = parts.FirstOrDefault(p => p.Name == reader.LocalName);
                    if (part == null)
                    {
                        reader.Skip();
                        continue;
                    }
                    parameters[part.Index] = new DataContractJsonSerializer(part.Type, part.Name, operation.KnownTypes).ReadObject(reader, true);
                }
            }

            public Message SerializeReply(System.ServiceModel.Channels.MessageVersion messageVersion, object[] parameters, object result)
            {
                return inner.SerializeReply(messageVersion, parameters, result);
            }
        }
    }
}
