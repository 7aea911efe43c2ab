/*
 * Wraps Newtonsoft.Json deserialization in a try-style method that reports failure as false
 * instead of throwing, logging each handled error as a warning.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace MelneLin.Services
{
    public class JsonConverterService
    {
        private readonly ILogger<JsonConverterService> _logger;

        public JsonConverterService(ILogger<JsonConverterService> logger)
        {
            _logger = logger;
        }

        public bool TryDeserializeObject<TResult>(string json, out TResult result)
        {
            if (json == null)
            {
                result = default(TResult);
                return false;
            }
            // The Error callback below closes over this flag, so any handled error during
            // deserialization turns the result false.
            bool success = true;
            var settings = new JsonSerializerSettings
            {
                Error = (_, args) =>
                {
                    success = false;
                    // Marking the error handled keeps the serializer from throwing.
                    args.ErrorContext.Handled = true;

                    _logger?.LogWarning(args.ErrorContext.Error, "Couldn't deserialize string " + json);
                },
            };

            result = JsonConvert.DeserializeObject<TResult>(json, settings);
            // Input that parses to null, such as the text "null", also yields false.
            return success && result != null;
        }
    }
}
