/*
 * Backs the About page. The About, Licencing and Eula flags choose the visible tab, SetTab keeps
 * exactly one of them true, and the page starts on About. The reporting switches mirror App
 * Center's crash and analytics settings: InitializeAsync reads their state, and a later change
 * through a switch turns that reporting on or off. Other commands open the privacy policy, a
 * package's licence page or the app's settings, and reset clears the session and secure storage
 * before going back to the splash page.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using CalbeLia.Models;
using CalbeLia.Services.Login;
using CalbeLia.Services.Startup;
using CalbeLia.Services.Storage;
using CalbeLia.ViewModels.Base;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalbeLia.ViewModels
{
    /// <summary>
    /// About page with three tabs: app details and reporting switches, the licences of the
    /// packages the app ships with, and the licence agreement.
    /// </summary>
    public class AboutViewModel : ViewModelBase
    {
        private readonly ILoginService loginService;
        private readonly IEulaService eulaService;
        private readonly ISecureStorageService secureStorageService;
        /// <summary>
        /// True from the start, so the About tab shows before any tab command has run.
        /// </summary>
        private bool about = true;
        private bool licencing;
        private bool eula;
        private string seltezaUrl;
        private string eulaPdfUrl;
        private bool sendCrashReports;
        private bool sendUsageReports;

        public AboutViewModel(ILoginService loginService, IEulaService eulaService, ISecureStorageService secureStorageService)
        {
            this.loginService = loginService;
            this.eulaService = eulaService;
            this.secureStorageService = secureStorageService;
        }

        /// <summary>
        /// Built from the installed app's version string.
        /// </summary>
        public string Version => $"Version {AppInfo.VersionString}";

        public string SeltezaUrl
        {
            get => seltezaUrl;
            set
            {
                seltezaUrl = value;
                OnPropertyChanged();
            }
        }

        public string EulaPdfUrl
        {
            get => eulaPdfUrl;
            set
            {
                eulaPdfUrl = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Besides updating the switch, every set turns crash reporting on or off to match.
        /// </summary>
        public bool SendCrashReports
        {
            get => sendCrashReports;
            set
            {
                sendCrashReports = value;
                OnPropertyChanged();
                Crashes.SetEnabledAsync(value);
            }
        }

        /// <summary>
        /// Every set also turns analytics reporting on or off to match.
        /// </summary>
        public bool SendUsageReports
        {
            get => sendUsageReports;
            set
            {
                sendUsageReports = value;
                OnPropertyChanged();
                Analytics.SetEnabledAsync(value);
            }
        }

        public bool About
        {
            get => about;
            set
            {
                about = value;
                OnPropertyChanged();
            }
        }

        public bool Licencing
        {
            get => licencing;
            set
            {
                licencing = value;
                OnPropertyChanged();
            }
        }

        public bool Eula
        {
            get => eula;
            set
            {
                eula = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Fixed list of the packages the app ships with, shown on the licencing tab.
        /// LicenceSelectedCommand opens an entry's Url.
        /// </summary>
        public List<LicenceModel> Licences { get; } = new List<LicenceModel>
        {
            new LicenceModel { Name = "Xamarin.Forms", Licence = "MIT License", Url = "https://github.com/xamarin/Xamarin.Forms" },
            new LicenceModel { Name = "Xamarin.Essentials", Licence = "MIT License", Url = "https://github.com/xamarin/Essentials" },
            new LicenceModel { Name = "Unity Container", Licence = "Apache License 2.0", Url = "https://github.com/unitycontainer/unity" },
            new LicenceModel { Name = "Newtonsoft.Json", Licence = "MIT License", Url = "https://github.com/JamesNK/Newtonsoft.Json" },
            new LicenceModel { Name = "Microsoft.Extensions.Caching.Memory", Licence = "MIT License", Url = "https://github.com/dotnet/runtime" },
            new LicenceModel { Name = "Humanizer", Licence = "MIT License", Url = "https://github.com/Humanizr/Humanizer" },
            new LicenceModel { Name = "ByteSize", Licence = "MIT License", Url = "https://github.com/omar/ByteSize" },
            new LicenceModel { Name = "Rg.Plugins.Popup", Licence = "MIT License", Url = "https://github.com/rotorgames/Rg.Plugins.Popup" },
            new LicenceModel { Name = "Refractored.XamForms.PullToRefresh", Licence = "MIT License", Url = "https://github.com/jamesmontemagno/Xamarin.Forms-PullToRefreshLayout" },
            new LicenceModel { Name = "Acr.UserDialogs", Licence = "MIT License", Url = "https://github.com/aritchie/userdialogs" },
            new LicenceModel { Name = "Plugin.Permissions", Licence = "MIT License", Url = "https://github.com/jamesmontemagno/PermissionsPlugin" },
            new LicenceModel { Name = "Plugin.DeviceOrientation", Licence = "MIT License", Url = "https://github.com/aliozgur/Xamarin.Plugins" },
            new LicenceModel { Name = "ZXing.Net.Mobile", Licence = "Apache License 2.0", Url = "https://github.com/Redth/ZXing.Net.Mobile" },
            new LicenceModel { Name = "Microsoft.AppCenter", Licence = "MIT License", Url = "https://github.com/microsoft/appcenter-sdk-dotnet" }
        };

        /// <summary>
        /// Each tab command passes SetTab a pattern with exactly one true flag.
        /// </summary>
        public ICommand AboutCommand => new Command(() => SetTab(true, false, false));
        public ICommand LicencingCommand => new Command(() => SetTab(false, true, false));
        public ICommand EulaCommand => new Command(() => SetTab(false, false, true));
        public ICommand PrivacyPolicyCommand => new AsyncCommand(() => Launcher.OpenAsync(AppSettings.PrivacyPolicyUrl));
        /// <summary>
        /// The selected licence's Url is handed to the system launcher.
        /// </summary>
        public ICommand LicenceSelectedCommand => new AsyncCommand<LicenceModel>(licence => Launcher.OpenAsync(licence.Url));
        /// <summary>
        /// Opens the device's settings page for this app.
        /// </summary>
        public ICommand SettingsCommand => new Command(AppInfo.ShowSettingsUI);

        /// <summary>
        /// Forgets the sign-in, the accepted licence agreement and everything cached, then starts
        /// the app again from the splash page.
        /// </summary>
        public ICommand ResetCommand => new AsyncCommand(async () =>
        {
            // Sign-out clears the connection state and the caches. RemoveAllAsync then wipes every
            // secure-storage key, including the accepted-licence flag, so IsEulaAccepted reads
            // false afterwards.
            await loginService.SignOutAsync();
            await secureStorageService.RemoveAllAsync();
            // The splash page loads only after both clears have finished.
            CalbeLia.Navigation.NavigationService.LoadSplashScreen();
        });

        public override async Task InitializeAsync(object navigationData)
        {
            await RunWithBusy(async () =>
            {
                // With no stored connection state, the address shows as null.
                SeltezaUrl = (await loginService.GetCurrentConnectionState())?.BaseUrl;
                EulaPdfUrl = await eulaService.GetEulaPdfUrl();
                // The backing fields are written instead of the properties so that loading does
                // not call SetEnabledAsync with the value just read. The two notifications below
                // then update the switches.
                sendCrashReports = await Crashes.IsEnabledAsync();
                sendUsageReports = await Analytics.IsEnabledAsync();
                OnPropertyChanged(nameof(SendCrashReports));
                OnPropertyChanged(nameof(SendUsageReports));
            });

            // The base initialisation runs after the page data has loaded.
            await base.InitializeAsync(navigationData);
        }

        /// <summary>
        /// Setting all three flags in one call keeps exactly one tab visible.
        /// </summary>
        private void SetTab(bool about, bool licencing, bool eula)
        {
            About = about;
            Licencing = licencing;
            Eula = eula;
        }
    }
}
