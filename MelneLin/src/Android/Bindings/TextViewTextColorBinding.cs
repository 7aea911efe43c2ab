using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Target;

namespace MelneLin.Android.Bindings;

/// <summary>
/// Custom binding to set <see cref="TextView"/> TextColor with resources.
/// </summary>
public class TextViewTextColorBinding : MvxAndroidTargetBinding<TextView, int>
{
    public TextViewTextColorBinding(TextView target) : base(target) { }

    protected override void SetValueImpl(TextView target, int value)
    {
        // The bound value must be a color resource id, resolved without a theme.
        target.SetTextColor(target.Resources.GetColor(value, default));
    }
}
