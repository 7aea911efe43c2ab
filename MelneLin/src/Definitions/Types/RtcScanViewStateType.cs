/*
 * Scan view states as bits from 1 to 16, with None as zero meaning no active state.
 */
using System;

namespace MelneLin.Definitions.Types
{
    [Flags]
    public enum RtcScanViewStateType
    {
        None = 0,
        LoadingCloudPoints = 1 << 0,
        PreparingToScan = 1 << 1,
        Scanning = 1 << 2,
        FinishingScanning = 1 << 3,
        Reconnecting = 1 << 4
    }
}
