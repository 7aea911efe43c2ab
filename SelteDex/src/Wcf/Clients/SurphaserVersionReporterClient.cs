/*
 * A WCF client for ISurphaserVersionReporter that follows the same pattern as SpcModelClient.
 * InterfaceVersion forwards to a lazily created nested channel, which invokes the operation by
 * name and blocks in EndInvoke until the integer reply arrives. The constructor attaches the same
 * logging behaviour.
 */
using Microsoft.Extensions.Logging;
using SelteDex.Wcf.Interfaces;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace SelteDex.Wcf.Clients
{
    internal class SurphaserVersionReporterClient : ClientBase<ISurphaserVersionReporter>, ISurphaserVersionReporter
    {
        public SurphaserVersionReporterClient(Binding binding, EndpointAddress remoteAddress, ILogger logger)
            : base(binding, remoteAddress)
        {
            // The behaviour is added before the first call opens the channel factory, so every
            // message passes through the logging inspector.
            Endpoint.EndpointBehaviors.Add(new LoggingEndpointBehavior(new LoggingMessageInspector(logger), logger));
        }

        public int InterfaceVersion()
        {
            return Channel.InterfaceVersion();
        }

        /// <summary>
        /// ClientBase calls this on first access to Channel and reuses the result afterwards.
        /// </summary>
        protected override ISurphaserVersionReporter CreateChannel()
        {
            return new SurphaserVersionReporterClientChannel(this);
        }

        private class SurphaserVersionReporterClientChannel : ChannelBase<ISurphaserVersionReporter>, ISurphaserVersionReporter
        {
            public SurphaserVersionReporterClientChannel(ClientBase<ISurphaserVersionReporter> client) : base(client)
            {
            }
            public int InterfaceVersion()
            {
                // The operation takes no parameters, so an empty array is passed. The int is
                // unboxed from EndInvoke's return value.
                object[] _args = Array.Empty<object>();
                var _result = base.BeginInvoke("InterfaceVersion", _args, null, null);
                return ((int)(base.EndInvoke("InterfaceVersion", _args, _result)));
            }
        }
    }
}
