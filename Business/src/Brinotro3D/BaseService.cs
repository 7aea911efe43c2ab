/*
 * Base for services that call the Brinotro3D REST client. ExecuteAsync logs the outgoing request,
 * awaits RestSharp and logs the response. It then returns the deserialized data, or turns a
 * failure into a BusinessException through HandleResponse. A fresh Guid per call ties the two
 * debug entries together. The logger is optional: with none, only the call and the error mapping
 * run.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Business.Clients;
using Business.Definitions.Exceptions;
using Business.Definitions.Types;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using RestSharp;

namespace Business.Brinotro3D
{
    public abstract class BaseService
    {
        /// <summary>
        /// Shared by every call of a derived service; it also supplies BaseUrl for both log lines.
        /// </summary>
        private readonly IRestClient _restClient;
        private readonly ILogger _logger;

        protected BaseService(IBrinotro3DClient restClient, ILogger logger)
        {
            _restClient = restClient;
            _logger = logger;
        }

        /// <summary>
        /// A caller gets either Data or a BusinessException, because every branch of HandleResponse
        /// throws.
        /// </summary>
        protected async Task<TResponse> ExecuteAsync<TResponse>(IRestRequest request, CancellationToken token)
        {
            // One id per call, printed in both log entries so a request can be matched with its
            // response.
            var id = Guid.NewGuid();

            HandleBeforeRequest(request, id, DateTimeOffset.Now);

            var response = await _restClient.ExecuteAsync<TResponse>(request, token);

            HandleAfterRequest(response, id, DateTimeOffset.Now);

            if (!response.IsSuccessful)
            {
                HandleResponse(response);
            }

            return response.Data;
        }

        private void HandleBeforeRequest(IRestRequest request, Guid requestId, DateTimeOffset dateTime)
        {
            if (_logger == null)
            {
                return;
            }

            // Only the local time of day is printed, with no date. Non-body parameters follow one
            // per line as name = JSON value. The body is serialized on its own last line; with no
            // body parameter, FirstOrDefault yields null and Json.NET writes null.
            _logger.LogDebug(new StringBuilder($"Request {requestId}")
                .AppendLine()
                .AppendLine($"Time: {dateTime:HH:mm:ss}")
                .AppendLine($"{request.Method} :: {_restClient.BaseUrl}{request.Resource}")
                .AppendJoin(Environment.NewLine, request.Parameters
                    .Where(p => p.Type != ParameterType.RequestBody)
                    .Select(param => $"{param.Name} = {JsonConvert.SerializeObject(param.Value)}")
                ).AppendLine()
                .AppendLine(JsonConvert.SerializeObject(request.Parameters.FirstOrDefault(x => x.Type == ParameterType.RequestBody)?.Value))
                .ToString());
        }

        private void HandleAfterRequest(IRestResponse response, Guid requestId, DateTimeOffset dateTime)
        {
            if (_logger == null)
            {
                return;
            }

            _logger.LogDebug(new StringBuilder($"Request {requestId}")
                .AppendLine()
                .AppendLine($"Time: {dateTime:HH:mm:ss}")
                .AppendLine($"{response.Request.Method} :: {_restClient.BaseUrl}{response.Request.Resource}")
                .AppendLine($"StatusCode: {response.StatusCode}")
                .AppendLine($"Error: {response.ErrorMessage}")
                .AppendLine($"Content: {response.Content}")
                .ToString());
        }

        private void HandleResponse(IRestResponse response)
        {
            // Only a WebException is kept; any other error type becomes null here, which leads to
            // Unknown in the zero-status case.
            var webException = (response?.ErrorException) as System.Net.WebException;

            // A null response gives a null status, which matches no case and falls to default,
            // Unknown.
            switch (response?.StatusCode)
            {
                case System.Net.HttpStatusCode.BadRequest:
                    throw new BusinessException(BusinessExceptionType.BadRequest);

                case System.Net.HttpStatusCode.Unauthorized:
                    throw new BusinessException(BusinessExceptionType.Unauthorized);

                case System.Net.HttpStatusCode.Forbidden:
                    throw new BusinessException(BusinessExceptionType.Forbidden);

                case System.Net.HttpStatusCode.NotFound:
                    throw new BusinessException(BusinessExceptionType.NotFound);

                case System.Net.HttpStatusCode.UnprocessableEntity:
                    throw new BusinessException(BusinessExceptionType.UnprocessableEntity);

                case System.Net.HttpStatusCode.RequestTimeout:
                    throw new BusinessException(BusinessExceptionType.Timeout);

                case System.Net.HttpStatusCode.InternalServerError:
                    throw new BusinessException(BusinessExceptionType.ServerError);

                // A zero status means no HTTP status came back. If a WebException with status
                // Timeout is attached, the result is Timeout; any other cause gives Unknown.
                case 0:
                    if (webException?.Status == System.Net.WebExceptionStatus.Timeout)
                    {
                        throw new BusinessException(BusinessExceptionType.Timeout);
                    }
                    else
                    {
                        throw new BusinessException(BusinessExceptionType.Unknown);
                    }

                // Every other failing status, for example 409 or 503, maps to Unknown.
                default:
                    throw new BusinessException(BusinessExceptionType.Unknown);
            }
        }
    }
}
