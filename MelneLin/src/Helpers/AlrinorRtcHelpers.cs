/*
 * Provides scan helpers: a divider for thinning point clouds once a scan passes 100 MB, and a
 * check for whether a scanning state counts as active.
 */
using System;
using SolbeRio.Definitions.Types;

namespace MelneLin.Helpers
{
    public static class AlrinorRtcHelpers
    {
        private const long MAXIMUM_SCAN_SIZE = 100 * 1024 * 1024;    // 100MB

        #region Public helpers

        public static int GetPointCloudsSimplifyDivider(long size)
        {
            if (size <= MAXIMUM_SCAN_SIZE)
            {
                return 1;
            }

            // Sizes above the limit are divided by 104857600, the same value as MAXIMUM_SCAN_SIZE,
            // and rounded up, so 250 MB gives ceil(2.5) = 3.
            return (int)Math.Ceiling((double)size / 104857600);
        }

        public static bool IsScanning(this ScanningState state)
        {
            // Any state other than Waiting or Error counts as scanning.
            return state != ScanningState.Waiting && state != ScanningState.Error;
        }
        #endregion
    }
}
