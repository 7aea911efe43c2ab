/*
 * Reports battery percentages for the low and high side, tagged with the subscription that sent
 * them.
 */
namespace SolbeRio.DllImports.Structs
{
    #region CallbackEvent

    internal struct Rtc360_BatteryPercentEvent
    {
        public Rtc360_SubscriptionHandle sender;
        public double lowSidePercent;
        public double highSidePercent;
    }
    #endregion
}
