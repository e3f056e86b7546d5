/*
 * Code-behind for a content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ComputerDetailsBackupTabletView : ContentView
	{
		public ComputerDetailsBackupTabletView()
		{
			// Loads the XAML layout; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
