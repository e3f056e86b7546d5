using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views.Templates
{
    /// <summary>
    /// A menu row: the item's icon glyph and title.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuItemTemplate : ContentView
    {
        public MenuItemTemplate()
        {
            InitializeComponent();
        }
    }
}
