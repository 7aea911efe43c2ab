/*
 * Mutable scan preferences: a resolution type plus flags for image capture, double scanning and
 * visual tracking.
 */
using MelneLin.Definitions.Types;

namespace MelneLin.Definitions.Models
{
    public class RtcScanPreferenceSettings
    {
        public RtcResolutionType Resolution { get; set; }
        public bool IsCapturingImage { get; set; }
        public bool IsDoubleScanning { get; set; }
        public bool IsVisualTracking { get; set; }
    }
}
