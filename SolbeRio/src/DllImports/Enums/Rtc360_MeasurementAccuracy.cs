namespace SolbeRio.DllImports.Enums
{
    /// <summary>
    /// Accuracy of a measured value; Undefined is pinned at zero.
    /// </summary>
    internal enum Rtc360_MeasurementAccuracy
    {
        Undefined = 0,
        Accurate
    }
}
