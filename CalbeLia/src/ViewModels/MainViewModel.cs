/*
 * Acts as the landing step after sign-in: InitializeAsync loads system settings, initializes the
 * injected menu view model with the same navigation data, then opens the first content page. The
 * dashboard is opened when settings enable it; otherwise the computer list opens in its tablet or
 * phone form, chosen by Device.Idiom. When GetSystemSettings returns null, neither the menu is
 * initialized nor any page is opened.
 */
using System.Threading.Tasks;
using CalbeLia.ViewModels.Base;
using CalbeLia.ViewModels;
using CalbeLia.Services.System;
using Xamarin.Forms;

namespace CalbeLia.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        private MenuViewModel menuViewModel;
        private readonly ISystemSettingService systemSettingService;

        public MainViewModel(MenuViewModel menuViewModel, ISystemSettingService systemSettingService)
        {
            this.menuViewModel = menuViewModel;
            this.systemSettingService = systemSettingService;
        }

        public MenuViewModel MenuViewModel 
        { 
            get => menuViewModel;

            // Raises a change notice so bindings pick up a replaced menu view model.
            set 
            { 
                menuViewModel = value; 
                OnPropertyChanged();
            } 
        }

        public override async Task InitializeAsync(object navigationData)
        {
            await RunWithBusy(async () =>
            {
                var settings = await systemSettingService.GetSystemSettings();

                if(settings != null)
                {
                    await MenuViewModel.InitializeAsync(navigationData);

                    //Pick the first available page
                    //Dashboard is currently the 1st view when login info is available
                    if (settings.ShowDashboard)
                    {
                        await NavigationService.NavigateToAsync<DashboardViewModel>();
                    }
                    else if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        await NavigationService.NavigateToAsync<ComputerListTabletViewModel>();
                    }
                    else
                    {
                        await NavigationService.NavigateToAsync<ComputerListViewModel>();
                    }
                }
            });
        }
    }
}
