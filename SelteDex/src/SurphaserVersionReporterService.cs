/*
 * Reads the interface version reported by the remote service. Its WCF binding uses a 10-second
 * limit for open, send and close, a 16 MiB reply cap and maximum reader quotas. The single call
 * runs on the thread pool inside the inherited Execute helper.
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
    public class SurphaserVersionReporterService : BaseService, ISurphaserVersionReporterService
    {
        private readonly SurphaserVersionReporterClient _client;

        public SurphaserVersionReporterService(ILogger<SurphaserVersionReporterService> logger)
        {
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

            _client = new SurphaserVersionReporterClient(binding,
                new EndpointAddress("http://192.168.123.1:8092/SurphaserVersion"), logger);
        }

        public async Task<int> GetInterfaceVersionAsync(CancellationToken token)
        {
            // The token only prevents the call from starting; once running, it ends with the reply
            // or the send timeout.
            return await Task.Run(() => Execute(() => _client.InterfaceVersion()), token);
        }
    }
}
