/*
 * Stores the connection state. RestCall treats a null from GetAsync as requiring sign-in.
 */
using System.Threading.Tasks;

namespace SeltezaRestClient
{
    public interface IRestConnectionStateStore
    {
        Task<SeltezaConnectionState> GetAsync();
        Task SetAsync(SeltezaConnectionState seltezaConnectionState);
        Task Clear();
    }
}
