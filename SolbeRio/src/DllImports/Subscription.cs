/*
 * Holds the native entry point that the session and workflow wrappers call from their subscription
 * release helpers.
 */
using System.Runtime.InteropServices;
using SolbeRio.DllImports.Structs;

namespace SolbeRio.DllImports
{
    internal class Subscription
    {
        [DllImport("libRay2API.so", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void Rtc360_Subscription_Release(Rtc360_SubscriptionHandle instance);
    }
}
