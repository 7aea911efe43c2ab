/*
 * Sends REST requests for the derived services, logs each exchange and turns failed responses into
 * BusinessException. Every call gets a new Guid that tags both its request and its response debug
 * entries. Only unsuccessful responses reach HandleResponse, which always throws. The generic
 * ExecuteAsync therefore returns the client's deserialized Data, and the other overload returns
 * true whenever it returns.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Business.Definitions.Exceptions;
using Business.Definitions.Responses.MyBrinotro;
using Business.Definitions.Types;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using RestSharp;

namespace Business.MyBrinotro
{
    public abstract class BaseService
    {
        /// <summary>
        /// Executes every call and supplies the BaseUrl used in the log lines.
        /// </summary>
        private readonly IRestClient _restClient;
        private readonly ILogger _logger;

        protected BaseService(IRestClient restClient, ILogger logger)
        {
            _restClient = restClient;
            _logger = logger;
        }

        /// <summary>
        /// Returns Data as deserialized by the client, and this line is reached only after a
        /// successful response.
        /// </summary>
        protected async Task<TResponse> ExecuteAsync<TResponse>(IRestRequest request, CancellationToken token)
        {
            var requestId = Guid.NewGuid();
            HandleBeforeRequest(request, requestId, DateTimeOffset.Now);
            var response = await _restClient.ExecuteAsync<TResponse>(request, token);
            HandleAfterRequest(response, requestId, DateTimeOffset.Now);
            // IsSuccessful is false both for non-2xx statuses and for transport failures, so both
            // kinds reach HandleResponse.
            if (!response.IsSuccessful)
            {
                HandleResponse(response);
            }

            return response.Data;
        }

        /// <summary>
        /// This overload discards the body and returns true whenever it returns, since failures
        /// throw.
        /// </summary>
        protected async Task<bool> ExecuteAsync(IRestRequest request, CancellationToken token)
        {
            var requestId = Guid.NewGuid();
            HandleBeforeRequest(request, requestId, DateTimeOffset.Now);
            var response = await _restClient.ExecuteAsync(request, token);
            HandleAfterRequest(response, requestId, DateTimeOffset.Now);
            if (!response.IsSuccessful)
            {
                HandleResponse(response);
            }

            return response.IsSuccessful;
        }

        private void HandleBeforeRequest(IRestRequest request, Guid requestId, DateTimeOffset dateTime)
        {
            // Logs the id, local time, method and full URL, then each non-body parameter as name =
            // JSON value (for example platform = "ios"), then the body as JSON, or null when there
            // is no body.
            _logger?.LogDebug(new StringBuilder($"Request {requestId}")
                .AppendLine()
                .AppendLine($"Time: {dateTime:HH:mm:ss}")
                .AppendLine($"{request.Method} :: {_restClient.BaseUrl}{request.Resource}")
                .AppendJoin(
                    Environment.NewLine,
                    request.Parameters.Where(p => p.Type != ParameterType.RequestBody)
                        .Select(param => $"{param.Name} = {JsonConvert.SerializeObject(param.Value)}")
                )
                .AppendLine()
                .AppendLine(JsonConvert.SerializeObject(request.Parameters.FirstOrDefault(x => x.Type == ParameterType.RequestBody)?.Value))
                .ToString()
            );
        }
        
        /// <summary>
        /// Uses the request stored on the response and logs the full raw content along with the
        /// status code and error message.
        /// </summary>
        private void HandleAfterRequest(IRestResponse response, Guid requestId, DateTimeOffset dateTime)
        {
            _logger?.LogDebug(new StringBuilder($"Response for {requestId}")
                .AppendLine()
                .AppendLine($"Time: {dateTime:HH:mm:ss}")
                .AppendLine($"{response.Request.Method} :: {_restClient.BaseUrl}{response.Request.Resource}")
                .AppendLine($"StatusCode: {response.StatusCode}")
                .AppendLine($"Error: {response.ErrorMessage}")
                .AppendLine($"Content: {response.Content}")
                .ToString()
            );
        }

        /// <summary>
        /// Always throws: each listed status throws its own type, and status 0 (no HTTP reply)
        /// throws Timeout only if the WebException reports a timeout. Any other case, such as a 503
        /// status, ends in Unknown.
        /// </summary>
        private void HandleResponse(IRestResponse response)
        {
            // Errors that are not a WebException give null here and skip the timeout check.
            var errorException = response?.ErrorException as WebException;
            switch (response?.StatusCode)
            {
                case HttpStatusCode.BadRequest:
                    throw new BusinessException(BusinessExceptionType.BadRequest);
                
                case HttpStatusCode.Unauthorized:
                    // For 401 and 422, the parsed error body is attached, and it is null if
                    // parsing fails.
                    throw new BusinessException<UnauthorizedErrorResponse>(BusinessExceptionType.Unauthorized)
                    {
                        Error = TryDeserializeError<UnauthorizedErrorResponse>(response)
                    };
                
                case HttpStatusCode.Forbidden:
                    throw new BusinessException(BusinessExceptionType.Forbidden);
                
                case HttpStatusCode.NotFound:
                    throw new BusinessException(BusinessExceptionType.NotFound);
                
                case HttpStatusCode.UnprocessableEntity:
                    throw new BusinessException<UnprocessableEntityErrorResponse>(BusinessExceptionType.UnprocessableEntity)
                    {
                        Error = TryDeserializeError<UnprocessableEntityErrorResponse>(response)
                    };

                case HttpStatusCode.RequestTimeout:
                    throw new BusinessException(BusinessExceptionType.Timeout);
                
                case HttpStatusCode.InternalServerError:
                    throw new BusinessException(BusinessExceptionType.ServerError);
                
                case (HttpStatusCode)0:
                    if (errorException?.Status == WebExceptionStatus.Timeout) throw new BusinessException(BusinessExceptionType.Timeout);
                    break;
            }
            
            throw new BusinessException(BusinessExceptionType.Unknown);
        }

        /// <summary>
        /// Catches any deserialization failure, including null content, then logs it and returns
        /// default so that the caller's BusinessException is still thrown.
        /// </summary>
        private TError TryDeserializeError<TError>(IRestResponse response)
        {
            try
            {
                return JsonConvert.DeserializeObject<TError>(response.Content);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Couldn't deserialize error");
                return default;
            }
        }
    }
}
