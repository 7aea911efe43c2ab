/*
 * Declares capturing or picking a photo; both calls return a MediaFile or null.
 */
using System.Threading.Tasks;
using MelneLin.Definitions.Media;

namespace MelneLin.Services.Interfaces
{
    public interface IPlatformMediaService
    {
        Task<MediaFile?> CapturePhotoAsync();
        Task<MediaFile?> PickPhotoAsync();
    }
}
