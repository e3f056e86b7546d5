/*
 * A popup page whose layout and content come entirely from its compiled XAML.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;

namespace CalbeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComputerFileProtectView : PopupPage
    {
		public ComputerFileProtectView()
        {
            // Builds the controls declared in the XAML; without this call the popup would be
            // empty.
            InitializeComponent();
		}
	}
}
