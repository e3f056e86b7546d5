/*
 * Contract for the licence agreement's address and its accepted flag.
 */
using System.Threading.Tasks;

namespace CalbeLia.Services.Startup
{
    public interface IEulaService
    {
        Task<string> GetEulaPdfUrl();
        Task SetEulaAccepted();
        Task<bool> IsEulaAccepted();
    }
}
