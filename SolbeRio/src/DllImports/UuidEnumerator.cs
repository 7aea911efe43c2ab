/*
 * P/Invoke entry points of libRay2API.so for walking a native uuid enumerator: MoveNext advances,
 * Current reads the uuid at the position, Release frees the handle.
 */
using System.Runtime.InteropServices;
using SolbeRio.DllImports.Structs;

namespace SolbeRio.DllImports
{
  /// <summary>
  /// MoveNext's result is marshalled as a one-byte bool (I1), not as the default four-byte BOOL.
  /// </summary>
  internal class UuidEnumerator
  {
    /// <summary>
    /// Call MoveNext before Current, and stop when it returns false.
    /// </summary>
    [DllImport("libRay2API.so", ExactSpelling = true)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal static extern bool Rtc360_UuidEnumerator_MoveNext(
      Rtc360_UuidEnumeratorHandle instance);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_Uuid Rtc360_UuidEnumerator_Current(
      Rtc360_UuidEnumeratorHandle instance);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern void Rtc360_UuidEnumerator_Release(
      Rtc360_UuidEnumeratorHandle instance);
  }
}
