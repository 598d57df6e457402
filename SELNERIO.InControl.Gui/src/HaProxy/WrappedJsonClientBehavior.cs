using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Xml;

namespace SELNERIO.InControl.Gui.HaProxy
{
    /// <summary>
    /// The client's WebHttpBehavior. Mono's own one cannot write a wrapped JSON request with more
    /// than one body parameter (NotImplementedException), and nearly every operation of IzWaveSVC
    /// is one. This one writes each parameter as a member of the JSON wrapper, named after the
    /// parameter, as the .NET Framework does; a null parameter is left out. Replies are read by
    /// the base behavior.
    /// </summary>
    public class WrappedJsonClientBehavior : WebHttpBehavior
    {
        /// <summary>
        /// Only the request side is replaced; replies keep the base formatter's reading.
        /// </summary>
        protected override IClientMessageFormatter GetRequestClientFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            // The base formatter is still built because replies and every non-wrapped operation go
            // through it.
            var inner = base.GetRequestClientFormatter(operationDescription, endpoint);
            var invoke = operationDescription.Behaviors.Find<WebInvokeAttribute>();
            // Operations with no WebInvokeAttribute, or with a bare request body, keep the base
            // formatter. WrappedResponse is left out here because its request is bare.
            if (invoke == null || (invoke.BodyStyle != WebMessageBodyStyle.Wrapped && invoke.BodyStyle != WebMessageBodyStyle.WrappedRequest))
                return inner;
            return new WrappedJsonRequestFormatter(operationDescription, invoke, endpoint.Address.Uri, inner);
        }

        private class WrappedJsonRequestFormatter : IClientMessageFormatter
        {
            private OperationDescription operation;
            private WebInvokeAttribute invoke;
            private Uri address;
            private IClientMessageFormatter inner;

            public WrappedJsonRequestFormatter(OperationDescription operation, WebInvokeAttribute invoke, Uri address, IClientMessageFormatter inner)
            {
                this.operation = operation;
                this.invoke = invoke;
                this.address = address;
                this.inner = inner;
            }

            public Message SerializeRequest(MessageVersion messageVersion, object[] parameters)
            {
                // Messages[0] is the operation's request message, so its Action is the request
                // action.
                var message = Message.CreateMessage(messageVersion, operation.Messages[0].Action, new WrappedBodyWriter(operation, parameters));
                message.Headers.To = new Uri(address.AbsoluteUri.TrimEnd('/') + "/" + invoke.UriTemplate.TrimStart('/'));
                // This property makes the web encoder write the body through its JSON writer
                // instead of as XML.
                message.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Json));
                // Falls back to POST when the attribute names no method.
                var request = new HttpRequestMessageProperty() { Method = invoke.Method ?? "POST" };
                request.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
                message.Properties.Add(HttpRequestMessageProperty.Name, request);
                return message;
            }

            public object DeserializeReply(Message message, object[] parameters)
            {
                // Replies are read as the base formatter would read them.
                return inner.DeserializeReply(message, parameters);
            }
        }

        private class WrappedBodyWriter : BodyWriter
        {
            private OperationDescription operation;
            private object[] parameters;

            public WrappedBodyWriter(OperationDescription operation, object[] parameters)
                : base(true)
            {
                this.operation = operation;
                this.parameters = parameters;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                // The JSON writer turns the outer element, which must be named root, into a {...}
                // object, and each child element into one member of it.
                writer.WriteStartElement("root");
                writer.WriteAttributeString("type", "object");
                // A part's Index points into parameters. A null argument leaves its member out
                // rather than writing null, so (id, null) sends only the first member.
                foreach (var part in operation.Messages[0].Body.Parts.Where(p => parameters[p.Index] != null))
                {
                    // The serializer's root name is the part name, so each member is named after
                    // its parameter. KnownTypes lets derived argument types be written.
                    new DataContractJsonSerializer(part.Type, part.Name, operation.KnownTypes).WriteObject(writer, parameters[part.Index]);
                }
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// The client's WebHttpBinding. Mono's web encoder labels every request it sends
    /// application/xml, even a JSON body, and the service then reads the body as XML; this binding's
    /// encoder labels requests application/json and otherwise leaves the work to the web encoder.
    /// </summary>
    public class JsonWebHttpBinding : WebHttpBinding
    {
        public override BindingElementCollection CreateBindingElements()
        {
            var elements = base.CreateBindingElements();
            var web = elements.Find<WebMessageEncodingBindingElement>();
            // Replaced at the same index, so the encoder keeps its place ahead of the transport
            // element.
            elements[elements.IndexOf(web)] = new JsonEncodingBindingElement(web);
            return elements;
        }

        private class JsonEncodingBindingElement : MessageEncodingBindingElement
        {
            private WebMessageEncodingBindingElement web;

            public JsonEncodingBindingElement(WebMessageEncodingBindingElement web)
            {
                this.web = web;
            }

            public override MessageVersion MessageVersion
            {
                // The version is shared with the wrapped element, so both always report the same
                // one.
                get { return web.MessageVersion; }
                set { web.MessageVersion = value; }
            }

            public override MessageEncoderFactory CreateMessageEncoderFactory()
            {
                return new JsonEncoderFactory(web.CreateMessageEncoderFactory());
            }

            public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
            {
                // The transport looks for the encoder among the binding parameters. Without this
                // it would fall back to its own default encoder.
                context.BindingParameters.Add(this);
                return context.BuildInnerChannelFactory<TChannel>();
            }

            public override T GetProperty<T>(BindingContext context)
            {
                // Every property query is answered by the wrapped web element.
                return web.GetProperty<T>(context);
            }

            public override BindingElement Clone()
            {
                // The wrapped element is cloned too, so a clone's settings are not shared with the
                // original.
                return new JsonEncodingBindingElement((WebMessageEncodingBindingElement)web.Clone());
            }
        }

        private class JsonEncoderFactory : MessageEncoderFactory
        {
            private MessageEncoder encoder;
            private MessageVersion version;

            public JsonEncoderFactory(MessageEncoderFactory web)
            {
                this.encoder = new JsonEncoder(web.Encoder);
                this.version = web.MessageVersion;
            }

            public override MessageEncoder Encoder
            {
                get { return encoder; }
            }

            public override MessageVersion MessageVersion
            {
                get { return version; }
            }
        }

        private class JsonEncoder : MessageEncoder
        {
            private MessageEncoder web;

            public JsonEncoder(MessageEncoder web)
            {
                this.web = web;
            }

            public override string ContentType
            {
                // This label goes into the Content-Type header of each request sent. Reading and
                // writing are still done entirely by the web encoder.
                get { return "application/json; charset=utf-8"; }
            }

            public override string MediaType
            {
                get { return "application/json"; }
            }

            public override MessageVersion MessageVersion
            {
                get { return web.MessageVersion; }
            }

            public override bool IsContentTypeSupported(string contentType)
            {
                // Accepts whatever the web encoder accepts, so replies are read as before.
                return web.IsContentTypeSupported(contentType);
            }

            public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType)
            {
                return web.ReadMessage(buffer, bufferManager, contentType);
            }

            public override Message ReadMessage(Stream stream, int maxSizeOfHeaders, string contentType)
            {
                return web.ReadMessage(stream, maxSizeOfHeaders, contentType);
            }

            public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset)
            {
                return web.WriteMessage(message, maxMessageSize, bufferManager, messageOffset);
            }

            public override void WriteMessage(Message message, Stream stream)
            {
                web.WriteMessage(message, stream);
            }
        }
    }
}
