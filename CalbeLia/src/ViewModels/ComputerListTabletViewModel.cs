/*
 * Backs a tablet screen that shows a paged, filterable list of computers beside a detail pane for
 * one computer. Changes to the status filter, sort order, tenant or search text all end in
 * ReloadComputersFromPage1, which resets paging so that LoadMachines clears the list and fetches
 * page 1 through the computer service. LoadMoreCommand then appends further pages while the shared
 * CurrentPageIndex and HasMoreItems allow it. After page 1 arrives, the first computer's details
 * go through LoadDetails, which also rebuilds the toolbar from the actions that computer allows.
 * Protect, backup and restore actions open modal popups, and the protect and backup calls read
 * SelectedProtectionLevel from this instance.
 */
using Acr.UserDialogs;
using CalbeLia.Models;
using CalbeLia.Services.Computer;
using CalbeLia.Services.Login;
using CalbeLia.Services.UI;
using CalbeLia.Utils;
using CalbeLia.ViewModels.Base;
using SeltezaRestClient.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using SortOrder = SeltezaRestClient.Services.SortOrder<SeltezaRestClient.Services.ComputerOrderBy>;

namespace CalbeLia.ViewModels
{
    public class ComputerListTabletViewModel : ViewModelBase
    {
        private readonly IComputerService computerService;
        private readonly ILoginService loginService;
        /// <summary>
        /// Bound flag that is true only while LoadComputerDetailsCommandMethod is fetching a
        /// computer's details.
        /// </summary>
        private bool _computersDeatilLoaded = false;
        /// <summary>
        /// The 1-based number of the next page to request. Set back to 1 for a fresh load, and
        /// raised by one after each page that returns items.
        /// </summary>
        private int CurrentPageIndex { get; set; } = 1;
        /// <summary>
        /// Cleared once the list holds as many items as the server's total, or when a page comes
        /// back empty. CanLoadMore reads it to stop paging.
        /// </summary>
        private bool HasMoreItems { get; set; } = true;
        private ComputerListModel _DefaultComputer;
        /// <summary>
        /// The single filter sent with every page request. It starts with all traffic-light
        /// statuses, empty search text and name ascending. The commands below change it in place
        /// and then raise the matching property notifications themselves.
        /// </summary>
        private ApiComputerFilter apiComputerFilter = new ApiComputerFilter
        {
            ComputerTrafficLightStatus = ComputerTrafficLightStatus.All,
            SearchText = "",
            SortOrder = new SortOrder
            {
                OrderBy = ComputerOrderBy.Name,
                IsAscending = true,
            }
        };
        private List<ToolbarItem> toolbarItems;
        public ListNotify<ComputerListModel> Computers { get; set; } = new ListNotify<ComputerListModel>();
        bool isPullToRefreshRefreshing = false;
        string searchText;
        long totalComputers = 0;
        private bool isUserMsp = false;
        /// <summary>
        /// Sentinel for "no tenant". Its empty CustomerCode makes HasTenantFilter false, so
        /// ApiTenantToFilterBy never holds null.
        /// </summary>
        private static readonly TenantModel NoFilterApiTenant = new TenantModel { CustomerCode = string.Empty, Name = "", IsActive = true, TenantId = -1 };
        private TenantModel apiTenantToFilterBy = NoFilterApiTenant;

        /// <summary>
        /// Created here directly rather than passed to the constructor. It is used only for the
        /// toast messages below.
        /// </summary>
        private readonly IDialogService dialogService = new DialogService();

        /// <summary>
        /// The parameterless constructor below leaves both services null, so InitializeAsync and
        /// LoadMachines need this one.
        /// </summary>
        public ComputerListTabletViewModel(IComputerService computerService, ILoginService loginService)
        {
            this.computerService = computerService;
            this.loginService = loginService;
        }

        public ComputerListTabletViewModel() { }

        public bool ComputersDeatilLoaded
        {
            get => _computersDeatilLoaded;
            set
            {
                _computersDeatilLoaded = value;
                OnPropertyChanged("ComputersDeatilLoaded");
            }
        }
        /// <summary>
        /// A new command object is built on each read of this property. The same holds for the
        /// other expression-bodied commands in this class.
        /// </summary>
        public ICommand LoadComputerDetailsCommand => new AsyncCommand<ComputerListModel>(LoadComputerDetailsCommandMethod);

