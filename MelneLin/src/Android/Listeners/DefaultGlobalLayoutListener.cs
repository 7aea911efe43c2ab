/*
 * Runs a delegate on each global layout pass of a view tree; a null delegate is tolerated and
 * simply does nothing.
 */
using System;
using Android.Runtime;
using Android.Views;
using Java.Interop;

namespace MelneLin.Android.Listeners;

public class DefaultGlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
{
    private readonly Action _onGlobalLayout;

    public DefaultGlobalLayoutListener(Action onGlobalLayout)
    {
        _onGlobalLayout = onGlobalLayout;
    }

    public void OnGlobalLayout()
    {
        _onGlobalLayout?.Invoke();
    }
}
