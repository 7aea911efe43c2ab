/*
 * Stands in for the scanner calculator and returns fixed results at once, ignoring every request,
 * configuration and token.
 */
using System.Threading;
using System.Threading.Tasks;
using SelteDex.Definitions.Requests;
using SelteDex.Definitions.Responses;
using SelteDex.Interfaces;

namespace MelneLin.Services.Mocks
{
    public class MockScannerCalculatorService : IScannerCalculatorService
    {
        #region IScannerCalculatorServiceClient implementation
        public Task<ScanEstimationsResponse> GetScanEstimationsAsync(ScanModeParamsRequest request, CancellationToken token)
        {
            // The estimate is always a Time of 10, whatever scan parameters are passed.
            return Task.FromResult(new ScanEstimationsResponse { Time = 10 });
        }

        public Task<ScanModeParamsResponse> SetConfigurationAsync(ScanModeParamsRequest request, string config, CancellationToken token)
        {
            return Task.FromResult(new ScanModeParamsResponse());
        }
        #endregion
    }
}
