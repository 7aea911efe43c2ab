namespace SolbeRio.DllImports.Enums
{
    /// <summary>
    /// Last-error codes of the native library; None is zero.
    /// </summary>
    internal enum Rtc360_Error
    {
        Rtc360_Error_None,
        Rtc360_Error_Timeout,
        Rtc360_Error_InvalidArgument,
        Rtc360_Error_ResourceMissing
    }
}
