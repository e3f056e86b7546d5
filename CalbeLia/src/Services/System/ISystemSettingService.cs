/*
 * Contract for reading the server's settings as a model.
 */
using System.Threading.Tasks;
using CalbeLia.Models;

namespace CalbeLia.Services.System
{
    public interface ISystemSettingService
    {
        Task<SystemSettingsModel> GetSystemSettings();
    }
}
