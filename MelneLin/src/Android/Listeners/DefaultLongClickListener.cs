/*
 * Wraps a delegate as a long-click listener; its boolean result tells Android whether the long
 * click was consumed.
 */
using System;
using Android.Runtime;
using Android.Views;
using Java.Interop;

namespace MelneLin.Android.Listeners;

public class DefaultLongClickListener : Java.Lang.Object, View.IOnLongClickListener
{
    private readonly Func<View?, bool> _onLongClick;

    public DefaultLongClickListener(Func<View, bool> onLongClick)
    {
        _onLongClick = onLongClick;
    }

    public bool OnLongClick(View? v)
    {
        return _onLongClick(v);
    }
}
