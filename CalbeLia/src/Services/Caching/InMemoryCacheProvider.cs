/*
 * Wraps one process-wide MemoryCache held in static fields, so every instance shares the same
 * entries. Entries either last until ClearAllAsync or expire six hours after they are stored. Both
 * get-or-create methods go through GetOrCreateAsync, which on a miss runs the factory with a
 * SeltezaCacheEntry that the factory may give an expiry, then copies that expiry onto the real
 * entry. ClearAllAsync disposes the cache and replaces it with an empty one.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;

namespace CalbeLia.Services.Caching
{
    public class InMemoryCacheProvider : IInMemoryCacheProvider
    {
        protected static MemoryCache _memoryCache;
        protected static TimeSpan _absoluteExpirationRelativeToNowTimeSpan;

        static InMemoryCacheProvider()
        {
            // Six hours is the absolute lifetime used by both expiring methods.
            _absoluteExpirationRelativeToNowTimeSpan = TimeSpan.FromHours(6);
            CreateCache();
        }

        private static void CreateCache()
        {
            _memoryCache = new MemoryCache(new OptionsWrapper<MemoryCacheOptions>(new MemoryCacheOptions()));
        }

        public Task ClearAllAsync()
        {
            // Dropping the whole cache and building a new one empties it in one step.
            _memoryCache.Dispose();
            CreateCache();

            return Task.CompletedTask;
        }

        public Task<T> GetOrCreateAppLifeTimeCacheAsync<T>(string key, Func<Task<T>> factory)
        {
            return GetOrCreateAsync(key, c => factory.Invoke());
        }

        public Task<T> GetOrCreateExpiringCacheAsync<T>(string key, Func<Task<T>> factory)
        {
            return GetOrCreateAsync(key, c =>
            {
                c.AbsoluteExpirationRelativeToNow = _absoluteExpirationRelativeToNowTimeSpan;
                return factory.Invoke();
            });
        }

        public Task AddOrUpdateAppLifeTimeAsync<T>(string key, T cacheValue)
        {
            _memoryCache.Set(key, cacheValue);

            return Task.CompletedTask;
        }

        public Task AddOrUpdateExpiringLifeTimeAsync<T>(string key, T cacheValue)
        {
            // The TimeSpan overload sets an absolute expiry measured from now, for example six
            // hours after this call.
            _memoryCache.Set(key, cacheValue, _absoluteExpirationRelativeToNowTimeSpan);

            return Task.CompletedTask;
        }

        protected virtual async Task<T> GetOrCreateAsync<T>(string key, Func<SeltezaCacheEntry, Task<T>> factory)
        {
            //https://github.com/aspnet/Caching/blob/0a842d83fc4df6fb8652b9832c95831126a113ab/src/Microsoft.Extensions.Caching.Memory/CacheExtensions.cs#L275
            if (_memoryCache.TryGetValue(key, out object result))
            {
                // If the key holds a value of another type, stored by a call with a different T,
                // this cast throws.
                return (T)result;
            }

            var cacheEntry = new SeltezaCacheEntry();
            result = await factory(cacheEntry);

            //CreateEntry when used in conjunction with using statement, complains that you cant set absolute expiration after the cache value has been set.
            //cache value has to be set first, then the absolute expiration setter has to execute.
            if (result == null) return default(T);

            // Reached only with a non-null result, because a null result returns default(T)
            // without being stored, so the next call runs the factory again. The entry is added to
            // the cache when it is disposed at the end of the using block.
            using (var entry = _memoryCache.CreateEntry(key))
            {
                // Stays null for app-lifetime entries, which then have no absolute expiry.
                entry.AbsoluteExpirationRelativeToNow = cacheEntry.AbsoluteExpirationRelativeToNow;
                entry.SetValue(result);
            }

            return (T)result;
        }
    }

    /// <summary>
    /// Passed to factories so they can choose an expiry before the real cache entry exists.
    /// </summary>
    public class SeltezaCacheEntry
    {
        public TimeSpan? AbsoluteExpirationRelativeToNow { get; set; }
    }
}
