/*
 * Fetches the items of one YouTube playlist by building a GET request and sending it through the
 * shared AbstractService pipeline by way of YouTubeService.
 */
using System.Threading;
using System.Threading.Tasks;
using Business.Clients;
using Business.Definitions.Responses.YouTube;
using Business.Interfaces.YouTube;
using Microsoft.Extensions.Logging;
using RestSharp;

namespace Business.YouTube
{
    public class PlaylistItemsService : YouTubeService, IPlaylistItemsService
    {
        public PlaylistItemsService(IYouTubeClient restClient, ILogger<PlaylistItemsService> logger) : base(restClient, logger)
        {
        }

        public Task<PlaylistItemsResponse> GetItemsAsync(string playlistId, CancellationToken token)
        {
            // part is added twice, so both snippet and status are requested. maxResults caps the
            // reply at 10 items, and no page token is sent, so only the first page is fetched.
            var request = new RestRequest("playlistItems", Method.GET)
                .AddQueryParameter("playlistId", playlistId)
                .AddQueryParameter("part", "snippet")
                .AddQueryParameter("part", "status")
                .AddQueryParameter("maxResults", "10");
            return base.ExecuteAsync<PlaylistItemsResponse>(request, token);
        }
    }
}
