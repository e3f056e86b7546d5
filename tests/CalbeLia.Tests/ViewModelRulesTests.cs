/*
 * Checks the rules of the error page and the phone and tablet computer lists against in-memory
 * fakes. ShowError builds an ErrorViewModel over a FakeNetwork and the shared FakeReporting, whose
 * recorded errors the tests inspect. NewList builds either list view model over the shared
 * FakeComputers, which records the page and filter of every request, so the tests assert on the
 * request sequence rather than on the UI. xUnit creates a new class instance per test, so the
 * recorded lists start empty each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using CalbeLia.Exceptions;
using CalbeLia.Models;
using CalbeLia.Services.Computer;
using CalbeLia.Services.Login;
using CalbeLia.Services.Network;
using CalbeLia.Services.System;
using CalbeLia.Utils;
using CalbeLia.ViewModels;
using SeltezaRestClient;
using SeltezaRestClient.Dto;
using SeltezaRestClient.Services;
using Xunit;
using static SeltezaRestClient.Services.ComputerOrderBy;
using static SeltezaRestClient.Services.ComputerTrafficLightStatus;

namespace CalbeLia.Tests
{
    public class ViewModelRulesTests
    {
        private readonly FakeReporting reporting = new FakeReporting();
        private readonly FakeComputers computers = new FakeComputers();

        /// <summary>
        /// Offline, even a ProtocolError counts as no connection. Online, a ConnectFailure status
        /// or a RestException with no error details does too.
        /// </summary>
        public static TheoryData<bool, Exception> NoConnectionCases => new TheoryData<bool, Exception>
        {
            { false, Rest(WebExceptionStatus.ProtocolError) },
            { true, Rest(WebExceptionStatus.ConnectFailure) },
            { true, new RestException(null) },
        };

        /// <summary>
        /// A certificate failure shows its own message and is not tracked. A non-REST exception
        /// gets the generic message and is tracked.
        /// </summary>
        public static TheoryData<Exception, string, bool> ErrorCases => new TheoryData<Exception, string, bool>
        {
            { Rest(WebExceptionStatus.TrustFailure), "The API Url's service certificate could not be validated.", false },
            { new InvalidOperationException(), "An error occurred.", true },
        };

        [Theory]
        [MemberData(nameof(NoConnectionCases))]
        public async Task ErrorPage_ConnectionFailures_ShowNoConnection_Untracked(bool online, Exception error)
        {
            var page = await ShowError(online, error);

            // Compared as a tuple so a failure shows both flags together.
            Assert.Equal((true, false), (page.HasNoConnection, page.IsError));
            Assert.Empty(reporting.Tracked);
        }

        [Theory]
        [MemberData(nameof(ErrorCases))]
        public async Task ErrorPage_OtherFailures_ShowTheirMessage(Exception error, string message, bool tracked)
        {
            var page = await ShowError(true, error);

            Assert.Equal((false, true, message), (page.HasNoConnection, page.IsError, page.ErrorMessage));
            // The tracked errors must be exactly this error when tracked and nothing otherwise.
            Assert.Equal(tracked ? new[] { error } : Array.Empty<Exception>(), reporting.Tracked.Select(t => t.error));
        }

        [Fact]
        public async Task ErrorPage_AnotherRestError_IsTrackedWithItsProperties()
        {
            var error = Rest(WebExceptionStatus.ProtocolError);

            var page = await ShowError(true, error);

            Assert.Equal("An error occurred.", page.ErrorMessage);
            var (tracked, properties) = Assert.Single(reporting.Tracked);
            Assert.Same(error, tracked);
            // Enum values become their names, and the two API messages are joined with a comma, so
            // Disk and full become Disk,full.
            Assert.Equal(new Dictionary<string, string>
            {
                ["WebExceptionStatus"] = "ProtocolError",
                ["HttpStatusCode"] = "InternalServerError",
                ["Url"] = "http://server/api/machines",
                ["Message"] = "Disk,full",
            }, properties);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task ComputerList_FilterAndSortCommands_ToggleTheFilter_AndReloadPageOne(bool tablet)
        {
            var list = NewList(tablet);
            // Starting with Attention makes the first recorded request (1, Attention, Name,
            // ascending).
            await list.InitializeAsync(Attention);
            ICommand light = list.SetTrafficLightFilter, order = list.SetOrderBy;

            light.Execute("Protected");
            light.Execute("Protected");
            light.Execute("UnProtected");
            order.Execute("Name");
            order.Execute("LastBackupDateTime");
            order.Execute("LastBackupDateTime");

            // The first Protected sets the filter and the second clears it back to All, then
            // UnProtected sets it. Name is already the order, so choosing it flips to descending.
            // LastBackupDateTime switches column ascending, and choosing it again flips it. Each
            // change reloads page 1.
            Assert.Equal(new[]
            {
                (1, Attention, Name, true), (1, Protected, Name, true), (1, All, Name, true), (1, UnProtected, Name, true),
                (1, UnProtected, Name, false), (1, UnProtected, LastBackupDateTime, true), (1, UnProtected, LastBackupDateTime, false),
            }, computers.Requests);
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(false, true)]
        [InlineData(true, false)]
        [InlineData(true, true)]
        public async Task ComputerList_LoadMore_StopsWhenAllComputersAreLoaded(bool tablet, bool noTotal)
        {
            // With a total of 62, page 2 brings the count to 62 and loading stops. Without a
            // total, page 3 is requested and returns no rows before loading stops.
            computers.NoTotal = noTotal;
            var list = NewList(tablet);
            await list.InitializeAsync(null);
            ListNotify<ComputerListModel> rows = list.Computers;
            ICommand loadMore = list.LoadMoreCommand;

            // Loading is only offered from the last row; after page 1 the first row is one of 50.
            Assert.False(loadMore.CanExecute(rows.First()));
            // Capped at five rounds so a list that never stops loading fails the assertions
            // instead of looping on.
            for (var i = 0; i < 5 && loadMore.CanExecute(rows.Last()); i++)
            {
                loadMore.Execute(rows.Last());
            }

            Assert.Equal(FakeComputers.Total, rows.Count);
            Assert.Equal(noTotal ? new[] { 1, 2, 3 } : new[] { 1, 2 }, computers.Requests.Select(r => r.Item1));
        }

        private async Task<ErrorViewModel> ShowError(bool online, Exception error)
        {
            var page = new ErrorViewModel(new FakeNetwork { Online = online }, reporting, null);
            await page.InitializeAsync(error);
            return page;
        }

        /// <summary>
        /// dynamic lets one test body call either view model's members, bound at run time.
        /// </summary>
        private dynamic NewList(bool tablet) => tablet
            ? new ComputerListTabletViewModel(computers, new FakeLogin())
            : new ComputerListViewModel(computers, new FakeLogin());

        /// <summary>
        /// Builds a RestException with a fixed status code, URL and two messages; only the
        /// WebException status varies.
        /// </summary>
        private static RestException Rest(WebExceptionStatus status) => new RestException(new RestResultError
        {
            WebExceptionStatus = status,
            HttpStatusCode = HttpStatusCode.InternalServerError,
            Url = new Uri("http://server/api/machines"),
            Messages = new[] { new ApiMessage { Message = "Disk" }, new ApiMessage { Message = "full" } }
        });

        private class FakeNetwork : INetworkConnectivityService
        {
            /// <summary>
            /// Decides what ConnectionOKAsync reports.
            /// </summary>
            public bool Online;
            public Task<bool> ConnectionOKAsync() => Task.FromResult(Online);
        }

        private class FakeReporting : IAppReportingService
        {
            /// <summary>
            /// Every TrackError call is kept in order, with its properties.
            /// </summary>
            public readonly List<(Exception error, IDictionary<string, string> properties)> Tracked = new List<(Exception, IDictionary<string, string>)>();

            public Task TrackError(Exception ex, IDictionary<string, string> properties = null)
            {
                Tracked.Add((ex, properties));
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Only GetLoggedInUserAsync is expected to be called; the rest throw, so any other use
        /// fails the test.
        /// </summary>
        private class FakeLogin : ILoginService
        {
            public Task<UserModel> GetLoggedInUserAsync() => Task.FromResult(new UserModel());
            public Task<(bool isSuccessful, string message)> SignInAsync(string url, string username, string password) => throw new NotSupportedException();
            public Task<SeltezaConnectionState> GetCurrentConnectionState() => throw new NotSupportedException();
            public Task SignOutAsync() => throw new NotSupportedException();
        }

        /// <summary>62 computers served 50 a page; the list's filter is recorded at each request.</summary>
        private class FakeComputers : IComputerService
        {
            public const int Total = 62;
            public bool NoTotal;
            /// <summary>
            /// Fields are page number, traffic light filter, sort column and whether ascending.
            /// </summary>
            public readonly List<(int, ComputerTrafficLightStatus, ComputerOrderBy, bool)> Requests = new List<(int, ComputerTrafficLightStatus, ComputerOrderBy, bool)>();

            public Task<PagedList<ComputerListModel>> GetComputersAsync(int page, ApiComputerFilter filter)
            {
                Requests.Add((page, filter.ComputerTrafficLightStatus, filter.SortOrder.OrderBy, filter.SortOrder.IsAscending));
                // When NoTotal is set, TotalCount stays null, so the list can only find the end
                // from the rows returned.
                var rows = new PagedList<ComputerListModel> { TotalCount = NoTotal ? null : Total };
                // Page n starts at id (n-1)*50: page 1 gives 0 to 49, page 2 gives 50 to 61, page
                // 3 gives none.
                rows.AddRange(Enumerable.Range(0, Total).Skip((page - 1) * 50).Take(50).Select(id => new ComputerListModel { Computer = new ComputerModel { Id = id } }));
                return Task.FromResult(rows);
            }

            public Task SetProtectedColors(IEnumerable<ComputerListModel> computerListModels) => Task.CompletedTask;
            /// <summary>
            /// Detail lookup answers with null rather than throwing.
            /// </summary>
            public Task<ComputerDetailModel> GetComputerDetailAsync(int machineId) => Task.FromResult<ComputerDetailModel>(null);
            /// <summary>
            /// Restore and protection actions are not part of these rules and throw if reached.
            /// </summary>
            public Task<ActionResultModel> RestoreVmVCloudAsync(int machineId, long backupImageId, bool powerOn, bool stripNetworking) => throw new NotSupportedException();
            public Task<ActionResultModel> RestoreVmVMwareAsync(int machineId, long backupImageId, bool powerOn, bool stripNetworking) => throw new NotSupportedException();
            public Task<ActionResultModel> RestoreVmHyperVAsync(int machineId, long backupImageId) => throw new NotSupportedException();
            public Task<ActionResultModel> ProtectAsync(int machineId, int protectionLevelId, string paths = null) => throw new NotSupportedException();
            public Task<ActionResultModel> UnprotectAsync(int machineId, int protectionLevelId) => throw new NotSupportedException();
            public Task<ActionResultModel> BackupAsync(int machineId, int protectionLevelId, string paths = null) => throw new NotSupportedException();
        }
    }
}
