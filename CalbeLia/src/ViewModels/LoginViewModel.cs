/*
 * Drives the phone sign-in screen, which offers either a QR scan or a manual form for server
 * address, user name and password. AppearingAsync prefills the form from the stored connection
 * state. ScanAsync opens a scanner when camera permission is Granted or Unknown, and fills the
 * address and user from the scanned JSON. SignInAsync sends the fields to the login service and
 * opens MainViewModel on success. ShowManualEntry switches between the two modes.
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
    public class LoginViewModel : ViewModelBase
    {
        private readonly ILoginService loginService;
        private readonly IDialogService dialogService;

        public LoginViewModel(ILoginService loginService, IDialogService dialogService)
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
                // HasLoginFailedMessage depends on this field, so its change notice is raised
                // alongside.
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
                // Every mode switch wipes the previous sign-in error.
                LoginFailedMessage = string.Empty;
                OnPropertyChanged();
                // ShowQrEntry and the button label are computed from this flag and would go stale
                // without these notices.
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
        /// With the QR view showing (flag false) the label offers manual entry, and with the form
        /// showing it offers scanning.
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
        /// Each read of this property returns a new AsyncCommand wrapping SignInAsync.
        /// </summary>
        public ICommand SignInCommand => new AsyncCommand(SignInAsync);

        private async Task SignInAsync()
        {
            await RunWithBusy(async () =>
            {
                // Cleared before the call so an old error does not stay visible during a new
                // attempt.
                LoginFailedMessage = "";
                // On failure the service's message becomes the visible error; on success
                // navigation goes to MainViewModel.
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
        /// Turned on after a scan fills the address and user, so the view can put the cursor in the
        /// password field.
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
                // Saved state is consulted only while no address is held; an existing address,
                // such as one filled by a scan, just switches to the form.
                if (Url.IsTrimmedNullOrEmpty())
                {
                    var state = await loginService.GetCurrentConnectionState();
                    // Either a stored address or a stored user name is enough to prefill; the
                    // password is always blanked. Otherwise the flag keeps its value, false at
                    // first, and the QR view remains.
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
                // Created before the permission check and shown only if access is Granted or
                // Unknown.
                var scanPage = new ZXingScannerPage();

                var status = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
                if (status != PermissionStatus.Granted)
                {
                    // Any status other than Granted leads to one request, and its result replaces
                    // the checked status.
                    status = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
                }

                if (status == PermissionStatus.Unknown || status == PermissionStatus.Granted)
                {
                    // The handler stops scanning so later frames raise no more results, then does
                    // the navigation and property updates on the main thread.
                    scanPage.OnScanResult += (result) =>
                    {
                        scanPage.IsScanning = false;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            NavigationService.NavigateBackAsync();
                            try
                            {
                                // If FromJson throws, or returns null so that reading ApiUrl
                                // throws, the toast below is shown and no field changes.
                                var qrCodeData = result.Text.FromJson<QrCodeData>();
                                Url = qrCodeData.ApiUrl;
                                Username = qrCodeData.UserId;

                                // Only the password is left to type, so the form is shown and
                                // focus moves there.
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
                else
                {
                    // Reached for every status except Granted and Unknown.
                    dialogService.ShowToast("Camera permissions must be enabled in order to scan QR Codes", 5000);
                }
            });
        }

        /// <summary>
        /// Goes through the ShowManualEntry setter, so the failure message is cleared too.
        /// </summary>
        public ICommand ShowEnterLoginDetailsCommand => new Command(() => { ShowManualEntry = true; });

        public ICommand ShowScanLoginDetailsCommand => new Command(() => { ShowManualEntry = false; });
    }
}
