/*
 * Typed wrapper over the Xamarin.Essentials SecureStorage.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace CalbeLia.Services.Storage
{
    /// <summary>
    /// Keeps values as JSON in the device's secure storage.
    /// </summary>
    public class SecureStorageService : ISecureStorageService
    {
        public async Task<T> GetAsync<T>(string key)
        {
            var json = await SecureStorage.GetAsync(key);
            // A key with no stored value gives default(T), such as false for bool, and nothing is
            // parsed.
            return json == null ? default(T) : json.FromJson<T>();
        }

        public Task SetAsync<T>(string key, T value)
        {
            return SecureStorage.SetAsync(key, value.ToJson());
        }

        public Task RemoveAllAsync()
        {
            // RemoveAll runs synchronously, so the returned task is already complete and every key
            // is gone, whichever service wrote it.
            SecureStorage.RemoveAll();
            return Task.CompletedTask;
        }
    }
}
