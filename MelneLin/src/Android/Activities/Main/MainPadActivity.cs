/*
 * Builds the tablet home screen. After base setup it inflates the pad layout and wires the toolbar
 * menu to the view model's about-app command. It then binds the header, login, social sign-in and
 * scanner controls to MainPadViewModel through one MvvmCross binding set. Text comes from
 * translation keys rather than fixed strings, and every action runs as a view model command. The
 * layout must be set before any FindViewById lookup, and the bindings take effect only when the
 * set is applied at the end.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using MelneLin.Android.MvxPresentations;
using MelneLin.ViewModels.Main;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using Android.Views;
using Android.Widget;
using MelneLin.Android.Listeners;
using AndroidX.AppCompat.Widget;

namespace MelneLin.Android.Activities.Main
{
    /// <summary>
    /// Because these configuration changes are declared, rotation and keyboard changes are
    /// delivered to the running activity instead of recreating it, so OnCreate and its bindings are
    /// not rebuilt for them.
    /// </summary>
    [MvxRootActivityPresentation]
    [Activity(ScreenOrientation = ScreenOrientation.FullUser, LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize)]
    public class MainPadActivity : BaseActivity<MainPadViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_main_pad);

			var toolbar = FindViewById<Google.Android.Material.AppBar.MaterialToolbar>(Resource.Id.toolbar);
			toolbar.Title = Resources.GetString(Resource.String.app_name);
            // Any menu item opens the about-app info, since the tapped item is never inspected.
            // Returning true marks the click as handled, and the async command is started without
            // being awaited.
            toolbar.SetOnMenuItemClickListener(new DefaultToolbarMenuClickListener(item =>
			{
				ViewModel.AboutAppInfoCommand.ExecuteAsync();

				return true;
			}));

			var myBrinotroLoginButton = FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.myBrinotroLoginButton);
			var connectToScannerButton = FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.connectToScannerButton);

			var set = this.CreateBindingSet<MainPadActivity, MainPadViewModel>();
			set.Bind(FindViewById<TextView>(Resource.Id.headerText)).For(x => x.Text).ToTranslation("Main.Header");
			set.Bind(myBrinotroLoginButton).For(x => x.Text).ToTranslation("LoginChooser.LogInWithMa");
			set.Bind(myBrinotroLoginButton).For(x => x.BindClick()).To(vm => vm.MyBrinotroLoginCommand);
            set.Bind(FindViewById<TextView>(Resource.Id.orText)).For(x => x.Text).ToTranslation("LoginChooser.OrHint");
			// The three social buttons share one command, and the SocialAuthType parameter tells
			// the view model which provider was tapped.
			set.Bind(FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.btnTwitterLogin)).For(x => x.BindClick()).To(vm => vm.SocialAuthCommand).CommandParameter(SocialAuthType.Twitter);
			set.Bind(FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.btnFacebookLogin)).For(x => x.BindClick()).To(vm => vm.SocialAuthCommand).CommandParameter(SocialAuthType.Facebook);
			set.Bind(FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.btnGoogleLogin)).For(x => x.BindClick()).To(vm => vm.SocialAuthCommand).CommandParameter(SocialAuthType.Google);

			set.Bind(connectToScannerButton).For(x => x.Text).ToTranslation("Common.ConnectToScanner");
			set.Bind(connectToScannerButton).For(x => x.BindClick()).To(vm => vm.ConnectToScannerCommand);

			set.Apply();
        }
	}
}
