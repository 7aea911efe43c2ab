/*
 * Opens a local file in whichever external app handles its type. It wraps the path in a
 * FileProvider content URI and sends a view intent.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Java.IO;
using MimeTypes;
using AndroidX.Core.Content;
using MelneLin.Services.Interfaces;

namespace MelneLin.Android.Services;

public class PlatformFileViewer : IPlatformFileViewer
{
    public Task OpenFileAsync(string filePath)
    {
        using var file = new File(filePath);
        var context = Application.Context;

        var uri = FileProvider.GetUriForFile(context, $"{context.PackageName}.fileprovider", file);

        var intent = new Intent(Intent.ActionView);
        // NewTask is needed because the intent is started from the application context rather than
        // an activity. The grant lets the receiving app read the content URI.
        intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
        intent.SetDataAndType(uri, MimeTypeMap.GetMimeType(uri.ToString()));
        context.StartActivity(intent);

        return Task.CompletedTask;
    }
}
