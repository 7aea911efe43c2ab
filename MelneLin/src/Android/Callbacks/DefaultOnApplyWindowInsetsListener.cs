/*
 * Window insets listener that lets the view apply the insets normally, then runs a caller action
 * with the original insets and returns the result of the default handling.
 */
using System;
using Android.OS;
using Android.Views;
using AndroidX.Core.View;

namespace MelneLin.Android.Callbacks;

public class DefaultOnApplyWindowInsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
{
    private readonly Action<View, WindowInsetsCompat> _onApplyWindowInsets;

    public DefaultOnApplyWindowInsetsListener(Action<View, WindowInsetsCompat> onApplyWindowInsets)
    {
        _onApplyWindowInsets = onApplyWindowInsets;
    }

    public WindowInsetsCompat OnApplyWindowInsets(View view, WindowInsetsCompat windowInsets)
    {
        var compat = ViewCompat.OnApplyWindowInsets(view, windowInsets);

        // Below Android 11, the bottom padding is set to the keyboard height above the system
        // bars, e.g. a keyboard inset of 900 and a bar inset of 48 give padding 852; a hidden
        // keyboard resets it to 0.
        if (Build.VERSION.SdkInt < BuildVersionCodes.R)
        {
            view.SetPadding(
                view.PaddingLeft,
                view.PaddingTop,
                view.PaddingRight,
                windowInsets.IsVisible(WindowInsetsCompat.Type.Ime())
                    ? windowInsets.GetInsets(WindowInsetsCompat.Type.Ime()).Bottom -
                      windowInsets.GetInsets(WindowInsetsCompat.Type.SystemBars()).Bottom
                    : 0);
        }

        _onApplyWindowInsets?.Invoke(view, windowInsets);

        return compat;
    }
}
