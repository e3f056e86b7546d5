/*
 * Builds the dashboard model from a fresh server call every time, with no caching. The raw
 * consumed-capacity byte count is wrapped by ByteValue.FromBytes. The computer count, the three
 * traffic-light counts and the last-updated value are copied unchanged.
 */
using System.Threading.Tasks;
using CalbeLia.Models;
using SeltezaRestClient.Services;

namespace CalbeLia.Services.Dashboard
{
    public class DashboardService : IDashboardService
    {
        private readonly ISeltezaRestSystemService seltezaRestSystemService;

        public DashboardService(ISeltezaRestSystemService seltezaRestSystemService)
        {
            this.seltezaRestSystemService = seltezaRestSystemService;
        }

        public async Task<DashboardModel> GetDashboardModelAsync()
        {
            var dashboard = await seltezaRestSystemService.GetDashboard().ResolveDataOrThrow();
            return new DashboardModel
            {
                ComputerCount = dashboard.ComputerCount,
                ConsumedCapacity = ByteValue.FromBytes(dashboard.ConsumedCapacityBytes),
                GreenTrafficLight = dashboard.GreenTrafficLight,
                AmberTrafficLight = dashboard.AmberTrafficLight,
                RedTrafficLight = dashboard.RedTrafficLight,
                LastUpdated = dashboard.LastUpdated
            };
        }
    }
}
