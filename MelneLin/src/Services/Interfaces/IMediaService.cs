/*
 * Declares media selection: choosing several media files, or picking one file that may be null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelneLin.Definitions.Media;

namespace MelneLin.Services.Interfaces
{
    public interface IMediaService
    {
        Task<IEnumerable<MediaFile>> ChooseMediaAsync();
        Task<MediaFile?> PickFileAsync();
    }
}
