/*
 * Tells whether a combined view state includes any active scan phase.
 */
using MelneLin.Definitions.Types;

namespace MelneLin.Helpers
{
    public static class RtcScanViewStateExtensions
    {
        #region Public helpers
        public static bool IsInScanProcess(this RtcScanViewStateType state)
        {
            // HasFlag makes this true when any of the three phases is set among other flags.
            return state.HasFlag(RtcScanViewStateType.PreparingToScan) ||
                    state.HasFlag(RtcScanViewStateType.Scanning) ||
                    state.HasFlag(RtcScanViewStateType.FinishingScanning);
        }
        #endregion
    }
}
