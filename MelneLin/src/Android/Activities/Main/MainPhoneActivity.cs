/*
 * Builds the phone home screen in fixed portrait orientation. It inflates the phone layout and
 * fills in the header, scanner and log-in labels once from the view model's text provider. It then
 * binds four buttons to view model commands with an MvvmCross binding set that is applied last.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using MelneLin.Android.MvxPresentations;
using MelneLin.ViewModels.Main;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MelneLin.Helpers;
using MelneLin.Definitions.Types;
using Android.Widget;
using Google.Android.Material.Button;

namespace MelneLin.Android.Activities.Main
{
    [MvxRootActivityPresentation]
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class MainPhoneActivity : BaseActivity<MainPhoneViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_main_phone);

            var socialAuthContainer = FindViewById<MaterialButton>(Resource.Id.socialAuthContainer);
            var myBrinotroLoginButton = FindViewById<MaterialButton>(Resource.Id.myBrinotroLoginButton);
            var headerTextView = FindViewById<TextView>(Resource.Id.headerText);
            var connectToScannerButton = FindViewById<MaterialButton>(Resource.Id.connectToScannerButton);
            var applyButton = FindViewById<MaterialButton>(Resource.Id.apply);

            // These labels are assigned a single time at creation rather than bound, so they keep
            // whatever text the provider returns now. Reading ViewModel here relies on
            // base.OnCreate having already run.
            headerTextView.Text = ViewModel.TextProvider.GetText("Main.Header");

            connectToScannerButton.Text = ViewModel.TextProvider.GetText("Common.ConnectToScanner");
            applyButton.Text = ViewModel.TextProvider.GetText("Common.LogIn");

            var set = this.CreateBindingSet<MainPhoneActivity, MainPhoneViewModel>();
            set.Bind(socialAuthContainer).For(x => x.BindClick()).To(vm => vm.AboutAppInfoCommand);
            set.Bind(myBrinotroLoginButton).For(x => x.BindClick()).To(vm => vm.AboutAppInfoCommand);
            set.Bind(connectToScannerButton).For(x => x.BindClick()).To(vm => vm.ConnectToScannerCommand);
            // The apply button triggers the log-in command, and none of these bound commands
            // receives a parameter.
            set.Bind(applyButton).For(x => x.BindClick()).To(vm => vm.LoginCommand);

            set.Apply();
        }
	}
}
