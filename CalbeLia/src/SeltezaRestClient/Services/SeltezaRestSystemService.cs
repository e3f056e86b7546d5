/*
 * Reads the server's system settings and the dashboard figures. Both are plain GETs through
 * RestCall.SendAsync with the injected connection-state store, which supplies the address and
 * sign-in, and the results are passed back unchanged.
 */
using System.Net.Http;
using System.Threading.Tasks;
using SeltezaRestClient.Dto;

namespace SeltezaRestClient.Services
{
    public interface ISeltezaRestSystemService
    {
        Task<RestResult<ApiSystemSettings>> GetSystemSettings();
        Task<RestResult<ApiDashboard>> GetDashboard();
    }

    public class SeltezaRestSystemService : ISeltezaRestSystemService
    {
        private readonly IRestConnectionStateStore store;

        public SeltezaRestSystemService(IRestConnectionStateStore store)
        {
            this.store = store;
        }

        public Task<RestResult<ApiSystemSettings>> GetSystemSettings()
        {
            return RestCall.SendAsync<ApiSystemSettings>(store, HttpMethod.Get, "api/system/settings");
        }

        public Task<RestResult<ApiDashboard>> GetDashboard()
        {
            return RestCall.SendAsync<ApiDashboard>(store, HttpMethod.Get, "api/dashboard");
        }
    }
}