        public ComputerListModel DefaultComputer
        {
            // While Computers is non-null, the getter returns the stored value, which may itself
            // be null. If Computers is null, it returns a fresh empty model.
            get
            {
                if (Computers != null)
                {
                    return _DefaultComputer;
                }
                else
                {
                    return new ComputerListModel();
                }
            }
            // The setter ignores an equal value and any value while Computers is null, so no
            // notification fires in those cases.
            set
            {
                if (_DefaultComputer != value)
                {
                    if (Computers != null)
                    {
                        _DefaultComputer = value;
                        OnPropertyChanged("DefaultComputer");
                    }
                }
            }
        }

        private Timer SearchTextTimer { get; set; }

        public ApiComputerFilter ApiComputerFilter
        {
            set
            {
                apiComputerFilter = value;
                OnPropertyChanged("ApiComputerFilter");
            }
            get => apiComputerFilter;
        }

        public List<ToolbarItem> ToolbarItems
        {
            set { toolbarItems = value; OnPropertyChanged("ToolbarItems"); }
            get => toolbarItems;
        }

        /// <summary>
        /// The can-execute check lets a list's item-appearing trigger load the next page only when
        /// the item shown is the last one loaded.
        /// </summary>
        public ICommand LoadMoreCommand
        {
            get { return new AsyncCommand<ComputerListModel>(LoadMachines, CanLoadMore); }
        }

        public ICommand ComputerSelectedCommand => new AsyncCommand<ComputerListModel>(ComputerSelected);

        /// <summary>
        /// The finally block clears the refresh indicator even if the reload throws. If a load is
        /// already running, the reload returns at once and the indicator drops right away.
        /// </summary>
        public ICommand RefreshCommand => new AsyncCommand(async () =>
        {
            try
            {
                IsPullToRefreshRefreshing = true;
                await ReloadComputersFromPage1();
            }
            finally
            {
                IsPullToRefreshRefreshing = false;
            }
        });

        /// <summary>
        /// Only the traffic-light status and the tenant count as a filter. The search text and sort
        /// order do not.
        /// </summary>
        public bool IsFilterApplied => ApiComputerFilter.ComputerTrafficLightStatus != ComputerTrafficLightStatus.All || HasTenantFilter;

        public bool HasTenantFilter => !ApiComputerFilter.CustomerCode.IsTrimmedNullOrEmpty();

        public TenantModel ApiTenantToFilterBy
        {
            get => apiTenantToFilterBy;
            // A null value stores the sentinel and clears the customer code in the shared filter.
            // The code set on the filter is what HasTenantFilter and the request read. For
            // example, a tenant with code "ABC" sets CustomerCode "ABC", and null sets it back to
            // empty.
            set
            {
                apiTenantToFilterBy = value ?? NoFilterApiTenant;
                ApiComputerFilter.CustomerCode = value?.CustomerCode ?? string.Empty;
                OnPropertyChanged("ApiTenantToFilterBy");
                OnPropertyChanged("IsFilterApplied");
                OnPropertyChanged("HasTenantFilter");
            }
        }

        /// <summary>
        /// Tapping the active status again turns the filter off. If Protected is active, Protected
        /// gives All, while Attention gives Attention. An argument that does not parse as a status
        /// does nothing. The notifications refresh each status flag bound in the view before the
        /// list reloads.
        /// </summary>
        public ICommand SetTrafficLightFilter => new AsyncCommand(async (arg) =>
        {
            if (Enum.TryParse(arg.ToString(), out ComputerTrafficLightStatus trafficLightStatus))
            {
                ApiComputerFilter.ComputerTrafficLightStatus = ApiComputerFilter.ComputerTrafficLightStatus == trafficLightStatus
                    ? ComputerTrafficLightStatus.All
                    : trafficLightStatus;

                OnPropertyChanged("SetTrafficLightFilter");
                OnPropertyChanged("IsTrafficLightStatusProtected");
                OnPropertyChanged("IsTrafficLightStatusUnProtected");
                OnPropertyChanged("IsTrafficLightStatusAttention");
                OnPropertyChanged("IsTrafficLightStatusAll");

                await SetFilterChanged(ApiComputerFilter);
            }
        });

