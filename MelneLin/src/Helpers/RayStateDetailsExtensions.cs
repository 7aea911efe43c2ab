/*
 * Groups scanner state flags from a state response into busy, error and image-taking checks.
 */
using SelteDex.Definitions.Responses;
using SelteDex.Definitions.Types;

namespace MelneLin.Helpers
{
    public static class RayStateDetailsExtensions
    {
        #region Public helpers
        /// <summary>
        /// HasFlag is true when the flag is set alongside others. For a null response, ?. yields
        /// null and == true yields false, so all three checks return false.
        /// </summary>
        public static bool IsBusy(this StateDetailsResponse response)
        {
            return response?.State.HasFlag(SPCState.SPC_ST_SCAN_STARTED) == true ||
                   response?.State.HasFlag(SPCState.SPC_ST_SCAN_PREVIEW_STARTED) == true ||
                   response?.State.HasFlag(SPCState.SPC_ST_SCAN_POWERING_OFF) == true;
        }

        /// <summary>
        /// This is true if any of the five scan or preview error flags is set.
        /// </summary>
        public static bool IsError(this StateDetailsResponse response)
        {
            return response?.State.HasFlag(SPCState.SPC_ST_SCAN_ERROR) == true ||
                   response?.State.HasFlag(SPCState.SPC_ST_SCAN_PREVIEW_ERROR) == true ||
                   response?.State.HasFlag(SPCState.SPC_ST_SCAN_PREVIEW_GPS_ERROR) == true ||
                   response?.State.HasFlag(SPCState.SPC_ST_SCAN_PREVIEW_IMU_ERROR) == true ||
                   response?.State.HasFlag(SPCState.SPC_ST_SCAN_PREVIEW_OUT_OF_USER_RANGE) == true;
        }

        /// <summary>
        /// This covers image taking during both a preview and a full scan.
        /// </summary>
        public static bool IsTakingImages(this StateDetailsResponse response)
        {
            return response?.State.HasFlag(SPCState.SPC_ST_SCAN_PREVIEW_TAKING_IMAGES) == true ||
                   response?.State.HasFlag(SPCState.SPC_ST_TAKING_IMAGES) == true;
        }
        #endregion
    }
}
