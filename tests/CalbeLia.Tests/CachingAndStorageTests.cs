/*
 * Exercises InMemoryCacheProvider's app-lifetime and expiring entries, and
 * RestSecureConnectionStateStore's round trip through SecureStorageService. The cache tests count
 * factory calls, so the count shows whether a value came from the cache or was rebuilt. The expiry
 * test drives the provider's static memory cache with a settable clock. The storage test clears
 * the store's static state so that reading back acts like a new process.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using CalbeLia.RestApi;
using CalbeLia.Services.Caching;
using CalbeLia.Services.Storage;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Internal;
using SeltezaRestClient;
using Xamarin.Essentials;
using Xunit;

namespace CalbeLia.Tests
{
    public class CachingAndStorageTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so calls starts at zero. The random key keeps
        /// entries that other tests left in the shared static cache from being hit.
        /// </summary>
        private readonly InMemoryCacheProvider cache = new InMemoryCacheProvider();
        private readonly string key = Guid.NewGuid().ToString();
        private int calls;

        private Task<string> Factory(string value)
        {
            calls++;
            return Task.FromResult(value);
        }

        [Fact]
        public async Task Cache_KeepsAppLifetimeEntries_AndDropsExpiringOnesAfterSixHours()
        {
            // Use swaps the static cache for every InMemoryCacheProvider, including this cache
            // field, and the swap outlives the test. At 5.9 hours the entry still gives "expiring"
            // (calls 2). Another 0.2 hours makes 6.1, which is past six hours, so "new" is built
            // (calls 3), while "kept" needs no call.
            var clock = new Clock();
            ClockedCache.Use(clock);

            await cache.GetOrCreateAppLifeTimeCacheAsync(key, () => Factory("kept"));
            await cache.GetOrCreateExpiringCacheAsync(key + "e", () => Factory("expiring"));
            clock.UtcNow += TimeSpan.FromHours(5.9);
            Assert.Equal("expiring", await cache.GetOrCreateExpiringCacheAsync(key + "e", () => Factory("new")));
            clock.UtcNow += TimeSpan.FromHours(0.2);

            Assert.Equal("new", await cache.GetOrCreateExpiringCacheAsync(key + "e", () => Factory("new")));
            Assert.Equal("kept", await cache.GetOrCreateAppLifeTimeCacheAsync(key, () => Factory("other")));
            Assert.Equal(3, calls);
            await cache.ClearAllAsync();
        }

        [Fact]
        public async Task Cache_ClearAllDropsEntries_AndANullResultIsNotCached()
        {
            // Calls run 1 for "before" and 2 for "after", because ClearAllAsync emptied the cache.
            // They then run 3 for null and 4 for "late", because the null result was not kept.
            await cache.GetOrCreateAppLifeTimeCacheAsync(key, () => Factory("before"));
            await cache.ClearAllAsync();
            Assert.Equal("after", await cache.GetOrCreateAppLifeTimeCacheAsync(key, () => Factory("after")));

            await cache.GetOrCreateAppLifeTimeCacheAsync(key + "n", () => Factory(null));
            Assert.Equal("late", await cache.GetOrCreateAppLifeTimeCacheAsync(key + "n", () => Factory("late")));
            Assert.Equal(4, calls);
        }

        [Fact]
        public async Task ConnectionState_SurvivesARestart_AndClearStoresNull()
        {
            var appData = FileSystem.AppDataDirectory;
            // Sends the SecureStorage stub's file to a fresh temporary folder; finally restores
            // the shared static path.
            FileSystem.AppDataDirectory = Directory.CreateTempSubdirectory().FullName;
            try
            {
                var storage = new SecureStorageService();
                await new RestSecureConnectionStateStore(storage).SetAsync(new SeltezaConnectionState { BaseUrl = "https://server", Username = "msp", Token = "t" });
                Restart();

                var state = await new RestSecureConnectionStateStore(storage).GetAsync();
                Assert.Equal(("https://server", "msp", "t"), (state.BaseUrl, state.Username, state.Token));

                // Clear keeps the key but stores the JSON text null under it, as the last
                // assertion checks.
                await new RestSecureConnectionStateStore(storage).Clear();
                Restart();
                Assert.Null(await new RestSecureConnectionStateStore(storage).GetAsync());
                Assert.Equal("null", await SecureStorage.GetAsync("SELTEZA.APP.CREDENTIAL_CACHEKEY.V1"));
            }
            finally
            {
                FileSystem.AppDataDirectory = appData;
            }
        }

        /// <summary>A new process starts with the store's static copy empty.</summary>
        private static void Restart() => typeof(RestSecureConnectionStateStore)
            .GetField("_currentSeltezaConnectionState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

        private class Clock : ISystemClock
        {
            public DateTimeOffset UtcNow { get; set; } = DateTimeOffset.UtcNow;
        }

        /// <summary>
        /// Derives from InMemoryCacheProvider only to reach its static _memoryCache.
        /// </summary>
        private class ClockedCache : InMemoryCacheProvider
        {
            public static void Use(ISystemClock clock) => _memoryCache = new MemoryCache(new MemoryCacheOptions { Clock = clock });
        }
    }
}