        /// <summary>
        /// Acts as a toggle. With a tenant filter set, the button clears it and reloads. Without
        /// one, it opens the tenant picker modally and passes this view model as its navigation
        /// data.
        /// </summary>
        public ICommand ShowTenantPopup => new AsyncCommand(async () =>
        {
            if (!ApiComputerFilter.CustomerCode.IsTrimmedNullOrEmpty())
            {
                await SetFilterByTenant(null);
            }
            else
            {
                await NavigationService.NavigateToPopupAsync<ComputerListTenantFilterViewModel>(this, modal: true);
            }
        });

        /// <summary>
        /// Sets the tenant, which also updates the filter's customer code, then reloads from page
        /// 1. A null tenant removes the tenant filter.
        /// </summary>
        public Task SetFilterByTenant(TenantModel apiTenantToFilterBy)
        {
            ApiTenantToFilterBy = apiTenantToFilterBy;
            return SetFilterChanged(ApiComputerFilter);
        }

        /// <summary>
        /// Tapping the active sort column flips its direction, and a new column always starts
        /// ascending. For example, Name ascending becomes Name descending on a second Name tap. A
        /// LastBackupDateTime tap then gives LastBackupDateTime ascending. An unparseable argument
        /// does nothing.
        /// </summary>
        public ICommand SetOrderBy => new AsyncCommand(async (arg) =>
        {
            if (Enum.TryParse(arg.ToString(), out ComputerOrderBy orderBy))
            {
                if (ApiComputerFilter.SortOrder.OrderBy == orderBy)
                {
                    ApiComputerFilter.SortOrder.IsAscending = !ApiComputerFilter.SortOrder.IsAscending;
                }
                else
                {
                    ApiComputerFilter.SortOrder.OrderBy = orderBy;
                    ApiComputerFilter.SortOrder.IsAscending = true;
                }


                OnPropertyChanged("SetOrderBy");

                OnPropertyChanged("IsOrderByAscending");

                OnPropertyChanged("IsOrderByName");
                OnPropertyChanged("IsOrderByLastBackupDateTime");


                await SetFilterChanged(ApiComputerFilter);
            }
        });

        public bool IsOrderByName => ApiComputerFilter.SortOrder.OrderBy == ComputerOrderBy.Name;
        public bool IsOrderByLastBackupDateTime => ApiComputerFilter.SortOrder.OrderBy == ComputerOrderBy.LastBackupDateTime;

        public bool IsOrderByAscending => ApiComputerFilter.SortOrder.IsAscending;

        public bool IsTrafficLightStatusProtected => ApiComputerFilter.ComputerTrafficLightStatus == ComputerTrafficLightStatus.Protected;
        public bool IsTrafficLightStatusUnProtected => ApiComputerFilter.ComputerTrafficLightStatus == ComputerTrafficLightStatus.UnProtected;
        public bool IsTrafficLightStatusAttention => ApiComputerFilter.ComputerTrafficLightStatus == ComputerTrafficLightStatus.Attention;
        public bool IsTrafficLightStatusAll => ApiComputerFilter.ComputerTrafficLightStatus == ComputerTrafficLightStatus.All;

        /// <summary>
        /// The same filter object is usually passed back in, since callers mutate it first. The
        /// setter and the IsFilterApplied notification make bound views re-read it before the
        /// reload.
        /// </summary>
        public Task SetFilterChanged(ApiComputerFilter apiComputerFilter)
        {
            ApiComputerFilter = apiComputerFilter;

            OnPropertyChanged("IsFilterApplied");

            return ReloadComputersFromPage1();
        }

        public bool IsPullToRefreshRefreshing
        {
            get { return isPullToRefreshRefreshing; }
            set
            {
                isPullToRefreshRefreshing = value;
                OnPropertyChanged("IsPullToRefreshRefreshing");
            }
        }

        public string SearchText
        {
            get { return searchText; }
            // Every change raises its notification and restarts the debounce timer, so the list
            // reloads once typing pauses.
            set
            {
                searchText = value;
                OnPropertyChanged("SearchText");
                SearchTextChanged();
            }
        }

        public long TotalComputers
        {
            get { return totalComputers; }
            set
            {
                totalComputers = value;
                OnPropertyChanged("TotalComputers");
            }
        }

        public bool IsUserMsp
        {
            get { return isUserMsp; }
            set
            {
                isUserMsp = value;
                OnPropertyChanged("IsUserMsp");
                OnPropertyChanged("IsUserTenant");
            }
        }

