/*
 * Fetches the reseller list from the Brinotro3D API, leaving logging and the mapping of failures
 * to exceptions to BaseService.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Business.Clients;
using Business.Definitions.Responses.Brinotro3D;
using Business.Interfaces.Brinotro3D;
using Microsoft.Extensions.Logging;
using RestSharp;

namespace Business.Brinotro3D
{
    public class ResellersService : BaseService, IResellersService
    {
        public ResellersService(IBrinotro3DClient restClient, ILogger<ResellersService> logger) : base(restClient, logger)
        {
        }

        public Task<IEnumerable<ResellerItemResponse>> GetResellersAsync(CancellationToken token)
        {
            // RestRequest defaults to GET, and the path is relative to the client's base URL.
            var req = new RestRequest("reseller");

            return ExecuteAsync<IEnumerable<ResellerItemResponse>>(req, token);
        }
    }
}
