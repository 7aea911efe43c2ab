/*
 * Shows, removes and fetches tokens for push notifications on Android. ShowNotification builds a
 * notification from a PushNotification, picks the screen a tap opens, and posts it under one
 * shared tag with the notification's Identifier as id. The two RemoveNotificationsFromTray
 * overloads cancel either by that same tag and id or every notification the app has posted.
 * GetFirebaseTokenAsync turns the Firebase token request's Java completion listener into a .NET
 * Task. No state is kept between calls beyond the injected top-activity tracker and logger.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Tasks;
using AndroidX.Core.App;
using MelneLin.Android.Activities;
using MelneLin.Android.Activities.Support;
using MelneLin.Android.Helpers;
using MelneLin.Definitions.PushNotifications;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.Services.Interfaces;
using Firebase.Messaging;
using Microsoft.Extensions.Logging;
using MvvmCross.Platforms.Android;
using Application = Android.App.Application;
using Task = System.Threading.Tasks.Task;

namespace MelneLin.Android.Services
{
    public class PushNotificationPlatformService : IPushNotificationPlatformService
    {
        /// <summary>
        /// Read only for ticket-comment notifications, where a null Activity means no screen is in
        /// the foreground and a back stack must be built.
        /// </summary>
        private readonly IMvxAndroidCurrentTopActivity _currentTopActivity;
        private readonly ILogger<PushNotificationPlatformService> _logger;

        /// <summary>
        /// One shared tag, so the notification id alone tells notifications apart; reusing an id
        /// replaces the existing notification.
        /// </summary>
        private const string NOTIFICATION_TAG = "brinotro_remote_notification_tag";

        public PushNotificationPlatformService(IMvxAndroidCurrentTopActivity currentTopActivity, 
            ILogger<PushNotificationPlatformService> logger)
        {
            _currentTopActivity = currentTopActivity;
            _logger = logger;
        }

        public void ShowNotification(PushNotification pushNotification)
        {
            Context context = Application.Context;

            // The service lookup can yield null, which is why Notify below is guarded with a
            // null-conditional call.
            NotificationManager manager = (NotificationManager)context.GetSystemService(Context.NotificationService);

            // The channel id comes from SplashActivity, so on Android O and later that channel
            // must already be created or the notification is not shown. SetDefaults(-1) requests
            // all default sound, vibration and light behaviour.
            NotificationCompat.Builder builder = new NotificationCompat
                .Builder(context, SplashActivity.NotificationChannel)
                .SetAutoCancel(true)
                .SetDefaults(-1)
                .SetContentTitle(pushNotification.Title)
                .SetContentText(pushNotification.Body)
                .SetSmallIcon(Resource.Drawable.ic_notification)
                .SetColor(context.GetColor(Resource.Color.notification_color))
                .SetPriority(Notification.PriorityMax)
                .SetShowWhen(true);

            // Without BigBody the notification has only the collapsed Body text; with it,
            // expanding shows the longer text.
            if (!string.IsNullOrEmpty(pushNotification.BigBody))
            {
                builder.SetStyle(new NotificationCompat.BigTextStyle().BigText(pushNotification.BigBody));
            }

            if (pushNotification.Type == PushNotificationType.ZendeskTicketNewComment)
            {
                // The activity is chosen by screen width, and SingleTop reuses an instance that is
                // already on top.
                Intent intent = new Intent(context, context.IsCompactSmallestWidth()
                        ? typeof(TicketActivity)
                        : typeof(SupportActivity))
                    .PutExtra("notificationId", pushNotification.Identifier)
                    .SetFlags(ActivityFlags.SingleTop);

                // With no activity in the foreground, the parent back stack is built so that Back
                // does not leave the app.
                PendingIntent pendingIntent = _currentTopActivity.Activity == null
                    ? AndroidX.Core.App.TaskStackBuilder
                        .Create(context)
                        .AddNextIntentWithParentStack(intent)
                        .GetPendingIntent(pushNotification.Identifier, (int)PendingIntentFlags.UpdateCurrent | (int)PendingIntentFlags.Immutable)
                    : PendingIntent.GetActivity(context, pushNotification.Identifier, intent,
                        PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

                builder.SetContentIntent(pendingIntent);
            }
            else
            {
                // Identifier doubles as the PendingIntent request code, so notifications with
                // different ids get separate intents, while UpdateCurrent lets a repeated id
                // refresh the existing intent. Immutable is required for PendingIntents targeting
                // Android 12 and later.
                PendingIntent pendingIntent = PendingIntent.GetActivity(context, pushNotification.Identifier,
                    new Intent(context, typeof(SplashActivity)),
                    PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

                builder.SetContentIntent(pendingIntent);
            }

            // Identifier serves as both the notification id and the removal key in
            // RemoveNotificationsFromTray.
            manager?.Notify(NOTIFICATION_TAG, pushNotification.Identifier, builder.Build());
        }

        public void RemoveNotificationsFromTray(IEnumerable<int> identifiers)
        {
            NotificationManager notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            // Cancel with the same tag and id used by Notify removes exactly those entries; ids
            // that are not currently shown are ignored.
            identifiers.ForEach(id => notificationManager?.Cancel(NOTIFICATION_TAG, id));
        }

        public void RemoveNotificationsFromTray()
        {
            NotificationManager notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            // Clears every notification this app has posted, including any posted without
            // NOTIFICATION_TAG.
            notificationManager?.CancelAll();
        }

        public Task<string> GetFirebaseTokenAsync()
        {
            // The task is completed from inside the listener, so code awaiting it may resume on
            // the listener's thread because the source is created without options.
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();

            FirebaseMessaging.Instance
                .GetToken()
                .AddOnCompleteListener(new FirebaseMessagingGetTokenCompleteListener(t =>
                {
                    // A successful result that is not a Java string falls through to the failure
                    // path, where the exception may be null.
                    if (t.IsSuccessful && t.Result is Java.Lang.String token)
                    {
                        tcs.TrySetResult(token.ToString());
                        return;
                    }

                    Java.Lang.Exception e = t.Exception;
                    _logger.LogWarning($"Couldn't retrieve firebase messaging token. Exception: {e}");
                    tcs.TrySetException(e);
                }));

            return tcs.Task;
        }

        /// <summary>
        /// A Java.Lang.Object subclass is needed so the managed delegate can be handed to the Java
        /// task API as an IOnCompleteListener.
        /// </summary>
        private class FirebaseMessagingGetTokenCompleteListener : Java.Lang.Object, IOnCompleteListener
        {
            private readonly System.Action<global::Android.Gms.Tasks.Task> _onComplete;

            public FirebaseMessagingGetTokenCompleteListener(System.Action<global::Android.Gms.Tasks.Task> onComplete)
            {
                _onComplete = onComplete;
            }

            /// <summary>
            /// Invoked once the token task finishes, whether it succeeded or failed, and passes the
            /// task on for its result to be inspected.
            /// </summary>
            public void OnComplete(global::Android.Gms.Tasks.Task task) => _onComplete(task);
        }
    }
}
