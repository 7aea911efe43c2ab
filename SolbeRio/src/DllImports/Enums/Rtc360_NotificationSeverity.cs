/*
 * Lists the four notification severity levels, numbered 0 to 3 in declaration order.
 */
namespace SolbeRio.DllImports.Enums
{
    internal enum Rtc360_NotificationSeverity
    {
        Rtc360_NotificationSeverity_Info,
        Rtc360_NotificationSeverity_Warning,
        Rtc360_NotificationSeverity_Error,
        Rtc360_NotificationSeverity_FatalError
    }
}
