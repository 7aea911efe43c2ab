/*
 * Wraps a system workflow handle as one 64-bit unsigned value for interop.
 */
namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_SystemWorkflowHandle
    {
        public ulong handle;
    }
}
