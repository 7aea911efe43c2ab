/*
 * Hand-written WCF proxy for the storage-media contract: free space, total size, presence and
 * readiness. SpcMediaService calls the public methods, which forward to Channel. ClientBase
 * obtains that channel from the CreateChannel override, and the nested class invokes each
 * operation by name and blocks on EndInvoke. The constructor attaches the logging behaviour, so
 * requests and replies pass through the message inspector.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using Microsoft.Extensions.Logging;
using SelteDex.Wcf.Interfaces;

namespace SelteDex.Wcf.Clients
{
    internal class SpcMediaClient : System.ServiceModel.ClientBase<ISPCMedia>, ISPCMedia
    {
        public SpcMediaClient(Binding binding, EndpointAddress remoteAddress, ILogger logger) : base(binding, remoteAddress) =>
            Endpoint.EndpointBehaviors.Add(new LoggingEndpointBehavior(new LoggingMessageInspector(logger), logger));

        public long GetFreeSpace()
        {
            return Channel.GetFreeSpace();
        }

        public bool IsMediaReady()
        {
            return Channel.IsMediaReady();
        }

        public bool IsMediaPresent()
        {
            return Channel.IsMediaPresent();
        }

        public long GetTotalSize()
        {
            return Channel.GetTotalSize();
        }

        /// <summary>
        /// Returning the nested class sends every Channel call through the by-name invocations
        /// below.
        /// </summary>
        protected override ISPCMedia CreateChannel()
        {
            return new SpcMediaClientChannel(this);
        }

        private class SpcMediaClientChannel
            : ChannelBase<ISPCMedia>, ISPCMedia
        {
            public SpcMediaClientChannel(System.ServiceModel.ClientBase<ISPCMedia> client) : base(client)
            {
            }

            public long GetFreeSpace()
            {
                // None of these operations take arguments, so an empty array serves both as the
                // inputs and as the out-value array passed to EndInvoke.
                var inValues = new object[] { };
                var result = BeginInvoke("GetFreeSpace", inValues, null, null);
                // EndInvoke returns the reply boxed as object. The unboxing cast throws
                // InvalidCastException if the boxed value is not a long.
                return (long) EndInvoke("GetFreeSpace", inValues, result);
            }

            public bool IsMediaReady()
            {
                var inValues = new object[] { };
                var result = BeginInvoke("IsMediaReady", inValues, null, null);
                return (bool) EndInvoke("IsMediaReady", inValues, result);
            }

            public bool IsMediaPresent()
            {
                var inValues = new object[] { };
                var result = BeginInvoke("IsMediaPresent", inValues, null, null);
                return (bool) EndInvoke("IsMediaPresent", inValues, result);
            }

            public long GetTotalSize()
            {
                var inValues = new object[] { };
                var result = BeginInvoke("GetTotalSize", inValues, null, null);
                return (long) EndInvoke("GetTotalSize", inValues, result);
            }
        }
    }
}
