/*
 * Carries a generic event: the sending subscription followed by a 32-byte payload copied inline
 * into the struct.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace SolbeRio.DllImports.Structs
{
    #region CallbackEvent
    internal struct Rtc360_Event
    {
        public Rtc360_SubscriptionHandle sender;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] payload;
    }
    #endregion
}
