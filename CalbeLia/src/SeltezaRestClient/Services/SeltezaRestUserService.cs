/*
 * Signs in to the server and reads the signed-in user. Sign-in is the one call that does not use
 * the connection-state store: it posts the username and password to the address passed in and
 * keeps only the token from the answer. GetCurrentUser relies on the store already holding the
 * state that a successful sign-in saved.
 */
using System.Net.Http;
using System.Threading.Tasks;
using SeltezaRestClient.Dto;

namespace SeltezaRestClient.Services
{
    public interface ISeltezaRestUserService
    {
        /// <summary>Signs in at the address as typed and returns the token.</summary>
        Task<RestResult<string>> SignIn(string baseUrl, string username, string password);
        Task<RestResult<ApiUser>> GetCurrentUser();
    }

    public class SeltezaRestUserService : ISeltezaRestUserService
    {
        private readonly IRestConnectionStateStore store;

        public SeltezaRestUserService(IRestConnectionStateStore store)
        {
            this.store = store;
        }

        public async Task<RestResult<string>> SignIn(string baseUrl, string username, string password)
        {
            var result = await RestCall.SendAsync<SignInAnswer>(baseUrl, null, HttpMethod.Post, "api/auth/signin",
                new { Username = username, Password = password });
            return result.Map(a => a.Token);
        }

        public Task<RestResult<ApiUser>> GetCurrentUser()
        {
            return RestCall.SendAsync<ApiUser>(store, HttpMethod.Get, "api/users/current");
        }

        private class SignInAnswer
        {
            public string Token { get; set; }
        }
    }
}
