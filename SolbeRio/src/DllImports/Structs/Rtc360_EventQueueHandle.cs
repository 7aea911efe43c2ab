/*
 * Wraps an event queue handle as one 64-bit unsigned value passed across interop.
 */
namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_EventQueueHandle
    {
        public ulong handle;
    }
}
