using SolbeRio.DllImports.Enums;

namespace SolbeRio.Definitions.Types
{
    /// <summary>
    /// Severity of a scanner notification, with the native severity's values.
    /// </summary>
    public enum NotificationSeverity
    {
        Info = (int)Rtc360_NotificationSeverity.Rtc360_NotificationSeverity_Info,
        Warning = (int)Rtc360_NotificationSeverity.Rtc360_NotificationSeverity_Warning,
        Error = (int)Rtc360_NotificationSeverity.Rtc360_NotificationSeverity_Error,
        FatalError = (int)Rtc360_NotificationSeverity.Rtc360_NotificationSeverity_FatalError
    }
}
