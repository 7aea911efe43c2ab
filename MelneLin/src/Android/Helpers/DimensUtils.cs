/*
 * Converts between pixels and density-independent or scaled units using the context's display
 * metrics, truncating results toward zero.
 */
using Android.Content;
using Android.Util;

namespace MelneLin.Android.Helpers
{
    public static class DimensUtils
    {
        /// <summary>
        /// At density 2.75, 100 px gives 36.36, truncated to 36 dp.
        /// </summary>
        public static int PxToDp(Context context, int px) =>
            (int)(px / context.Resources.DisplayMetrics.Density);

        /// <summary>
        /// At density 2.75, 10 dp gives 27.5, truncated to 27 px.
        /// </summary>
        public static int DpToPx(Context context, int dp) =>
            (int)(dp * context.Resources.DisplayMetrics.Density);

        public static int SpToPx(Context context, float sp) =>
            (int)TypedValue.ApplyDimension(ComplexUnitType.Sp, sp, context.Resources.DisplayMetrics);
    }
}
