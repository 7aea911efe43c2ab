/*
 * Detects changes to one view's visibility by comparing it with the last seen value on every
 * global layout pass. The delegate is called only when the value differs.
 */
using System;
using Android.Runtime;
using Android.Views;
using Java.Interop;

namespace MelneLin.Android.Listeners;

public class VisibilityLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
{
    private readonly View _view;
    private readonly Action _onVisibilityChanged;
    private ViewStates _lastVisibility;

    public VisibilityLayoutListener(View view, Action onVisibilityChanged)
    {
        // Starting from the current state means the view's initial visibility is never reported as
        // a change.
        _lastVisibility = view.Visibility;
        _view = view;
        _onVisibilityChanged = onVisibilityChanged;
    }

    public void OnGlobalLayout()
    {
        if (_view.Visibility == _lastVisibility) return;

        _lastVisibility = _view.Visibility;

        _onVisibilityChanged?.Invoke();
    }
}
