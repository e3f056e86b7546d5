/*
 * Fetches the tenant list with a single GET through RestCall.SendAsync, using the connection
 * details held by the injected store, and returns it as the server sends it.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using SeltezaRestClient.Dto;

namespace SeltezaRestClient.Services
{
    public interface ISeltezaRestTenantService
    {
        Task<RestResult<List<ApiTenant>>> GetTenants();
    }

    public class SeltezaRestTenantService : ISeltezaRestTenantService
    {
        private readonly IRestConnectionStateStore store;

        public SeltezaRestTenantService(IRestConnectionStateStore store)
        {
            this.store = store;
        }

        public Task<RestResult<List<ApiTenant>>> GetTenants()
        {
            return RestCall.SendAsync<List<ApiTenant>>(store, HttpMethod.Get, "api/tenants");
        }
    }
}
