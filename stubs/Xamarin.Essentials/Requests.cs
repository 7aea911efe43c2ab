// Stand-in for Xamarin.Essentials' Browser, Email, PhoneDialer, Clipboard, WebAuthenticator,
// FilePicker and MediaPicker as the app calls them: each hands its request to the phone, i.e.
// records it on DeviceHost for the device console, or waits there for the device's answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        /// <summary>
        /// Opens the page in the phone's browser (DeviceHost.OpenedUrls). A malformed address
        /// throws, as no browser could take it.
        /// </summary>
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            DeviceHost.OpenedUrls.Enqueue(new Uri(uri).AbsoluteUri);
            DeviceHost.RaiseChanged();
            return Task.CompletedTask;
        }
    }

    public static class Email
    {
        /// <summary>
        /// Opens the phone's mail app with a new message (DeviceHost.ComposedEmails).
        /// </summary>
        public static Task ComposeAsync(string subject, string body, params string[] to)
        {
            DeviceHost.ComposedEmails.Enqueue(new EmailMessage
            {
                Subject = subject,
                Body = body,
                To = to?.ToList() ?? new List<string>()
            });
            DeviceHost.RaiseChanged();
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        /// <summary>
        /// Opens the phone's dialer with the number (DeviceHost.DialedNumbers).
        /// </summary>
        public static void Open(string number)
        {
            DeviceHost.DialedNumbers.Enqueue(number);
            DeviceHost.RaiseChanged();
        }
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text)
        {
            DeviceHost.ClipboardText = text;
            DeviceHost.RaiseChanged();
            return Task.CompletedTask;
        }
    }

    public class WebAuthenticatorOptions
    {
        public Uri Url { get; set; }

        public Uri CallbackUrl { get; set; }
    }

    /// <summary>
    /// The values the sign-in page sent back in the callback URL's query and fragment.
    /// </summary>
    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult(Uri callbackUrl)
        {
            foreach (var part in $"{callbackUrl.Query.TrimStart('?')}&{callbackUrl.Fragment.TrimStart('#')}".Split('&'))
            {
                var pair = part.Split('=', 2);
                if (pair[0].Length > 0)
                {
                    Properties[Uri.UnescapeDataString(pair[0])] = pair.Length > 1 ? Uri.UnescapeDataString(pair[1].Replace('+', ' ')) : string.Empty;
                }
            }
        }

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public string AccessToken => Properties.TryGetValue("access_token", out var token) ? token : null;
    }

    public static class WebAuthenticator
    {
        /// <summary>
        /// Opens the sign-in page and waits until the device answers with the callback URL
        /// (DeviceHost.AnswerAuthentication) or the user closes it (TaskCanceledException).
        /// </summary>
        public static Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions options)
        {
            return DeviceHost.BeginAuthentication(options.Url, options.CallbackUrl);
        }
    }

    /// <summary>
    /// A file the user picked or a photo taken, by its path on the phone.
    /// </summary>
    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    /// <summary>
    /// Each call waits for the device to answer the pick (DeviceHost.AnswerPick); a cancelled pick
    /// gives null.
    /// </summary>
    public static class FilePicker
    {
        public static async Task<FileResult> PickAsync() => (await DeviceHost.BeginPick("file"))?.FirstOrDefault();

        public static Task<IEnumerable<FileResult>> PickMultipleAsync() => DeviceHost.BeginPick("files");
    }

    public static class MediaPicker
    {
        public static async Task<FileResult> PickPhotoAsync() => (await DeviceHost.BeginPick("photo"))?.FirstOrDefault();

        /// <summary>
        /// The device answers with the path of the image that stands for the taken photo.
        /// </summary>
        public static async Task<FileResult> CapturePhotoAsync() => (await DeviceHost.BeginPick("camera"))?.FirstOrDefault();
    }
}
