/*
 * Bundles the settings passed to a measurement: job id, resolution, three feature switches and a
 * setup name given as a string handle.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using SolbeRio.DllImports.Enums;

namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_MeasurementParameters
    {
        public Rtc360_Uuid activeJob;

        public Rtc360_ScanResolution resolution;

        /// <summary>
        /// With I1 each bool takes one byte; the default four-byte bool marshaling would move
        /// setupName to a different offset.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool enableImaging;

        [MarshalAs(UnmanagedType.I1)]
        public bool enableDoubleScan;

        [MarshalAs(UnmanagedType.I1)]
        public bool enableVis;

        public Rtc360_Utf8StringHandle setupName;
    }
}
