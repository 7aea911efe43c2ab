/*
 * Uploads one file's bytes to Zendesk as a raw request body, with the file name and an optional
 * token in the query, and returns the parsed UploadResponse.
 */
using Business.Clients;
using Business.Definitions.Requests.Zendesk;
using Business.Definitions.Responses.Zendesk;
using Business.Interfaces.Zendesk;
using Microsoft.Extensions.Logging;
using RestSharp;
using System.Threading;
using System.Threading.Tasks;

namespace Business.Zendesk
{
    public class ZendeskUploadsService : BaseService, IZendeskUploadsService
    {
        public ZendeskUploadsService(IZendeskClient restClient, ILogger<ZendeskUploadsService> logger) 
            : base(restClient, logger)
        {
        }

        public Task<UploadResponse> UploadFilesAsync(UploadRequest data, CancellationToken token)
        {
            // The body is sent raw as application/binary rather than as JSON, and the file name
            // travels in the query string.
            var request = new RestRequest("uploads", Method.POST)
                .AddParameter("application/binary", data.Data, ParameterType.RequestBody)
                .AddQueryParameter("filename", data.FileName)
                .AddHeader("Content-Type", "application/binary");

            // data.Token, not the cancellation token, is added only when it is non-empty, so
            // leaving it unset sends no token parameter at all.
            if (!string.IsNullOrEmpty(data.Token))
            {
                request.AddQueryParameter("token", data.Token);
            }

            return base.ExecuteAsync<UploadResponse>(request, token);
        }
    }
}
