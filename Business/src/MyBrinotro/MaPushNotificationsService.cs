/*
 * Sends and deletes Firebase tokens on the firebase_token.json resource through BaseService.
 * Because BaseService throws BusinessException on any failure, each method returns true whenever
 * it completes.
 */
using System.Threading;
using System.Threading.Tasks;
using Business.Clients;
using Business.Definitions.Requests.MyBrinotro;
using Business.Interfaces.MyBrinotro;
using Microsoft.Extensions.Logging;
using RestSharp;

namespace Business.MyBrinotro
{
    public class MaPushNotificationsService : BaseService, IMaPushNotificationsService
    {
        public MaPushNotificationsService(IMyBrinotroClient restClient, ILogger<MaPushNotificationsService> logger) : base(restClient, logger)
        {
        }

        public Task<bool> SendFirebaseTokenAsync(SendFirebaseTokenRequest data, CancellationToken token)
        {
            var request = new RestRequest("firebase_token.json", Method.POST)
                .AddJsonBody(data);

            return ExecuteAsync(request, token);
        }

        /// <summary>
        /// Uses the same resource as sending and differs only in the DELETE method, with the token
        /// data sent as a JSON body rather than in the query.
        /// </summary>
        public Task<bool> DeleteFirebaseTokenAsync(DeleteFirebaseTokenRequest data, CancellationToken token)
        {
            var request = new RestRequest("firebase_token.json", Method.DELETE)
                .AddJsonBody(data);

            return ExecuteAsync(request, token);
        }
    }
}
