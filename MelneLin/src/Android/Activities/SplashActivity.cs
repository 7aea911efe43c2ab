namespace MelneLin.Android.Activities
{
    using global::Android.App;
    using global::Android.OS;
    using MelneLin.Android.Helpers;
    using MvvmCross;
    using MvvmCross.Platforms.Android.Presenters.Attributes;
    using MvvmCross.Platforms.Android.Views;
    using global::Android.Content.PM;
    using Xamarin.Essentials;
    using MelneLin.Android.Services.Interfaces;

    /// <summary>
    /// MainLauncher makes this the app's entry activity, NoHistory drops it from the back stack
    /// once it navigates away, and the listed configuration changes are delivered to the running
    /// activity instead of recreating it.
    /// </summary>
    [MvxActivityPresentation]
    [Activity(Label = "@string/app_name", ScreenOrientation = ScreenOrientation.FullUser, MainLauncher = true, NoHistory = true, Name = "com.brinotro3d.BrinotroRemote.SplashActivity", ConfigurationChanges = ( ConfigChanges.Orientation | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize ))]
    public class SplashActivity : MvxSplashScreenActivity<Setup, App>
    {
        /// <summary>
        /// The splash layout is passed to the MvvmCross base class, which runs setup with Setup and
        /// App while this layout is shown.
        /// </summary>
        public SplashActivity() : base(Resource.Layout.SplashActivity)
        {

        }

        // Added due to problem using @string/notification_channel_name resource to create notification channel
        public static string NotificationChannel => "brinotro_remote_notification_channel";

        protected override void OnCreate(Bundle bundle)
        {
            // The base call comes first so MvvmCross splash setup starts before the platform work
            // below.
            base.OnCreate(bundle);

            if (this.IsCompactSmallestWidth())
            {
                // This overrides the FullUser orientation from the attribute, locking devices the
                // helper reports as compact to portrait.
                RequestedOrientation = ScreenOrientation.Portrait;
            }

            // Xamarin.Essentials must be initialised with this activity before its APIs are used.
            Platform.Init(this, bundle);
            CreateNotificationChannel();

            Mvx.IoCProvider.Resolve<IPlatformPermissionsService>().RequestPushNotificationsPermissionIfNeeded();
        }

        /// <summary>
        /// Create notification channel for displaying local and remote push notifications
        /// </summary>
        void CreateNotificationChannel()
        {
            // Notification channels exist only from Android 8.0; on older versions this method
            // does nothing.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                NotificationManager notificationManager = (NotificationManager)ApplicationContext.GetSystemService(NotificationService);
                // The channel id is the static NotificationChannel constant, so notifications must
                // be posted with that same id to appear in this channel.
                var channel = new NotificationChannel(NotificationChannel, ApplicationContext.PackageName + " notification channel",
                NotificationImportance.Max)
                {
                    Description = "Local and remote push notifications appears in this channel",

                };

                // If the notification service cannot be obtained, the channel is silently not
                // created.
                if (notificationManager == null) return;
                notificationManager.CreateNotificationChannel(channel);
            }

        }
    }
}
