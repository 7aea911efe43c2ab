/*
 * Runs network device discovery through the native library and returns the devices found as a
 * managed enumerator. Both methods call a native discover function with the timeout and with ipV6
 * set to false, run CheckError, and then give the native enumerator handle to EnumeratorsFactory
 * to get a GenericEnumerator over Rtc360_Device.
 */
using System.Runtime.InteropServices;
using SolbeRio.DllImports.Structs;
using SolbeRio.Helpers;
using Microsoft.Extensions.Logging;

namespace SolbeRio.DllImports
{
  internal class Discovery : LibraryInvoker
  {
    internal Discovery() : base(AlrinorRtc.Instance.LoggerFactory.CreateLogger<Discovery>())
    {
    }

    /// <summary>
    /// The timeout defaults to 1000 and is passed straight through to the native timeoutInMs
    /// parameter.
    /// </summary>
    internal GenericEnumerator<Rtc360_Device, Rtc360_DeviceEnumeratorHandle> SimpleDiscovery(
      int timeoutMs = 1000)
    {
      var handle = Rtc360_Discovery_Discover(timeoutMs, false);
      CheckError(nameof(SimpleDiscovery));
      return EnumeratorsFactory.GetEnumeratorForHandle<Rtc360_Device, Rtc360_DeviceEnumeratorHandle>(handle);
    }

    /// <summary>
    /// The address goes to the native side as a null-terminated ANSI string (LPStr), marshalled in
    /// one direction only (In).
    /// </summary>
    internal GenericEnumerator<Rtc360_Device, Rtc360_DeviceEnumeratorHandle> DiscoverOnInterface(
      string address, int timeoutMs = 1000)
    {
      var handle = Rtc360_Discovery_DiscoverOnInterface(timeoutMs, address, false);
      CheckError(nameof(DiscoverOnInterface));
      return EnumeratorsFactory.GetEnumeratorForHandle<Rtc360_Device, Rtc360_DeviceEnumeratorHandle>(handle);
    }

    /// <summary>
    /// The ipV6 flag is marshalled as a one-byte bool to match the native signature.
    /// </summary>
    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_DeviceEnumeratorHandle Rtc360_Discovery_Discover(
      int timeoutInMs, [MarshalAs(UnmanagedType.I1)] bool ipV6);

    [DllImport("libRay2API.so", ExactSpelling = true)]
    internal static extern Rtc360_DeviceEnumeratorHandle Rtc360_Discovery_DiscoverOnInterface(
      int timeoutInMs, [MarshalAs(UnmanagedType.LPStr), In]
      string networkBroadcastAddress, [MarshalAs(UnmanagedType.I1)] bool ipV6);
  }
}
