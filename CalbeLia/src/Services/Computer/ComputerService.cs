/*
 * Turns machine data from a remote machine service into view models for a computer list and a
 * computer detail screen, and forwards protect, unprotect, backup and VM restore requests to that
 * same service. For the detail screen, one service call returns the computer, its protection, the
 * available levels, its images and its monthly usage. A tenant lookup and the system settings are
 * then fetched, and CreateComputerDetailModel merges it all into one model. For the list,
 * GetComputersAsync maps one page of computers, and SetProtectedColors fills in their level
 * colours afterwards with a single batched request. Each action method wraps the service result
 * with a fixed success message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CalbeLia.Models;
using SeltezaRestClient.Dto;
using SeltezaRestClient.Services;
using CalbeLia.Services.System;
using CalbeLia.Services.Tenant;

namespace CalbeLia.Services.Computer
{
    /// <summary>
    /// Keeps no per-call state in fields; every method works from its arguments and fresh calls to
    /// the injected services.
    /// </summary>
    public class ComputerService : IComputerService
    {
        /// <summary>
        /// Supplies all machine data and receives every protect, unprotect, backup and restore
        /// request.
        /// </summary>
        private readonly ISeltezaRestMachineService seltezaRestMachineService;
        /// <summary>
        /// Read on each detail build to choose the size type, the capacity tile flag and whether
        /// health is computed.
        /// </summary>
        private readonly ISystemSettingService systemSettingService;
        /// <summary>
        /// Used only to build the customer-code lookup that the computer mappings receive.
        /// </summary>
        private readonly ITenantService tenantService;

        /// <summary>
        /// No argument is checked for null, so a null service fails only when a method first uses
        /// it.
        /// </summary>
        public ComputerService(ISeltezaRestMachineService seltezaRestMachineService,
            ISystemSettingService systemSettingService,
            ITenantService tenantService)
        {
            this.seltezaRestMachineService = seltezaRestMachineService;
            this.systemSettingService = systemSettingService;
            this.tenantService = tenantService;
        }

        /// <summary>
        /// Each detail load makes at least three service calls: the machine call, then the tenant
        /// call, then the settings call inside CreateComputerDetailModel.
        /// </summary>
        public async Task<ComputerDetailModel> GetComputerDetailAsync(int machineId)
        {
            var (computer, protection, protectionLevelsAvailable, machineImages, apiMachineUtilisationMonths) = await seltezaRestMachineService.GetComputerWithDetails(machineId).ResolveDataOrThrow();
            var tenantLookupDict = await GetTenantLookupByCustomerCodeAsync();
            // The mapping receives the case-insensitive customer-code lookup built by
            // GetTenantLookupByCustomerCodeAsync.
            var computerModel = computer.ToComputerModel(tenantLookupDict);
            return await CreateComputerDetailModel(computerModel, protection, protectionLevelsAvailable, machineImages, apiMachineUtilisationMonths);
        }

        /// <summary>
        /// The size type must be settled before images and used capacity are built, because both
        /// read it; protection mapping comes first because it does not depend on settings.
        /// </summary>
        private async Task<ComputerDetailModel> CreateComputerDetailModel(ComputerModel computerModel,
            ApiProtected protection,
            List<ApiProtectionLevel> protectionLevelsAvailable,
            List<ApiBackupImage> machineImages,
            List<ApiMachineUtilisationMonth> apiMachineUtilisationMonths)
        {

            // Every protected level must carry a ProtectionLevel and every policy a
            // TemplatePolicy, since both are read directly while the template fields are flattened
            // onto each PolicyModel.
            var computerDetails = new ComputerDetailModel
            {
                Computer = computerModel,
                Protection = new ProtectionModel
                {
                    ProtectedLevels = protection.ProtectedLevels.Select(pl => new ProtectedLevelModel
                    {
                        Id = pl.ProtectionLevel.Id,
                        Name = pl.ProtectionLevel.Name,
                        Description = pl.ProtectionLevel.Description,
                        Color = pl.ProtectionLevel.Color,
                        EntityType = pl.EntityType,
                        EntityId = pl.EntityId,
                        Policies = pl.Policies.Select(p => new PolicyModel
                        {
                            IsWithinThreshold = p.IsWithinThreshold,
                            Id = p.Id,
                            Name = p.Name,
                            Paths = p.Paths,
                            PolicyTypeId = p.TemplatePolicy.PolicyTypeId,
                            WarningThresholdHours = p.TemplatePolicy.WarningThresholdHours,
                            IsFileProtect = p.TemplatePolicy.IsFileProtect,
                            IsImmediate = p.TemplatePolicy.IsImmediate
                        }).ToList()
                    }).ToList()
                }
            };

            // The levels that could be applied are copied in the order the service returns them;
            // Sequence is copied but not used for sorting here.
            computerDetails.Protection.ProtectionLevels = protectionLevelsAvailable.Select(pl => new ProtectionLevelModel
            {
                Id = pl.Id,
                Name = pl.Name,
                Description = pl.Description,
                Color = pl.Color,
                IsBackupNow = pl.IsBackupNow,
                IsManaged = pl.IsManaged,
                IsVisible = pl.IsVisible,
                Sequence = pl.Sequence,
                SupportsFileProtect = pl.SupportsFileProtect,
                SupportsSingleClientBackupNow = pl.SupportsSingleClientBackupNow,
            }).ToList();

            // Used whenever no system settings come back; image size, not transferred size, is
            // then shown for images and used capacity.
            var backupSizeType = BackupSizeType.ImageSize;
            // The settings are awaited after the protection mapping, so they have no effect on
            // which levels or policies are listed.
            var systemSettings = await systemSettingService.GetSystemSettings();
            // With no system settings, ComputerHealth and ShowConsumedCapacityTile keep their
            // defaults, because health is only worked out inside this block.
            if (systemSettings != null)
            {
                backupSizeType = systemSettings.BackupSizeType;
                computerDetails.ShowConsumedCapacityTile = systemSettings.ShowConsumptionTotalTile;

                // Health order matters: no protection at all is Warning, any policy outside its
                // threshold is Attention, otherwise Healthy. A computer with levels but no
                // policies counts as Healthy.
                if (!protection.ProtectedLevels.Any())
                {
                    computerDetails.ComputerHealth = ComputerHealth.Warning;
                }
                else if (protection.ProtectedLevels.SelectMany(l => l.Policies).Any(mp => mp.IsWithinThreshold == false))
                {
                    // Example: two levels whose three policies are within, within and outside
                    // their thresholds give Attention, even though most policies are fine.
                    computerDetails.ComputerHealth = ComputerHealth.Attention;
                }
                else
                {
                    computerDetails.ComputerHealth = ComputerHealth.Healthy;
                }
            }

            // Only TransferredSize selects the transferred bytes; any other size type falls to
            // ImageSize. Example: an image of 2 GB that transferred 500 MB shows 500 MB under
            // TransferredSize and 2 GB otherwise.
            computerDetails.BackupImages = machineImages.Select(mi => new BackupImageModel
            {
                Id = mi.Id,
                SizeBytes = backupSizeType == BackupSizeType.TransferredSize ? mi.TransferredSizeBytes : mi.ImageSizeBytes,
                BackupTime = mi.BackupTime,
                Location = mi.Location,
                BackupTypeId = mi.BackupTypeId,
                PolicyName = mi.PolicyName,
                PolicyTypeId = mi.PolicyTypeId,
                
            })
            .ToObservableCollection();

            // Used capacity is the end total of the most recent month by Date, not a sum across
            // months. With no months it is zero rather than an exception from First.
            if (apiMachineUtilisationMonths.Any())
            {
                // Example: a March month ending at 10 GB and an April month ending at 12 GB give
                // 12 GB. OrderByDescending is stable, so if two months share a Date, the first in
                // input order wins.
                if(backupSizeType == BackupSizeType.TransferredSize)
                    computerDetails.UsedBytes = ByteValue.FromBytes(apiMachineUtilisationMonths
                        .OrderByDescending(m => m.Date)
                        .First().EndTotalTransferredSizeBytes);
                else
                    computerDetails.UsedBytes = ByteValue.FromBytes(apiMachineUtilisationMonths
                        .OrderByDescending(m=> m.Date)
                        .First().EndTotalImageSizeBytes);
            }
            else
            {
                computerDetails.UsedBytes = ByteValue.Zero();
            }

            return computerDetails;
        }

        /// <summary>
        /// The models are changed in place, and Computer.Id must already be set. The sequence is
        /// enumerated twice, once for the ids and once to assign colours, so a materialised
        /// collection should be passed.
        /// </summary>
        public async Task SetProtectedColors(IEnumerable<ComputerListModel> computerListModels)
        {
            // Forces the rest to run as a continuation so the caller gets control back before the
            // request starts.
            await Task.Yield();

            // One request covers every computer in the list rather than one call per computer.
            var protectedComputers = await seltezaRestMachineService.GetComputerApiProtecteds(computerListModels.Select(m => m.Computer.Id).ToList()).ResolveDataOrThrow();

            foreach (var computerListModel in computerListModels)
            {
                // SingleOrDefault throws if the service returns two entries for the same computer;
                // a computer with no entry gets an empty colour list.
                var protectedComputer = protectedComputers?.SingleOrDefault(p => p.EntityId == computerListModel.Computer.Id);

                // Colours follow the order of the protected levels, and duplicate colours are
                // kept. A null result anywhere in the chain becomes an empty list, so
                // ProtectedColors is never left null.
                computerListModel.ProtectedColors = protectedComputer?.ProtectedLevels?.Select(pl => pl.ProtectionLevel.Color)?.ToList()
                                                  ?? new List<string>();
            }
        }

        public async Task<PagedList<ComputerListModel>> GetComputersAsync(int currentPageIndex, ApiComputerFilter apiComputerFilter)
        {
            // Pages are fixed at 50 computers; currentPageIndex is passed through unchanged.
            var apiMachines = await seltezaRestMachineService.GetComputers(currentPageIndex,50, apiComputerFilter).ResolveDataOrThrow();
            // The tenant list is fetched again for every page; no lookup is cached between calls.
            var tenantLookupDict = await GetTenantLookupByCustomerCodeAsync();

            var machineModels = new PagedList<ComputerListModel>();

            // Computers keep the order the service returned them in.
            foreach (var m in apiMachines)
            {
                machineModels.Add(new ComputerListModel
                {
                    Computer = m.ToComputerModel(tenantLookupDict)
                });
            }

            // TotalCount is the count across all pages, so the UI can tell whether more pages
            // exist.
            machineModels.TotalCount = apiMachines.TotalCount;

            return machineModels;
        }

        /// <summary>
        /// The service task is returned without being awaited here, and the fixed message is handed
        /// to ToActionResultModel to build the result.
        /// </summary>
        public Task<ActionResultModel> RestoreVmVCloudAsync(int machineId, long backupImageId, bool powerOn, bool stripNetworking)
        {
            return seltezaRestMachineService.RestoreVmVCloud(machineId, new ApiRestoreVmVCloudData
                                 {
                                     BackupImageId = backupImageId, 
                                     PowerOn = powerOn,
                                     StripNetworking = stripNetworking
                                 })
                                 .ToActionResultModel("Restore VM request has been submitted");
        }
        /// <summary>
        /// Identical to the vCloud restore apart from the payload type and the service method
        /// called.
        /// </summary>
        public Task<ActionResultModel> RestoreVmVMwareAsync(int machineId, long backupImageId, bool powerOn, bool stripNetworking)
        {
            return seltezaRestMachineService.RestoreVmVMware(machineId, new ApiRestoreVmVMwareData
                                 {
                                     BackupImageId = backupImageId, 
                                     PowerOn = powerOn,
                                     StripNetworking = stripNetworking
                                 })
                                 .ToActionResultModel("Restore VM request has been submitted");
        }

        /// <summary>
        /// Hyper-V restores carry only the image id; there are no power-on or networking options.
        /// </summary>
        public Task<ActionResultModel> RestoreVmHyperVAsync(int machineId, long backupImageId)
        {
            return seltezaRestMachineService.RestoreVmHyperV(machineId, new ApiRestoreVmHyperVData
                                 {
                                     BackupImageId = backupImageId, 
                                 })
                                 .ToActionResultModel("Restore VM request has been submitted");
        }

        /// <summary>
        /// Example: "a\r\n\r\n  b \n" gives ["a", "b"], but "a\n   \nb" gives ["a", "", "b"],
        /// because a line of spaces is not empty until after the split and is trimmed to an empty
        /// string.
        /// </summary>
        public Task<ActionResultModel> ProtectAsync(int machineId, int protectionLevelId, string paths = null)
        {
            // Paths arrive as one multi-line string; Windows, old Mac and Unix line endings are
            // all split, blank lines dropped and each path trimmed. Null or whitespace gives an
            // empty list.
            var pathsList = paths.IsTrimmedNullOrEmpty() ? new List<string>() : paths.Split(new[] {"\r\n", "\r", "\n"}, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToList();
            return seltezaRestMachineService.Protect(machineId, new ApiProtectData
                                 {
                                     ProtectionLevelId = protectionLevelId,
                                     Paths = pathsList
                                 })
                                 .ToActionResultModel("Protect request has been submitted");
        }

        /// <summary>
        /// Only the level id is sent; no paths are involved in unprotecting.
        /// </summary>
        public Task<ActionResultModel> UnprotectAsync(int machineId, int protectionLevelId)
        {
            return seltezaRestMachineService.Unprotect(machineId, new ApiUnprotectData
                                 {
                                     ProtectionLevelId = protectionLevelId
                                 })
                                 .ToActionResultModel("Unprotect request has been submitted");
        }

        /// <summary>
        /// The backup targets one protection level by id and carries the same parsed path list as a
        /// protect request.
        /// </summary>
        public Task<ActionResultModel> BackupAsync(int machineId, int protectionLevelId, string paths = null)
        {
            // Same path parsing as ProtectAsync.
            var pathsList = paths.IsTrimmedNullOrEmpty() ? new List<string>() : paths.Split(new[] {"\r\n", "\r", "\n"}, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToList();
            return seltezaRestMachineService.Backup(machineId, new ApiBackupData
                                 {
                                     ProtectionLevelId = protectionLevelId,
                                     Paths = pathsList
                                 })
                                 .ToActionResultModel("Backup Now request has been submitted");
        }

        private async Task<Dictionary<string, TenantModel>> GetTenantLookupByCustomerCodeAsync()
        {
            // The tenants are fetched on every call, so each detail load and each list page pays
            // for one tenant request.
            var tenants = await tenantService.GetTenantsAsync();
            // Customer codes are matched ignoring case. ToDictionary throws if two tenants share a
            // code that differs only in case, or if a code is null.
            return tenants.ToDictionary(k => k.CustomerCode, StringComparer.OrdinalIgnoreCase);
        }
    }
}
