/*
 * Binds an int to a LinearProgressIndicator's progress; the second argument true makes the
 * indicator animate from the old value to the new one rather than jump.
 */
using Google.Android.Material.ProgressIndicator;
using MvvmCross.Platforms.Android.Binding.Target;

namespace MelneLin.Android.Bindings;

/// <summary>
/// Custom binding to set progress animated changes.
/// </summary>
public class LinearProgressIndicatorProgressBinding :
    MvxAndroidTargetBinding<LinearProgressIndicator, int>
{
    public LinearProgressIndicatorProgressBinding(LinearProgressIndicator target) : base(target) { }

    protected override void SetValueImpl(LinearProgressIndicator target, int value)
    {
        target.SetProgress(value, true);
    }
}
