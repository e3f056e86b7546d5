/*
 * Contract that decides whether startup shows the licence agreement or the sign-in page.
 */
using System.Threading.Tasks;

namespace CalbeLia.Services.Startup
{
    public interface ILoadingService
    {
        Task<bool> ShouldNavigateToEula();
        Task<bool> ShouldNavigateToLogin();
    }
}
