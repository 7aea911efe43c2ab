using SolbeRio.DllImports.Enums;

namespace SolbeRio.Definitions.Types
{
    /// <summary>
    /// Measurement state of the scanner; the values are the native measurement state's, so other
    /// native states pass through by value.
    /// </summary>
    public enum ScanningState
    {
        NotStarted = (int)Rtc360_MeasurementState.Rtc360_MeasurementState_NotStarted,
        Waiting = (int)Rtc360_MeasurementState.Rtc360_MeasurementState_Waiting,
        Error = (int)Rtc360_MeasurementState.Rtc360_MeasurementState_Error
    }
}
