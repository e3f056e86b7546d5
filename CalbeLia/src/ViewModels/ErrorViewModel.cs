/*
 * Turns whatever was passed as navigation data into one of two screen states: a no-connection
 * state or an error message. Connectivity is checked first. A RestException is then split into a
 * connection failure, a certificate failure or a generic error, while other exceptions get a
 * generic message. Generic REST errors and plain exceptions are sent to the reporting service;
 * other cases are not. ShowConnectionFailure and ShowError set HasNoConnection, IsError and
 * ErrorMessage together, so at most one of the flags is true. TryAgain returns to the main page,
 * and Logout signs out before opening the login page for the idiom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using SeltezaRestClient.Dto;
using CalbeLia.Exceptions;
using CalbeLia.Services.Login;
using CalbeLia.Services.Network;
using CalbeLia.Services.System;
using CalbeLia.ViewModels.Base;
using Xamarin.Forms;

namespace CalbeLia.ViewModels
{
    public class ErrorViewModel : ViewModelBase
    {
        private readonly INetworkConnectivityService networkConnectivityService;
        private readonly IAppReportingService crashReportingService;
        private readonly ILoginService loginService;
        public ErrorViewModel(
            INetworkConnectivityService networkConnectivityService,
            IAppReportingService crashReportingService,
            ILoginService loginService)
        {
            this.networkConnectivityService = networkConnectivityService;
            this.crashReportingService = crashReportingService;
            this.loginService = loginService;
        }

        /// <summary>
        /// The main page is reopened from scratch; the operation that failed is not retried here.
        /// </summary>
        public ICommand TryAgain => new AsyncCommand(() => NavigationService.NavigateToAsync<MainViewModel>());

        public ICommand Logout => new AsyncCommand(async () =>
        {
            // Signs out before the login page is opened, so it appears signed out.
            await loginService.SignOutAsync();
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                await NavigationService.NavigateToAsync<LoginTabletViewModel>();
            }
            else
            {
                await NavigationService.NavigateToAsync<LoginViewModel>();
            }
        });

        string _errorMessage;
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }
        bool _isError;
        public bool IsError
        {
            get => _isError;
            set
            {
                _isError = value;
                OnPropertyChanged(nameof(IsError));
            }
        }

        bool _hasNoConnection;
        public bool HasNoConnection
        {
            get => _hasNoConnection;
            set
            {
                _hasNoConnection = value;
                OnPropertyChanged(nameof(HasNoConnection));
            }
        }

        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                // When the device is offline, the no-connection state wins over any exception
                // passed in, and nothing is reported.
                var connection = await networkConnectivityService.ConnectionOKAsync();
                if (!connection)
                {
                    ShowConnectionFailure();
                    return;
                }

                // RestException is tested first, so if it is also an Exception it takes this
                // REST-specific path rather than the generic branch below.
                if (navigationData is RestException re)
                {
                    if (re.RestResultError is RestResultError restResultError)
                    {
                        if (restResultError.WebExceptionStatus.IsConnectionFailure())
                        {
                            ShowConnectionFailure();
                        }
                        else if (restResultError.WebExceptionStatus == WebExceptionStatus.TrustFailure)
                        {
                            ShowError("The API Url's service certificate could not be validated.");
                        }
                        else
                        {
                            ShowError("An error occurred.");

                            // Keys come from nameof, so they read WebExceptionStatus,
                            // HttpStatusCode and Url; for example, messages "A" and "B" become a
                            // Message value of "A,B".
                            await crashReportingService.TrackError(re, new Dictionary<string, string>
                            {
                                { nameof(restResultError.WebExceptionStatus), restResultError.WebExceptionStatus.ToString() },
                                { nameof(restResultError.HttpStatusCode), restResultError.HttpStatusCode.ToString() },
                                { nameof(restResultError.Url), restResultError.Url.ToString() },
                                { "Message", string.Join(",", restResultError.Messages.Select(m => m.Message)) },
                            });
                        }
                    }
                    else
                    {
                        // A RestException with no RestResultError is treated as a lost connection.
                        ShowConnectionFailure();
                    }
                }
                else if (navigationData is Exception ex)
                {
                    ShowError("An error occurred.");
                    await crashReportingService.TrackError(ex);
                }
                else
                {
                    // Navigation data that is not an exception, such as null, shows the generic
                    // message and nothing is reported.
                    ShowError("An error occurred.");
                }
            }
            catch
            {
                // Any exception thrown while checking or reporting falls back to the generic
                // message, including when TrackError fails after ShowError has already run.
                ShowError("An error occurred.");
            }
        }

        private void ShowConnectionFailure()
        {
            HasNoConnection = true;
            IsError = false;
            ErrorMessage = string.Empty;
        }

        private void ShowError(string errorMessage)
        {
            HasNoConnection = false;
            IsError = true;
            ErrorMessage = errorMessage;
        }
    }
}
