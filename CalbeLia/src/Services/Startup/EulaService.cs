/*
 * Keeps the licence agreement's acceptance as a flag in secure storage and supplies the
 * agreement's PDF address from AppSettings. IsEulaAccepted reads false until SetEulaAccepted has
 * stored true, because SecureStorageService returns the default for a missing key.
 */
using System.Threading.Tasks;
using CalbeLia.Services.Storage;

namespace CalbeLia.Services.Startup
{
    public class EulaService : IEulaService
    {
        private const string EulaAcceptedKey = "SELTEZA.APP.EULA_ACCEPTED.V1";

        private readonly ISecureStorageService secureStorageService;

        public EulaService(ISecureStorageService secureStorageService)
        {
            this.secureStorageService = secureStorageService;
        }

        public Task<string> GetEulaPdfUrl()
        {
            return Task.FromResult(AppSettings.EulaPdfUrl);
        }

        public Task SetEulaAccepted()
        {
            return secureStorageService.SetAsync(EulaAcceptedKey, true);
        }

        public Task<bool> IsEulaAccepted()
        {
            return secureStorageService.GetAsync<bool>(EulaAcceptedKey);
        }
    }
}
