/*
 * Code-behind for a compiled XAML content view; its constructor builds the view from markup.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComputerDetailsComputerHealth : ContentView
    {
        public ComputerDetailsComputerHealth()
        {
            // Named markup elements stay null until this runs.
            InitializeComponent();
        }
    }
}
