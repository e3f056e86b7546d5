/*
 * Turns a view-model type into a shown page. The view model is resolved from the container, and
 * its view type is found by name, resolved, and bound to it. The page then goes to MainPage, onto
 * the Detail stack, or into the popup stack, and InitializeAsync runs last with the parameter.
 * Because every page's Appearing and Disappearing events are wired to its view model, those
 * view-model methods run each time the page shows or hides.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CalbeLia.ViewModels;
using CalbeLia.ViewModels.Base;
using CalbeLia.Views;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Unity;
using Xamarin.Forms;

namespace CalbeLia.Navigation
{
    /// <summary>
    /// Shows the view of a view model: XxxViewModel is shown by Views.XxxView, built by the
    /// container. The start, EULA, sign-in, error and main pages replace the whole screen; other
    /// pages go on the main page's Detail and popups over everything.
    /// </summary>
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// These types replace MainPage. Any other type is shown only when MainPage is a MainView;
        /// otherwise its page is built and its view model initialised, but nothing is shown.
        /// </summary>
        private static readonly Type[] MainPageViewModels =
        {
            typeof(EulaViewModel), typeof(LoginViewModel), typeof(LoginTabletViewModel), typeof(ErrorViewModel), typeof(MainViewModel)
        };

        /// <summary>
        /// Runs before the container exists; the splash page's view model sets it up.
        /// </summary>
        public static void LoadSplashScreen()
        {
            var page = new SplashScreenView();
            // The splash view model starts only when the page appears, which happens after the
            // page becomes MainPage below.
            page.Appearing += async (s, e) => await new SplashScreenViewModel().AppearingAsync(page);
            Application.Current.MainPage = page;
        }

        public Task NavigateToAsync<TViewModel>(object parameter = null) where TViewModel : ViewModelBase
        {
            return NavigateAsync(typeof(TViewModel), parameter, false);
        }

        public Task NavigateFromMenuAsync(Type viewModelType)
        {
            return NavigateAsync(viewModelType, null, true);
        }

        public Task NavigateToAsync(Page page, bool animated)
        {
            // Pushed modally with no view model attached. NavigateBackAsync pops modal pages
            // first.
            return Application.Current.MainPage.Navigation.PushModalAsync(page, animated);
        }

        public Task NavigateBackAsync()
        {
            var navigation = Application.Current.MainPage.Navigation;
            // Modal pages are popped before the Detail stack. With no modal page and no MainView,
            // nothing happens.
            if (navigation.ModalStack.Count > 0)
            {
                return navigation.PopModalAsync();
            }

            return Application.Current.MainPage is MainView mainView ? mainView.Detail.Navigation.PopAsync() : Task.CompletedTask;
        }

        public async Task NavigateToPopupAsync<TViewModel>(object parameter, bool modal = false) where TViewModel : ViewModelBase
        {
            var viewModel = Locator.GetConfiguredContainer().Resolve<TViewModel>();
            // The view must derive from PopupPage or the cast throws. The view model is
            // initialised only after the popup has been pushed.
            await PopupNavigation.Instance.PushAsync((PopupPage)CreatePage(viewModel));
            await viewModel.InitializeAsync(parameter);
        }

        public Task NavigateClosePopupAsync(bool animate = true)
        {
            return PopupNavigation.Instance.PopAsync(animate);
        }

        /// <summary>
        /// A menu choice starts a new Detail; other pages are pushed on the Detail in place.
        /// </summary>
        private async Task NavigateAsync(Type viewModelType, object parameter, bool fromMenu)
        {
            var viewModel = (ViewModelBase)Locator.GetConfiguredContainer().Resolve(viewModelType);
            // The page exists, and its Appearing handler is wired, before InitializeAsync runs. So
            // AppearingAsync can start before initialisation has finished.
            var page = CreatePage(viewModel);

            if (MainPageViewModels.Contains(viewModelType))
            {
                Application.Current.MainPage = page;
            }
            else if (Application.Current.MainPage is MainView mainView)
            {
                // A menu choice, or a Detail that is not a CustomNavigationPage, replaces Detail
                // with a new stack holding just this page.
                if (!fromMenu && mainView.Detail is CustomNavigationPage navigationPage)
                {
                    await navigationPage.PushAsync(page);
                }
                else
                {
                    mainView.Detail = new CustomNavigationPage(page);
                    // Hides the flyout menu once the new Detail is in place.
                    mainView.IsPresented = false;
                }
            }

            await viewModel.InitializeAsync(parameter);
        }

        private static Page CreatePage(ViewModelBase viewModel)
        {
            var viewModelType = viewModel.GetType();
            // For example, CalbeLia.ViewModels.LoginViewModel becomes CalbeLia.Views.LoginView.
            var viewTypeName = viewModelType.FullName.Replace(".ViewModels.", ".Views.").Replace("ViewModel", "View");
            // The view is looked up in the view model's assembly. With throwOnError set to true, a
            // missing view type throws instead of returning null.
            var viewType = Type.GetType($"{viewTypeName}, {viewModelType.Assembly.FullName}", true);

            var page = (Page)Locator.GetConfiguredContainer().Resolve(viewType);
            page.BindingContext = viewModel;
            // These handlers stay for the page's lifetime, so every later appearance calls
            // AppearingAsync again.
            page.Appearing += async (s, e) => await viewModel.AppearingAsync(page);
            page.Disappearing += async (s, e) => await viewModel.DisappearingAsync(page);
            return page;
        }
    }
}
