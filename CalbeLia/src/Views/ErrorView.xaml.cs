/*
 * Xamarin.Forms page built from its compiled XAML, shown without a navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorView : ContentPage
    {
        public ErrorView()
        {
            InitializeComponent();

            // Takes effect only when this page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
