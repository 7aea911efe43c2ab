/*
 * Exposes the current Xamarin.Essentials DevicePlatform as a read-only property.
 */
using Xamarin.Essentials;

namespace MelneLin.Services.Interfaces
{
    public interface IXamarinEssentialsDeviceInfo
    {
        DevicePlatform Platform { get; }
    }
}
