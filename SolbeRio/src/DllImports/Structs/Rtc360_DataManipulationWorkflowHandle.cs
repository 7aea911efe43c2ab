/*
 * Wraps a data manipulation workflow handle as one 64-bit unsigned value for interop calls.
 */
namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_DataManipulationWorkflowHandle
    {
        public ulong handle;
    }
}
