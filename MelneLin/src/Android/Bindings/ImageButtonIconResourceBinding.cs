using Google.Android.Material.Button;
using MvvmCross.Platforms.Android.Binding.Target;

namespace MelneLin.Android.Bindings;

/// <summary>
/// Custom binding to set resources as the <see cref="MaterialButton"/>'s drawable.
/// </summary>
public class ImageButtonIconResourceBinding : MvxAndroidTargetBinding<MaterialButton, int>
{
    public ImageButtonIconResourceBinding(MaterialButton target) : base(target) { }

    protected override void SetValueImpl(MaterialButton target, int value)
    {
        // The bound value must be a drawable resource id for the button icon.
        target.SetIconResource(value);
    }
}
