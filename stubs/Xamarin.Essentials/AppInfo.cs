// Stand-in for Xamarin.Essentials' AppInfo: the installed version and the system settings screen of the stand-in phone.
namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString { get; set; } = "1.0.0";

        /// <summary>How often the app opened its system settings screen.</summary>
        public static int SettingsUIShown { get; private set; }

        public static void ShowSettingsUI() => SettingsUIShown++;
    }
}
