/*
 * Contract for getting the dashboard figures as a ready model.
 */
using System.Threading.Tasks;
using CalbeLia.Models;

namespace CalbeLia.Services.Dashboard
{
    public interface IDashboardService
    {
        Task<DashboardModel> GetDashboardModelAsync();
    }
}
