using System.Linq;
using Android.Content;
using Android.Content.Res;

namespace MelneLin.Android.Helpers
{
    public static class ContextExtensions
    {
        /// <summary>
        /// Smallest screen widths below this many dp are phones; tablets start here.
        /// </summary>
        private const int COMPACT_SMALLEST_WIDTH_LIMIT_DP = 600;

        /// <summary>
        /// True on phones: the smallest screen width is under 600 dp.
        /// </summary>
        public static bool IsCompactSmallestWidth(this Context context) =>
            context.Resources!.Configuration!.SmallestScreenWidthDp < COMPACT_SMALLEST_WIDTH_LIMIT_DP;

        public static bool IsPortrait(this Context context) =>
            context.Resources!.Configuration!.Orientation == Orientation.Portrait;

        /// <summary>
        /// Drawable id of a country's flag, named "flag_" and the country in lower case with
        /// anything but letters and digits as "_" (for example flag_united_kingdom); 0 when the
        /// app has no flag for it.
        /// </summary>
        public static int GetImageForCountryResource(this Context context, string country)
        {
            var name = "flag_" + new string((country ?? string.Empty)
                .ToLowerInvariant()
                .Select(x => char.IsLetterOrDigit(x) ? x : '_')
                .ToArray());

            return context.Resources!.GetIdentifier(name, "drawable", context.PackageName);
        }
    }
}
