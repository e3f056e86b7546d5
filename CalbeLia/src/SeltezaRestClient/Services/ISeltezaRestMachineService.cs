/*
 * Machine operations against the backup service, each returning a RestResult.
 * GetComputerWithDetails returns five related pieces in one named tuple. GetComputers takes a page
 * index, a page size and a filter and returns a PagedList. The protect, unprotect, backup and
 * three restore calls each take their data type and return an ApiActivity.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SeltezaRestClient.Dto;

namespace SeltezaRestClient.Services
{
    public interface ISeltezaRestMachineService
    {
        Task<RestResult<(ApiMachine computer, ApiProtected protection, List<ApiProtectionLevel> protectionLevelsAvailable, List<ApiBackupImage> machineImages, List<ApiMachineUtilisationMonth> apiMachineUtilisationMonths)>> GetComputerWithDetails(int machineId);
        Task<RestResult<List<ApiProtected>>> GetComputerApiProtecteds(List<int> machineIds);
        Task<RestResult<PagedList<ApiMachine>>> GetComputers(int pageIndex, int pageSize, ApiComputerFilter filter);
        Task<RestResult<ApiActivity>> RestoreVmVCloud(int machineId, ApiRestoreVmVCloudData data);
        Task<RestResult<ApiActivity>> RestoreVmVMware(int machineId, ApiRestoreVmVMwareData data);
        Task<RestResult<ApiActivity>> RestoreVmHyperV(int machineId, ApiRestoreVmHyperVData data);
        Task<RestResult<ApiActivity>> Protect(int machineId, ApiProtectData data);
        Task<RestResult<ApiActivity>> Unprotect(int machineId, ApiUnprotectData data);
        Task<RestResult<ApiActivity>> Backup(int machineId, ApiBackupData data);
    }
}
