/*
 * Reads battery and pen drive status from the scanner session and copies the native structs into
 * response objects.
 */
using SolbeRio.DllImports;
using SolbeRio.DllImports.Structs;
using SolbeRio.Definitions.Responses;
using SolbeRio.Interfaces;

namespace SolbeRio
{
    /// <summary>
    /// ISystemService implementation
    /// </summary>
    public class SystemService : ISystemService
    {
        /// <inheritdoc />
        public BatteryResponse GetBatteryStatus()
        {
            // Each call builds a new SystemWorkflow on the shared session. The null-forgiving
            // operator requires a session to exist already.
            var systemWorkflow = new SystemWorkflow(AlrinorRtc.Instance.Session!);
            Rtc360_BatteryStatus batteryStatus = systemWorkflow.GetBatteryStatus();
            // Battery fields are copied as they are: presence, authentication, and the low and
            // high side percentages.
            return new BatteryResponse
            {
                IsPresented = batteryStatus.present,
                IsAuthenticated = batteryStatus.authenticated,
                LowSidePercent = batteryStatus.lowSidePercent,
                HighSidePercent = batteryStatus.highSidePercent
            };

        }

        /// <summary>
        /// Reads the attached pen drive's state.
        /// </summary>
        public MemoryResponse GetMemoryStatus()
        {
            var systemWorkflow = new SystemWorkflow(AlrinorRtc.Instance.Session!);
            // Fields map one to one: the attached flag, the vendor check, and the free and used
            // byte counts are copied unchanged.
            Rtc360_PenDriveStatus penDriveStatus = systemWorkflow.GetPenDriveStatus();
            return new MemoryResponse
            {
                IsAttached = penDriveStatus.attached,
                IsAlrinorVendorIdentified = penDriveStatus.alrinorVendorIdentified,
                FreeBytes = penDriveStatus.freeBytes,
                UsedBytes = penDriveStatus.usedBytes
            };
        }
    }
}
