/*
 * Code-behind for a popup page whose layout comes from compiled XAML; it defines only a
 * constructor.
 */
namespace CalbeLia.Views
{
	using CalbeLia.Views.Controls;
	using Rg.Plugins.Popup.Pages;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ComputerProtectView : PopupPage
	{
        public ComputerProtectView()
		{
			// Builds the XAML-declared layout; without this call the popup shows none of it.
			this.InitializeComponent();
		}
	}
}
