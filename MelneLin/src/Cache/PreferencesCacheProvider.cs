/*
 * Polly cache provider that stores each value as a JSON string in Xamarin.Essentials Preferences
 * under the cache key. Both methods complete synchronously and ignore the TTL and cancellation
 * token, so entries never expire and each put replaces the previous value.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly.Caching;
using Xamarin.Essentials;

namespace MelneLin.Cache
{
    public class PreferencesCacheProvider<TResult> : IAsyncCacheProvider<TResult>
    {
        private readonly ILogger<PreferencesCacheProvider<TResult>> _logger;

        public PreferencesCacheProvider(ILogger<PreferencesCacheProvider<TResult>> logger)
        {
            _logger = logger;
        }

        public Task<(bool, TResult)> TryGetAsync(string key, CancellationToken cancellationToken,
            bool continueOnCapturedContext)

        {
            // A null default marks a missing key. A stored null value is saved as the JSON text
            // null, so it reads back as present with a default result.
            var rawResult = Preferences.Get(key, null);
            var isKeyExist = rawResult != null;

            _logger.LogDebug($"Trying to get cached data for key {key}, result is {rawResult ?? "null"}");

            var result = !isKeyExist
                ? default
                : JsonConvert.DeserializeObject<TResult>(rawResult);

            return Task.FromResult((isKeyExist, result));
        }

        public Task PutAsync(string key, TResult value, Ttl ttl, CancellationToken cancellationToken,
            bool continueOnCapturedContext)
        {
            if (Preferences.ContainsKey(key))
            {
                Preferences.Remove(key);
            }

            Preferences.Set(key, JsonConvert.SerializeObject(value));

            // The value is serialized a second time just for the debug log, which records the full
            // cached payload.
            _logger.LogDebug($"Setting cached data for key {key}, result is {JsonConvert.SerializeObject(value)}");

            return Task.CompletedTask;
        }
    }
}
