/*
 * Contract for listing the tenants visible to the signed-in user.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CalbeLia.Models;

namespace CalbeLia.Services.Tenant
{
    public interface ITenantService
    {
        Task<IEnumerable<TenantModel>> GetTenantsAsync();
    }
}
