/*
 * Checks how ComputerService turns fake machine, settings and tenant results into computer details
 * and action results. It covers health from protected levels, which byte size is shown, used
 * capacity, how pasted paths are split and how server errors surface. Tests set public fields of
 * FakeMachines or the settings field first. Service builds a fresh ComputerService on each access,
 * so it sees whatever settings holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalbeLia.Exceptions;
using CalbeLia.Models;
using CalbeLia.Services.Computer;
using CalbeLia.Services.System;
using CalbeLia.Services.Tenant;
using SeltezaRestClient.Dto;
using SeltezaRestClient.Services;
using Xunit;

namespace CalbeLia.Tests
{
    public class ComputerServiceTests
    {
        private readonly FakeMachines machines = new FakeMachines();
        /// <summary>
        /// Defaults to image sizes. A test may replace it, including with null for the no-settings
        /// cases, before touching Service.
        /// </summary>
        private SystemSettingsModel settings = new SystemSettingsModel { BackupSizeType = BackupSizeType.ImageSize };

        private ComputerService Service => new ComputerService(machines, new FakeSettings(settings), new FakeTenants());

        // Each character of levels is one protected level with one policy: '+' within its threshold, '-' outside, '?' unknown.
        [Theory]
        [InlineData(true, "", ComputerHealth.Warning)]
        [InlineData(true, "+-", ComputerHealth.Attention)]
        [InlineData(true, "+?", ComputerHealth.Healthy)]
        [InlineData(false, "", ComputerHealth.Healthy)]
        public async Task Health_FollowsProtectedLevelsAndThresholds_OnlyWithSystemSettings(bool hasSettings, string levels, ComputerHealth health)
        {
            // Expected results, traced: with settings and no levels, Warning; '+-' has a policy
            // outside its threshold, so Attention; '+?' treats the unknown threshold as no
            // problem, so Healthy; without settings, even no levels gives Healthy.
            settings = hasSettings ? settings : null;
            // Each level gets an empty ProtectionLevel and TemplatePolicy, so only
            // IsWithinThreshold differs between levels.
            machines.Levels = levels.Select(c => new ApiProtectedLevel
            {
                ProtectionLevel = new ApiProtectionLevel(),
                Policies = new[] { new ApiPolicy { IsWithinThreshold = c == '?' ? null : c == '+', TemplatePolicy = new ApiTemplatePolicy() } }
            }).ToList();

            Assert.Equal(health, (await Service.GetComputerDetailAsync(1)).ComputerHealth);
        }

        [Theory]
        [InlineData(true, 5, 20)]
        [InlineData(false, 50, 200)]
        public async Task SizeType_PicksTheBytes_AndUsedCapacityIsTheLatestMonth(bool transferred, long imageBytes, long usedBytes)
        {
            // With TransferredSize, the image's 5 transferred bytes are expected; with null
            // settings, its 50 image bytes. Used capacity must come from the entry with the latest
            // Date, which is the middle one (20 or 200), not the last one listed (90 or 900).
            settings = transferred ? new SystemSettingsModel { BackupSizeType = BackupSizeType.TransferredSize } : null;
            machines.Months = new List<ApiMachineUtilisationMonth>
            {
                new() { Date = new DateTime(2024, 3, 1), EndTotalTransferredSizeBytes = 30, EndTotalImageSizeBytes = 300 },
                new() { Date = new DateTime(2024, 5, 1), EndTotalTransferredSizeBytes = 20, EndTotalImageSizeBytes = 200 },
                new() { Date = new DateTime(2024, 4, 1), EndTotalTransferredSizeBytes = 90, EndTotalImageSizeBytes = 900 },
            };

            var detail = await Service.GetComputerDetailAsync(1);

            Assert.Equal(imageBytes, detail.BackupImages.Single().SizeBytes);
            Assert.Equal(usedBytes, detail.UsedBytes.Bytes);
        }

        [Fact]
        public async Task UsedCapacity_WithNoMonths_IsZero()
        {
            // FakeMachines starts with an empty Months list, so there is no month to read.
            Assert.Equal(0, (await Service.GetComputerDetailAsync(1)).UsedBytes.Bytes);
        }

        /// <summary>
        /// Each line is trimmed, \r\n, \r and \n all end a line, and blank lines are dropped, so
        /// the sample gives four paths for protect and backup alike. Null or whitespace-only input
        /// must still send a list, because string.Join throws on a null list; an empty list joins
        /// to "".
        /// </summary>
        [Theory]
        [InlineData(false, " C:\\A \r\n\r\nD:\\B\rE:\\C\n\nF:\\D\n", "C:\\A|D:\\B|E:\\C|F:\\D")]
        [InlineData(true, " C:\\A \r\n\r\nD:\\B\rE:\\C\n\nF:\\D\n", "C:\\A|D:\\B|E:\\C|F:\\D")]
        [InlineData(false, null, "")]
        [InlineData(true, " \r\n ", "")]
        public async Task ProtectAndBackup_SplitPathsByLine(bool backup, string paths, string sent)
        {
            var result = backup ? await Service.BackupAsync(1, 2, paths) : await Service.ProtectAsync(1, 2, paths);

            Assert.True(result.IsSuccess);
            Assert.Equal(sent, string.Join("|", machines.SentPaths));
        }

        [Fact]
        public async Task ActionsAndDetails_TurnServerErrorsIntoMessagesOrExceptions()
        {
            // The two messages are expected back joined by one space, as "Level unknown.". Setting
            // the same error as Details makes HasResult false, so the detail call is expected to
            // throw a RestException carrying that very object.
            var error = new RestResultError { Messages = new[] { new ApiMessage { Message = "Level" }, new ApiMessage { Message = "unknown." } } };
            machines.Answer = new RestResult<ApiActivity> { RestResultError = error };
            machines.Details = error;

            var protect = await Service.ProtectAsync(1, 2);
            var thrown = await Assert.ThrowsAsync<RestException>(() => Service.GetComputerDetailAsync(1));

            Assert.Equal((false, "Level unknown."), (protect.IsSuccess, protect.Message));
            Assert.Same(error, thrown.RestResultError);

            // Answer is the object Send returns, so flagging it here changes the next reply. A
            // login-required answer is expected to throw LoginRequiredException instead of giving
            // a failed result.
            machines.Answer.LoginRequired = true;
            await Assert.ThrowsAsync<LoginRequiredException>(() => Service.BackupAsync(1, 2));
        }

        /// <summary>
        /// Only the detail, Protect and Backup calls are answered; the rest throw
        /// NotSupportedException, so a test that reaches them fails.
        /// </summary>
        private class FakeMachines : ISeltezaRestMachineService
        {
            public List<ApiProtectedLevel> Levels = new List<ApiProtectedLevel>();
            public List<ApiMachineUtilisationMonth> Months = new List<ApiMachineUtilisationMonth>();
            public RestResult<ApiActivity> Answer = new RestResult<ApiActivity> { HasResult = true, Result = new ApiActivity() };
            public RestResultError Details;
            public List<string> SentPaths;

            public Task<RestResult<(ApiMachine computer, ApiProtected protection, List<ApiProtectionLevel> protectionLevelsAvailable, List<ApiBackupImage> machineImages, List<ApiMachineUtilisationMonth> apiMachineUtilisationMonths)>> GetComputerWithDetails(int machineId)
            {
                // One image with 5 transferred and 50 image bytes, the two values the size-type
                // test tells apart.
                var images = new List<ApiBackupImage> { new ApiBackupImage { TransferredSizeBytes = 5, ImageSizeBytes = 50 } };
                return Task.FromResult(new RestResult<(ApiMachine, ApiProtected, List<ApiProtectionLevel>, List<ApiBackupImage>, List<ApiMachineUtilisationMonth>)>
                {
                    HasResult = Details == null,
                    RestResultError = Details,
                    Result = (new ApiMachine { Id = machineId, CustomerCode = "ACME" }, new ApiProtected { ProtectedLevels = Levels }, new List<ApiProtectionLevel>(), images, Months)
                });
            }

            public Task<RestResult<ApiActivity>> Protect(int machineId, ApiProtectData data) => Send(data.Paths);
            public Task<RestResult<ApiActivity>> Backup(int machineId, ApiBackupData data) => Send(data.Paths);

            /// <summary>
            /// Keeps the list as sent, by reference, for the path-splitting assertions, and returns
            /// the shared Answer.
            /// </summary>
            private Task<RestResult<ApiActivity>> Send(List<string> paths)
            {
                SentPaths = paths;
                return Task.FromResult(Answer);
            }

            public Task<RestResult<List<ApiProtected>>> GetComputerApiProtecteds(List<int> machineIds) => throw new NotSupportedException();
            public Task<RestResult<PagedList<ApiMachine>>> GetComputers(int pageIndex, int pageSize, ApiComputerFilter filter) => throw new NotSupportedException();
            public Task<RestResult<ApiActivity>> RestoreVmVCloud(int machineId, ApiRestoreVmVCloudData data) => throw new NotSupportedException();
            public Task<RestResult<ApiActivity>> RestoreVmVMware(int machineId, ApiRestoreVmVMwareData data) => throw new NotSupportedException();
            public Task<RestResult<ApiActivity>> RestoreVmHyperV(int machineId, ApiRestoreVmHyperVData data) => throw new NotSupportedException();
            public Task<RestResult<ApiActivity>> Unprotect(int machineId, ApiUnprotectData data) => throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the settings it was given, null included, for the no-settings cases.
        /// </summary>
        private class FakeSettings : ISystemSettingService
        {
            private readonly SystemSettingsModel settings;
            public FakeSettings(SystemSettingsModel settings) => this.settings = settings;
            public Task<SystemSettingsModel> GetSystemSettings() => Task.FromResult(settings);
        }

        private class FakeTenants : ITenantService
        {
            public Task<IEnumerable<TenantModel>> GetTenantsAsync() => Task.FromResult<IEnumerable<TenantModel>>(new List<TenantModel>());
        }
    }
}
