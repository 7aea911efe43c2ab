/*
 * Describes a discovered device for interop, with fixed-size name, address, type and serial fields
 * plus version and port.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_Device
    {
        /// <summary>
        /// Each string marshals as an inline character buffer of the SizeConst length, using the
        /// default ANSI char set because no CharSet is declared.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string name;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string address;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string type;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string serial;

        public Rtc360_Version version;
        public ushort port;
    }
}
