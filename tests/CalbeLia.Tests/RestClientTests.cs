/*
 * Checks the REST client services against a TestServer started afresh for each test. SignInAs gets
 * a token through the user service and puts it, with the base URL, into the in-memory store, and
 * every service built on that store then uses them. Failures come back as RestResult values rather
 * than exceptions, so tests read HasResult, LoginRequired and RestResultError, and AssertError
 * checks the shape of an HTTP error answer. Because each test gets its own server, data a test
 * changes by protecting or backing up never reaches another test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using SeltezaRestClient;
using SeltezaRestClient.Dto;
using SeltezaRestClient.Services;
using Xunit;

namespace CalbeLia.Tests
{
    public class RestClientTests : IAsyncLifetime
    {
        /// <summary>
        /// The msp user's machine count in the server data: 50 fit on the first page and 12 on the
        /// second.
        /// </summary>
        private const int MspMachines = 62;
        /// <summary>
        /// One store shared by every service a test builds, through which they find the address and
        /// token. A null State means not signed in.
        /// </summary>
        private readonly MemoryStore store = new MemoryStore();
        private TestServer server;

        /// <summary>
        /// A new service on each read, which costs nothing because all state sits in store.
        /// </summary>
        private SeltezaRestMachineService Machines => new SeltezaRestMachineService(store);

        public async Task InitializeAsync() => server = await TestServer.StartAsync();

        public async Task DisposeAsync() => await server.DisposeAsync();

        private async Task SignInAs(string username, string password, string baseUrl = null)
        {
            // Defaults to the test server; the trailing-slash test passes its own form of the
            // address.
            baseUrl ??= server.BaseUrl;
            var token = await new SeltezaRestUserService(store).SignIn(baseUrl, username, password);
            Assert.True(token.HasResult);
            // Stores the address as given, so later calls use that same form.
            store.State = new SeltezaConnectionState { BaseUrl = baseUrl, Username = username, Token = token.Result };
        }

        /// <summary>
        /// ProtocolError marks an answer the server gave with an error status, and Single requires
        /// exactly one message.
        /// </summary>
        private static void AssertError<T>(RestResult<T> result, HttpStatusCode status, string message)
        {
            Assert.False(result.HasResult);
            Assert.Equal(WebExceptionStatus.ProtocolError, result.RestResultError.WebExceptionStatus);
            Assert.Equal(status, result.RestResultError.HttpStatusCode);
            Assert.Contains(message, result.RestResultError.Messages.Single().Message);
        }

        [Fact]
        public async Task SignIn_WorksWithATrailingSlash_AndTheTokenIdentifiesTheUser()
        {
            // Trims any trailing slash and adds exactly one, so sign-in and later calls must still
            // reach the API with a trailing slash in the address.
            await SignInAs("msp", "Msp-Pass1", server.BaseUrl.TrimEnd('/') + "/");

            var user = await new SeltezaRestUserService(store).GetCurrentUser();

            Assert.Equal("msp", user.Result.Username);
            Assert.True(user.Result.IsMsp);
        }

        [Fact]
        public async Task SignIn_WrongPassword_GivesTheServersMessage_AndAnUnknownOrNoTokenMeansLoginRequired()
        {
            var signIn = await new SeltezaRestUserService(store).SignIn(server.BaseUrl, "msp", "wrong");
            // A wrong password is a 400 that does not ask for a new login.
            AssertError(signIn, HttpStatusCode.BadRequest, "incorrect");
            Assert.False(signIn.LoginRequired);

            // A token the server does not know gives a 401 and LoginRequired.
            store.State = new SeltezaConnectionState { BaseUrl = server.BaseUrl, Username = "msp", Token = "expired" };
            var dashboard = await new SeltezaRestSystemService(store).GetDashboard();
            Assert.True(dashboard.LoginRequired);
            AssertError(dashboard, HttpStatusCode.Unauthorized, "sign in");

            // With no state at all, the client also reports LoginRequired.
            store.State = null;
            Assert.True((await new SeltezaRestSystemService(store).GetDashboard()).LoginRequired);
        }

        [Theory]
        [InlineData("http://127.0.0.1:1", WebExceptionStatus.ConnectFailure)]
        [InlineData("http://no-such-host.invalid", WebExceptionStatus.NameResolutionFailure)]
        [InlineData("https://SERVER", WebExceptionStatus.TrustFailure)]
        public async Task UnreachableServer_GivesTheTransportStatus(string baseUrl, WebExceptionStatus status)
        {
            // TLS to the plain-HTTP server fails its handshake, as a bad certificate does.
            baseUrl = baseUrl.Replace("SERVER", new Uri(server.BaseUrl).Authority);
            // No HTTP answer comes back, so HttpStatusCode is null and only the transport status
            // and the URL tell the cases apart. Port 1 refuses the connection, the .invalid name
            // never resolves, and https to the plain server fails the handshake.
            var result = await new SeltezaRestUserService(store).SignIn(baseUrl, "msp", "Msp-Pass1");

            Assert.False(result.HasResult);
            Assert.False(result.LoginRequired);
            Assert.Equal(status, result.RestResultError.WebExceptionStatus);
            Assert.Null(result.RestResultError.HttpStatusCode);
            Assert.StartsWith(baseUrl, result.RestResultError.Url.ToString());
        }

        [Fact]
        public async Task MachineList_PagesFiftyAtATimeInNameOrder_WithTheTotal()
        {
            await SignInAs("msp", "Msp-Pass1");
            // Ascending by name, with no status, tenant or search filter.
            var filter = Filter(ComputerTrafficLightStatus.All, "", "", ComputerOrderBy.Name, true);

            var first = (await Machines.GetComputers(1, 50, filter)).Result;
            var second = (await Machines.GetComputers(2, 50, filter)).Result;

            Assert.Equal(50, first.Count);
            // 62 minus 50 leaves 12 on page 2.
            Assert.Equal(MspMachines - 50, second.Count);
            Assert.Equal(MspMachines, first.TotalCount);
            var names = first.Concat(second).Select(m => m.DisplayName).ToList();
            // The order holds across the page boundary, ignoring case.
            Assert.Equal(names.OrderBy(n => n, StringComparer.OrdinalIgnoreCase), names);
            // Distinct ids confirm that the two pages do not overlap.
            Assert.Equal(MspMachines, first.Concat(second).Select(m => m.Id).Distinct().Count());
        }

        [Theory]
        [InlineData(ComputerTrafficLightStatus.Attention, "", "", ComputerOrderBy.LastBackupDateTime, 12)]
        [InlineData(ComputerTrafficLightStatus.All, "globex", "TEST", ComputerOrderBy.Name, 15)]
        public async Task MachineList_FiltersAndSortsDescending(ComputerTrafficLightStatus status, string customerCode, string search, ComputerOrderBy orderBy, int total)
        {
            await SignInAs("msp", "Msp-Pass1");

            // false sorts descending. Both cases fit on one page of 50, so Count equals
            // TotalCount.
            var page = (await Machines.GetComputers(1, 50, Filter(status, customerCode, search, orderBy, false))).Result;

            Assert.Equal(total, page.TotalCount);
            Assert.Equal(total, page.Count);
            Assert.All(page, m =>
            {
                Assert.True(status == ComputerTrafficLightStatus.All || m.TrafficLightStatus == status);
                // An empty customer code or the status All means no filter, and an empty search
                // always matches.
                Assert.True(customerCode == "" || m.CustomerCode.Equals(customerCode, StringComparison.OrdinalIgnoreCase));
                Assert.Contains(search, m.DisplayName, StringComparison.OrdinalIgnoreCase);
            });
            // Name keys are lowercased to match a case-insensitive sort. Dates use the round-trip
            // format, whose text orders like the times when they share a kind. A machine with no
            // backup gives null, which the ordinal comparer puts last in descending order.
            var keys = page.Select(m => orderBy == ComputerOrderBy.Name ? m.DisplayName.ToLowerInvariant() : m.LastSuccessfulBackupDate?.ToString("o")).ToList();
            Assert.Equal(keys.OrderByDescending(k => k, StringComparer.Ordinal), keys);
        }

        [Fact]
        public async Task MachineDetails_CarryProtectionImagesAndUsage()
        {
            await SignInAs("msp", "Msp-Pass1");

            // Machine 1 is acme-fs01. The details come back as one tuple of machine, protection,
            // levels, images and usage months.
            var (computer, protection, levels, images, months) = (await Machines.GetComputerWithDetails(1)).Result;
            // Asks for the protection of several machines in one call; the order of the answer is
            // not relied on.
            var protecteds = (await Machines.GetComputerApiProtecteds(new List<int> { 3, 4, 8 })).Result;

            Assert.Equal("acme-fs01", computer.DisplayName);
            Assert.Equal(ComputerTrafficLightStatus.Protected, computer.TrafficLightStatus);
            Assert.True(computer.IsInVCloud);
            Assert.Contains("\"VAppName\":\"FileServices\"", computer.AdditionalData);
            var gold = Assert.Single(protection.ProtectedLevels);
            Assert.Equal(("Gold", "#FFC107", "Machine", 1), (gold.ProtectionLevel.Name, gold.ProtectionLevel.Color, gold.EntityType, gold.EntityId));
            Assert.Equal((true, 40), (Assert.Single(gold.Policies).IsWithinThreshold, gold.Policies.Single().TemplatePolicy.PolicyTypeId));
            Assert.Equal(7, levels.Count);
            Assert.Contains(levels, l => l.IsBackupNow && l.SupportsFileProtect);
            Assert.Equal(new[] { 40, 40 }, images.Select(i => i.PolicyTypeId));
            // The latest month's total is 120000000000 bytes, which the app's details page shows
            // as 120 GB.
            Assert.Equal(120000000000, months.OrderBy(m => m.Date).Last().EndTotalImageSizeBytes);

            Assert.Equal(new[] { 3, 4, 8 }, protecteds.Select(p => p.EntityId).OrderBy(id => id));
            // Machine 3's only policy is over its threshold, machine 4 has no levels, and machine
            // 8 has a customer level before its machine level.
            Assert.False(protecteds.Single(p => p.EntityId == 3).ProtectedLevels.Single().Policies.Single().IsWithinThreshold);
            Assert.Empty(protecteds.Single(p => p.EntityId == 4).ProtectedLevels);
            Assert.Equal(new[] { "Customer", "Machine" }, protecteds.Single(p => p.EntityId == 8).ProtectedLevels.Select(l => l.EntityType));
        }

        [Fact]
        public async Task TenantsDashboardAndSettings_AreRead()
        {
            await SignInAs("msp", "Msp-Pass1");

            var tenants = (await new SeltezaRestTenantService(store).GetTenants()).Result;
            var dashboard = (await new SeltezaRestSystemService(store).GetDashboard()).Result;

            Assert.Equal(2, tenants.Count);
            Assert.Equal(MspMachines, dashboard.ComputerCount);
            Assert.True(dashboard.ConsumedCapacityBytes > 0);
            Assert.Equal("ImageSize", (await new SeltezaRestSystemService(store).GetSystemSettings()).Result.BackupSizeType);
        }

        [Fact]
        public async Task ProtectBackupUnprotectAndRestore_ChangeTheMachine()
        {
            // The steps run in order on one server, each reading the state the previous one left.
            await SignInAs("msp", "Msp-Pass1");

            // Protects machine 4 with level 4 and one path, which comes back on its policy.
            Assert.True((await Machines.Protect(4, new ApiProtectData { ProtectionLevelId = 4, Paths = new List<string> { @"C:\Data" } })).HasResult);
            var (computer, protection, _, _, _) = (await Machines.GetComputerWithDetails(4)).Result;
            Assert.Equal(ComputerTrafficLightStatus.Protected, computer.TrafficLightStatus);
            Assert.Equal(new[] { @"C:\Data" }, protection.ProtectedLevels.Single().Policies.Single().Paths);

            // Level 6 takes an immediate backup, which becomes the machine's only image and sets
            // its last successful backup time.
            Assert.True((await Machines.Backup(4, new ApiBackupData { ProtectionLevelId = 6, Paths = new List<string>() })).HasResult);
            var (afterBackup, _, _, images, _) = (await Machines.GetComputerWithDetails(4)).Result;
            Assert.Equal("Immediate file backup", Assert.Single(images).PolicyName);
            Assert.Equal(images[0].BackupTime, afterBackup.LastSuccessfulBackupDate);

            // Removing level 4 returns the machine to unprotected.
            Assert.True((await Machines.Unprotect(4, new ApiUnprotectData { ProtectionLevelId = 4 })).HasResult);
            Assert.Equal(ComputerTrafficLightStatus.UnProtected, (await Machines.GetComputerWithDetails(4)).Result.computer.TrafficLightStatus);

            // Machine 7 has a single image, and it is a VMware one.
            var vmwareImage = (await Machines.GetComputerWithDetails(7)).Result.machineImages.Single().Id;
            var restore = await Machines.RestoreVmVMware(7, new ApiRestoreVmVMwareData { BackupImageId = vmwareImage, PowerOn = true });
            Assert.Contains("gx-test03", restore.Result.Description);
            // The same image is refused for Hyper-V and vCloud restores with a 400 that names the
            // kind.
            AssertError(await Machines.RestoreVmHyperV(7, new ApiRestoreVmHyperVData { BackupImageId = vmwareImage }), HttpStatusCode.BadRequest, "Hyper-V");
            AssertError(await Machines.RestoreVmVCloud(7, new ApiRestoreVmVCloudData { BackupImageId = vmwareImage }), HttpStatusCode.BadRequest, "vCloud");
        }

        /// <summary>
        /// Empty strings mean no tenant filter and no search.
        /// </summary>
        private static ApiComputerFilter Filter(ComputerTrafficLightStatus status, string customerCode, string search, ComputerOrderBy orderBy, bool ascending)
        {
            return new ApiComputerFilter
            {
                ComputerTrafficLightStatus = status,
                CustomerCode = customerCode,
                SearchText = search,
                SortOrder = new SortOrder<ComputerOrderBy> { OrderBy = orderBy, IsAscending = ascending }
            };
        }

        /// <summary>
        /// Keeps the connection state in a property. Clear stores null, which the services read as
        /// signed out.
        /// </summary>
        private class MemoryStore : IRestConnectionStateStore
        {
            public SeltezaConnectionState State { get; set; }
            public Task<SeltezaConnectionState> GetAsync() => Task.FromResult(State);
            /// <summary>
            /// Assigns the state and returns a finished task, so callers that await it never wait.
            /// </summary>
            public Task SetAsync(SeltezaConnectionState seltezaConnectionState) => Task.FromResult(State = seltezaConnectionState);
            public Task Clear() => SetAsync(null);
        }
    }
}