        /// <summary>
        /// MSP and tenant users are exclusive here. This flag is the inverse of IsUserMsp, which
        /// raises its notification too.
        /// </summary>
        public bool IsUserTenant => !IsUserMsp;

        private List<TenantModel> tenants = new List<TenantModel>();

        public List<TenantModel> Tenants
        {
            get => tenants;
            set
            {
                tenants = value;
                OnPropertyChanged("Tenants");
            }
        }

        /// <summary>
        /// Sets the detail pane to the summary tab and takes an optional traffic-light status from
        /// navigation. Any other navigation data resets the status to All. The filter is changed in
        /// place, so the notifications after the user lookup make the view re-read the status
        /// flags.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            SetSummary();
            if (navigationData is ComputerTrafficLightStatus)
            {
                ApiComputerFilter.ComputerTrafficLightStatus = (ComputerTrafficLightStatus)navigationData;
            }
            else
            {
                ApiComputerFilter.ComputerTrafficLightStatus = ComputerTrafficLightStatus.All;
            }

            // Before any computer is loaded, the toolbar holds only Refresh. LoadDetails replaces
            // it later.
            ToolbarItems = new List<ToolbarItem>
                {
                  new ToolbarItem
                    {
                        Text = "Refresh",
                        Command = RefreshCommand,
                        Order = ToolbarItemOrder.Secondary
                    }
                };

            // The logged-in user decides the MSP or tenant mode. This lookup must finish before
            // the first load.
            var loggedInUser = await loginService.GetLoggedInUserAsync();
            IsUserMsp = loggedInUser.IsMsp;

            OnPropertyChanged("IsFilterApplied");

            OnPropertyChanged("IsTrafficLightStatusProtected");
            OnPropertyChanged("IsTrafficLightStatusUnProtected");
            OnPropertyChanged("IsTrafficLightStatusAttention");
            OnPropertyChanged("IsTrafficLightStatusAll");

            // The field is written directly, not through SearchText, so it does not start the
            // debounce timer and trigger a second reload.
            searchText = string.Empty;

            await ReloadComputersFromPage1();
        }

        /// <summary>
        /// Disposing the timer stops a pending debounced reload once the page is gone. The next
        /// keystroke creates a fresh timer.
        /// </summary>
        public override Task DisappearingAsync(VisualElement view)
        {
            SearchTextTimer?.Dispose();
            SearchTextTimer = null;
            return Task.CompletedTask;
        }

        private void SearchTextChanged()
        {
            // Debounce for typing. Each change restarts one 500 ms one-shot timer, so the reload
            // runs once, 500 ms after the last keystroke. Timeout.Infinite keeps the timer from
            // repeating. The callback runs on a thread-pool thread and hands the reload to the UI
            // thread, which owns the list and the busy state; the task it starts is not awaited.
            if (SearchTextTimer == null)
                SearchTextTimer = new Timer(_ => Device.BeginInvokeOnMainThread(() => ReloadComputersFromPage1()), null, 500, Timeout.Infinite);
            else
                SearchTextTimer.Change(500, Timeout.Infinite);
        }

        /// <summary>
        /// All four conditions must hold: nothing is loading, more items exist, the list is
        /// non-empty, and the item passed is the last one shown. An item that appears mid-list
        /// never starts a page load.
        /// </summary>
        private bool CanLoadMore(ComputerListModel computerModel)
        {
            return !IsBusy &&
                    HasMoreItems &&
                    Computers.Count > 0 &&
                    Computers.Last() == computerModel;
        }

        /// <summary>
        /// A reload requested while a load is running is dropped, not queued. Resetting the page to
        /// 1 makes LoadMachines replace the list instead of appending.
        /// </summary>
        private Task ReloadComputersFromPage1()
        {
            if (IsBusy) return Task.CompletedTask;

            CurrentPageIndex = 1;
            return LoadMachines();
        }

