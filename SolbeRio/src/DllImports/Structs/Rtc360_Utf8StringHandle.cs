/*
 * Wraps a UTF-8 string handle as one 64-bit unsigned value for interop.
 */
namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_Utf8StringHandle
    {
        public ulong handle;
    }
}
