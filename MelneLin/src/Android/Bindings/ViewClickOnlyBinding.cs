/*
 * Binds a command to a view's Click event. The click handler is subscribed once, in the
 * constructor, and executes whichever command the binding last received, so changing the bound
 * command never resubscribes.
 */
using System;
using Android.Views;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Binding.Target;
using MvvmCross.Platforms.Android.WeakSubscription;

namespace MelneLin.Android.Bindings;

/// <summary>
/// A custom single Click binding, for commands.
/// </summary>
/// <remarks>
/// This is copied from either of: MvxClickOnlyBinding
/// </remarks>
public class ViewClickOnlyBinding : MvxAndroidTargetBinding<View, IMvxCommand>
{
    private IDisposable? _clickSubscription;
    private IMvxCommand? _command;

    public ViewClickOnlyBinding(View target) : base(target)
    {
        // This weak subscription is disposed in Dispose; until a command is set, a click does
        // nothing.
        _clickSubscription = target.WeakSubscribe(
            nameof(target.Click),
            (_, _) => _command?.Execute());
    }

    protected override void SetValueImpl(View target, IMvxCommand value) => _command = value;

    protected override void Dispose(bool isDisposing)
    {
        if (isDisposing)
        {
            _clickSubscription?.Dispose();
            _clickSubscription = null;
        }

        base.Dispose(isDisposing);
    }
}