        /// <summary>
        /// Loads the page given by CurrentPageIndex inside RunWithBusy. Page 1 clears the list
        /// first. The old items are kept aside so their protected colors can carry over.
        /// </summary>
        private async Task LoadMachines()
        {
            if (IsBusy) return;

            await RunWithBusy(async () =>
            {
                var existingComputerModels = new List<ComputerListModel>();

                if (CurrentPageIndex == 1)
                {
                    existingComputerModels = Computers.ToList();
                    Computers.Clear();
                }

                // The current search text is copied into the shared filter just before each
                // request, so paging keeps the same search.
                apiComputerFilter.SearchText = SearchText;
                var computers = await computerService.GetComputersAsync(CurrentPageIndex, apiComputerFilter);
                if (computers != null && computers.Any())
                {
                    // HasMoreItems compares the loaded count with the server's total. For example,
                    // a first page of 20 with TotalCount 45 leaves 20 of 45, so paging continues
                    // at page 2. A missing total counts as 0.
                    CurrentPageIndex++;
                    Computers.AddRange(computers);
                    TotalComputers = computers.TotalCount ?? 0;
                    HasMoreItems = Computers.Count != TotalComputers;
                    // Matches by computer Id. Reloaded computers keep their earlier protected
                    // colors until the background SetProtectedColors call sets new ones.
                    if (existingComputerModels.Any())
                    {
                        foreach (var computer in computers)
                        {
                            var existingComputerModel = existingComputerModels.FirstOrDefault(c => c.Computer.Id == computer.Computer.Id);

                            if (existingComputerModel != null)
                            {
                                computer.ProtectedColors = existingComputerModel.ProtectedColors;
                            }
                        }
                    }

                    // Colors are computed in the background and not awaited, so the list shows
                    // before they are ready.
                    FireAndForgetTask.Run(() =>
                    {
                        computerService.SetProtectedColors(computers).ConfigureAwait(false);
                    });
                    // The first computer of the first page is loaded into the detail pane; later
                    // pages keep the one shown. The returned task is not awaited here.
                    if (CurrentPageIndex == 2)
                        LoadComputerDetailsCommandMethod(computers.FirstOrDefault());
                }
                else
                {
                    // An empty or null page ends paging, so CanLoadMore returns false until the
                    // next reload.
                    TotalComputers = 0;
                    HasMoreItems = false;
                }

            });
        }

        /// <summary>
        /// Navigates to the full details page for the tapped computer rather than filling the side
        /// pane.
        /// </summary>
        private Task ComputerSelected(ComputerListModel computer)
        {
            return NavigationService.NavigateToAsync<ComputerDetailsViewModel>(computer.Computer);
        }

