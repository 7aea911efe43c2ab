/*
 * Lists scan resolutions; High is 0, Medium 1 and Low 2.
 */
namespace SolbeRio.DllImports.Enums
{
    internal enum Rtc360_ScanResolution
    {
        Rtc360_ScanResolution_High,
        Rtc360_ScanResolution_Medium,
        Rtc360_ScanResolution_Low
    }
}
