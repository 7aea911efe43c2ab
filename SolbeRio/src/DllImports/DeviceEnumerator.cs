/*
 * Declares the static native calls that advance a device enumerator handle, read its current
 * Rtc360_Device, and release it.
 */
using System.Runtime.InteropServices;
using SolbeRio.DllImports.Structs;

namespace SolbeRio.DllImports
{
  internal class DeviceEnumerator
  {
    /// <summary>
    /// The native return value is marshalled as a one-byte bool (I1) rather than the default
    /// four-byte BOOL.
    /// </summary>
    [DllImport("libRay2API.so", ExactSpelling = true)]
    [return: MarshalAs(UnmanagedType.I1)]
    internal static extern bool Rtc360_DeviceEnumerator_MoveNext(
      Rtc360_DeviceEnumeratorHandle instance);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_Device Rtc360_DeviceEnumerator_Current(
      Rtc360_DeviceEnumeratorHandle instance);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern void Rtc360_DeviceEnumerator_Release(
      Rtc360_DeviceEnumeratorHandle instance);
  }
}
