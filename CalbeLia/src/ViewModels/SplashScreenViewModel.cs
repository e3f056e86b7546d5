/*
 * Runs at startup: it registers dependencies off the UI thread, resolves the loading and
 * navigation services, and picks the first screen. The choice is the EULA if the loading service
 * asks for it, else the sign-in screen in tablet or phone form, else MainViewModel. On Android a
 * first EULA check is made inside a try, and if it throws, secure storage is wiped before the real
 * checks run.
 */
using CalbeLia.Navigation;
using CalbeLia.Services.Startup;
using CalbeLia.Services.Storage;
using CalbeLia.ViewModels.Base;
using System.Threading.Tasks;
using Unity;
using Xamarin.Forms;

namespace CalbeLia.ViewModels
{
    public class SplashScreenViewModel : BindableObject
    {
        public async Task AppearingAsync(VisualElement view)
        {
            ILoadingService loadingService = null;
            INavigationService navigationService = null;

            // Yield makes the method return to its caller before the registration work starts.
            await Task.Yield();

            await Task.Run(() =>
            {
                // Registration must finish before the container can resolve the two services,
                // which are assigned to the outer locals here and used after the await.
                Locator.RegisterDependencies();

                loadingService = Locator.GetConfiguredContainer().Resolve<ILoadingService>();
                navigationService = Locator.GetConfiguredContainer().Resolve<INavigationService>();
            });

            //Migrate stored credentials
            //Fixes migration issue where users were not prompted for new credentials and crashed when access secure storage
            if (Device.RuntimePlatform == Device.Android)
            {
                try
                {
                    await loadingService.ShouldNavigateToEula();
                }
                catch
                {
                    try
                    {
                        var secureStorageService = Locator.GetConfiguredContainer().Resolve<ISecureStorageService>();
                        // Errors from the wipe are swallowed so startup continues either way.
                        await secureStorageService.RemoveAllAsync();
                    }
                    catch
                    {
                    }
                }
            }

            // On Android this is the second call to ShouldNavigateToEula, made after any wipe.
            if (await loadingService.ShouldNavigateToEula())
            {
                await navigationService.NavigateToAsync<EulaViewModel>();
            }
            else if (await loadingService.ShouldNavigateToLogin())
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    await navigationService.NavigateToAsync<LoginTabletViewModel>();
                }
                else
                {
                    await navigationService.NavigateToAsync<LoginViewModel>();
                }
            }
            else
            {
                await navigationService.NavigateToAsync<MainViewModel>();
            }
        }
    }
}
