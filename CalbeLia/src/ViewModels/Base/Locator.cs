/*
 * Holds the app-wide Unity container that views and view models resolve their services from.
 * RegisterDependencies fills a new container and then swaps it into the static field in one
 * assignment. Until that call runs, GetConfiguredContainer returns an empty container with none of
 * these interface mappings, so it must run before anything resolves a service. Services are
 * registered as singletons, and the tab selection strategy is registered as an ordinary type.
 */
using CalbeLia.Navigation;
using CalbeLia.RestApi;
using CalbeLia.Services.Caching;
using CalbeLia.Services.Computer;
using CalbeLia.Services.Dashboard;
using CalbeLia.Services.Login;
using CalbeLia.Services.Network;
using CalbeLia.Services.Startup;
using CalbeLia.Services.Storage;
using CalbeLia.Services.System;
using CalbeLia.Services.Tenant;
using CalbeLia.Services.UI;
using CalbeLia.Views.TabSelection;
using SeltezaRestClient;
using SeltezaRestClient.Services;
using Unity;

namespace CalbeLia.ViewModels.Base
{
    /// <summary>
    /// The app's container. Services are shared; view models and views are built anew each time.
    /// </summary>
    public static class Locator
    {
        /// <summary>
        /// Starts as an empty container so GetConfiguredContainer never returns null, even before
        /// registration.
        /// </summary>
        private static IUnityContainer container = new UnityContainer();

        /// <summary>
        /// Returns the container that is current at the moment of the call. A caller that keeps the
        /// reference from before RegisterDependencies keeps the empty one.
        /// </summary>
        public static IUnityContainer GetConfiguredContainer()
        {
            return container;
        }

        public static void RegisterDependencies()
        {
            // Registrations go into a local container and are published only at the end. Calling
            // this twice therefore throws away the earlier singletons and starts fresh ones.
            var unityContainer = new UnityContainer();

            unityContainer.RegisterSingleton<INavigationService, NavigationService>();
            unityContainer.RegisterSingleton<ISecureStorageService, SecureStorageService>();
            unityContainer.RegisterSingleton<IRestConnectionStateStore, RestSecureConnectionStateStore>();
            unityContainer.RegisterSingleton<IInMemoryCacheProvider, InMemoryCacheProvider>();
            unityContainer.RegisterSingleton<ISeltezaRestUserService, SeltezaRestUserService>();
            unityContainer.RegisterSingleton<ISeltezaRestMachineService, SeltezaRestMachineService>();
            unityContainer.RegisterSingleton<ISeltezaRestTenantService, SeltezaRestTenantService>();
            unityContainer.RegisterSingleton<ISeltezaRestSystemService, SeltezaRestSystemService>();
            unityContainer.RegisterSingleton<IEulaService, EulaService>();
            unityContainer.RegisterSingleton<ILoadingService, LoadingService>();
            unityContainer.RegisterSingleton<ILoginService, LoginService>();
            unityContainer.RegisterSingleton<ISystemSettingService, SystemSettingService>();
            unityContainer.RegisterSingleton<IAppReportingService, AppReportingService>();
            unityContainer.RegisterSingleton<INetworkConnectivityService, NetworkConnectivityService>();
            unityContainer.RegisterSingleton<ITenantService, TenantService>();
            unityContainer.RegisterSingleton<IDashboardService, DashboardService>();
            unityContainer.RegisterSingleton<IComputerService, ComputerService>();
            unityContainer.RegisterSingleton<IDialogService, DialogService>();
            // Without a lifetime, each resolve builds a new TabSpringInStrategy, unlike the
            // singletons above.
            unityContainer.RegisterType<ITabSelectionStrategy, TabSpringInStrategy>();

            // Publishing happens last, so readers never see a half-filled container.
            container = unityContainer;
        }
    }
}
