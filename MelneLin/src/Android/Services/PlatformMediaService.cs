/*
 * Takes a photo with the camera or picks one from the gallery through Xamarin.Essentials
 * MediaPicker, and returns it wrapped as the app's MediaFile type.
 */
using System.Threading.Tasks;
using MelneLin.Definitions.Media;
using MelneLin.Services.Interfaces;
using Xamarin.Essentials;

namespace MelneLin.Android.Services
{
    public class PlatformMediaService : IPlatformMediaService
    {
        public async Task<MediaFile> CapturePhotoAsync()
        {
            FileResult result = await MediaPicker.CapturePhotoAsync();

            // A null FileResult is passed on as null rather than wrapped, so callers must check
            // for null.
            return result is null
                ? null
                : new XamarinEssentialsFile(result);
        }

        public async Task<MediaFile> PickPhotoAsync()
        {
            FileResult result = await MediaPicker.PickPhotoAsync();

            return result is null
                ? null
                : new XamarinEssentialsFile(result);
        }
    }
}
