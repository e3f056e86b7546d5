/*
 * Contract for storing typed values by key in secure storage and wiping them all.
 */
using System.Threading.Tasks;

namespace CalbeLia.Services.Storage
{
    public interface ISecureStorageService
    {
        Task<T> GetAsync<T>(string key);
        Task SetAsync<T>(string key, T value);
        Task RemoveAllAsync();
    }
}
