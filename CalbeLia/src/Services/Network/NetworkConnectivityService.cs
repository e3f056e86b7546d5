/*
 * Only NetworkAccess.Internet counts as connected. Constrained, local-only, unknown or no access
 * all return false at once.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace CalbeLia.Services.Network
{
    public class NetworkConnectivityService : INetworkConnectivityService
    {
        public Task<bool> ConnectionOKAsync()
        {
            return Task.FromResult(Connectivity.NetworkAccess == NetworkAccess.Internet);
        }
    }
}
