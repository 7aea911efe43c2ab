/*
 * Wraps a native pen-drive event: the event is read as the pen-drive struct, and its attached,
 * vendor, free-byte and used-byte fields are copied into a new MemoryResponse.
 */
using System;
using SolbeRio.Definitions.Responses;
using SolbeRio.DllImports.Structs;

namespace SolbeRio.Definitions.Events
{
    /// <summary>
    /// The pen drive was attached, removed or changed.
    /// </summary>
    public class PenDriveUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// The public constructor leaves MemoryResponse null until a caller sets it.
        /// </summary>
        public PenDriveUpdatedEventArgs()
        {
        }

        internal PenDriveUpdatedEventArgs(Rtc360_Event evt)
        {
            var status = evt.As<Rtc360_PenDriveStatusEvent>().status;
            MemoryResponse = new MemoryResponse
            {
                IsAttached = status.attached,
                IsAlrinorVendorIdentified = status.alrinorVendorIdentified,
                FreeBytes = status.freeBytes,
                UsedBytes = status.usedBytes
            };
        }

        public MemoryResponse MemoryResponse { get; set; }
    }
}
