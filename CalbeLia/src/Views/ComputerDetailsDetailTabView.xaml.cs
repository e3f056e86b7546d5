/*
 * Code-behind for a Xamarin.Forms content view whose layout is declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComputerDetailsDetailTabView : ContentView
    {
        public ComputerDetailsDetailTabView()
        {
            // Builds the XAML-declared children; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
