/*
 * Runs a request through a fixed pipeline: log before, send, log after, and on an unsuccessful
 * response throw a BusinessException chosen by status. It follows the same steps as
 * AbstractService, but its handlers are private and cannot be overridden. For 400, 401, 404 and
 * 422 it throws BusinessException<T>, which carries the response body parsed as BaseError or
 * NotFoundError. Subclasses only build requests and call ExecuteAsync.
 */
using Business.Definitions.Requests.Zendesk;
using Business.Definitions.Responses.Zendesk;
using Business.Definitions.Exceptions;
using Business.Definitions.Types;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Business.Zendesk
{
    public abstract class BaseService
    {
        private readonly IRestClient _restClient;
        private readonly ILogger _logger;

        protected BaseService(IRestClient restClient, ILogger logger)
        {
            _restClient = restClient;
            _logger = logger;
        }

        /// <summary>
        /// Data is returned only after a successful response. HandleResponse throws on every path,
        /// so a caller never receives Data from a failed call.
        /// </summary>
        protected async Task<TResponse> ExecuteAsync<TResponse>(IRestRequest request, CancellationToken token)
        {
            // Ties the before and after log entries together.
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

        private void HandleBeforeRequest(IRestRequest request, Guid requestId, DateTimeOffset dateTime)
        {
            // The body parameter is logged separately as JSON and prints null when absent. The
            // text is built even when Debug logging is off.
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

        private void HandleAfterRequest(IRestResponse response, Guid requestId, DateTimeOffset dateTime)
        {
            // Logs the raw Content, so an error body that TryDeserializeError later parses is also
            // visible here.
            _logger?.LogDebug(new StringBuilder($"Request {requestId}")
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
            var webException = response?.ErrorException as WebException;
            var statusCode = response?.StatusCode;

            if (statusCode.HasValue)
            {
                switch (statusCode.Value)
                {
                    case HttpStatusCode.BadRequest:
                        // Error is filled in the initializer before the throw. If parsing fails it
                        // holds default, so a catcher should check Error before using it.
                        throw new BusinessException<BaseError>(BusinessExceptionType.BadRequest)
                        {
                            Error = TryDeserializeError<BaseError>(response)
                        };
                    case HttpStatusCode.Unauthorized:
                        throw new BusinessException<BaseError>(BusinessExceptionType.Unauthorized)
                        {
                            Error = TryDeserializeError<BaseError>(response)
                        };
                    // 403, 408 and 500 carry no parsed body, only the exception type.
                    case HttpStatusCode.Forbidden:
                        throw new BusinessException(BusinessExceptionType.Forbidden);
                    case HttpStatusCode.NotFound:
                        // A 404 body is parsed into its own shape, NotFoundError, rather than
                        // BaseError.
                        throw new BusinessException<NotFoundError>(BusinessExceptionType.NotFound)
                        {
                            Error = TryDeserializeError<NotFoundError>(response)
                        };
                    case HttpStatusCode.UnprocessableEntity:
                        throw new BusinessException<BaseError>(BusinessExceptionType.UnprocessableEntity)
                        {
                            Error = TryDeserializeError<BaseError>(response)
                        };
                    case HttpStatusCode.RequestTimeout:
                        throw new BusinessException(BusinessExceptionType.Timeout);
                    case HttpStatusCode.InternalServerError:
                        throw new BusinessException(BusinessExceptionType.ServerError);
                    // Status 0 means no HTTP answer arrived. Only a WebException timeout becomes
                    // Timeout, and anything else breaks out to Unknown.
                    case 0:
                        if (webException?.Status == WebExceptionStatus.Timeout)
                        {
                            throw new BusinessException(BusinessExceptionType.Timeout);
                        }
                        break;
                }
            }
            // Reached for unlisted statuses such as 429 or 502, and for status 0 without a
            // timeout.
            throw new BusinessException(BusinessExceptionType.Unknown);
        }

        /// <summary>
        /// Parses Content as TError. Any exception is logged and turned into default, so the caller
        /// still throws the intended BusinessException instead of a JSON error.
        /// </summary>
        private TError TryDeserializeError<TError>(IRestResponse response)
        {
            try
            {
                return JsonConvert.DeserializeObject<TError>(response.Content);
            }
            catch (Exception exception)
            {
                this._logger.LogError(exception, "Couldn't deserialize error");
                return default;
            }
        }
    }
}
