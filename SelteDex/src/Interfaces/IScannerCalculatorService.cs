/*
 * Sets out two calls the scanner computes from a scan mode request: the estimates for a scan, and
 * the mode as it stands once a named configuration is applied.
 */
using System.Threading;
using System.Threading.Tasks;
using SelteDex.Definitions.Requests;
using SelteDex.Definitions.Responses;

namespace SelteDex.Interfaces
{
    /// <summary>
    /// Scan estimations and configurations computed by the scanner.
    /// </summary>
    public interface IScannerCalculatorService
    {
        Task<ScanEstimationsResponse> GetScanEstimationsAsync(ScanModeParamsRequest request, CancellationToken token);
        Task<ScanModeParamsResponse> SetConfigurationAsync(ScanModeParamsRequest request, string config, CancellationToken token);
    }
}
