/*
 * Builds a GET request for the partners listing, puts the caller's auth, platform, version and
 * paging values into its query string, and returns the typed result of the inherited ExecuteAsync.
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
    /// <summary>
    /// Lists partners for the signed-in account.
    /// </summary>
    public class PartnersService : BaseService, IPartnersService
    {
        public PartnersService(IMyBrinotroClient restClient, ILogger<PartnersService> logger) : base(restClient, logger)
        {
        }

        /// <summary>
        /// The auth fields and the page of the PageableRequest are sent.
        /// </summary>
        public Task<PartnersResponse> GetPartnersAsync(PageableRequest data, CancellationToken token)
        {
            // Page and PerPage are turned into text with ToString, so page 2 with 25 per page is
            // sent as page=2&per_page=25.
            var request = new RestRequest("partners.json", Method.GET)
                .AddQueryParameter("auth_token", data.AuthToken)
                .AddQueryParameter("platform", data.Platform)
                .AddQueryParameter("version", data.Version)
                .AddQueryParameter("page", data.Page.ToString())
                .AddQueryParameter("per_page", data.PerPage.ToString());

            // The task is returned without being awaited, so failures and cancellation reach the
            // caller through it.
            return ExecuteAsync<PartnersResponse>(request, token);
        }
    }
}
