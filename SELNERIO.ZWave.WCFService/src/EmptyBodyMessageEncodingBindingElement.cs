using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace SELNERIO.ZWave.WCFService
{
    /// <summary>
    /// The web binding's message encoding, taking a request with an empty body or without a
    /// content type as an empty message. Mono's web encoder throws on either (a PUT whose
    /// parameters are all in the query string, sent with no body) outside any handler, and that
    /// ends the service process. Every other request goes to the web encoder unchanged.
    /// </summary>
    public class EmptyBodyMessageEncodingBindingElement : MessageEncodingBindingElement
    {
        private MessageEncodingBindingElement inner;

        public EmptyBodyMessageEncodingBindingElement(MessageEncodingBindingElement inner)
        {
            this.inner = inner;
        }

        /// <summary>
        /// The binding's own elements, its web encoding wrapped in this one.
        /// </summary>
        public static Binding wrap(WebHttpBinding binding)
        {
            // CreateBindingElements returns a new collection, so changing it leaves the
            // WebHttpBinding unchanged.
            var elements = binding.CreateBindingElements();
            var encoding = elements.Find<MessageEncodingBindingElement>();
            // The wrapper takes the encoder's slot, so the order of the stack, with the encoding
            // above the transport, stays the same.
            elements[elements.IndexOf(encoding)] = new EmptyBodyMessageEncodingBindingElement(encoding);
            return new CustomBinding(elements);
        }

        public override MessageVersion MessageVersion
        {
            get { return inner.MessageVersion; }
            set { inner.MessageVersion = value; }
        }

        public override MessageEncoderFactory CreateMessageEncoderFactory()
        {
            return new EncoderFactory(inner.CreateMessageEncoderFactory());
        }

        public override BindingElement Clone()
        {
            return new EmptyBodyMessageEncodingBindingElement((MessageEncodingBindingElement)inner.Clone());
        }

        public override T GetProperty<T>(BindingContext context)
        {
            return inner.GetProperty<T>(context);
        }

        public override bool CanBuildChannelListener<TChannel>(BindingContext context)
        {
            // This element adds no channel of its own, so it only passes the question down.
            return context.CanBuildInnerChannelListener<TChannel>();
        }

        public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
        {
            // The transport below looks for a MessageEncodingBindingElement among the binding
            // parameters to build its encoder. Adding this element makes it use the wrapped
            // encoder.
            context.BindingParameters.Add(this);
            return context.BuildInnerChannelListener<TChannel>();
        }

        private class EncoderFactory : MessageEncoderFactory
        {
            private MessageEncoderFactory inner;

            public EncoderFactory(MessageEncoderFactory inner)
            {
                this.inner = inner;
            }

            public override MessageEncoder Encoder
            {
                get { return new Encoder(inner.Encoder); }
            }

            public override MessageVersion MessageVersion
            {
                get { return inner.MessageVersion; }
            }
        }

        private class Encoder : MessageEncoder
        {
            private MessageEncoder inner;

            public Encoder(MessageEncoder inner)
            {
                this.inner = inner;
            }

            public override string ContentType
            {
                get { return inner.ContentType; }
            }

            public override string MediaType
            {
                get { return inner.MediaType; }
            }

            public override MessageVersion MessageVersion
            {
                get { return inner.MessageVersion; }
            }

            public override bool IsContentTypeSupported(string contentType)
            {
                // A missing content type must be accepted here so that ReadMessage gets to turn it
                // into an empty message.
                return contentType == null || inner.IsContentTypeSupported(contentType);
            }

            public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType)
            {
                if (buffer.Count == 0 || contentType == null)
                    return Message.CreateMessage(MessageVersion, (string)null);
                return inner.ReadMessage(buffer, bufferManager, contentType);
            }

            public override Message ReadMessage(Stream stream, int maxSizeOfHeaders, string contentType)
            {
                var body = new MemoryStream();
                // The body is copied first, because its length is known only once it has been read
                // to the end.
                stream.CopyTo(body);
                if (body.Length == 0 || contentType == null)
                    return Message.CreateMessage(MessageVersion, (string)null);
                // The copy is rewound here; otherwise the web encoder would read from the end and
                // see no body.
                body.Position = 0;
                return inner.ReadMessage(body, maxSizeOfHeaders, contentType);
            }

            public override void WriteMessage(Message message, Stream stream)
            {
                inner.WriteMessage(message, stream);
            }

            public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset)
            {
                return inner.WriteMessage(message, maxMessageSize, bufferManager, messageOffset);
            }
        }
    }
}
