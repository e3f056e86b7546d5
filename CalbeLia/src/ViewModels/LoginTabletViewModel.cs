/*
 * Drives the tablet sign-in screen, which offers either a QR scan or a manual form for server
 * address, user name and password. AppearingAsync prefills the form from the stored connection
 * state. ScanAsync gets camera permission, opens a scanner page and fills the address and user
 * from the scanned JSON. SignInAsync passes the three fields to the login service and opens
 * MainViewModel on success. ShowManualEntry is the shared switch between the two modes, and the
 * async work runs inside RunWithBusy.
 */
using System;
using System.Windows.Input;
using ByteSizeLib;
using CalbeLia.Models;
using CalbeLia.Navigation;
using CalbeLia.Services.Login;
using CalbeLia.Services.UI;
using CalbeLia.Services.Storage;
using CalbeLia.ViewModels.Base;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;
using CalbeLia.Services.System;
using System.Linq;
using DependencyAttribute = Xamarin.Forms.DependencyAttribute;
using System.Threading.Tasks;

namespace CalbeLia.ViewModels
{
    public class LoginTabletViewModel : ViewModelBase
    {
        private readonly ILoginService loginService;
        private readonly IDialogService dialogService;

        public LoginTabletViewModel(ILoginService loginService, IDialogService dialogService)
        {
            this.loginService = loginService;
            this.dialogService = dialogService;
        }

        #region Properties

