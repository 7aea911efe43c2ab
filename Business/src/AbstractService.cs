/*
 * Sends a RestSharp request, logs it before and after under one generated id, and turns any
 * unsuccessful response into a BusinessException whose type is picked from the HTTP status.
 * Derived services build a request and call ExecuteAsync. ExecuteAsync calls HandleBeforeRequest,
 * awaits the client, then calls HandleAfterRequest. Only after that, and only if the response is
 * not successful, does it call HandleResponse. All three handlers are virtual, so a subclass can
 * change the logging or the error mapping, and every path of the shown HandleResponse ends in a
 * throw.
 */
using RestSharp;
using System;
using Microsoft.Extensions.Logging;
using System.Linq;
using Business.Definitions.Exceptions;
using Business.Definitions.Types;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Business
{
    public abstract class AbstractService
    {
        private readonly IRestClient _restClient;
        private readonly ILogger _logger;

        protected AbstractService(IRestClient restClient, ILogger logger)
        {
            _restClient = restClient;
            _logger = logger;
        }

        /// <summary>
        /// Returns the deserialized Data only when the response is successful, because otherwise
        /// HandleResponse throws first. An override of HandleResponse that returns normally lets
        /// Data through as it is.
        /// </summary>
        protected async Task<TResponse> ExecuteAsync<TResponse>(IRestRequest request, CancellationToken token)
        {
            // One id is shared by both log entries so a request and its response can be matched in
            // the log.
            var requestId = Guid.NewGuid();
            this.HandleBeforeRequest(request, requestId, DateTimeOffset.Now);
            var response = await _restClient.ExecuteAsync<TResponse>(request, token);
            this.HandleAfterRequest(response, requestId, DateTimeOffset.Now);

            if (!response.IsSuccessful)
            {
                this.HandleResponse(response);
            }

            return response.Data;
        }

        protected virtual void HandleBeforeRequest(IRestRequest request, Guid requestId, DateTimeOffset dateTime)
        {
            // The message is built before LogDebug is called, whether or not Debug is enabled, and
            // a null logger skips it. Non-body parameters print as name = JSON value. The body is
            // then serialized on its own line and prints as null when there is none.
            _logger?.LogDebug(new StringBuilder($"Request {requestId}")
                .AppendLine()
                .AppendLine($"Time: {dateTime:HH:mm:ss}")
                .AppendLine($"{request.Method} :: {_restClient.BaseUrl}{request.Resource}")
                .AppendJoin(Environment.NewLine,
                    request.Parameters.Where(p => p.Type != ParameterType.RequestBody).Select(param => $"{param.Name} = {JsonConvert.SerializeObject(param.Value)}"))
                .AppendLine()
                .AppendLine(JsonConvert.SerializeObject(request.Parameters
                    .FirstOrDefault(x => x.Type == ParameterType.RequestBody)?.Value))
                .ToString());
        }

        protected virtual void HandleAfterRequest(IRestResponse response, Guid requestId, DateTimeOffset dateTime)
        {
            _logger?.LogDebug(new StringBuilder($"Request {requestId}")
                .AppendLine()
                .AppendLine($"Time: {dateTime:HH:mm:ss}")
                .AppendLine($"{response.Request.Method} :: {_restClient.BaseUrl}{response.Request.Resource}")
                .AppendLine($"StatusCode: {response.StatusCode}")
                .AppendLine($"Error: {response.ErrorMessage}")
                .AppendLine($"Content: {response.Content}")
                .ToString());
        }

        protected virtual void HandleResponse(IRestResponse response)
        {
            // For transport failures RestSharp reports status 0 and puts the cause in
            // ErrorException, and a WebException here is what tells a timeout apart.
            var webException = response?.ErrorException as WebException;
            var statusCode = response?.StatusCode;

            // HasValue is false only when response is null, and that case drops straight to
            // Unknown.
            if (statusCode.HasValue)
            {
                switch (statusCode.Value)
                {
                    case HttpStatusCode.BadRequest:
                        throw new BusinessException(BusinessExceptionType.BadRequest);
                    case HttpStatusCode.Unauthorized:
                        throw new BusinessException(BusinessExceptionType.Unauthorized);
                    case HttpStatusCode.Forbidden:
                        throw new BusinessException(BusinessExceptionType.Forbidden);
                    case HttpStatusCode.NotFound:
                        throw new BusinessException(BusinessExceptionType.NotFound);
                    case HttpStatusCode.UnprocessableEntity:
                        throw new BusinessException(BusinessExceptionType.UnprocessableEntity);
                    case HttpStatusCode.RequestTimeout:
                        throw new BusinessException(BusinessExceptionType.Timeout);
                    case HttpStatusCode.InternalServerError:
                        throw new BusinessException(BusinessExceptionType.ServerError);
                    // Status 0 means no HTTP answer arrived. Only a WebException timeout maps to
                    // Timeout, and any other failure breaks out to Unknown.
                    case 0:
                        if (webException?.Status == WebExceptionStatus.Timeout)
                        {
                            throw new BusinessException(BusinessExceptionType.Timeout);
                        }
                        break;
                }
            }
            // Reached for any status not listed, such as 409 or 503, and for status 0 without a
            // timeout.
            throw new BusinessException(BusinessExceptionType.Unknown);
        }
    }
}
