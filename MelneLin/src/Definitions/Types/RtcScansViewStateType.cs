/*
 * Scan-list states as five bits from 1 to 16, and with no zero member, a zero value is unnamed.
 */
using System;

namespace MelneLin.Definitions.Types
{
    [Flags]
    public enum RtcScansViewStateType
    {
        CalculatingEstimate = 1 << 0,
        LoadingScans = 1 << 1,
        RefreshingScans = 1 << 2,
        IsScanning = 1 << 3,
        StartScanning = 1 << 4,
    }
}
