/*
 * Shows a popup page whose layout comes entirely from its build-time compiled XAML.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComputerRestoreVMView : PopupPage
    {
        public ComputerRestoreVMView()
        {
            // Builds the XAML-declared controls, so it must run before the page is displayed.
            InitializeComponent();
        }
    }
}
