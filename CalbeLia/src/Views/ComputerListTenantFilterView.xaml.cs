/*
 * Code-behind for a Rg.Plugins.Popup page whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComputerListTenantFilterView : Rg.Plugins.Popup.Pages.PopupPage
    {
        public ComputerListTenantFilterView()
        {
            // Builds the XAML layout; any x:Name fields stay null until this runs.
            InitializeComponent();
        }
    }
}
