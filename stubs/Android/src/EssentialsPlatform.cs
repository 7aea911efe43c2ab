// Stand-in for the Android part of Xamarin.Essentials that the head derives from: the activity the
// browser opens with the sign-in redirect. It completes the app's waiting WebAuthenticator call.
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public class WebAuthenticatorCallbackActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (Intent?.Data != null)
                DeviceHost.AnswerAuthentication(new System.Uri(Intent.Data.ToString()));

            Finish();
        }
    }
}