        private string url;
        private string userName;
        private string password;
        private string loginFailedMessage;
        private bool showManualEntry;
        private bool passwordFocused;

        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value; 
                OnPropertyChanged();
            }
        }

        public string Username
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
                OnPropertyChanged();
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
                OnPropertyChanged();
            }
        }

        public string LoginFailedMessage
        {
            get
            {
                return loginFailedMessage;
            }

            set
            {
                loginFailedMessage = value;
                OnPropertyChanged();
                // HasLoginFailedMessage is computed from this field, so bindings to it are told to
                // re-read whenever the message changes.
                OnPropertyChanged(nameof(HasLoginFailedMessage));
            }
        }

        /// <summary>
        /// Negates IsTrimmedNullOrEmpty on the stored message, so the error area shows only when
        /// that check finds text.
        /// </summary>
        public bool  HasLoginFailedMessage => !loginFailedMessage.IsTrimmedNullOrEmpty();
        
        public bool ShowManualEntry
        {
            get
            {
                return showManualEntry;
            }

            set
            {
                showManualEntry = value;
                // Switching between scan and manual entry always wipes any earlier sign-in error,
                // so a message from one mode never carries into the other.
                LoginFailedMessage = string.Empty;
                OnPropertyChanged();
                // ShowQrEntry and the button text are derived from this flag, so their change
                // notices must follow each assignment.
                OnPropertyChanged(nameof(ShowQrEntry));
                OnPropertyChanged(nameof(ChangeEntryMethodButtonText));
                OnPropertyChanged(nameof(HasLoginFailedMessage));
            }
        }

        public bool ShowQrEntry
        {
            get
            {
                return !ShowManualEntry;
            }
        }

        /// <summary>
        /// Labels the toggle with the mode the user would switch to: false (QR view showing) gives
        /// the manual-entry label, and true gives the scan label.
        /// </summary>
        public string ChangeEntryMethodButtonText
        {
            get
            {
                if (!ShowManualEntry)
                {
                    return "Enter Login Details";
                }
                else
                {
                    return "Scan Login Details";
                }
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read of this property builds a new AsyncCommand bound to SignInAsync.
        /// </summary>
        public ICommand SignInCommand => new AsyncCommand(SignInAsync);

        private async Task SignInAsync()
        {
            await RunWithBusy(async () =>
            {
                // Cleared first so an error from an earlier attempt is not shown while this one
                // runs.
                LoginFailedMessage = "";
                // The service returns a success flag with a message; on failure that message
                // becomes the visible error, and on success the app moves on to MainViewModel.
                var (isSuccessful, message) = await loginService.SignInAsync(Url, Username, Password);

                if(isSuccessful)
                {
                    await NavigationService.NavigateToAsync<MainViewModel>();
                }
                else
                {
                    LoginFailedMessage = message;
                }
            });           
        }

        /// <summary>
        /// Set to true after a successful scan so the view can focus the password field, the one
        /// value the QR code does not fill in.
        /// </summary>
        public bool PasswordFocused
        {
            get
            {
                return passwordFocused;
            }
            set
            {
                passwordFocused = value;
                OnPropertyChanged();
            }
        }
        #endregion
        public override async Task AppearingAsync(VisualElement view)
        {
            await RunWithBusy(async () =>
            {
                LoginFailedMessage = string.Empty;
                // The stored connection state is read only when no address is held yet; an address
                // already present, for example from a scan, just switches to the form.
                if (Url.IsTrimmedNullOrEmpty())
                {
                    var state = await loginService.GetCurrentConnectionState();
                    // Prefills when the saved state has either an address or a user name; the
                    // password is blanked rather than restored. With no usable state,
                    // ShowManualEntry keeps its value, which starts false, so the QR view stays.
                    if (state != null && (!state.BaseUrl.IsTrimmedNullOrEmpty() || !state.Username.IsTrimmedNullOrEmpty()))
                    {
                        Url = state.BaseUrl;
                        Username = state.Username;
                        Password = "";

                        ShowManualEntry = true;
                    }
                }
                else
                {
                    ShowManualEntry = true;
                }
            });
           
        }

        public ICommand ScanCommand => new AsyncCommand(ScanAsync);

        public async Task ScanAsync()
        {
            await RunWithBusy(async () =>
            {
                // The scanner page is built before the permission check but is only shown if
                // camera access ends up granted.
                var scanPage = new ZXingScannerPage();

                var status = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
                // A status other than Granted triggers one request, and its answer replaces the
                // checked status.
                if (status != PermissionStatus.Granted)
                {
                    status = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
                }

                if (status == PermissionStatus.Granted)
                {
                    // The handler first stops scanning so later frames raise no more results. It
                    // then moves the UI work to the main thread, where it leaves the scanner page
                    // and reads the code's text as QrCodeData JSON.
                    scanPage.OnScanResult += (result) =>
                    {
                        scanPage.IsScanning = false;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            NavigationService.NavigateBackAsync();
                            try
                            {
                                // If FromJson throws, or returns null so that reading ApiUrl
                                // throws, the catch below shows a toast and no field is changed.
                                var qrCodeData = result.Text.FromJson<QrCodeData>();
                                Url = qrCodeData.ApiUrl;
                                Username = qrCodeData.UserId;

                                // The address and user come from the code, so the form is shown
                                // and focus moves to the password.
                                ShowManualEntry = true;
                                PasswordFocused = true;
                            }
                            catch (Exception)
                            {
                                dialogService.ShowToast("Unrecognized QR code. Please scan the QR code from your NetBackup™ Self Service website's 'About' page.", 5000);
                            }
                        });
                    };

                    await NavigationService.NavigateToAsync(scanPage, false);
                }
                else if (status != PermissionStatus.Unknown)
                {
                    // Only a status that is neither Granted nor Unknown gets this toast; Unknown
                    // ends the scan with no scanner and no message.
                    dialogService.ShowToast("Camera permissions must be enabled in order to scan QR Codes", 5000);
                }
            });
        }

        /// <summary>
        /// Setting the flag through the ShowManualEntry setter also clears the failure message.
        /// </summary>
        public ICommand ShowEnterLoginDetailsCommand => new Command(() => { ShowManualEntry = true; });

        public ICommand ShowScanLoginDetailsCommand => new Command(() => { ShowManualEntry = false; });
    }
}
