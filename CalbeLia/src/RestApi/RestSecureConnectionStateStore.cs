/*
 * Keeps one SeltezaConnectionState in secure storage under a fixed key, with a static copy in
 * memory that every instance shares. GetAsync reads storage only while that copy is null, and
 * SetAsync writes storage before it replaces the copy.
 */
using System.Threading.Tasks;
using SeltezaRestClient;
using CalbeLia.Services.Storage;

namespace CalbeLia.RestApi
{
    public class RestSecureConnectionStateStore : IRestConnectionStateStore
    {
        private const string CredentialCacheKey = "SELTEZA.APP.CREDENTIAL_CACHEKEY.V1";

        private readonly ISecureStorageService secureStorageService;

        /// <summary>
        /// Static, so every instance of the store sees the state most recently set or loaded.
        /// </summary>
        private static SeltezaConnectionState _currentSeltezaConnectionState;
        public RestSecureConnectionStateStore(ISecureStorageService secureStorageService)
        {
            this.secureStorageService = secureStorageService;
        }

        public async Task<SeltezaConnectionState> GetAsync()
        {
            // A null copy, including the one left by Clear, sends every call back to secure
            // storage.
            if (_currentSeltezaConnectionState == null)
            {
                _currentSeltezaConnectionState = await secureStorageService.GetAsync<SeltezaConnectionState>(CredentialCacheKey);
            }

            return _currentSeltezaConnectionState;
        }

        public async Task SetAsync(SeltezaConnectionState seltezaConnectionState)
        {
            await secureStorageService.SetAsync<SeltezaConnectionState>(CredentialCacheKey, seltezaConnectionState);

            // Updated only after the write completes, so a failed write leaves the cached copy
            // unchanged.
            _currentSeltezaConnectionState = seltezaConnectionState;
        }

        public async Task Clear()
        {
            await SetAsync(null);
        }
    }
}
