// Stands in for the RestSharp.Serializers.NewtonsoftJson package (served only for RestSharp 108):
// the one extension the app calls, UseNewtonsoftJson(settings), on RestSharp 106's IRestClient,
// reading and writing JSON bodies with Newtonsoft.Json through RestSharp 106's IRestSerializer.
using Newtonsoft.Json;
using RestSharp.Serialization;

namespace RestSharp.Serializers.NewtonsoftJson
{
    public static class RestClientExtensions
    {
        /// <summary>
        /// Makes the client write request bodies and read JSON responses with Newtonsoft.Json and
        /// the given settings.
        /// </summary>
        public static IRestClient UseNewtonsoftJson(this IRestClient client, JsonSerializerSettings settings)
        {
            return client.UseSerializer(() => new NewtonsoftJsonSerializer(settings));
        }

        private class NewtonsoftJsonSerializer : IRestSerializer
        {
            private readonly JsonSerializerSettings _settings;

            public NewtonsoftJsonSerializer(JsonSerializerSettings settings)
            {
                _settings = settings;
            }

            public string[] SupportedContentTypes { get; } =
            {
                "application/json", "text/json", "text/x-json", "text/javascript", "*+json"
            };

            public DataFormat DataFormat => DataFormat.Json;

            public string ContentType { get; set; } = "application/json";

            public string Serialize(object obj) => obj == null ? null : JsonConvert.SerializeObject(obj, _settings);

            public string Serialize(Parameter parameter) => Serialize(parameter.Value);

            public T Deserialize<T>(IRestResponse response)
            {
                return string.IsNullOrEmpty(response.Content)
                    ? default
                    : JsonConvert.DeserializeObject<T>(response.Content, _settings);
            }
        }
    }
}
