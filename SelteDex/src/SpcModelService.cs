/*
 * Wraps the scanner-control WCF client in awaitable methods: state queries, scan start and stop,
 * parameter get and set, image size and line progress, and raw line retrieval. Incoming
 * application types are converted to the wire data contracts with AutoMapper. Replies that come
 * back as several out parameters are gathered into response objects. Every call runs the
 * synchronous client method on the thread pool inside the inherited Execute helper, so the single
 * client instance is used from pool threads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using SelteDex.Definitions.DataContracts;
using SelteDex.Definitions.HttpBindings;
using SelteDex.Definitions.Requests;
using SelteDex.Definitions.Responses;
using SelteDex.Definitions.Types;
using SelteDex.Interfaces;
using SelteDex.Wcf.Clients;

namespace SelteDex
{
    public class SpcModelService : BaseService, ISpcModelService
    {
        /// <summary>
        /// Maps between application types and the service's data contracts in both directions.
        /// Rectangles, scan parameters and parameter requests go outward; parameter replies and
        /// battery info come inward.
        /// </summary>
        private readonly IMapper _mapper;
        private readonly SpcModelClient _client;

        public SpcModelService(IMapper mapper, ILogger<SpcModelService> logger)
        {
            _mapper = mapper;

            var timeout = TimeSpan.FromSeconds(10);
            // Only the three timeouts are set here, each to 10 seconds. Any size limits are
            // whatever ExtendedBasicHttpBinding carries.
            var binding = new ExtendedBasicHttpBinding
            {
                OpenTimeout = timeout,
                SendTimeout = timeout,
                CloseTimeout = timeout
            };

            _client = new SpcModelClient(binding, new EndpointAddress("http://192.168.123.1:8092/ScanService"), logger);
        }

        public async Task<SPCState> GetStateAsync(CancellationToken token)
        {
            return await Task.Run(() => Execute(() => _client.GetState()), token);
        }

        public async Task<int> GetScannerId(CancellationToken token)
        {
            return await Task.Run(() => Execute(() => _client.GetScannerID()), token);
        }

        public async Task StopAsync(CancellationToken token)
        {
            await Task.Run(() => Execute(() => _client.Stop()), token);
        }

        public async Task<double[]> ConvertPixelsToRegionsAsync(IEnumerable<Rectangle> rectangles, string pixelsConverter,
            CancellationToken token)
        {
            // The rectangle mapping runs inside the delegate handed to Execute, on the pool
            // thread. The sequence is therefore enumerated there, not on the caller's thread.
            return await Task.Run(() => Execute(() =>
                _client.ConvertPixelsToRegions(_mapper.Map<SPCRectangle[]>(rectangles), pixelsConverter)), token);
        }

        public async Task CreateCalculatorAsync(CancellationToken token)
        {
            await Task.Run(() => Execute(() => _client.CreateCalculator()), token);
        }

        public async Task NewScanAsync(CancellationToken token)
        {
            await Task.Run(() => Execute(() => _client.NewScan()), token);
        }

        public async Task<bool> ScanAsync(ScanModeParamsRequest request, CancellationToken token)
        {
            return await Task.Run(() => Execute(() => _client.Scan(_mapper.Map<ScanModeParams>(request))), token);
        }

        public async Task<ImageCurrentNLinesResponse> GetImageCurrentNLinesAsync(CancellationToken token)
        {
            // Both locals need starting values because the compiler cannot see the lambda assign
            // them. The out arguments overwrite them when the remote call returns, and they are
            // read only after the await.
            var linesCount = 0;
            var isClosed = false;

            await Task.Run(() => Execute(() => _client.GetImageCurrentNLines(out linesCount, out isClosed)), token);

            return new ImageCurrentNLinesResponse
            {
                LinesCount = linesCount,
                IsClosed = isClosed
            };
        }

        public async Task<ImageSizeResponse> GetImageSizeAsync(CancellationToken token)
        {
            var width = 0;
            var height = 0;
            var frontEnd = 0;
            var backEnd = 0;

            // The boolean result of GetImageSize becomes IsImageReady. Width, height and the two
            // end values are copied exactly as returned.
            var result = await Task.Run(() =>
                Execute(() => _client.GetImageSize(out width, out height, out frontEnd, out backEnd)), token);

            return new ImageSizeResponse
            {
                IsImageReady = result,
                Width = width,
                Height = height,
                FrontEnd = frontEnd,
                BackEnd = backEnd
            };
        }

        public async Task<NCompressedRawScanLinesResponse> GetNCompressedRawScanLinesAsync(int x1, int x2,
            CancellationToken token)
        {
            // The empty arrays only satisfy definite assignment. The out arguments replace them
            // with the service's pixel positions and line buffers for x1 and x2.
            var xPix = new double[0];
            var buffer = new byte[0][];

            await Task.Run(() => Execute(() => _client.GetNCompressedRawScanLines(x1, x2, out xPix, out buffer)),
                token);

            return new NCompressedRawScanLinesResponse
            {
                XPix = xPix,
                Buffer = buffer
            };
        }

        public async Task<SurphaserParamsResponse> GetParamsAsync(CancellationToken token)
        {
            var res = await Task.Run(() => Execute(() => _client.GetParams()), token);

            return _mapper.Map<SurphaserParamsResponse>(res);
        }

        public async Task<StateDetailsResponse> GetStateDetailsAsync(long pos, string oldSessionId,
            CancellationToken token)
        {
            // All twelve out values start at defaults so they can be read after the await. pos and
            // oldSessionId are the only inputs, and the returned state plus every out value ends
            // up in the response.
            var newPos = 0L;
            string logData = null;
            var progress = 0;
            var paramsTicks = 0L;
            var imageTicks = 0L;
            var imageStartedTicks = 0L;
            var imageUpdateTicks = 0L;
            string id = null;
            string sessionId = null;
            BatteryInfo batteryInfo = default;
            var scanDelay = 0;
            var isUmount = false;

            var result = await Task.Run(() => Execute(() => _client.GetStateDetails(pos, out newPos, out logData,
                    out progress, out paramsTicks, out imageTicks, out imageStartedTicks, out imageUpdateTicks, out id,
                    oldSessionId, out sessionId,
                    out batteryInfo, out scanDelay, out isUmount)),
                token);

            // Only BatteryInfo passes through AutoMapper; every other out value is copied as is.
            return new StateDetailsResponse
            {
                State = result,
                NewPos = newPos,
                LogData = logData,
                Progress = progress,
                ParamsTicks = paramsTicks,
                ImageTicks = imageTicks,
                ImageStartedTicks = imageStartedTicks,
                ImageUpdateTicks = imageUpdateTicks,
                Id = id,
                SessionId = sessionId,
                BatteryInfo = _mapper.Map<BatteryInfoData>(batteryInfo),
                ScanDelay = scanDelay,
                IsUmount = isUmount
            };
        }

        public async Task<long> SetParamsAsync(SurphaserParamsRequest request, string id, CancellationToken token)
        {
            // The timestamp the service reports for the saved parameters is the only result. The
            // id string is passed through unchanged.
            var savedTimestamp = 0L;
            await Task.Run(() =>
                    Execute(() => _client.SetParams(_mapper.Map<SurphaserParams>(request), id, out savedTimestamp)),
                token);

            return savedTimestamp;
        }

        public async Task SetScanFileNameAsync(string fileName, CancellationToken token)
        {
            await Task.Run(() => Execute(() => _client.SetScanFileName(fileName)),
                token);
        }

        public async Task SetTiltModeAsync(Definitions.Types.TiltSearchMode mode, CancellationToken token)
        {
            // The enum is sent as its integer value, so renumbering TiltSearchMode members changes
            // what the device receives.
            await Task.Run(() => Execute(() => _client.SetTiltMode((int) mode)),
                token);
        }
    }
}
