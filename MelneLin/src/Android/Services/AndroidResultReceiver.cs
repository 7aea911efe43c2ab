using System;
using Android.App;
using Android.Content;

namespace MelneLin.Android.Services
{
    /// <summary>
    /// Passes the results of activities started for a result (such as the location settings
    /// dialog) on to whoever waits for them.
    /// </summary>
    public class AndroidResultReceiver
    {
        /// <summary>
        /// Request code of the location settings resolution.
        /// </summary>
        public const int LocationRequestCode = 1001;

        public static AndroidResultReceiver Instance { get; } = new AndroidResultReceiver();

        public event EventHandler<StatusUpdatedEventArgs> StatusUpdated;

        /// <summary>
        /// Called by the activities with every result they receive.
        /// </summary>
        public void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            StatusUpdated?.Invoke(this, new StatusUpdatedEventArgs(requestCode, resultCode, data));
        }
    }
}
