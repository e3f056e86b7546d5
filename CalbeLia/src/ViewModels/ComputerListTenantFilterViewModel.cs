/*
 * Backs a popup for picking one tenant to filter a computer list. InitializeAsync stores the list
 * view model that opened the popup and loads the tenants, sorted by name and wrapped as selectable
 * items. Which list type it accepts depends on whether the device is a phone or a tablet. Tapping
 * a tenant marks it as the only selected one. OK closes the popup and, if a tenant was picked,
 * passes it back to the stored list; Cancel only closes.
 */
using CalbeLia.ViewModels.Base;
using CalbeLia.Models;
using CalbeLia.Services.Tenant;
using CalbeLia.Services.UI;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;


namespace CalbeLia.ViewModels;

public class ComputerListTenantFilterViewModel : ViewModelBase
{
    private readonly ITenantService tenantService;
    private List<SelectableDecorator<TenantModel>> tenants = new List<SelectableDecorator<TenantModel>>();

    public ComputerListTenantFilterViewModel(ITenantService tenantService)
    {
        this.tenantService = tenantService;
    }

    /// <summary>
    /// Holds the phone list that opened the popup; the tablet case uses computerListTabletViewModel
    /// instead.
    /// </summary>
    ComputerListViewModel ComputerListViewModel { get; set; }
    /// <summary>
    /// Stays null until a tenant is tapped, which is what lets OK close without changing the list's
    /// filter.
    /// </summary>
    SelectableDecorator<TenantModel> SelectedTenantModel { get; set; }
    ComputerListTabletViewModel computerListTabletViewModel { get; set; }

    public List<SelectableDecorator<TenantModel>> Tenants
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
    /// Each read of the property builds a new command that wraps CustomerSelected.
    /// </summary>
    public ICommand TenantSelectedCommand => new AsyncCommand<SelectableDecorator<TenantModel>>(CustomerSelected);


    public ICommand OkActionCommand => new AsyncCommand(async () =>
    {
        // No tenant was tapped, so the list's current filter is left unchanged.
        if (SelectedTenantModel == null)
        {
            await NavigationService.NavigateClosePopupAsync();
        }
        else
        {
            await NavigationService.NavigateClosePopupAsync();
            // The popup is closed before the filter is applied, so the list reload runs after the
            // popup has gone. The filter goes to whichever list opened the popup.
            await (ComputerListViewModel?.SetFilterByTenant(SelectedTenantModel.Item)
                ?? computerListTabletViewModel.SetFilterByTenant(SelectedTenantModel.Item));
        }
    });

    public ICommand CancelActionCommand => new AsyncCommand(async () =>
    {
        await NavigationService.NavigateClosePopupAsync();
    });

    Task CustomerSelected(SelectableDecorator<TenantModel> selectableTenant)
    {
        SelectedTenantModel = selectableTenant;
        // Compares by reference, so only the tapped wrapper ends up selected. A change for Tenants
        // is raised again because the list instance itself has not changed.
        foreach (var tenant in Tenants)
        {
            tenant.IsSelected = tenant == SelectedTenantModel;
        }
        OnPropertyChanged(nameof(Tenants));
        return Task.CompletedTask;
    }

    public override async Task InitializeAsync(object navigationData)
    {
        // A phone expects a ComputerListViewModel and a tablet a ComputerListTabletViewModel. Any
        // other combination stores no list and leaves Tenants empty.
        if (Device.Idiom == TargetIdiom.Phone)
        {
            if (navigationData is ComputerListViewModel computerListViewModel)
            {
                ComputerListViewModel = computerListViewModel;
                var loadedTenants = await tenantService.GetTenantsAsync();
                // Each TenantModel is wrapped in a new SelectableDecorator, so every entry starts
                // out unselected.
                Tenants = loadedTenants.OrderBy(t => t.Name).Select(t => new SelectableDecorator<TenantModel>(t)).ToList();
            }
        }
        else if (Device.Idiom == TargetIdiom.Tablet && navigationData is ComputerListTabletViewModel tabletViewModel)
        {
            this.computerListTabletViewModel = tabletViewModel;
            var loadedTenants = await tenantService.GetTenantsAsync();
            Tenants = loadedTenants.OrderBy(t => t.Name).Select(t => new SelectableDecorator<TenantModel>(t)).ToList();
        }

        await base.InitializeAsync(navigationData);
    }
}
