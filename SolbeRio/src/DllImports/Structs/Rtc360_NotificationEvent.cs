using SolbeRio.DllImports.Enums;

namespace SolbeRio.DllImports.Structs
{
    #region CallbackEvent
    /// <summary>
    /// A notification event read over Rtc360_Event: the sender, then severity, category and code.
    /// </summary>
    internal struct Rtc360_NotificationEvent
    {
        public Rtc360_SubscriptionHandle sender;
        public Rtc360_NotificationSeverity severity;
        public int category;
        public Rtc360_NotificationCode code;
    }
    #endregion
}
