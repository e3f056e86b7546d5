/*
 * Manages the signed-in session. SignInAsync checks the input, asks the user service for a token
 * and turns any failure into a message for the user. On success it stores the address, username
 * and token in the connection-state store that every other REST call reads. The logged-in user is
 * fetched once and kept in the app-lifetime cache, and both sign-in and sign-out clear that cache
 * so nothing from an earlier session is reused.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using CalbeLia.Models;
using CalbeLia.Services.Caching;
using SeltezaRestClient;
using SeltezaRestClient.Dto;
using SeltezaRestClient.Services;

namespace CalbeLia.Services.Login
{
    public class LoginService : ILoginService
    {
        /// <summary>
        /// Cache key for the signed-in user; the entry goes whenever ClearAllAsync runs.
        /// </summary>
        private const string LoggedInUserCacheKey = "LoggedInUser";

        private readonly ISeltezaRestUserService seltezaRestUserService;
        private readonly IRestConnectionStateStore connectionStateStore;
        private readonly IInMemoryCacheProvider cacheProvider;

        public LoginService(ISeltezaRestUserService seltezaRestUserService,
            IRestConnectionStateStore connectionStateStore,
            IInMemoryCacheProvider cacheProvider)
        {
            this.seltezaRestUserService = seltezaRestUserService;
            this.connectionStateStore = connectionStateStore;
            this.cacheProvider = cacheProvider;
        }

        /// <summary>
        /// On success the new connection state is stored and everything cached for the previous
        /// sign-in is dropped.
        /// </summary>
        public async Task<(bool isSuccessful, string message)> SignInAsync(string url, string username, string password)
        {
            // The address and username must still have text after trimming. The password is only
            // checked for null or empty, so a password made of spaces is still sent.
            if (url.IsTrimmedNullOrEmpty() || username.IsTrimmedNullOrEmpty() || password.IsNullOrEmpty())
            {
                return (false, "Please enter the server address, username and password.");
            }

            var result = await seltezaRestUserService.SignIn(url, username, password);
            if (!result.HasResult)
            {
                return (false, GetSignInFailureMessage(result));
            }

            // The address is stored as typed. The state is saved before the cache is cleared, so
            // the next cached lookup, such as GetLoggedInUserAsync, runs against the new sign-in.
            await connectionStateStore.SetAsync(new SeltezaConnectionState { BaseUrl = url, Username = username, Token = result.Result });
            await cacheProvider.ClearAllAsync();
            return (true, string.Empty);
        }

        private static string GetSignInFailureMessage(RestResult<string> result)
        {
            // Checks run in order: rejected credentials, then a connection failure, then a
            // certificate that could not be validated, then any error text from the server, and
            // finally a generic message. A missing error counts as UnknownError.
            if (result.LoginRequired)
            {
                return "The username or password is incorrect.";
            }

            var status = result.RestResultError?.WebExceptionStatus ?? WebExceptionStatus.UnknownError;
            if (status.IsConnectionFailure())
            {
                return "Could not connect to the server. Please check the address and your connection.";
            }

            if (status == WebExceptionStatus.TrustFailure)
            {
                return "The API Url's service certificate could not be validated.";
            }

            var messages = result.GetResultErrorsSafe();
            return messages.IsTrimmedNullOrEmpty() ? "Sign in failed." : messages;
        }

        public Task<SeltezaConnectionState> GetCurrentConnectionState()
        {
            return connectionStateStore.GetAsync();
        }

        public Task<UserModel> GetLoggedInUserAsync()
        {
            return cacheProvider.GetOrCreateAppLifeTimeCacheAsync(LoggedInUserCacheKey, async () =>
            {
                var user = await seltezaRestUserService.GetCurrentUser().ResolveDataOrThrow();
                return new UserModel
                {
                    DisplayName = user.DisplayName.IsTrimmedNullOrEmpty() ? user.Username : user.DisplayName,
                    IsMsp = user.IsMsp
                };
            });
        }

        public async Task SignOutAsync()
        {
            await connectionStateStore.Clear();
            await cacheProvider.ClearAllAsync();
        }
    }
}
