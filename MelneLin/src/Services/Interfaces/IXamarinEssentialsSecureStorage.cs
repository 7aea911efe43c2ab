/*
 * Declares string-only secure storage: an asynchronous get that may return null, an asynchronous
 * set, removal of one key with a bool result, and removal of all.
 */
using System;
using System.Threading.Tasks;

namespace MelneLin.Services.Interfaces
{
    public interface IXamarinEssentialsSecureStorage
    {
        Task<String?> GetSecureValueAsync(String key);
        Task SetSecureValueAsync(String key, String value);
        Boolean RemoveSecureValue(String key);
        void RemoveAllSecureValues();
    }
}
