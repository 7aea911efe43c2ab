/*
 * Contract for fetching the items of a YouTube playlist given its id.
 */
using System.Threading;
using System.Threading.Tasks;
using Business.Definitions.Responses.YouTube;

namespace Business.Interfaces.YouTube
{
    public interface IPlaylistItemsService
    {
        Task<PlaylistItemsResponse> GetItemsAsync(string playlistId, CancellationToken token);
    }
}
