/*
 * Backs a paged, filterable list of computers. All filter state lives in one ApiComputerFilter
 * object. Traffic-light, tenant, sort and search changes mutate it in place and then reload the
 * list from page 1. LoadMachines fetches one page per call and appends it, and it decides whether
 * more pages exist by comparing the loaded count with the total the service reports. IsBusy guards
 * every load, so a request made while another is running is dropped, not queued. Search typing is
 * debounced by a timer that is disposed when the view disappears.
 */
using Humanizer;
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

namespace CalbeLia.ViewModels;

public class ComputerListViewModel : ViewModelBase
{
    private bool isPullToRefreshRefreshing;
    private string searchText;
    private long totalComputers;
    private bool isUserMsp;
    private List<ToolbarItem> toolbarItems;
    private readonly IComputerService computerService;
    private readonly ILoginService loginService;

    /// <summary>
    /// Holds the 1-based number of the next page to request. A reload from page 1 resets it to 1.
    /// </summary>
    private int CurrentPageIndex { get; set; } = 1;
    private bool HasMoreItems { get; set; } = true;
    /// <summary>
    /// Starts with no status or tenant filter and sorts by name, ascending.
    /// </summary>
    ApiComputerFilter apiComputerFilter = new ApiComputerFilter
    {
        ComputerTrafficLightStatus = ComputerTrafficLightStatus.All,
        SearchText = "",
        SortOrder = new SortOrder<ComputerOrderBy>
        {
            OrderBy = ComputerOrderBy.Name,
            IsAscending = true
        }
    };

    public ListNotify<ComputerListModel> Computers { get; set; } = new ListNotify<ComputerListModel>();
    /// <summary>
    /// Never null: clearing the tenant puts the NoFilterApiTenant sentinel here.
    /// </summary>
    TenantModel apiTenantToFilterBy = NoFilterApiTenant;
    List<TenantModel> tenants = new List<TenantModel>();

    public ComputerListViewModel(IComputerService computerService, ILoginService loginService)
    {
        this.computerService = computerService;
        this.loginService = loginService;
    }

    System.Threading.Timer SearchTextTimer { get; set; }


    public ApiComputerFilter ApiComputerFilter
    {
        get
        {
            return apiComputerFilter;
        }
        set
        {
            apiComputerFilter = value;
            OnPropertyChanged(nameof(ApiComputerFilter));
        }
    }

    public List<ToolbarItem> ToolbarItems
    {
        get
        {
            return toolbarItems;
        }
        set
        {
            toolbarItems = value;
            OnPropertyChanged(nameof(ToolbarItems));
        }
    }

    public ICommand LoadMoreCommand => new AsyncCommand<ComputerListModel>(LoadMachines, CanLoadMore);

    public ICommand ComputerSelectedCommand => new AsyncCommand<ComputerListModel>(ComputerSelected);

    public ICommand RefreshCommand => new AsyncCommand(RefreshAsync);

    /// <summary>
    /// Counts only the traffic-light status and the tenant. Search text and sort order do not make
    /// a filter "applied".
    /// </summary>
    public bool IsFilterApplied => ApiComputerFilter.ComputerTrafficLightStatus != ComputerTrafficLightStatus.All || HasTenantFilter;

    public bool HasTenantFilter => !ApiComputerFilter.CustomerCode.IsTrimmedNullOrEmpty();

    public TenantModel ApiTenantToFilterBy
    {
        get => apiTenantToFilterBy;
        set
        {
            // Null becomes the sentinel, and the request's CustomerCode becomes empty, which
            // HasTenantFilter reads as no tenant filter.
            apiTenantToFilterBy = value ?? NoFilterApiTenant;
            ApiComputerFilter.CustomerCode = value?.CustomerCode ?? string.Empty;
            OnPropertyChanged(nameof(ApiTenantToFilterBy));
            OnPropertyChanged(nameof(IsFilterApplied));
            OnPropertyChanged(nameof(HasTenantFilter));
        }
    }

    public ICommand SetTrafficLightFilter => new AsyncCommand(async (object arg) =>
    {
        // The command parameter is parsed as a status name; text that does not parse leaves the
        // filter and list unchanged.
        if (Enum.TryParse(arg.ToString(), out ComputerTrafficLightStatus filter))
        {
            // Acts as a toggle. For example, with Protected active, tapping Protected goes back to
            // All, while tapping Attention switches to Attention.
            ApiComputerFilter.ComputerTrafficLightStatus = (ApiComputerFilter.ComputerTrafficLightStatus == filter) ? ComputerTrafficLightStatus.All : filter;

            OnPropertyChanged(nameof(SetTrafficLightFilter));
            OnPropertyChanged(nameof(IsTrafficLightStatusProtected));
            OnPropertyChanged(nameof(IsTrafficLightStatusUnProtected));
            OnPropertyChanged(nameof(IsTrafficLightStatusAttention));
            OnPropertyChanged(nameof(IsTrafficLightStatusAll));

            await SetFilterChanged(ApiComputerFilter);
        }
    });

