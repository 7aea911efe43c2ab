/*
 * Wraps a measurement workflow handle as one 64-bit unsigned value for interop.
 */
namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_MeasurementWorkflowHandle
    {
        public ulong handle;
    }
}
