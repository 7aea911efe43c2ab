/*
 * Fetches the scanner list for an authorized account through BaseService, which turns failed
 * replies into BusinessException.
 */
using System.Threading;
using System.Threading.Tasks;
using Business.Clients;
using Business.Definitions.Requests.MyBrinotro;
using Business.Definitions.Responses.MyBrinotro;
using Business.Interfaces.MyBrinotro;
using Microsoft.Extensions.Logging;
using RestSharp;

namespace Business.MyBrinotro
{
    public class ScannersService : BaseService, IScannersService
    {
        public ScannersService(IMyBrinotroClient restClient, ILogger<ScannersService> logger) : base(restClient, logger)
        {
        }
        
        public Task<ScannersResponse> GetScannersAsync(AuthorizedRequest data, CancellationToken token)
        {
            // Sends the same three query parameters as GetInfoAsync, so the auth token from
            // LoginAsync is reused here, and the result is the deserialized ScannersResponse.
            var request = new RestRequest("scanners.json", Method.GET)
                .AddQueryParameter("auth_token", data.AuthToken)
                .AddQueryParameter("platform", data.Platform)
                .AddQueryParameter("version", data.Version);

            return ExecuteAsync<ScannersResponse>(request, token);
        }
    }
}
