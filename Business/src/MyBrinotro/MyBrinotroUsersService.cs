/*
 * Makes account calls through the REST client: login, requesting a password reset, completing it,
 * and looking up the profile. Each method builds a RestRequest and hands it to BaseService, so
 * failures surface as BusinessException. The auth_token returned by LoginAsync is the value
 * GetInfoAsync sends in its query.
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
    public class MyBrinotroUsersService : BaseService, IMyBrinotroUsersService
    {
        public MyBrinotroUsersService(IMyBrinotroClient restClient, ILogger<MyBrinotroUsersService> logger) : base(restClient, logger)
        {
        }

        public Task<LoginResponse> LoginAsync(LoginRequest data, CancellationToken token)
        {
            var request = new RestRequest("login.json", Method.POST)
                .AddJsonBody(data);

            return ExecuteAsync<LoginResponse>(request, token);
        }

        public Task<bool> SendResetPasswordAsync(SendResetPasswordRequest data, CancellationToken token)
        {
            var request = new RestRequest("send_reset_password.json", Method.POST)
                .AddJsonBody(data);
            
            return ExecuteAsync(request, token);
        }
        
        public Task<bool> ResetPasswordAsync(ResetPasswordRequest data, CancellationToken token)
        {
            // The completion step uses PATCH on its own resource, separate from the POST that
            // sends the reset.
            var request = new RestRequest("reset_password.json", Method.PATCH)
                .AddJsonBody(data);
            
            return ExecuteAsync(request, token);
        }

        /// <summary>
        /// Authorization travels as the auth_token query parameter beside platform and version, not
        /// in a header. A null data argument fails before any request is sent.
        /// </summary>
        public Task<InfoResponse> GetInfoAsync(AuthorizedRequest data, CancellationToken token)
        {
            var request = new RestRequest("info.json", Method.GET)
                .AddQueryParameter("auth_token", data.AuthToken)
                .AddQueryParameter("platform", data.Platform)
                .AddQueryParameter("version", data.Version);

            return ExecuteAsync<InfoResponse>(request, token);
        }
    }
}
