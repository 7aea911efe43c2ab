/*
 * Receives Firebase push messages on Android and hands each message's title, body, payload and
 * type strings to the registered push-notification handler. On start it makes sure the MvvmCross
 * IoC container is set up.
 */
using Android.App;
using Android.Util;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using Firebase.Messaging;
using MvvmCross;
using MvvmCross.Platforms.Android.Core;

namespace MelneLin.Android.Services;

[Service(Exported = false)]
[IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
public class ExtendedFirebaseMessagingService : FirebaseMessagingService
{
    private const string TAG = nameof(ExtendedFirebaseMessagingService);

    public override void OnCreate()
    {
        base.OnCreate();

        // Setup runs here because this service can be created in a process where no activity has
        // initialized MvvmCross yet.
        MvxAndroidSetupSingleton.EnsureSingletonAvailable(this.ApplicationContext ?? this)
            .EnsureInitialized();

        Mvx.IoCProvider.TryResolve<IUserContext>()?.RestoreAsync();
    }

    public override void OnNewToken(string token)
    {
        base.OnNewToken(token);

        Log.Info(TAG, "Refreshed token from service");
    }

    public override void OnMessageReceived(RemoteMessage message)
    {
        base.OnMessageReceived(message);

        var messageData = message.Data;
        // Any key that is absent leaves its variable null, and that null is passed on to the
        // handler as is.
        messageData.TryGetValue("title", out var title);
        messageData.TryGetValue("body", out var body);
        messageData.TryGetValue("payload", out var payload);
        messageData.TryGetValue("type", out var type);

        Mvx.IoCProvider.TryResolve<IPushNotificationHandler>()?
            .ProcessPushNotification(title, body, payload, type);
    }
}
