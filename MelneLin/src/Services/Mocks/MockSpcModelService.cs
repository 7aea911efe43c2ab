/*
 * Simulates the scanner's state word without hardware. ScanAsync and StopAsync set and clear
 * SPCState flags in _state, partly on timers that keep running after the call returns.
 * GetStateDetailsAsync returns the current flags with a fixed battery reading. Polling it after a
 * scan starts therefore sees the flags change over time, which helpers such as IsBusy, IsError and
 * IsTakingImages read. The other members return fixed or empty results at once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using SelteDex.Definitions.Requests;
using SelteDex.Definitions.Responses;
using SelteDex.Definitions.Types;
using SelteDex.Interfaces;

namespace MelneLin.Services.Mocks
{
    public class MockSpcModelService : ISpcModelService
    {
        public MockSpcModelService()
        {
            // The simulation starts with only the ready flag set.
            _state = SPCState.SPC_ST_RES_READY;
        }

        #region ISpcModelServiceClient implementation
        public Task<int> GetScannerId(CancellationToken token)
        {
            return Task.FromResult(123456);
        }

        /// <summary>
        /// Clears the scan and image flags at once and shows powering off for three seconds. The
        /// returned task completes immediately, before that flag clears, so IsBusy stays true
        /// during those seconds.
        /// </summary>
        public Task StopAsync(CancellationToken token)
        {
            _state &= ~SPCState.SPC_ST_SCAN_STARTED;
            _state &= ~SPCState.SPC_ST_SCAN_PREVIEW_STARTED;
            _state &= ~SPCState.SPC_ST_TAKING_IMAGES;
            _state |= SPCState.SPC_ST_SCAN_POWERING_OFF;

            Task.Delay(3000).ContinueWith(_ =>
            {
                _state &= ~SPCState.SPC_ST_SCAN_POWERING_OFF;
            });

            return Task.CompletedTask;
        }

        public Task<double[]> ConvertPixelsToRegionsAsync(IEnumerable<Rectangle> rectangles, string pixelsConverter, CancellationToken token)
        {
            return Task.FromResult(Array.Empty<double>());
        }

        public Task CreateCalculatorAsync(CancellationToken token)
        {
            return Task.CompletedTask;
        }

        public Task NewScanAsync(CancellationToken token)
        {
            return Task.CompletedTask;
        }

        public async Task<bool> ScanAsync(ScanModeParamsRequest request, CancellationToken token)
        {
            // For a full scan, the started and taking-images flags are set after 4 s and true is
            // returned. Taking images clears at about 9 s. At about 24 s the started flags clear
            // and the capture-finished flag is set. Any IsPreview value other than true counts as
            // a full scan. A preview sets only the preview-started flag, so IsTakingImages stays
            // false for it. The token does not stop this timeline.
            await Task.Delay(4000);
            if (request.IsPreview == true)
            {
                _state |= SPCState.SPC_ST_SCAN_PREVIEW_STARTED;
            }
            else
            {
                _state |= SPCState.SPC_ST_SCAN_STARTED;
                _state |= SPCState.SPC_ST_TAKING_IMAGES;
            }

            // Clearing both finished flags drops the outcome of any earlier scan, so the finished
            // flag seen next belongs to this run.
            _state &= ~SPCState.SPC_ST_SCAN_CAPTURE_FINISHED;
            _state &= ~SPCState.SPC_ST_SCAN_PREVIEW_CAPTURE_FINISHED;

            // This continuation is not awaited, so it runs on after the method returns. A
            // StopAsync in the meantime does not prevent it from later setting a finished flag.
            Task.Delay(5000).ContinueWith(async _ =>
            {
                _state &= ~SPCState.SPC_ST_TAKING_IMAGES;
                await Task.Delay(15000);
                _state &= ~SPCState.SPC_ST_SCAN_STARTED;
                _state &= ~SPCState.SPC_ST_SCAN_PREVIEW_STARTED;

                if (request.IsPreview == true)
                {
                    _state |= SPCState.SPC_ST_SCAN_PREVIEW_CAPTURE_FINISHED;
                }
                else
                {
                    _state |= SPCState.SPC_ST_SCAN_CAPTURE_FINISHED;
                }
            });

            return true;
        }

        public Task<ImageCurrentNLinesResponse> GetImageCurrentNLinesAsync(CancellationToken token)
        {
            return Task.FromResult(new ImageCurrentNLinesResponse());
        }

        public Task<ImageSizeResponse> GetImageSizeAsync(CancellationToken token)
        {
            return Task.FromResult(new ImageSizeResponse { IsImageReady = true });
        }

        public Task<NCompressedRawScanLinesResponse> GetNCompressedRawScanLinesAsync(int x1, int x2, CancellationToken token)
        {
            return Task.FromResult(new NCompressedRawScanLinesResponse { Buffer = Array.Empty<byte[]>(), XPix = Array.Empty<double>() });
        }

        public Task<SurphaserParamsResponse> GetParamsAsync(CancellationToken token)
        {
            return Task.FromResult(new SurphaserParamsResponse());
        }

        public Task<StateDetailsResponse> GetStateDetailsAsync(long pos, string oldSessionId, CancellationToken token)
        {
            // The position and session arguments are ignored. Each call reports the flags as they
            // are at that moment.
            return Task.FromResult(CreateStateDetailsResponse());
        }

        public Task<long> SetParamsAsync(SurphaserParamsRequest request, string id, CancellationToken token)
        {
            return Task.FromResult(1L);
        }

        public Task SetScanFileNameAsync(string fileName, CancellationToken token)
        {
            return Task.CompletedTask;
        }

        public Task SetTiltModeAsync(TiltSearchMode mode, CancellationToken token)
        {
            return Task.CompletedTask;
        }
        #endregion

        #region Private helpers
        private StateDetailsResponse CreateStateDetailsResponse()
        {
            // The battery is fixed as available and in use with a gauge of 0.67, so GetPowerString
            // shows a percentage rather than the power adapter text.
            return new StateDetailsResponse
            {
                BatteryInfo = new BatteryInfoData
                {
                    IsAvailable = true,
                    IsInUse = true,
                    Gauge = 0.67
                },

                State = _state
            };
        }

        private SPCState _state;
        #endregion
    }
}
