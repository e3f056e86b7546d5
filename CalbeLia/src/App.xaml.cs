/*
 * Sets up the app: loads its XAML, has the navigation service show the splash screen, and starts
 * App Center analytics and crash reporting.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Xamarin.Forms;
using CalbeLia.Navigation;
using Xamarin.Forms.Xaml;

namespace CalbeLia
{
    public partial class App : Application
    {
        public App()
        {
            // Loads the XAML markup before any page is shown.
            InitializeComponent();

            CalbeLia.Navigation.NavigationService.LoadSplashScreen();
        }

        /// <summary>
        /// Passes one key per platform in a semicolon-separated string and enables only Analytics
        /// and Crashes.
        /// </summary>
        protected override void OnStart()
        {
            // Handle when your app starts
            AppCenter.Start("ios={ios-app-secret};"
                           + "android={android-app-secret};",
                             typeof(Analytics), typeof(Crashes));
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
