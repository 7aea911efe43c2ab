/*
 * Builds localized display strings for scanner free memory and power source.
 */
using System;
using MelneLin.Services.Interfaces;
using MvvmCross.Localization;
using SelteDex.Definitions.Responses;

namespace MelneLin.Helpers
{
    public static class RayStringExtensions
    {
        #region Public helpers
        /// <summary>
        /// Returns null without a text provider, and the no-SD hint when no card is available.
        /// Otherwise it uses the largest unit the size reaches, with one decimal. For example,
        /// 16508665856 bytes / 1073741824 = 15.37, shown as 15.4 plus the Gb unit text. Below 1024
        /// the raw byte count is shown. The lowercased free-space hint is appended after a space.
        /// </summary>
        public static string GetFreeMemoryString(this IRayScannerStorage storage, IMvxTextProvider textProvider)
        {
            if (textProvider == null)
                return null;

            if (!storage.IsSdAvailable)
                return textProvider.GetText("RayInfo.MemoryNoSd.Hint");

            var freeSpace = storage.SdFreeSpace;
            string size;

            if (freeSpace >= MB_UNIT)
            {
                if (freeSpace >= GB_UNIT)
                    size = $"{freeSpace/(float)GB_UNIT:F1} {textProvider.GetText("Common.Units.Gb")}";
                else
                    size = $"{freeSpace/(float)MB_UNIT:F1} {textProvider.GetText("Common.Units.Mb")}";
            }
            else if (freeSpace >= KB_UNIT)
            {
                size = $"{freeSpace/(float)KB_UNIT:F1} {textProvider.GetText("Common.Units.Kb")}";
            }
            else
            {
                size = $"{freeSpace} {textProvider.GetText("Common.Units.B")}";
            }

            return size + " " + textProvider.GetText("RayInfo.MemoryFreeSpace.Hint").ToLower();
        }

        /// <summary>
        /// Falls back to the power adapter text when battery data is missing, unavailable or not in
        /// use. Otherwise Gauge is multiplied by 100, so 0.5 shows as 50%.
        /// </summary>
        public static string GetPowerString(this BatteryInfoData batterInfo, IMvxTextProvider textProvider)
        {
            if (batterInfo == null || !batterInfo.IsAvailable || !batterInfo.IsInUse)
                return textProvider?.GetText("Common.PowerAdapter");

            return $"{batterInfo.Gauge*100}%";
        }
        #endregion

        #region Private helpers
        private const long KB_UNIT = 1024;
        private const long MB_UNIT = 1024 * 1024;
        /// <summary>
        /// This is computed in int arithmetic, and 1073741824 still fits below int.MaxValue.
        /// </summary>
        private const long GB_UNIT = 1024 * 1024 * 1024;
        #endregion
    }
}
