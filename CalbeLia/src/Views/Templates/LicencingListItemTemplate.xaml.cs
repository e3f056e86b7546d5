using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views.Templates
{
    /// <summary>
    /// A licence row: the component's name and its licence.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicencingListItemTemplate : ContentView
    {
        public LicencingListItemTemplate()
        {
            InitializeComponent();
        }
    }
}
