/*
 * Narrows the shared request pipeline to a client typed as IYouTubeClient and adds no behavior of
 * its own.
 */
using Business.Clients;
using Microsoft.Extensions.Logging;
using RestSharp;

namespace Business.YouTube
{
    public abstract class YouTubeService : AbstractService
    {
        protected YouTubeService(IYouTubeClient restClient, ILogger logger)
            : base(restClient, logger)
        {
        }
    }
}
