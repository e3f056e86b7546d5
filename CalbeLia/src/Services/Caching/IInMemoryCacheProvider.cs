/*
 * Caching contract with two lifetimes, one kept for the life of the app and one that expires.
 * LoginService clears all of it on sign-in and sign-out.
 */
using System;
using System.Threading.Tasks;

namespace CalbeLia.Services.Caching
{
    public interface IInMemoryCacheProvider
    {
        Task ClearAllAsync();
        Task<T> GetOrCreateAppLifeTimeCacheAsync<T>(string key, Func<Task<T>> factory);
        Task<T> GetOrCreateExpiringCacheAsync<T>(string key, Func<Task<T>> factory);
        Task AddOrUpdateAppLifeTimeAsync<T>(string key, T cacheValue);
        Task AddOrUpdateExpiringLifeTimeAsync<T>(string key, T cacheValue);
    }
}