        public ComputerDetailModel computerDetailModel;
        /// <summary>
        /// Sets ComputersDeatilLoaded around the details load so the view can show progress. The
        /// flag is cleared only after LoadDetails completes.
        /// </summary>
        private async Task<Task> LoadComputerDetailsCommandMethod(ComputerListModel computer)
        {
            ComputersDeatilLoaded = true;

            await LoadDetails(computer.Computer.Id);

            ComputersDeatilLoaded = false;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Holds the protection level chosen in a popup. BackupNow, Protect and FileProtect read
        /// it, and GoToProtect and GoToBackup reset it to null.
        /// </summary>
        public ProtectionLevelModel SelectedProtectionLevel { get; set; }

        public ComputerDetailModel ComputerDetailModel
        {
            get => computerDetailModel;
            set
            {
                computerDetailModel = value;

                OnPropertyChanged("ComputerDetailModel");
                OnPropertyChanged("ShowProtectActionButton");
                OnPropertyChanged("ShowBackupActionButton");
            }
        }

        /// <summary>
        /// The Protect button shows only on the summary tab, and only when the loaded detail offers
        /// levels to protect. A null detail gives false.
        /// </summary>
        public bool ShowProtectActionButton => Summary && ComputerDetailModel?.Protection.ProtectionLevelsForProtect.Any() == true;

        /// <summary>
        /// The Backup button shows only on the backups tab, and only when backup-now levels exist.
        /// </summary>
        public bool ShowBackupActionButton => Backups && ComputerDetailModel?.Protection.ProtectionLevelsForBackupNow.Any() == true;

        public ICommand SummaryCommand => new Command(SetSummary);
        public ICommand BackupsCommand => new Command(SetBackups);
        public ICommand DetailsCommand => new Command(SetDetails);
        public ICommand ViewProtectedLevelCommand => new AsyncCommand<ProtectedLevelModel>(ViewProtectedLevel);
        public ICommand GoToProtectCommand => new AsyncCommand(GoToProtect);
        public ICommand GoToBackupCommand => new AsyncCommand(GoToBackup);
        public ICommand GoToRestoreVMFromBackupImagesCommand => new AsyncCommand(GoToRestoreVMFromBackupImages);
        public ICommand GotoRestoreVMCommand => new AsyncCommand<BackupImageModel>(GoToRestoreVM);

        private bool summary;
        private bool backups;
        private bool details;

        /// <summary>
        /// Summary, Backups and Details act as tab flags. Each setter re-raises both button
        /// notifications, because the buttons depend on which tab is active.
        /// </summary>
        public bool Summary
        {
            get => summary;
            set
            {
                summary = value;
                OnPropertyChanged("Summary");
                OnPropertyChanged("ShowProtectActionButton");
                OnPropertyChanged("ShowBackupActionButton");
            }
        }

        public bool Backups
        {
            get => backups;
            set
            {
                backups = value;
                OnPropertyChanged("Backups");
                OnPropertyChanged("ShowProtectActionButton");
                OnPropertyChanged("ShowBackupActionButton");
            }
        }

        public bool Details
        {
            get => details;
            set
            {
                details = value;
                OnPropertyChanged("Details");
                OnPropertyChanged("ShowProtectActionButton");
                OnPropertyChanged("ShowBackupActionButton");
            }
        }

        /// <summary>
        /// Each Set method turns one tab on and the other two off.
        /// </summary>
        private void SetSummary()
        {
            Summary = true;
            Backups = false;
            Details = false;
        }

        private void SetBackups()
        {
            Summary = false;
            Backups = true;
            Details = false;
        }

        private void SetDetails()
        {
            Summary = false;
            Backups = false;
            Details = true;
        }


        /// <summary>
        /// Fetches one computer's detail. A null result keeps the previous detail on screen. The
        /// toolbar is rebuilt from whatever detail is current.
        /// </summary>
        private async Task LoadDetails(int machineId)
        {
            await RunWithBusy(async () =>
            {
                var newDetail = await computerService.GetComputerDetailAsync(machineId);

                if (newDetail != null)
                {
                    ComputerDetailModel = newDetail;
                }

                // Actions are added in a fixed order, and only when the detail allows them:
                // Protect, Backup Now, Restore VM. Refresh is always last.
                var toolbarItems = new List<ToolbarItem>();

                if (ComputerDetailModel?.Protection.ProtectionLevelsForProtect.Any() == true)
                {
                    toolbarItems.Add(new ToolbarItem
                    {
                        Text = "Protect",
                        Command = GoToProtectCommand,
                        Order = ToolbarItemOrder.Secondary
                    });
                }

                if (ComputerDetailModel?.Protection.ProtectionLevelsForBackupNow.Any() == true)
                {
                    toolbarItems.Add(new ToolbarItem
                    {
                        Text = "Backup Now",
                        Command = GoToBackupCommand,
                        Order = ToolbarItemOrder.Secondary
                    });
                }

                if (ComputerDetailModel?.RestorableBackupImages.Any() == true)
                {
                    toolbarItems.Add(new ToolbarItem
                    {
                        Text = "Restore VM",
                        Command = GoToRestoreVMFromBackupImagesCommand,
                        Order = ToolbarItemOrder.Secondary
                    });
                }

                toolbarItems.Add(new ToolbarItem
                {
                    Text = "Refresh",
                    Command = RefreshCommand,
                    Order = ToolbarItemOrder.Secondary
                });

                ToolbarItems = toolbarItems;
            });
        }
        /// <summary>
        /// Reloads the detail currently shown. It does nothing if no computer is loaded.
        /// </summary>
        private async Task RefreshDetails()
        {
            if (ComputerDetailModel?.Computer != null)
            {
                await LoadDetails(ComputerDetailModel.Computer.Id);
            }
        }

        /// <summary>
        /// Opens the protected-level page, pairing the displayed computer with the level tapped.
        /// </summary>
        private Task ViewProtectedLevel(ProtectedLevelModel protectedLevel)
        {
            var computerProtectedDetail = new ComputerProtectedDetailModel
            {
                Computer = ComputerDetailModel.Computer,
                ProtectedLevel = protectedLevel
            };

            return NavigationService.NavigateToAsync<ComputerProtectedLevelViewModel>(computerProtectedDetail);
        }




        /// <summary>
        /// Shows a toast and returns when the computer offers no backup-now levels. Otherwise it
        /// runs a backup with the level chosen in the popup and no file paths, and shows the
        /// server's message.
        /// </summary>
        public async Task BackupNow()
        {
            if (ComputerDetailModel?.Protection.ProtectionLevelsForBackupNow.Any() != true)
            {
                dialogService.ShowToast("Cannot backup this computer, there are no available backup options", 5000);
                return;
            }

            await RunWithBusy(async () =>
            {
                var protectionLevel = SelectedProtectionLevel;
                var backupResult = await computerService.BackupAsync(ComputerDetailModel.Computer.Id, protectionLevel.Id, null);
                dialogService.ShowToast(backupResult.Message, 5000);
            });
        }

        /// <summary>
        /// Mirrors BackupNow for protection: the same guard and toast pattern, calling ProtectAsync
        /// with the selected level and no file paths.
        /// </summary>
        public async Task Protect()
        {
            if (ComputerDetailModel?.Protection.ProtectionLevelsForProtect.Any() != true)
            {
                dialogService.ShowToast("Cannot protect this computer, there are no available protection options", 5000);
                return;
            }

            await RunWithBusy(async () =>
            {
                var protectionLevel = SelectedProtectionLevel;
                var protectionResult = await computerService.ProtectAsync(ComputerDetailModel.Computer.Id, protectionLevel.Id, null);
                dialogService.ShowToast(protectionResult.Message, 5000);
            });
        }

        public async Task GoToFileProtect()
        {
            await NavigationService.NavigateToPopupAsync<ComputerFileProtectViewModel>(this, modal: true);
        }


        /// <summary>
        /// Sends the given paths with the selected level. The level's IsBackupNow flag decides
        /// between an immediate backup and a protection request, and the result message is shown
        /// either way.
        /// </summary>
        public async Task FileProtect(string paths)
        {
            await RunWithBusy(async () =>
            {
                var protectionLevel = SelectedProtectionLevel;
                ActionResultModel result = new ActionResultModel();
                if (protectionLevel.IsBackupNow)
                    result = await computerService.BackupAsync(ComputerDetailModel.Computer.Id, protectionLevel.Id, paths);
                else
                    result = await computerService.ProtectAsync(ComputerDetailModel.Computer.Id, protectionLevel.Id, paths);

                dialogService.ShowToast(result.Message, 5000);
            });
        }

        /// <summary>
        /// Clears any earlier selection so the Protect popup starts with no level chosen. The popup
        /// receives this view model.
        /// </summary>
        private async Task GoToProtect()
        {
            SelectedProtectionLevel = null;
            await NavigationService.NavigateToPopupAsync<ComputerProtectViewModel>(this, modal: true);
        }

        /// <summary>
        /// Does the same as GoToProtect, but opens the Backup Now popup.
        /// </summary>
        private async Task GoToBackup()
        {
            SelectedProtectionLevel = null;
            await NavigationService.NavigateToPopupAsync<ComputerBackupNowViewModel>(this, modal: true);
        }

        /// <summary>
        /// Passes the displayed computer and its restorable images to the modal image picker.
        /// </summary>
        private async Task GoToRestoreVMFromBackupImages()
        {
            var computerRestoreVMBackupSelectionModel = new ComputerRestoreVMBackupSelectionModel
            {
                Computer = ComputerDetailModel.Computer,
                BackupImages = ComputerDetailModel.RestorableBackupImages
            };

            await NavigationService.NavigateToPopupAsync<ComputerRestoreVMBackupSelectionViewModel>(computerRestoreVMBackupSelectionModel, modal: true);
        }

        /// <summary>
        /// Images that are not restorable show a toast instead of opening the restore popup.
        /// </summary>
        private async Task GoToRestoreVM(BackupImageModel backupImage)
        {
            if (backupImage.IsRestorable)
            {
                var computerRestoreVMModel = new ComputerRestoreVMModel
                {
                    BackupImage = backupImage,
                    Computer = ComputerDetailModel.Computer,
                };

                await NavigationService.NavigateToPopupAsync<ComputerRestoreVMViewModel>(computerRestoreVMModel, modal: true);
            }
            else
            {
                dialogService.ShowToast("Restore from this backup type is not supported.", 5000);
            }
        }

    }
}
