/*
 * Code-behind for a details page that fades its protect and backup buttons in or out when their
 * visibility is about to change, taking the direction from flags on the bound view model.
 */
using CalbeLia.ViewModels;
using CalbeLia.Views.Templates;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CalbeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComputerDetailsView : CustomToolbarContentPage
    {
        public ComputerDetailsView()
        {
            // Empty back-button title for pages pushed on top of this one.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            InitializeComponent();
        }

        private void ProtectButton_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if(e.PropertyName == IsVisibleProperty.PropertyName)
            {
                // PropertyChanging fires before IsVisible takes its new value, so the target
                // opacity comes from the view model flag; a null context passes the cast and
                // returns.
                var viewModel = (ComputerDetailsViewModel) BindingContext;

                if (viewModel == null)
                    return;

                if (viewModel.ShowProtectActionButton)
                {
                    // Fades to full opacity over 250 ms.
                    ProtectButton.FadeTo(1, 250, Easing.SpringIn);
                    return;
                }

                ProtectButton.FadeTo(0, 250);
            }
        }
        private void BackupButton_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == IsVisibleProperty.PropertyName)
            {
                var viewModel = (ComputerDetailsViewModel)BindingContext;

                if (viewModel == null)
                    return;

                if (viewModel.ShowBackupActionButton)
                {
                    BackupButton.FadeTo(1, 250, Easing.SpringIn);
                    return;
                }

                BackupButton.FadeTo(0, 250);
            }
        }
    }
}
