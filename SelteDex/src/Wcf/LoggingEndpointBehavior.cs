/*
 * Logs the SOAP body of each request and reply that passes through the WCF clients it is attached
 * to. LoggingEndpointBehavior inserts a LoggingMessageInspector into the client runtime. The
 * inspector buffers each message and writes its Body element as indented JSON at debug level. It
 * then hands WCF a fresh copy in place of the consumed original.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace SelteDex.Wcf
{
    internal class LoggingEndpointBehavior : IEndpointBehavior
    {
        private readonly LoggingMessageInspector _loggingMessageInspector;
        private readonly ILogger _logger;

        public LoggingEndpointBehavior(LoggingMessageInspector loggingMessageInspector, ILogger logger)
        {
            _loggingMessageInspector = loggingMessageInspector;
            _logger = logger;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // The inspector collection is reached through reflection by property name. If the
            // property is missing (GetDeclaredProperty returns null) or the cast fails, the
            // exception is caught and only logged. The client keeps working, just without message
            // logging.
            try
            {
                ((ICollection<IClientMessageInspector>) clientRuntime.GetType().GetTypeInfo().GetDeclaredProperty("MessageInspectors").GetValue(clientRuntime))
                    .Add(_loggingMessageInspector);
            }
            catch (Exception e)
            {
                // The null-conditional lets a behaviour built without a logger skip the log entry.
                _logger?.LogDebug(e, "Couldn't add message inspector");
            }
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }

    public class LoggingMessageInspector : IClientMessageInspector
    {
        private readonly ILogger _logger;

        public LoggingMessageInspector(ILogger logger)
        {
            _logger = logger;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            // A Message can be read only once, and buffering consumes the reply. It is rebuilt
            // from the buffer so WCF can still read it.
            using (var buffer = reply.CreateBufferedCopy(int.MaxValue))
            {
                LogMessage(buffer);

                reply = buffer.CreateMessage();
            }
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            using (var buffer = request.CreateBufferedCopy(int.MaxValue))
            {
                LogMessage(buffer);

                request = buffer.CreateMessage();
            }

            // No correlation state is needed, so AfterReceiveReply receives null.
            return null;
        }

        private void LogMessage(MessageBuffer buffer)
        {
            System.Xml.XmlDocument GetXml(Message request)
            {
                var document = new System.Xml.XmlDocument();

                using (var memoryStream = new System.IO.MemoryStream())
                using (var xmlWriter = System.Xml.XmlWriter.Create(memoryStream))
                {
                    request.WriteMessage(xmlWriter);

                    xmlWriter.Flush();
                    // Rewinds after flushing; otherwise Load would start reading at the end of the
                    // stream.
                    memoryStream.Position = 0;

                    document.Load(memoryStream);

                    return document;
                }
            }

            const string namespaceUri = @"http://www.w3.org/2003/05/soap-envelope";

            var xmlDocument = GetXml(buffer.CreateMessage());
            // Only a Body element in the SOAP 1.2 envelope namespace matches, and only the first
            // match is logged.
            var element = xmlDocument.GetElementsByTagName("Body", namespaceUri)[0];

            _logger.LogDebug(JsonConvert.SerializeXmlNode(element, Formatting.Indented));
        }
    }
}
