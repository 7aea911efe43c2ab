using Android.Views;
using AndroidX.Transitions;
using MvvmCross.Platforms.Android.Binding.Target;

namespace MelneLin.Android.Bindings;

/// <summary>
/// Animated binding to set boolean visibility for <see cref="View"/> instances, see
/// <see cref="MvxViewVisibleBinding" />
/// </summary>
public class ViewVisibleAnimatedBinding : MvxViewVisibleBinding
{
    public ViewVisibleAnimatedBinding(object target) : base(target) { }

    /// <summary>
    /// Visibility changes animate through a transition on the parent view.
    /// </summary>
    protected override void SetValueImpl(object target, object value)
    {
        if ((target as View)?.Parent is ViewGroup viewParent)
        {
            // Must come before the base change so the transition records the starting layout; a
            // view with no parent changes without animation.
            TransitionManager.BeginDelayedTransition(viewParent);
        }

        base.SetValueImpl(target, value);
    }
}
