/*
 * Requests the application list with the caller's auth token, platform and version as query
 * parameters, and returns the parsed ApplicationsResponse from the base ExecuteAsync.
 */
using Business.Clients;
using Business.Definitions.Requests.MyBrinotro;
using Business.Definitions.Responses.MyBrinotro;
using Business.Interfaces.MyBrinotro;
using Microsoft.Extensions.Logging;
using RestSharp;
using System.Threading;
using System.Threading.Tasks;

namespace Business.MyBrinotro
{
    public class ApplicationsService : BaseService, IApplicationsService
    {
        public ApplicationsService(IMyBrinotroClient restClient, ILogger<ApplicationsService> logger)
            : base(restClient, logger)
        {
        }

        public Task<ApplicationsResponse> GetApplicationsAsync(AuthorizedRequest data, CancellationToken token)
        {
            // The auth token travels in the URL query rather than in a header, with platform and
            // version beside it.
            var request = new RestRequest("applications.json", Method.GET)
                .AddQueryParameter("auth_token", data.AuthToken)
                .AddQueryParameter("platform", data.Platform)
                .AddQueryParameter("version", data.Version);

            return base.ExecuteAsync<ApplicationsResponse>(request, token);
        }
    }
}
