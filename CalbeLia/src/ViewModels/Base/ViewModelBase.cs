/*
 * Base for view models. It offers bindable IsBusy and PageLoaded flags, a navigation service
 * fetched lazily from the Locator container, and no-op lifecycle hooks for subclasses to override.
 * RunWithBusy wraps async work so that busy state and failure navigation are handled in one place.
 */
using System;
using System.Threading.Tasks;
using CalbeLia.Exceptions;
using CalbeLia.Navigation;
using Unity;
using Xamarin.Forms;

namespace CalbeLia.ViewModels.Base
{
    public abstract class ViewModelBase : BindableObject
    {
        /// <summary>
        /// Filled on the first read of NavigationService. It must not be read before
        /// Locator.RegisterDependencies, or it will be resolved from the empty container.
        /// </summary>
        private INavigationService navigationService;
        /// <summary>
        /// Counts RunWithBusy calls still running. For example, two overlapping calls take it to 2.
        /// When the first ends it drops to 1 and IsBusy stays true; when the second ends it drops
        /// to 0 and IsBusy turns false.
        /// </summary>
        private int busyCount;
        private bool isBusy;
        private bool pageLoaded;

        protected INavigationService NavigationService => navigationService ??= Locator.GetConfiguredContainer().Resolve<INavigationService>();

        public bool IsBusy
        {
            get => isBusy;
            protected set
            {
                isBusy = value;
                OnPropertyChanged();
            }
        }

        public bool PageLoaded
        {
            get => pageLoaded;
            protected set
            {
                pageLoaded = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Overrides should call this base or set PageLoaded themselves. Otherwise views that bind
        /// IsVisible to PageLoaded stay hidden.
        /// </summary>
        public virtual Task InitializeAsync(object navigationData)
        {
            PageLoaded = true;
            return Task.CompletedTask;
        }

        public virtual Task AppearingAsync(VisualElement view)
        {
            return Task.CompletedTask;
        }

        public virtual Task DisappearingAsync(VisualElement view)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs the action with IsBusy raised; nested calls keep it raised until the outermost ends.
        /// A sign-in that is no longer valid leads to the sign-in page, any other failure to the
        /// error page.
        /// </summary>
        protected async Task RunWithBusy(Func<Task> action)
        {
            busyCount++;
            IsBusy = true;
            try
            {
                await action();
            }
            catch (LoginRequiredException)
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
            catch (Exception ex)
            {
                // The exception is passed to the error page as navigation data and is not
                // rethrown, so callers of RunWithBusy never see it.
                await NavigationService.NavigateToAsync<ErrorViewModel>(ex);
            }
            finally
            {
                busyCount--;
                IsBusy = busyCount > 0;
                // Set even after a failure, so the page content is shown however the action ended.
                PageLoaded = true;
            }
        }
    }
}
