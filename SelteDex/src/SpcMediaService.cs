/*
 * Exposes the device's storage-media queries (free space, total size, presence, readiness) as
 * awaitable calls over one WCF client built in the constructor. Each method runs the blocking
 * client call on a thread-pool thread inside the inherited Execute helper, so callers can await it
 * without blocking their own thread.
 */
using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using SelteDex.Interfaces;
using SelteDex.Wcf.Clients;

namespace SelteDex
{
    public class SpcMediaService : BaseService, ISpcMediaService
    {
        private readonly SpcMediaClient _client;

        public SpcMediaService(ILogger<SpcMediaService> logger)
        {
            // One 10-second limit covers opening, sending and closing the channel, and the reply
            // size cap works out to 16 MiB (16 × 1024 × 1024 bytes). A call already in flight is
            // bounded by the send limit, not by the cancellation token.
            var timeout = TimeSpan.FromSeconds(10);
            var binding = new BasicHttpBinding
            {
                MaxReceivedMessageSize = 16777216,
                OpenTimeout = timeout,
                SendTimeout = timeout,
                CloseTimeout = timeout,
                ReaderQuotas =
                {
                    MaxArrayLength = int.MaxValue,
                    MaxStringContentLength = int.MaxValue,
                    MaxBytesPerRead = int.MaxValue
                }
            };

            _client = new SpcMediaClient(binding, new EndpointAddress("http://192.168.123.1:8092/ScanMedia"), logger);
        }

        public async Task<long> GetFreeSpaceAsync(CancellationToken token)
        {
            // The token only stops the work if it is cancelled before Task.Run starts the
            // delegate. Once the remote call is running, it ends with the reply or a timeout.
            return await Task.Run(() => Execute(() => _client.GetFreeSpace()), token);
        }

        public async Task<bool> IsMediaPresentAsync(CancellationToken token)
        {
            return await Task.Run(() => Execute(() => _client.IsMediaPresent()), token);
        }

        public async Task<bool> IsMediaReadyAsync(CancellationToken token)
        {
            return await Task.Run(() => Execute(() => _client.IsMediaReady()), token);
        }

        public async Task<long> GetTotalSizeAsync(CancellationToken token)
        {
            return await Task.Run(() => Execute(() => _client.GetTotalSize()), token);
        }
    }
}
