/*
 * Declares opening a URI string with a Xamarin.Essentials BrowserLaunchMode.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace MelneLin.Services.Interfaces
{
    public interface IXamarinEssentialsBrowser
    {
        Task OpenAsync(string uri, BrowserLaunchMode launchMode);
    }
}
