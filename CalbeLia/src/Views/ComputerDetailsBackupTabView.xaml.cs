/*
 * Code-behind for a Xamarin.Forms view whose XAML layout is compiled at build time.
 */
namespace CalbeLia.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComputerDetailsBackupTabView : ContentView
    {
        public ComputerDetailsBackupTabView()
        {
            // Builds the XAML-declared elements; they are unavailable before this call.
            InitializeComponent();
        }
    }
}
