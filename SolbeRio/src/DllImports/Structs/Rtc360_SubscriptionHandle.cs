/*
 * Wraps a subscription handle; the event structs use it to name their sender.
 */
namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_SubscriptionHandle
    {
        public ulong handle;
    }
}
