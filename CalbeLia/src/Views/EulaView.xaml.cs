/*
 * Builds a full-page EULA web view that reacts to device rotation. The constructor loads the XAML,
 * subscribes to the orientation plugin's change event and applies a layout for the current
 * orientation. Every orientation, initial or changed, is passed as an enum name string to
 * SetOrientationType, which picks the portrait or landscape handler.
 */
using CalbeLia.Interfaces;
using Plugin.DeviceOrientation.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EulaView : ContentPage
    {
        public EulaView()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            var screenOrientation = Plugin.DeviceOrientation.CrossDeviceOrientation.Current;

            screenOrientation.OrientationChanged += OrientationChanged;
            // The event fires only on later changes, so the starting orientation is applied here.
            SetOrientationType(screenOrientation.CurrentOrientation.ToString());
         
        }
        void SetOrientationType(string orientation)
        {
            // On Android tablets the mapping is swapped: "Portrait" runs the landscape handler.
            // "LandscapeFlipped" matches neither branch here, so the layout stays as it was.
            if (Device.RuntimePlatform == Device.Android && Device.Idiom == TargetIdiom.Tablet)
            {
                if (orientation == "Portrait" || orientation == "PortraitFlipped")
                    HandleOrientationLandscape();
                else if (orientation == "Landscape")
                    HandleOrientationPortrait();
            }
            else
            {
                // Names that match no branch, such as "PortraitFlipped" here, leave the layout
                // unchanged.
                if (orientation == "Portrait") HandleOrientationPortrait();
                else if (orientation == "Landscape" || orientation == "LandscapeFlipped") HandleOrientationLandscape();
            }
        }

     

        void HandleOrientationPortrait()
        {
            
            EulaPdfWebView.HorizontalOptions = LayoutOptions.Fill;
            EulaPdfWebView.VerticalOptions = LayoutOptions.FillAndExpand;
           
        }
        void HandleOrientationLandscape()
        {
            EulaPdfWebView.HorizontalOptions = LayoutOptions.Fill;
            EulaPdfWebView.VerticalOptions = LayoutOptions.FillAndExpand;
          
        }
        void OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // The enum's name is what SetOrientationType compares against.
            SetOrientationType(e.Orientation.ToString());
        }
    }
}
