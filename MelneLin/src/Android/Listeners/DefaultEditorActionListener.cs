/*
 * Turns a delegate into a TextView editor-action listener; the delegate's return value is what
 * reports the keyboard action as handled.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Interop;

namespace MelneLin.Android.Listeners;

public class DefaultEditorActionListener : Java.Lang.Object, TextView.IOnEditorActionListener
{
    private readonly Func<TextView?, ImeAction, KeyEvent?, bool> _onEditorAction;

    public DefaultEditorActionListener(Func<TextView?, ImeAction, KeyEvent?, bool> onEditorAction)
    {
        // A null delegate is rejected here, so OnEditorAction never needs a null check.
        _onEditorAction = onEditorAction ?? throw new ArgumentNullException(nameof(onEditorAction));
    }

    public bool OnEditorAction(TextView? view, ImeAction actionId, KeyEvent? e)
    {
        return _onEditorAction(view, actionId, e);
    }
}
