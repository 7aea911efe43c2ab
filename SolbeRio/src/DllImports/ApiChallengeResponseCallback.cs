using System;
using System.Runtime.InteropServices;

namespace SolbeRio.DllImports
{
    /// <summary>
    /// Called by Rtc360_Api_New with the device's challenge; returns a pointer to the ANSI response
    /// string, which must stay allocated until the API has read it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate IntPtr ApiChallengeResponseCallback([MarshalAs(UnmanagedType.LPStr)] string challenge);
}
