/*
 * Contract for checking whether the device has internet access.
 */
using System.Threading.Tasks;

namespace CalbeLia.Services.Network
{
    public interface INetworkConnectivityService
    {
        Task<bool> ConnectionOKAsync();
    }
}
