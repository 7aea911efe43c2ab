/*
 * Reports pen drive state as two one-byte bools, via I1, followed by the used and free byte
 * counts.
 */
using System.Runtime.InteropServices;

namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_PenDriveStatus
    {
        [MarshalAs(UnmanagedType.I1)]
        public bool attached;

        [MarshalAs(UnmanagedType.I1)]
        public bool alrinorVendorIdentified;

        public ulong usedBytes;
        public ulong freeBytes;
    }
}
