/*
 * Holds a linear matrix marshaled inline as exactly 9 doubles.
 */
using System.Runtime.InteropServices;

namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_LinearMatrix
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public double[] elements;
    }
}
