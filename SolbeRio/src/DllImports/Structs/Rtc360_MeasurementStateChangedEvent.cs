using SolbeRio.DllImports.Enums;

namespace SolbeRio.DllImports.Structs
{
    #region CallbackEvent
    /// <summary>
    /// A measurement-state event read over Rtc360_Event: the sender, then the new state.
    /// </summary>
    internal struct Rtc360_MeasurementStateChangedEvent
    {
        public Rtc360_SubscriptionHandle sender;
        public Rtc360_MeasurementState state;
    }
    #endregion
}
