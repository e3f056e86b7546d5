/*
 * Builds the side menu after loading the signed-in user and the system settings. It picks tablet
 * or phone view model types by device idiom. Selecting an item navigates through the navigation
 * service to that item's view model type. The two sign-in types double as the sign-out entry, so
 * the user is signed out before that navigation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using CalbeLia.Models;
using CalbeLia.Services.Login;
using CalbeLia.Services.System;
using CalbeLia.ViewModels.Base;
using Xamarin.Forms;

namespace CalbeLia.ViewModels
{
    /// <summary>
    /// The side menu: the signed-in user and the pages to go to. Sign out leads to the sign-in
    /// page.
    /// </summary>
    public class MenuViewModel : ViewModelBase
    {
        private readonly ILoginService loginService;
        private readonly ISystemSettingService systemSettingService;
        private string userName;
        private List<MenuItemModel> menuItems;

        public MenuViewModel(ILoginService loginService, ISystemSettingService systemSettingService)
        {
            this.loginService = loginService;
            this.systemSettingService = systemSettingService;
        }

        public string UserName
        {
            get => userName;
            set
            {
                userName = value;
                OnPropertyChanged();
            }
        }

        public List<MenuItemModel> MenuItems
        {
            get => menuItems;
            set
            {
                menuItems = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each read of this property creates a new AsyncCommand.
        /// </summary>
        public ICommand MenuItemSelectedCommand => new AsyncCommand<MenuItemModel>(MenuItemSelected);

        public override async Task InitializeAsync(object navigationData)
        {
            // The user is dereferenced below without a check, so a null result throws there. The
            // settings may be null; in that case the dashboard entry is simply left out.
            var user = await loginService.GetLoggedInUserAsync();
            var settings = await systemSettingService.GetSystemSettings();
            var isTablet = Device.Idiom == TargetIdiom.Tablet;

            UserName = user.DisplayName;

            var items = new List<MenuItemModel>();
            // A null settings object and a false flag both leave out the Dashboard item.
            if (settings?.ShowDashboard == true)
            {
                items.Add(new MenuItemModel { Title = "Dashboard", Icon = "\uf3fd", ViewModelType = typeof(DashboardViewModel) });
            }
            items.Add(new MenuItemModel { Title = "Computers", Icon = "\uf108", ViewModelType = isTablet ? typeof(ComputerListTabletViewModel) : typeof(ComputerListViewModel) });
            items.Add(new MenuItemModel { Title = "About", Icon = "\uf05a", ViewModelType = typeof(AboutViewModel) });
            // Sign out is an ordinary entry whose target is the sign-in view model.
            // MenuItemSelected recognises it by that type.
            items.Add(new MenuItemModel { Title = "Sign out", Icon = "\uf2f5", ViewModelType = isTablet ? typeof(LoginTabletViewModel) : typeof(LoginViewModel) });
            MenuItems = items;

            // Called last so that PageLoaded turns true only once MenuItems is filled.
            await base.InitializeAsync(navigationData);
        }

        private async Task MenuItemSelected(MenuItemModel menuItem)
        {
            // Both sign-in types are checked because the list holds whichever one matches the
            // device idiom.
            if (menuItem.ViewModelType == typeof(LoginViewModel) || menuItem.ViewModelType == typeof(LoginTabletViewModel))
            {
                await loginService.SignOutAsync();
            }

            // Runs only after any sign-out has completed.
            await NavigationService.NavigateFromMenuAsync(menuItem.ViewModelType);
        }
    }
}
