/*
 * Wraps an Action as a View click listener; each click passes the clicked view, possibly null,
 * straight to the delegate.
 */
using System;
using Android.Runtime;
using Android.Views;
using Java.Interop;

namespace MelneLin.Android.Listeners;

public class DefaultClickListener : Java.Lang.Object, View.IOnClickListener
{
    private readonly Action<View?> _onClick;

    public DefaultClickListener(Action<View?> onClick)
    {
        _onClick = onClick;
    }

    public void OnClick(View? v)
    {
        _onClick(v);
    }
}
