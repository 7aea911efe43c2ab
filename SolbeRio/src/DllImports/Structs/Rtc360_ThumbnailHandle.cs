/*
 * Wraps a thumbnail handle as one 64-bit unsigned value passed across interop.
 */
namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_ThumbnailHandle
    {
        public ulong handle;
    }
}
