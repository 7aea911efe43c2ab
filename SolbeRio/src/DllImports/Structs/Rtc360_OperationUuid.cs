/*
 * Holds an operation identifier as 16 bytes marshaled inline in the struct.
 */
using System.Runtime.InteropServices;

namespace SolbeRio.DllImports.Structs
{
    #region auxiliary
    internal struct Rtc360_OperationUuid
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] bytes;
    }
    #endregion
}
