/*
 * Declares opening a map app at a Xamarin.Essentials Location, shown with a title.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace MelneLin.Services.Interfaces
{
    public interface IPlatformMapService
    {
        Task OpenMapAppAsync(Location location, String title);
    }
}
