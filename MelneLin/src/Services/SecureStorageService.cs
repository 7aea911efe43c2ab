using System;
using System.Threading.Tasks;
using MelneLin.Services.Interfaces;
using Newtonsoft.Json;

namespace MelneLin.Services
{
    /// <summary>
    /// Keeps values in the device's secure storage; values of other types than string are stored
    /// as their JSON text.
    /// </summary>
    public class SecureStorageService : ISecureStorageService
    {
        private readonly IXamarinEssentialsSecureStorage _secureStorage;

        public SecureStorageService(IXamarinEssentialsSecureStorage secureStorage)
        {
            _secureStorage = secureStorage;
        }

        public Task<string?> GetValueAsync(string key)
        {
            return _secureStorage.GetSecureValueAsync(key);
        }

        /// <summary>
        /// A missing or empty value gives the type's default.
        /// </summary>
        public async Task<TValue?> GetValueAsync<TValue>(string key)
        {
            var json = await _secureStorage.GetSecureValueAsync(key);

            return string.IsNullOrEmpty(json) ? default : JsonConvert.DeserializeObject<TValue>(json);
        }

        public Task SetValueAsync(string key, string value)
        {
            return _secureStorage.SetSecureValueAsync(key, value);
        }

        public Task SetValueAsync<TValue>(string key, TValue value)
        {
            return _secureStorage.SetSecureValueAsync(key, JsonConvert.SerializeObject(value));
        }

        public Boolean Remove(string key)
        {
            return _secureStorage.RemoveSecureValue(key);
        }

        public void RemoveAll()
        {
            _secureStorage.RemoveAllSecureValues();
        }
    }
}
