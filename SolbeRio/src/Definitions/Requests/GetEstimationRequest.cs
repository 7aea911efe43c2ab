using SolbeRio.Definitions.Types;

namespace SolbeRio.Definitions.Requests
{
    /// <summary>
    /// The scan settings that decide how long a scan takes.
    /// </summary>
    public class GetEstimationRequest
    {
        public ScanResolutionType Resolution { get; set; }
        public bool IsDoubleScanning { get; set; }
        public bool IsVisualTracking { get; set; }
        public bool IsCapturingImages { get; set; }
    }
}
