using SolbeRio.DllImports.Enums;

namespace SolbeRio.Definitions.Types
{
    /// <summary>
    /// Scan resolution; the values are the native resolution's, so a cast passes it to the scanner.
    /// </summary>
    public enum ScanResolutionType
    {
        Low = (int)Rtc360_ScanResolution.Rtc360_ScanResolution_Low,
        Medium = (int)Rtc360_ScanResolution.Rtc360_ScanResolution_Medium,
        High = (int)Rtc360_ScanResolution.Rtc360_ScanResolution_High
    }
}
