/*
 * Holds an affine matrix marshaled inline as exactly 16 doubles.
 */
using System.Runtime.InteropServices;

namespace SolbeRio.DllImports.Structs
{
    internal struct Rtc360_AffineMatrix
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public double[] elements;
    }
}
