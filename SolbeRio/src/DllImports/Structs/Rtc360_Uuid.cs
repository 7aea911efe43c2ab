/*
 * Holds a UUID as 16 bytes marshaled inline in the struct.
 */
using System.Runtime.InteropServices;

namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_Uuid
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] bytes;
    }
}
