/*
 * Turns the server's tenant list into TenantModel items. These stay in the app-lifetime cache
 * until the next sign-in or sign-out clears it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalbeLia.Models;
using CalbeLia.Services.Caching;
using SeltezaRestClient.Services;

namespace CalbeLia.Services.Tenant
{
    /// <summary>
    /// The tenants the signed-in user can see, read once per sign-in.
    /// </summary>
    public class TenantService : ITenantService
    {
        private const string TenantsCacheKey = "Tenants";

        private readonly ISeltezaRestTenantService seltezaRestTenantService;
        private readonly IInMemoryCacheProvider cacheProvider;

        public TenantService(ISeltezaRestTenantService seltezaRestTenantService, IInMemoryCacheProvider cacheProvider)
        {
            this.seltezaRestTenantService = seltezaRestTenantService;
            this.cacheProvider = cacheProvider;
        }

        public Task<IEnumerable<TenantModel>> GetTenantsAsync()
        {
            // The type argument is given explicitly because the factory yields a List, and a Task
            // of List would not convert to the Task of IEnumerable this method returns.
            return cacheProvider.GetOrCreateAppLifeTimeCacheAsync<IEnumerable<TenantModel>>(TenantsCacheKey, async () =>
            {
                var tenants = await seltezaRestTenantService.GetTenants().ResolveDataOrThrow();
                // ToList runs the projection once, so the cache holds a fixed list rather than a
                // query that runs again on every enumeration.
                return tenants.Select(t => new TenantModel
                {
                    TenantId = t.TenantId,
                    CustomerCode = t.CustomerCode,
                    Name = t.Name,
                    IsActive = t.IsActive
                }).ToList();
            });
        }
    }
}
