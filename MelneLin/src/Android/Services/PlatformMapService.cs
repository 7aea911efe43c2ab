/*
 * Opens an external map app at a coordinate with a label, using a geo intent launched from the
 * current top activity.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using Xamarin.Essentials;
using MvvmCross.Platforms.Android;
using MelneLin.Services.Interfaces;

namespace MelneLin.Android.Services;

public class PlatformMapService : IPlatformMapService
{
    private readonly IMvxAndroidCurrentTopActivity _currentTopActivity;

    public PlatformMapService(IMvxAndroidCurrentTopActivity currentTopActivity)
    {
        this._currentTopActivity = currentTopActivity;
    }

    public Task OpenMapAppAsync(Location location, string title)
    {
        var intent = new Intent(Intent.ActionView);
        // Invariant formatting keeps a dot as the decimal separator. For example, latitude 52.5,
        // longitude 13.4 and title Home give geo:0,0?q=52.5,13.4(Home).
        intent.SetData(global::Android.Net.Uri.Parse(FormattableString.Invariant($"geo:0,0?q={location.Latitude},{location.Longitude}({title})")));

        // When no installed app can handle the intent, nothing is started and the task still
        // completes.
        if (intent.ResolveActivity(this._currentTopActivity.Activity.PackageManager) is not null)
            this._currentTopActivity.Activity.StartActivity(intent);

        return Task.CompletedTask;
    }
}
