/*
 * Reads the server's settings through the system REST service and keeps the model in the
 * app-lifetime cache. Only the first call after a sign-in goes to the server.
 */
using System;
using System.Threading.Tasks;
using CalbeLia.Models;
using CalbeLia.Services.Caching;
using SeltezaRestClient.Services;

namespace CalbeLia.Services.System
{
    /// <summary>
    /// The server's settings, read once per sign-in.
    /// </summary>
    public class SystemSettingService : ISystemSettingService
    {
        private const string SystemSettingsCacheKey = "SystemSettings";

        private readonly ISeltezaRestSystemService seltezaRestSystemService;
        private readonly IInMemoryCacheProvider cacheProvider;

        public SystemSettingService(ISeltezaRestSystemService seltezaRestSystemService, IInMemoryCacheProvider cacheProvider)
        {
            this.seltezaRestSystemService = seltezaRestSystemService;
            this.cacheProvider = cacheProvider;
        }

        public Task<SystemSettingsModel> GetSystemSettings()
        {
            return cacheProvider.GetOrCreateAppLifeTimeCacheAsync(SystemSettingsCacheKey, async () =>
            {
                var settings = await seltezaRestSystemService.GetSystemSettings().ResolveDataOrThrow();
                // The text is matched case-sensitively against BackupSizeType's names. A null or
                // unmatched value makes TryParse fail and leaves the enum's default value, without
                // raising an error.
                Enum.TryParse(settings.BackupSizeType, out BackupSizeType backupSizeType);
                return new SystemSettingsModel
                {
                    BackupSizeType = backupSizeType,
                    ShowConsumptionTotalTile = settings.ShowConsumptionTotalTile,
                    ShowDashboard = settings.ShowDashboard
                };
            });
        }
    }
}
