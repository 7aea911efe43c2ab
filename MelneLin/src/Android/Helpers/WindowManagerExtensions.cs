/*
 * Measures the usable window area in pixels and returns it as a rectangle at the origin. Android R
 * and later read the current window metrics and subtract system bar insets. Older versions read
 * the default display metrics instead.
 */
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;

namespace MelneLin.Android.Helpers
{
    public static class WindowManagerExtensions
    {
        public static Rect GetWindowSize(this IWindowManager windowManager)
        {
            int width, height;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
            {
                WindowMetrics metrics = windowManager.CurrentWindowMetrics;
                // Visibility is ignored, so the bars are subtracted even while hidden.
                Insets insets = metrics.WindowInsets.GetInsetsIgnoringVisibility(WindowInsets.Type.SystemBars());
                Rect bounds = metrics.Bounds;

                width = bounds.Width() - insets.Left - insets.Right;
                // For bounds 1080×2400 with a top inset of 80 and bottom inset of 48, height is
                // 2400 − 80 − 48 = 2272.
                height = bounds.Height() - insets.Top - insets.Bottom;
            }
            else
            {
                DisplayMetrics metrics = new DisplayMetrics();
                windowManager.DefaultDisplay.GetMetrics(metrics);

                width = metrics.WidthPixels;
                height = metrics.HeightPixels;
            }

            return new Rect(0, 0, width, height);
        }
    }
}
