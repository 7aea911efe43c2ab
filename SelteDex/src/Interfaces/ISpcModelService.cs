/*
 * Sets out the scan service calls, each taking a cancellation token. They cover reading the
 * scanner id and state, setting parameters, tilt mode and file name, running or stopping a scan,
 * and reading the image as it is built.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using SelteDex.Definitions.Requests;
using SelteDex.Definitions.Responses;
using SelteDex.Definitions.Types;

namespace SelteDex.Interfaces
{
    /// <summary>
    /// Scan service of the scanner: state, parameters, scanning and the image being scanned.
    /// </summary>
    public interface ISpcModelService
    {
        /// <summary>
        /// Returns a Task like the other calls, though its name lacks the Async suffix.
        /// </summary>
        Task<int> GetScannerId(CancellationToken token);
        Task StopAsync(CancellationToken token);
        Task<double[]> ConvertPixelsToRegionsAsync(IEnumerable<Rectangle> rectangles, string pixelsConverter, CancellationToken token);
        Task CreateCalculatorAsync(CancellationToken token);
        Task NewScanAsync(CancellationToken token);
        Task<bool> ScanAsync(ScanModeParamsRequest request, CancellationToken token);
        /// <summary>
        /// These three calls read the image being built: its size, the number of lines so far, and
        /// compressed raw lines selected by x1 and x2.
        /// </summary>
        Task<ImageCurrentNLinesResponse> GetImageCurrentNLinesAsync(CancellationToken token);
        Task<ImageSizeResponse> GetImageSizeAsync(CancellationToken token);
        Task<NCompressedRawScanLinesResponse> GetNCompressedRawScanLinesAsync(int x1, int x2, CancellationToken token);
        Task<SurphaserParamsResponse> GetParamsAsync(CancellationToken token);
        Task<StateDetailsResponse> GetStateDetailsAsync(long pos, string oldSessionId, CancellationToken token);
        Task<long> SetParamsAsync(SurphaserParamsRequest request, string id, CancellationToken token);
        Task SetScanFileNameAsync(string fileName, CancellationToken token);
        Task SetTiltModeAsync(TiltSearchMode mode, CancellationToken token);
    }
}
