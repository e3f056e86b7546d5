/*
 * Navigation by view-model type, from the menu, by a ready page, back, and into or out of popups.
 * The view-model types must derive from ViewModelBase.
 */
using System;
using System.Threading.Tasks;
using CalbeLia.ViewModels.Base;
using Xamarin.Forms;

namespace CalbeLia.Navigation
{
    public interface INavigationService
    {
        Task NavigateToAsync<TViewModel>(object parameter = null) where TViewModel : ViewModelBase;
        Task NavigateFromMenuAsync(Type viewModelType);
        Task NavigateToAsync(Page page, bool animated);
        Task NavigateBackAsync();
        Task NavigateToPopupAsync<TViewModel>(object parameter, bool modal = false) where TViewModel : ViewModelBase;
        Task NavigateClosePopupAsync(bool animate = true);
    }
}
