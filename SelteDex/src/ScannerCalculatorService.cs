/*
 * Exposes the remote scan calculator as async methods: each call maps an API request to
 * ScanModeParams, runs the blocking client call on the thread pool through the inherited Execute,
 * and maps or packs the results into a response. One client, built in the constructor with fixed
 * timeouts and raised message limits, is shared by every call.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using SelteDex.Definitions.DataContracts;
using SelteDex.Definitions.Requests;
using SelteDex.Definitions.Responses;
using SelteDex.Interfaces;
using SelteDex.Wcf.Clients;
using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace SelteDex
{
    public class ScannerCalculatorService : BaseService, IScannerCalculatorService
    {
        private readonly IMapper _mapper;
        private readonly ScannerCalculatorClient _client = null;

        public ScannerCalculatorService(
            IMapper mapper,
            ILogger<ScannerCalculatorService> logger)
        {
            _mapper = mapper;

            // The same ten seconds bound opening, sending and closing the connection.
            var timeout = TimeSpan.FromSeconds(10);

            // Message size and reader quotas are raised so large parameter or result payloads are
            // not rejected by the default binding limits.
            var binding = new BasicHttpBinding
            {
                MaxReceivedMessageSize = 16777216,
                OpenTimeout = timeout,
                SendTimeout = timeout,
                CloseTimeout = timeout,
                ReaderQuotas =
                {
                    MaxArrayLength = Int32.MaxValue,
                    MaxStringContentLength = Int32.MaxValue,
                    MaxBytesPerRead = Int32.MaxValue
                }
            };

            var endpointAddress = new EndpointAddress("http://192.168.123.1:8092/CalculatorService");

            _client = new ScannerCalculatorClient(binding, endpointAddress, logger);
        }

        public async Task<ScanEstimationsResponse> GetScanEstimationsAsync(
            ScanModeParamsRequest request,
            CancellationToken token)
        {
            var scanParams = _mapper.Map<ScanModeParams>(request);
            // Initialised because they are written as out arguments inside the lambda, and the
            // compiler cannot see that assignment when they are read below.
            double time = 0;
            long points = 0;
            double fileSize = 0;

            // The token is passed only to Task.Run, so it can keep the call from starting but
            // cannot stop one already in progress.
            await Task.Run(() => Execute(() => _client.GetScanEstimations(
                    ref scanParams,
                    out time,
                    out points,
                    out fileSize)),
                token);

            return new ScanEstimationsResponse()
            {
                Time = time,
                Points = points,
                FileSize = fileSize
            };
        }

        public async Task<ScanModeParamsResponse> SetConfigurationAsync(
            ScanModeParamsRequest request,
            string config,
            CancellationToken token)
        {
            // The ScanModeParams returned by the client is turned back into a response through the
            // reverse renames in MapperProfile.
            var scanParams = await Task.Run(() => Execute(() => _client.SetConfiguration(
                    _mapper.Map<ScanModeParams>(request),
                    config)),
                token);

            return _mapper.Map<ScanModeParamsResponse>(scanParams);
        }
    }
}
