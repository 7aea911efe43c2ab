/*
 * Combinable bit-flag states, with values 1, 2 and 4 on separate bits.
 */
using System;

namespace MelneLin.Android.Definitions.Types
{
    [Flags]
    public enum RtcNewScanViewStateType
    {
        CalculatingEstimate = 1 << 0,
        IsScanning = 1 << 1,
        StartScanning = 1 << 2,
    }
}
