/*
 * Answers startup's two questions from stored state. The licence agreement is shown while it has
 * not been accepted, and sign-in is shown while no token is stored.
 */
using System;
using System.Threading.Tasks;
using SeltezaRestClient;

namespace CalbeLia.Services.Startup
{
    public class LoadingService : ILoadingService
    {
        private readonly IEulaService eulaService;
        private readonly IRestConnectionStateStore connectionStateStore;

        public LoadingService(IEulaService eulaService, IRestConnectionStateStore connectionStateStore)
        {
            this.eulaService = eulaService;
            this.connectionStateStore = connectionStateStore;
        }

        public async Task<bool> ShouldNavigateToEula()
        {
            return !await eulaService.IsEulaAccepted();
        }

        /// <summary>
        /// Sign-in is needed until a sign-in has stored a token.
        /// </summary>
        public async Task<bool> ShouldNavigateToLogin()
        {
            var state = await connectionStateStore.GetAsync();
            // A missing state makes the whole expression null, which ?? turns into true.
            return state?.Token.IsTrimmedNullOrEmpty() ?? true;
        }
    }
}
