using System.Runtime.InteropServices;

namespace SolbeRio.DllImports.Structs
{
    /// <summary>
    /// Reads a popped Rtc360_Event as the event struct of its subscription, which shares the
    /// sender field and lays its own fields over the payload.
    /// </summary>
    internal static class Rtc360_EventExtensions
    {
        internal static T As<T>(this Rtc360_Event evt) where T : struct
        {
            var ptr = Marshal.AllocHGlobal(Marshal.SizeOf<Rtc360_Event>());
            try
            {
                Marshal.StructureToPtr(evt, ptr, false);
                return Marshal.PtrToStructure<T>(ptr);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }
    }
}
