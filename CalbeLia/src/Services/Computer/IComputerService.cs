/*
 * Contract for the computer screens: one computer's details, a filtered page of computers,
 * protection colours for list items, and restore, protect, unprotect and backup actions, each
 * reported back as an ActionResultModel.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CalbeLia.Models;
using SeltezaRestClient.Dto;
using SeltezaRestClient.Services;

namespace CalbeLia.Services.Computer
{
    public interface IComputerService
    {
        Task<ComputerDetailModel> GetComputerDetailAsync(int machineId);
        Task SetProtectedColors(IEnumerable<ComputerListModel> computerListModels);
        Task<PagedList<ComputerListModel>> GetComputersAsync(int currentPageIndex, ApiComputerFilter apiComputerFilter);
        Task<ActionResultModel> RestoreVmVCloudAsync(int machineId, long backupImageId, bool powerOn, bool stripNetworking);
        Task<ActionResultModel> RestoreVmVMwareAsync(int machineId, long backupImageId, bool powerOn, bool stripNetworking);
        Task<ActionResultModel> RestoreVmHyperVAsync(int machineId, long backupImageId);
        /// <summary>
        /// For protect and backup, paths is optional and defaults to null.
        /// </summary>
        Task<ActionResultModel> ProtectAsync(int machineId, int protectionLevelId, string paths = null);
        Task<ActionResultModel> UnprotectAsync(int machineId, int protectionLevelId);
        Task<ActionResultModel> BackupAsync(int machineId, int protectionLevelId, string paths = null);
    }
}
