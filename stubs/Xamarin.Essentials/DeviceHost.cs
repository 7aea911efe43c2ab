// Stand-in for the phone behind Xamarin.Essentials: the state the Essentials calls read (data
// folder, manifest, OS version, network, permission answers) and the requests they hand to the
// device (opened URLs, e-mails, dialed numbers, clipboard, web sign-in, file picks), so the device
// console can show and answer them. Not part of the real library's API.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The device side of the Essentials stand-in. The device sets its state and answers the
    /// pending web sign-in and file pick; <see cref="Changed"/> tells it when something new is
    /// recorded or waiting.
    /// </summary>
    public static class DeviceHost
    {
        private static readonly object Sync = new object();
        private static readonly ConcurrentDictionary<string, PermissionStatus> PermissionAnswers =
            new ConcurrentDictionary<string, PermissionStatus>();

        private static NetworkAccess _networkAccess = NetworkAccess.Internet;
        private static TaskCompletionSource<WebAuthenticatorResult> _authentication;
        private static Uri _authenticationCallbackUrl;
        private static TaskCompletionSource<IEnumerable<FileResult>> _pick;

        /// <summary>
        /// Raised whenever a request is recorded, a sign-in or pick starts waiting, or one is
        /// answered.
        /// </summary>
        public static event EventHandler Changed;

        /// <summary>
        /// Folder of the app's private files (preferences, secure storage, version tracking).
        /// Taken from the ESSENTIALS_APP_DATA environment variable, else a folder under temp.
        /// </summary>
        public static string AppDataDirectory { get; set; } =
            Environment.GetEnvironmentVariable("ESSENTIALS_APP_DATA") is { Length: > 0 } dir
                ? dir
                : Path.Combine(Path.GetTempPath(), "essentials-app-data");

        /// <summary>
        /// Path of the head's AndroidManifest.xml; AppInfo reads package, version and label from it.
        /// </summary>
        public static string ManifestPath { get; set; }

        /// <summary>
        /// Android version of the phone.
        /// </summary>
        public static Version OsVersion { get; set; } = new Version(13, 0);

        /// <summary>
        /// The activity handed to Platform.Init.
        /// </summary>
        public static object CurrentActivity { get; set; }

        /// <summary>
        /// The network the phone is on; a change raises Connectivity.ConnectivityChanged.
        /// </summary>
        public static NetworkAccess NetworkAccess
        {
            get => _networkAccess;
            set
            {
                if (_networkAccess == value)
                {
                    return;
                }

                _networkAccess = value;
                Connectivity.OnConnectivityChanged(value);
                RaiseChanged();
            }
        }

        public static ConcurrentQueue<string> OpenedUrls { get; } = new ConcurrentQueue<string>();

        public static ConcurrentQueue<EmailMessage> ComposedEmails { get; } = new ConcurrentQueue<EmailMessage>();

        public static ConcurrentQueue<string> DialedNumbers { get; } = new ConcurrentQueue<string>();

        public static string ClipboardText { get; set; }

        /// <summary>
        /// The sign-in page the app opened and waits on; null when no sign-in is waiting.
        /// </summary>
        public static Uri PendingAuthenticationUrl { get; private set; }

        /// <summary>
        /// What the app waits to have picked ("file", "files", "photo", "camera"); null when no
        /// pick is waiting.
        /// </summary>
        public static string PendingPick { get; private set; }

        /// <summary>
        /// Sets the user's answer for a permission, by its class name in Permissions (e.g.
        /// "Camera"). Permissions without an answer are granted.
        /// </summary>
        public static void SetPermission(string permissionName, PermissionStatus status)
        {
            PermissionAnswers[permissionName] = status;
        }

        internal static PermissionStatus GetPermission(Type permissionType)
        {
            return PermissionAnswers.TryGetValue(permissionType.Name, out var status) ? status : PermissionStatus.Granted;
        }

        /// <summary>
        /// Completes the waiting sign-in with the URL the browser was redirected to. Returns false
        /// when no sign-in waits or the URL's scheme is not the one the app asked for.
        /// </summary>
        public static bool AnswerAuthentication(Uri callbackUrl)
        {
            TaskCompletionSource<WebAuthenticatorResult> authentication;
            lock (Sync)
            {
                if (_authentication is null
                    || !string.Equals(callbackUrl.Scheme, _authenticationCallbackUrl.Scheme, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                authentication = _authentication;
                _authentication = null;
                PendingAuthenticationUrl = null;
            }

            authentication.TrySetResult(new WebAuthenticatorResult(callbackUrl));
            RaiseChanged();
            return true;
        }

        /// <summary>
        /// Answers the waiting pick with the chosen files' paths; no paths cancels it (the app gets
        /// null). Returns false when no pick waits.
        /// </summary>
        public static bool AnswerPick(params string[] paths)
        {
            TaskCompletionSource<IEnumerable<FileResult>> pick;
            lock (Sync)
            {
                pick = _pick;
                _pick = null;
                PendingPick = null;
            }

            if (pick is null)
            {
                return false;
            }

            pick.TrySetResult(paths is null || paths.Length == 0
                ? null
                : paths.Select(x => new FileResult(Path.GetFullPath(x))).ToList());
            RaiseChanged();
            return true;
        }

        internal static Task<WebAuthenticatorResult> BeginAuthentication(Uri url, Uri callbackUrl)
        {
            var authentication = new TaskCompletionSource<WebAuthenticatorResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            TaskCompletionSource<WebAuthenticatorResult> previous;
            lock (Sync)
            {
                previous = _authentication;
                _authentication = authentication;
                _authenticationCallbackUrl = callbackUrl;
                PendingAuthenticationUrl = url;
            }

            // A new sign-in replaces one still open, as the browser shows only the newest page.
            previous?.TrySetCanceled();
            RaiseChanged();
            return authentication.Task;
        }

        internal static Task<IEnumerable<FileResult>> BeginPick(string kind)
        {
            var pick = new TaskCompletionSource<IEnumerable<FileResult>>(TaskCreationOptions.RunContinuationsAsynchronously);
            TaskCompletionSource<IEnumerable<FileResult>> previous;
            lock (Sync)
            {
                previous = _pick;
                _pick = pick;
                PendingPick = kind;
            }

            previous?.TrySetResult(null);
            RaiseChanged();
            return pick.Task;
        }

        internal static void RaiseChanged()
        {
            Changed?.Invoke(null, EventArgs.Empty);
        }
    }

    /// <summary>
    /// An e-mail the app handed to the phone's mail app.
    /// </summary>
    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; }
    }
}
