/*
 * Declares key-based secure storage: string or typed values are read asynchronously and may be
 * null, written asynchronously, and removed singly with a bool result or all at once.
 */
using System;
using System.Threading.Tasks;

namespace MelneLin.Services.Interfaces
{
    public interface ISecureStorageService
    {
        Task<string?> GetValueAsync(string key);
        Task<TValue?> GetValueAsync<TValue>(string key);
        Task SetValueAsync(string key, string value);
        Task SetValueAsync<TValue>(string key, TValue value);
        Boolean Remove(string key);
        void RemoveAll();
    }
}
