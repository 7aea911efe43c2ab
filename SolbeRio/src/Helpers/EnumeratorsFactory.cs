/*
 * Turns a native enumerator handle into a typed GenericEnumerator by matching the handle's runtime
 * type against the two known kinds, device and uuid, and binding that kind's native Current,
 * MoveNext and Release functions. GetEnumeratorForHandle picks the functions and Create builds the
 * enumerator with a logger from AlrinorRtc.Instance's LoggerFactory.
 */
using System;
using SolbeRio.DllImports;
using SolbeRio.DllImports.Structs;
using Microsoft.Extensions.Logging;

namespace SolbeRio.Helpers
{
    /// <summary>
    /// Wraps a native enumerator handle in a GenericEnumerator bound to that handle type's native
    /// MoveNext, Current and Release.
    /// </summary>
    internal static class EnumeratorsFactory
    {
        internal static GenericEnumerator<TItem, THandle> GetEnumeratorForHandle<TItem, THandle>(THandle handle)
            where TItem : struct
            where THandle : IEnumeratorHandle
        {
            // Each arm yields a different closed generic type, so the result is held as object
            // until the cast below.
            object enumerator = handle switch
            {
                Rtc360_DeviceEnumeratorHandle deviceHandle => Create<Rtc360_Device, Rtc360_DeviceEnumeratorHandle>(
                    deviceHandle,
                    DeviceEnumerator.Rtc360_DeviceEnumerator_Current,
                    DeviceEnumerator.Rtc360_DeviceEnumerator_MoveNext,
                    DeviceEnumerator.Rtc360_DeviceEnumerator_Release),
                Rtc360_UuidEnumeratorHandle uuidHandle => Create<Rtc360_Uuid, Rtc360_UuidEnumeratorHandle>(
                    uuidHandle,
                    UuidEnumerator.Rtc360_UuidEnumerator_Current,
                    UuidEnumerator.Rtc360_UuidEnumerator_MoveNext,
                    UuidEnumerator.Rtc360_UuidEnumerator_Release),
                _ => null
            };

            // The cast fails when no arm matched or when TItem and THandle differ from the arm's
            // types, e.g. asking for Rtc360_Uuid items from a device handle. THandle must be the
            // concrete handle type, since a GenericEnumerator of Rtc360_DeviceEnumeratorHandle is
            // not one of IEnumeratorHandle. Each failing case ends in NotSupportedException.
            return enumerator as GenericEnumerator<TItem, THandle>
                   ?? throw new NotSupportedException($"No enumerator of {typeof(TItem).Name} for {typeof(THandle).Name}");
        }

        private static GenericEnumerator<TItem, THandle> Create<TItem, THandle>(
            THandle handle,
            Func<THandle, TItem> onGetCurrent,
            Func<THandle, bool> onMoveNext,
            Action<THandle> onRelease)
            where TItem : struct
            where THandle : IEnumeratorHandle
        {
            return new GenericEnumerator<TItem, THandle>(
                AlrinorRtc.Instance.LoggerFactory.CreateLogger<GenericEnumerator<TItem, THandle>>(),
                handle, onGetCurrent, onMoveNext, onRelease);
        }
    }
}
