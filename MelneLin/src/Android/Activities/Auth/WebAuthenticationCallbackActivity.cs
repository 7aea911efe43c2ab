/*
 * Receives browser redirects for the two custom URL schemes and passes them to the
 * Xamarin.Essentials web authenticator callback, keeping no history entry and reusing a top
 * instance.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace MelneLin.Android.Activities.Auth
{
	[Activity(NoHistory = true, LaunchMode = LaunchMode.SingleTop, Exported = true)]
	[IntentFilter(
		new[] {Intent.ActionView},
		Categories = new[] {Intent.CategoryDefault, Intent.CategoryBrowsable},
		DataSchemes = new[] {"artecremote", "brinotroremote"})]
	public class WebAuthenticationCallbackActivity : Xamarin.Essentials.WebAuthenticatorCallbackActivity
	{
	}
}
