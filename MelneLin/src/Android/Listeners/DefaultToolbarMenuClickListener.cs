/*
 * Routes toolbar menu-item clicks to a delegate, whose return value reports whether the click was
 * handled.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace MelneLin.Android.Listeners;

using AndroidX.AppCompat.Widget;
using global::Android.Views;

public class DefaultToolbarMenuClickListener : Java.Lang.Object, Toolbar.IOnMenuItemClickListener
{
    private readonly Func<IMenuItem, bool> _onMenuItemClick;

    public DefaultToolbarMenuClickListener(Func<IMenuItem, bool> onMenuItemClick)
    {
        _onMenuItemClick = onMenuItemClick;
    }

    public bool OnMenuItemClick(IMenuItem? item)
    {
        return _onMenuItemClick(item);
    }
}
