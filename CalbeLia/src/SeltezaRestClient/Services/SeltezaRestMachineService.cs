/*
 * Sends the machine requests to the server's REST API: one machine with its details, protection
 * records for several machines, a filtered page of machines, and restore, protect, unprotect and
 * backup actions. Every call goes through RestCall.SendAsync with the injected connection-state
 * store, which supplies the server address and sign-in at the time of the call. The two private
 * classes are the shapes the detail and page responses are read into before they are repacked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using SeltezaRestClient.Dto;

namespace SeltezaRestClient.Services
{
    public class SeltezaRestMachineService : ISeltezaRestMachineService
    {
        private readonly IRestConnectionStateStore store;

        public SeltezaRestMachineService(IRestConnectionStateStore store)
        {
            this.store = store;
        }

        public async Task<RestResult<(ApiMachine computer, ApiProtected protection, List<ApiProtectionLevel> protectionLevelsAvailable, List<ApiBackupImage> machineImages, List<ApiMachineUtilisationMonth> apiMachineUtilisationMonths)>> GetComputerWithDetails(int machineId)
        {
            // One GET returns everything for the machine, and Map unpacks the wrapper's five
            // properties, in order, into the named tuple elements.
            var result = await RestCall.SendAsync<MachineDetails>(store, HttpMethod.Get, $"api/machines/{machineId}");
            return result.Map(d => (d.Machine, d.Protected, d.ProtectionLevels, d.BackupImages, d.UtilisationMonths));
        }

        public Task<RestResult<List<ApiProtected>>> GetComputerApiProtecteds(List<int> machineIds)
        {
            // Each id becomes its own repeated ids key, so ids 3 and 7 give
            // api/machines/protected?ids=3&ids=7. An empty list leaves nothing after the question
            // mark.
            var ids = string.Join("&", machineIds.Select(id => $"ids={id}"));
            return RestCall.SendAsync<List<ApiProtected>>(store, HttpMethod.Get, $"api/machines/protected?{ids}");
        }

        public async Task<RestResult<PagedList<ApiMachine>>> GetComputers(int pageIndex, int pageSize, ApiComputerFilter filter)
        {
            // Paging and sort are always sent. Only LastBackupDateTime maps to lastBackup, and
            // every other OrderBy value is sent as name. For example, page 0, size 20, last backup
            // descending gives
            // api/machines?pageIndex=0&pageSize=20&orderBy=lastBackup&ascending=false.
            var query = $"api/machines?pageIndex={pageIndex}&pageSize={pageSize}"
                        + $"&orderBy={(filter.SortOrder.OrderBy == ComputerOrderBy.LastBackupDateTime ? "lastBackup" : "name")}"
                        + $"&ascending={(filter.SortOrder.IsAscending ? "true" : "false")}";
            // All leaves the traffic-light key out. Any other status is sent as its enum name in
            // lower case.
            if (filter.ComputerTrafficLightStatus != ComputerTrafficLightStatus.All)
            {
                query += $"&trafficLight={filter.ComputerTrafficLightStatus.ToString().ToLowerInvariant()}";
            }
            // A blank customer code is left out, and any other code is escaped but not trimmed.
            if (!string.IsNullOrWhiteSpace(filter.CustomerCode))
            {
                query += $"&customerCode={Uri.EscapeDataString(filter.CustomerCode)}";
            }
            // Search text is trimmed before it is escaped, so "  abc " is sent as search=abc.
            if (!string.IsNullOrWhiteSpace(filter.SearchText))
            {
                query += $"&search={Uri.EscapeDataString(filter.SearchText.Trim())}";
            }

            var result = await RestCall.SendAsync<MachinePage>(store, HttpMethod.Get, query);
            // The page's total count, which may be null, and its items are copied into a
            // PagedList.
            return result.Map(page =>
            {
                var machines = new PagedList<ApiMachine> { TotalCount = page.TotalCount };
                machines.AddRange(page.Items);
                return machines;
            });
        }

        /// <summary>
        /// Each of the action calls POSTs its data to a path under the machine id and returns the
        /// activity the server reports.
        /// </summary>
        public Task<RestResult<ApiActivity>> RestoreVmVCloud(int machineId, ApiRestoreVmVCloudData data)
        {
            return RestCall.SendAsync<ApiActivity>(store, HttpMethod.Post, $"api/machines/{machineId}/restore/vcloud", data);
        }

        public Task<RestResult<ApiActivity>> RestoreVmVMware(int machineId, ApiRestoreVmVMwareData data)
        {
            return RestCall.SendAsync<ApiActivity>(store, HttpMethod.Post, $"api/machines/{machineId}/restore/vmware", data);
        }

        public Task<RestResult<ApiActivity>> RestoreVmHyperV(int machineId, ApiRestoreVmHyperVData data)
        {
            return RestCall.SendAsync<ApiActivity>(store, HttpMethod.Post, $"api/machines/{machineId}/restore/hyperv", data);
        }

        public Task<RestResult<ApiActivity>> Protect(int machineId, ApiProtectData data)
        {
            return RestCall.SendAsync<ApiActivity>(store, HttpMethod.Post, $"api/machines/{machineId}/protect", data);
        }

        public Task<RestResult<ApiActivity>> Unprotect(int machineId, ApiUnprotectData data)
        {
            return RestCall.SendAsync<ApiActivity>(store, HttpMethod.Post, $"api/machines/{machineId}/unprotect", data);
        }

        public Task<RestResult<ApiActivity>> Backup(int machineId, ApiBackupData data)
        {
            return RestCall.SendAsync<ApiActivity>(store, HttpMethod.Post, $"api/machines/{machineId}/backup", data);
        }

        private class MachinePage
        {
            public long? TotalCount { get; set; }
            public List<ApiMachine> Items { get; set; }
        }

        /// <summary>
        /// Shape of the single-machine response; its properties become the tuple returned by
        /// GetComputerWithDetails.
        /// </summary>
        private class MachineDetails
        {
            public ApiMachine Machine { get; set; }
            public ApiProtected Protected { get; set; }
            public List<ApiProtectionLevel> ProtectionLevels { get; set; }
            public List<ApiBackupImage> BackupImages { get; set; }
            public List<ApiMachineUtilisationMonth> UtilisationMonths { get; set; }
        }
    }
}
