/*
 * Checks and resolves the device's location settings through Google Play services. IsGpsEnabled
 * only asks the system location manager about the GPS provider. OpenGpsSettingsAsync runs a
 * settings check for a high-accuracy request. When that check fails with a resolvable error, it
 * asks the caller-supplied callback. If the callback returns true, it shows the system resolution
 * dialog and waits until AndroidResultReceiver reports a status update.
 */
using System;
using System.Threading.Tasks;
using Android.Gms.Location;
using MvvmCross.Platforms.Android;
using MelneLin.Services.Interfaces;
using ILocationService = MelneLin.Services.Interfaces.ILocationService;
using LocationRequest = Android.Gms.Location.LocationRequest;

namespace MelneLin.Android.Services;

public class PlatformLocationService : IPlatformLocationService
{
    private readonly IMvxAndroidCurrentTopActivity _topActivity;

    public PlatformLocationService(IMvxAndroidCurrentTopActivity topActivity)
    {
        this._topActivity = topActivity;
    }

    public bool IsGpsEnabled()
    {
        var context = global::Android.App.Application.Context;
        var manager = (global::Android.Locations.LocationManager)context.GetSystemService(global::Android.Content.Context.LocationService);
        return manager.IsProviderEnabled(global::Android.Locations.LocationManager.GpsProvider);
    }

    public async Task OpenGpsSettingsAsync(
        Func<Task<bool>> shouldOpenPhoneSettings)
    {
        try
        {
            var builder = new LocationSettingsRequest.Builder();
            builder.AddLocationRequest(
                new LocationRequest()
                    .SetPriority(LocationRequest.PriorityHighAccuracy)
                    .SetInterval(ILocationService.UpdateIntervalInMs)
                    .SetFastestInterval(ILocationService.FastestIntervalInMs));
            builder.SetAlwaysShow(true);

            var settingsRequest = builder.Build();
            var client = LocationServices.GetSettingsClient(this._topActivity.Activity);
            // A settings check that isn't satisfied throws ResolvableApiException, which is
            // handled below; any other exception reaches the caller.
            await client.CheckLocationSettingsAsync(settingsRequest);
        }
        catch (global::Android.Gms.Common.Apis.ResolvableApiException exception)
        {
            var shouldOpen = await shouldOpenPhoneSettings();
            if (!shouldOpen)
                return;

            try
            {
                var isUpdated = false;
                void OnSettingsStatusUpdated(object _, StatusUpdatedEventArgs __) =>
                    isUpdated = true;

                AndroidResultReceiver.Instance.StatusUpdated += OnSettingsStatusUpdated;
                exception.StartResolutionForResult(
                    this._topActivity.Activity,
                    AndroidResultReceiver.LocationRequestCode);

                // The loop yields repeatedly until the handler sets the flag. As a result, the
                // method completes only after the receiver raises StatusUpdated for the dialog's
                // result.
                while (!isUpdated)
                {
                    await Task.Yield();
                }

                AndroidResultReceiver.Instance.StatusUpdated -= OnSettingsStatusUpdated;
            }
            catch (Exception)
            {
                // Ignore
            }
        }
    }
}
