/*
 * Logs a named analytics event with Firebase Analytics, obtaining the analytics instance from the
 * current top activity.
 */
using MelneLin.Services.Interfaces;
using Firebase.Analytics;
using MvvmCross.Platforms.Android;

namespace MelneLin.Android.Services
{
    public class PlatformEventTracker : IPlatformEventTracker
    {
        private readonly IMvxAndroidCurrentTopActivity _currentTopActivity;

        public PlatformEventTracker(IMvxAndroidCurrentTopActivity currentTopActivity)
        {
            _currentTopActivity = currentTopActivity;
        }

        public void SendEvent(string eventId)
        {
            using FirebaseAnalytics analytics = FirebaseAnalytics.GetInstance(_currentTopActivity.Activity);
            // The null bundle logs the event with no parameters.
            analytics.LogEvent(eventId, null);
        }
    }
}
