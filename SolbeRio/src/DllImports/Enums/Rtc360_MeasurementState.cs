namespace SolbeRio.DllImports.Enums
{
    /// <summary>
    /// State of the measurement workflow, passed to callers as ScanningState.
    /// </summary>
    internal enum Rtc360_MeasurementState
    {
        Rtc360_MeasurementState_NotStarted,
        Rtc360_MeasurementState_Waiting,
        Rtc360_MeasurementState_Error
    }
}
