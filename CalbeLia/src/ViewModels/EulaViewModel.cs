/*
 * Shows the end user licence agreement and records the user's acceptance. Each time the page
 * appears, the PDF URL is fetched while the busy state is shown. Accepting stores the acceptance
 * first and then asks the loading service whether login is needed. It opens the tablet or phone
 * login page if so, and otherwise the main page.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using CalbeLia.Services.Startup;
using CalbeLia.ViewModels.Base;
using Xamarin.Forms;

namespace CalbeLia.ViewModels
{
    public class EulaViewModel : ViewModelBase
    {
        private readonly IEulaService eulaService;
        private readonly ILoadingService loadingService;
        public EulaViewModel(
            IEulaService eulaService,
            ILoadingService loadingService)
        {
            this.eulaService = eulaService;
            this.loadingService = loadingService;
        }

        public override async Task AppearingAsync(VisualElement view)
        {
            await RunWithBusy(async () =>
            {
                // The URL is fetched again on every appearance, not cached in this view model.
                EulaPdfUrl = await eulaService.GetEulaPdfUrl();
            });
        }

        public ICommand AcceptEulaCommand => new AsyncCommand(async () => await RunWithBusy(async () =>
        {
            // Acceptance is saved before the routing check, so the next start does not show the
            // agreement again whichever page opens.
            await eulaService.SetEulaAccepted();

            // Load landing page here when request finishes.
            if (await loadingService.ShouldNavigateToLogin())
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    await NavigationService.NavigateToAsync<LoginTabletViewModel>();
                }
                else
                {
                    await NavigationService.NavigateToAsync<LoginViewModel>();
                }
            }
            else
            {
                // The main page is used when the loading service reports that no login is needed.
                await NavigationService.NavigateToAsync<MainViewModel>();
            }
        }));

        string eulaPdfUrl;
        public string EulaPdfUrl
        {
            get => eulaPdfUrl;
            set
            {
                eulaPdfUrl = value;
                OnPropertyChanged(nameof(EulaPdfUrl));
            }
        }
    }
}
