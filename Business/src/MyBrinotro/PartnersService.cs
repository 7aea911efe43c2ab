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
    /// <summary>
    /// Lists partners for the signed-in account.
    /// </summary>
    public class PartnersService : BaseService, IPartnersService
    {
        public PartnersService(IMyBrinotroClient restClient, ILogger<PartnersService> logger) : base(restClient, logger)
        {
        }

        /// <summary>
        /// Only the auth fields of the PageableRequest are sent; no paging parameters are added.
        /// </summary>
        public Task<PartnersResponse> GetPartnersAsync(PageableRequest data, CancellationToken token)
        {
            var request = new RestRequest("partners.json", Method.GET)
                .AddQueryParameter("auth_token", data.AuthToken)
                .AddQueryParameter("platform", data.Platform)
                .AddQueryParameter("version", data.Version);

            return ExecuteAsync<PartnersResponse>(request, token);
        }
    }
}