    /// <summary>
    /// The same command clears an active tenant filter, or else opens the picker. It passes this
    /// view model so the picker can call SetFilterByTenant back.
    /// </summary>
    public ICommand ShowTenantPopup => new AsyncCommand(async () =>
    {
        if (!ApiComputerFilter.CustomerCode.IsTrimmedNullOrEmpty())
        {
            await SetFilterByTenant(null);
        }
        else
        {
            await NavigationService.NavigateToPopupAsync<ComputerListTenantFilterViewModel>(this);
        }
    });

    public Task SetFilterByTenant(TenantModel apiTenantToFilterBy)
    {
        ApiTenantToFilterBy = apiTenantToFilterBy;
        return SetFilterChanged(ApiComputerFilter);
    }

    public ICommand SetOrderBy => new AsyncCommand(async (object arg) =>
    {
        if (Enum.TryParse(arg.ToString(), out ComputerOrderBy orderBy))
        {
            // Tapping the current sort column flips its direction. A different column starts
            // ascending, so tapping Name twice gives descending by name.
            if (ApiComputerFilter.SortOrder.OrderBy == orderBy)
            {
                ApiComputerFilter.SortOrder.IsAscending = !ApiComputerFilter.SortOrder.IsAscending;
            }
            else
            {
                ApiComputerFilter.SortOrder.OrderBy = orderBy;
                ApiComputerFilter.SortOrder.IsAscending = true;
            }

            OnPropertyChanged(nameof(SetOrderBy));
            OnPropertyChanged(nameof(IsOrderByAscending));
            OnPropertyChanged(nameof(IsOrderByName));
            OnPropertyChanged(nameof(IsOrderByLastBackupDateTime));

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
    /// Callers mostly pass the instance already held, so the assignment mainly raises the change
    /// notification before the reload.
    /// </summary>
    public Task SetFilterChanged(ApiComputerFilter apiComputerFilter)
    {
        ApiComputerFilter = apiComputerFilter;

        OnPropertyChanged(nameof(IsFilterApplied));

        return ReloadComputersFromPage1();
    }

    public bool IsPullToRefreshRefreshing
    {
        get
        {
            return isPullToRefreshRefreshing;
        }
        set
        {
            isPullToRefreshRefreshing = value;
            OnPropertyChanged(nameof(IsPullToRefreshRefreshing));
        }
    }

    public string SearchText
    {
        get
        {
            return searchText;
        }
        set
        {
            searchText = value;
            OnPropertyChanged(nameof(SearchText));
            // Every keystroke restarts the debounce instead of reloading at once.
            SearchTextChanged();
        }
    }

    public long TotalComputers
    {
        get
        {
            return totalComputers;
        }
        set
        {
            totalComputers = value;
            OnPropertyChanged(nameof(TotalComputers));
        }
    }

    public bool IsUserMsp
    {
        get
        {
            return isUserMsp;
        }
        set
        {
            isUserMsp = value;
            OnPropertyChanged(nameof(IsUserMsp));
            OnPropertyChanged(nameof(IsUserTenant));
        }
    }

    public bool IsUserTenant => !IsUserMsp;

    public List<TenantModel> Tenants
    {
        get
        {
            return tenants;
        }
        set
        {
            tenants = value;
            OnPropertyChanged(nameof(Tenants));
        }
    }

    /// <summary>
    /// Shared by all instances. Its empty CustomerCode and TenantId of -1 mark "no tenant".
    /// </summary>
    static readonly TenantModel NoFilterApiTenant = new TenantModel
    {
        CustomerCode = string.Empty,
        Name = "",
        IsActive = true,
        TenantId = -1
    };

    public override async Task InitializeAsync(object navigationData)
    {
        // Navigation data may carry a starting status; anything else resets to All. Sort order and
        // tenant are not reset here.
        if (navigationData is ComputerTrafficLightStatus initialTrafficLightCategory)
        {
            ApiComputerFilter.ComputerTrafficLightStatus = initialTrafficLightCategory;
        }
        else
        {
            ApiComputerFilter.ComputerTrafficLightStatus = ComputerTrafficLightStatus.All;
        }

        ToolbarItems = new List<ToolbarItem>
        {
            new ToolbarItem
            {
                Text = "Refresh",
                Command = RefreshCommand,
                Order = ToolbarItemOrder.Secondary
            }
        };

        // Loads the logged-in user once per initialization to decide between the MSP and tenant
        // layouts.
        var loggedInUser = await loginService.GetLoggedInUserAsync();
        IsUserMsp = loggedInUser.IsMsp;



        OnPropertyChanged(nameof(IsFilterApplied));
        OnPropertyChanged(nameof(IsTrafficLightStatusProtected));
        OnPropertyChanged(nameof(IsTrafficLightStatusUnProtected));
        OnPropertyChanged(nameof(IsTrafficLightStatusAttention));
        OnPropertyChanged(nameof(IsTrafficLightStatusAll));
        // Writes the field directly, so the setter's debounce timer is not started before the
        // initial load.
        searchText = string.Empty;
        await ReloadComputersFromPage1();
    }

    public override Task DisappearingAsync(VisualElement view)
    {
        // Disposing the timer drops any pending search reload. A later keystroke creates a new
        // timer.
        SearchTextTimer?.Dispose();
        SearchTextTimer = null;
        return Task.CompletedTask;
    }

    async Task RefreshAsync()
    {
        try
        {
            IsPullToRefreshRefreshing = true;
            await ReloadComputersFromPage1();
        }
        finally
        {
            // Clears the refresh indicator even if the load throws.
            IsPullToRefreshRefreshing = false;
        }
    }

    /// <summary>
    /// Debounces typing: each change pushes the reload 500 ms out, and a period of -1 makes it fire
    /// once. The callback runs on a thread-pool thread and hands the reload to the UI thread, which
    /// owns the list and the busy state.
    /// </summary>
    void SearchTextChanged()
    {
        if (SearchTextTimer == null)
        {
            SearchTextTimer = new System.Threading.Timer((_) =>
            {
                // Reloads from page 1 on the UI thread; the returned task is discarded.
                Device.BeginInvokeOnMainThread(() => _ = ReloadComputersFromPage1());

            }, null, 500, Timeout.Infinite);
        }
        else
        {
            SearchTextTimer.Change(500, Timeout.Infinite);
        }
    }

    bool CanLoadMore(ComputerListModel computerModel)
    {
        // Allows paging only when the item passed in is the last one loaded, meaning the user has
        // scrolled to the end. An empty list never pages.
        return !IsBusy && HasMoreItems && Computers.Count != 0 && Computers.Last() == computerModel;
    }

    Task ReloadComputersFromPage1()
    {
        // While a load is running the call returns at once, so this change triggers no reload of
        // its own.
        if (IsBusy)
        {
            return Task.CompletedTask;
        }

        CurrentPageIndex = 1;
        return LoadMachines();
    }

    private async Task LoadMachines()
    {
        if (IsBusy)
        {
            return;
        }

        await RunWithBusy(async () =>
        {
            var existingComputerModels = new List<ComputerListModel>();

            // A reload keeps the old rows so their protected colors can be reused, then empties
            // the list before fetching.
            if (CurrentPageIndex == 1)
            {
                existingComputerModels = Computers.ToList();
                Computers.Clear();
            }

            // Copies the current search text into the filter just before the request; the field is
            // the same object that ApiComputerFilter exposes.
            apiComputerFilter.SearchText = SearchText;
            var computers = await computerService.GetComputersAsync(CurrentPageIndex, apiComputerFilter);
            if (computers != null && computers.Any())
            {
                // The page index advances only after a non-empty page, so an empty result asks for
                // the same page next time.
                CurrentPageIndex++;
                Computers.AddRange(computers);
                TotalComputers = computers.TotalCount.GetValueOrDefault();
                // For example, if the service reports 45 and 40 rows are loaded, more pages
                // remain. At 45 of 45, paging stops.
                HasMoreItems = Computers.Count != TotalComputers;

                // Take over computer protected colors from cached item
                if (existingComputerModels.Any())
                {
                    foreach (var computer in computers)
                    {
                        // Rows are matched by Computer.Id, so reloaded rows show the last known
                        // colors until SetProtectedColors updates them.
                        var previousComputerModel = existingComputerModels.FirstOrDefault(c => c.Computer.Id == computer.Computer.Id);
                        if (previousComputerModel != null)
                        {
                            computer.ProtectedColors = previousComputerModel.ProtectedColors;
                        }
                    }
                }

                // Runs without being awaited, so the busy state ends before the colors are set.
                FireAndForgetTask.Run(() => computerService.SetProtectedColors(computers));

            }
            else
            {
                // A null or empty page ends paging and shows a total of zero.
                TotalComputers = 0;
                HasMoreItems = false;
            }
        });

    }

    private Task ComputerSelected(ComputerListModel computer)
    {
        // Passes the inner Computer object, not the list row, to the details page.
        return NavigationService.NavigateToAsync<ComputerDetailsViewModel>(computer.Computer);
    }

}
