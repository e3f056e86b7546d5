/*
 * Navigation page that raises the Android AppCompat bar height to 80 on tablets, whether built
 * empty or around a root page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomNavigationPage : NavigationPage
    {
        public CustomNavigationPage()
        {
            InitializeComponent();
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // This is an Android-specific platform setting, so other platforms keep their
                // default bar height.
                Xamarin.Forms.PlatformConfiguration.AndroidSpecific.AppCompat.NavigationPage.SetBarHeight(On<Xamarin.Forms.PlatformConfiguration.Android>(), 80);
            }
        }
        // add another Constructor method that takes the Page param
        public CustomNavigationPage(Page root) : base(root)
        {
            // The base call installs root as the first page; the tablet bar height is then applied
            // as in the parameterless constructor.
            InitializeComponent();
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                Xamarin.Forms.PlatformConfiguration.AndroidSpecific.AppCompat.NavigationPage.SetBarHeight(On<Xamarin.Forms.PlatformConfiguration.Android>(), 80);
            }
        }

    }
}
