/*
 * Wraps a UUID enumerator handle as a 64-bit unsigned value; it also implements IEnumeratorHandle.
 */
namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_UuidEnumeratorHandle : IEnumeratorHandle
    {
        public ulong handle;
    }
}
