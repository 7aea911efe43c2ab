/*
 * Reports progress as current and final counts from the sending subscription.
 */
namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_ProgressEvent
    {
        public Rtc360_SubscriptionHandle sender;
        public ulong current;
        public ulong final;
    }
}
