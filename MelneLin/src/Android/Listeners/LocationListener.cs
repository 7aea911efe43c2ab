using System;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Java.Interop;

namespace MelneLin.Android.Listeners;

/// <summary>
/// Location callbacks adapter. Only location changes reach the delegate; the provider and status
/// callbacks do nothing.
/// </summary>
public class LocationListener : Java.Lang.Object, ILocationListener
{
    private readonly Action<Location>? _onLocationChanged;

    public LocationListener(Action<Location>? onLocationChanged)
    {
        _onLocationChanged = onLocationChanged;
    }

    /// <summary>
    /// Called when the location has changed.
    /// </summary>
    /// <param name="location"></param>
    public void OnLocationChanged(Location? location)
    {
        // Location is nullable here, so the delegate can receive null despite its declared
        // Location parameter type.
        _onLocationChanged?.Invoke(location);
    }

    /// <summary>
    /// Called when the provider is disabled by the user. If requestLocationUpdates
    /// is called on an already disabled provider, this method is called
    /// immediately.
    /// </summary>
    /// <param name="provider"></param>
    public void OnProviderDisabled(string provider)
    {
    }

    /// <summary>
    /// Called when the provider is enabled by the user.
    /// </summary>
    /// <param name="provider"></param>
    public void OnProviderEnabled(string provider)
    {
    }

    /// <summary>
    /// Called when the provider status changes. This method is called when
    /// the provider is unable to fetch a location or if the provider has recently
    /// become available after a period of unavailability.
    /// </summary>
    /// <param name="provider"></param>
    /// <param name="status"></param>
    /// <param name="extras"></param>
    public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
    {
    }
}
