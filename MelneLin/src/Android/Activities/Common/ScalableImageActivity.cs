/*
 * Shows the image passed as the view model's navigation parameter in a ScalableImage view. Because
 * the activity declares that it handles rotation, screen-size and keyboard changes itself, Android
 * does not recreate it for those changes.
 */
namespace MelneLin.Android.Activities.Common
{
    using Helpers;

    using global::Android.App;
    using global::Android.Content.PM;
    using global::Android.OS;
    using global::Android.Widget;
    using MvvmCross.Platforms.Android.Presenters.Attributes;
    using Square.Picasso;
    using Views.UiControls;
    using MelneLin.ViewModels.Common;

    [MvxActivityPresentation]
    [Activity(
        ScreenOrientation = ScreenOrientation.FullUser,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenLayout |
            ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize |
            ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden)]
    public class ScalableImageActivity : BaseActivity<ScalableImageViewModel>
    {
        protected override void OnCreate(Bundle? bundle)
        {
            base.OnCreate(bundle);
            // The layout has to be inflated before the toolbar and image lookups below; otherwise
            // FindViewById would return null.
            SetContentView(Resource.Layout.activity_scalable_image);

            Toolbar = FindViewById<ExtendedToolbar>(Resource.Id.toolbar)!;

            Picasso.Get().Load(this, ViewModel.NavigationParameter.Data).Into(
                FindViewById<ScalableImage>(Resource.Id.image)
                );
        }
    }
}
