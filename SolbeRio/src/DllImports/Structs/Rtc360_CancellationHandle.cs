/*
 * Wraps a cancellation handle as one 64-bit unsigned value passed across interop.
 */
namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_CancellationHandle
    {
        public ulong handle;
    }
}
