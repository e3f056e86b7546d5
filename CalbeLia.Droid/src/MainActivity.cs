/*
 * Starts the Android app. Forms.Init runs before LoadApplication, as Xamarin.Forms requires, with
 * the renderer initialised between them. Rotation and screen-size changes are declared as handled,
 * so they do not recreate the activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using CalbeLia.Droid.Renderers;
using Xamarin.Forms.Platform.Android;

namespace CalbeLia.Droid
{
    [Activity(Label = "CalbeLia", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            FloatingActionButtonRenderer.Initialize();
            LoadApplication(new App());
        }
    }
}
