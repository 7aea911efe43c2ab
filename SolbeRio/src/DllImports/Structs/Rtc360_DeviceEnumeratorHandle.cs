/*
 * Wraps a device enumerator handle as a 64-bit unsigned value; it also implements
 * IEnumeratorHandle.
 */
namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_DeviceEnumeratorHandle : IEnumeratorHandle
    {
        public ulong handle;
    }
}
